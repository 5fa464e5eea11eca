namespace MelvaBex.OnvioClientInterface.Domain.Models
{
    /// <summary>
    /// Represents an empty state.
    /// </summary>
    public class EmptyStateV1
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyStateV1"/> class.
        /// </summary>
        public EmptyStateV1() {}

        #endregion /* Constructor */
    }
}
