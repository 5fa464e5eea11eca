using System.Diagnostics.CodeAnalysis;

namespace MelvaBex.OnvioClientInterface.Exceptions {
    /// <summary>
    /// Excepcion para errores de inicio de sesion.
    /// </summary>
    [System.Serializable]
    [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "not necesary for this project")]
    public class MelvaBexLogOnException : System.Exception {
        /// <summary>
        /// Inicializa una nueva instancia de la clase <see cref="MelvaBexLogOnException" />
        /// </summary>
        public MelvaBexLogOnException(System.Exception innerException) : base(string.Empty, innerException) {
        }
    }
}
