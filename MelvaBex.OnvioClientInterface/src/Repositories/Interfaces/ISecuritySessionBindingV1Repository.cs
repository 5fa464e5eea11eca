/*
 * Offers one argument-free Get that returns the session bindings as a SessionBindingsV1Dto; CA1716
 * is suppressed for that name.
 */
using System.Diagnostics.CodeAnalysis;
using MelvaBex.OnvioClientInterface.Dtos;

namespace MelvaBex.OnvioClientInterface.Repositories.Interfaces {
    public interface ISecuritySessionBindingV1Repository : IBaseRepository {
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", Justification = "it's ok")]
        SessionBindingsV1Dto Get();
    }
}
