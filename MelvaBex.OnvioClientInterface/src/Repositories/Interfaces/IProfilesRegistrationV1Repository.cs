/*
 * Posts a UserRegistrationDto and returns a UserRegistrationDto.
 */
using MelvaBex.OnvioClientInterface.Dtos;

namespace MelvaBex.OnvioClientInterface.Repositories.Interfaces {
    public interface IProfilesRegistrationV1Repository : IBaseRepository {
        UserRegistrationDto Post(UserRegistrationDto userRegistrationDto);
    }
}
