/*
 * One entry in a vacation's history: the state reached, the Guid of the employee who changed it,
 * notes, entry date, processed flag and absence purpose.
 */
using System;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class VacationHistoryV1Dto : BaseDto
    {
        public VacationStateV1Dto State { get; set; }
        public Guid ModifiedByEmployee { get; set; }
        public string Notes { get; set; }
        public DateTime EntryDate { get; set; }
        public bool IsProcessed { get; set; }
        public AbsencePurposeV1Dto AbsencePurpose { get; set; }
    }
}
