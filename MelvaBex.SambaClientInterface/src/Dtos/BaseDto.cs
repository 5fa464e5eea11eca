/*
 * Base class that gives each derived DTO a string Id marked as required.
 */
using System.ComponentModel.DataAnnotations;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class BaseDto : IBaseDto
    {
        [Required]
        public string Id { get; set; }
    }
}
