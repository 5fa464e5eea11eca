using System.Diagnostics.CodeAnalysis;

namespace MelvaBex.OnvioClientInterface.Exceptions {
    /// <summary>
    /// Excepcion para errores del tipo Object = null.
    /// </summary>
    [System.Serializable]
    [SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly", Justification = "not necesary for this project")]
    [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "not necesary for this project")]
    public class ObjectNullException : System.NullReferenceException {
        /// <summary>
        /// Inicializa una nueva instancia de la clase <see cref="ObjectNullException" />
        /// </summary>
        public ObjectNullException(string propertyName) : base(string.Empty) {
            // The message passed to the base is always empty, so callers must read PropertyName to
            // learn which object was null.
            PropertyName = propertyName;
        }

        /// <summary>
        /// Propiedad que contiene el nombre de la clase que tiene un objeto en NULL.
        /// </summary>
        public string PropertyName { get; set; }
    }
}
