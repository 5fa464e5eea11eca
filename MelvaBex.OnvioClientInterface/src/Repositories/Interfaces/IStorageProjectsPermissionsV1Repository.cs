/*
 * Puts permission criteria on one project; the interface does not extend IBaseRepository.
 */
using MelvaBex.OnvioClientInterface.Dtos;

namespace MelvaBex.OnvioClientInterface.Repositories.Interfaces {
    public interface IStorageProjectsPermissionsV1Repository {
        void Put(string projectId, AddPermissionsCriteriaV1Dto addPermissionsCriteriaV1Dto);
    }
}
