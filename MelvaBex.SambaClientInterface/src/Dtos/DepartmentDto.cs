namespace MelvaBex.SambaClientInterface.Dtos
{
    /// <summary>
    /// The <see cref=" DepartmentDto"/> is the container to reduce overhead while retrieving department information.
    /// </summary>
    public class DepartmentDto
    {
        /// <summary>
        /// Department code and display name.
        /// </summary>
        public virtual string Code { get; set; }

        public virtual string Name { get; set; }
    }
}
