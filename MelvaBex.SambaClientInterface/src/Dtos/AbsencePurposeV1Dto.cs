namespace MelvaBex.SambaClientInterface.Dtos
{
    /// <summary>
    /// The <see cref=" AbsencePurposeV1Dto"/> is the container to reduce overhead while retrieving absence purpose information.
    /// </summary>
    public class AbsencePurposeV1Dto : BaseDto
    {
        /// <summary>
        /// Code and description are virtual so they can be overridden.
        /// </summary>
        public virtual string Code { get; set; }

        public virtual string Description { get; set; }
    }
}
