namespace CymeDex.SOLRIFEN.DTOs {
    /// <summary>
    /// Id and name pair used as a lookup value, for example the Kind of a national identity;
    /// CountryData is untyped and may hold anything.
    /// </summary>
    public class NamedReference {
        /// <summary>
        /// Instantiates a new <see cref="NamedReference"/> object.
        /// </summary>
        public NamedReference() {
            
        }

        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the CountryData.
        /// </summary>
        public object CountryData { get; set; }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        public string Name { get; set; }
    }
}
