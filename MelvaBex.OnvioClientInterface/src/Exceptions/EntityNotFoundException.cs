using System.Diagnostics.CodeAnalysis;

namespace MelvaBex.OnvioClientInterface.Exceptions {
    [System.Serializable]
    [SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly", Justification = "not necesary for this project")]
    [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "not necesary for this project")]
    public class EntityNotFoundException : System.Exception {
        /// <summary>
        /// The message is always empty; EntityName alone identifies what was not found, so handlers
        /// should log it rather than Message.
        /// </summary>
        public EntityNotFoundException(string entityName) : base(string.Empty) {
            EntityName = entityName;
        }
        /// <summary>
        /// Propiedad que contiene el nombre de la entidad que no se encontro.
        /// </summary>
        public string EntityName { get; set; }
    }
}
