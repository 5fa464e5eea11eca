/*
 * Checks a batch of projects for existence in one call, and creates one project, returning a
 * ProjectCreateDto.
 */
using System.Collections.Generic;
using MelvaBex.OnvioClientInterface.Dtos;

namespace MelvaBex.OnvioClientInterface.Repositories.Interfaces {
    public interface IStorageProjectV1Repository : IBaseRepository {
        ProjectExistsV1Dto Exists(IList<ProjectV1Dto> projectDtos);
        ProjectCreateDto Post(ProjectV1Dto projectDto);
    }
}
