/*
 * Links a vacation to a document Guid and a processed flag, which defaults to false.
 */
using System;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class VacationDocumentV1Dto : BaseDto
    {
        public VacationV1Dto Vacation { get; set; }
        public Guid DocumentId { get; set; }
        public bool IsProcessed { get; set; }
    }
}
