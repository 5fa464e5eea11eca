namespace MelvaBex.OnvioClientInterface.Domain.Models
{
    /// <summary>
    /// Represents a parameterless class used for commands.
    /// </summary>
    public class ParameterlessModelV1
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterlessModelV1"/> class.
        /// </summary>
        public ParameterlessModelV1() {}

        #endregion /* Constructor */
    }
}
