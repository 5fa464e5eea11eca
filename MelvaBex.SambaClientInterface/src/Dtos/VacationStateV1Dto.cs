/*
 * Code and description of a vacation state, as held by each history entry.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class VacationStateV1Dto
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
