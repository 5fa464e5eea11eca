/*
 * Offers one argument-free Get that returns a StatusV1Dto; its name is exempted from CA1716.
 */
using System.Diagnostics.CodeAnalysis;
using MelvaBex.OnvioClientInterface.Dtos;

namespace MelvaBex.OnvioClientInterface.Repositories.Interfaces {
    public interface ICoreResourceCheckRepository : IBaseRepository {
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", Justification = "it's ok")]
        StatusV1Dto Get();
    }
}
