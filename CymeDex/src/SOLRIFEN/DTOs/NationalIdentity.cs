namespace CymeDex.SOLRIFEN.DTOs {
    /// <summary>
    /// One national identity record of a contact. ValidateCerFile compares Identity, with its
    /// dashes removed, against the serial number in a certificate subject, so a null Identity makes
    /// that check fail.
    /// </summary>
    public class NationalIdentity {
        /// <summary>
        /// Instantiates a new <see cref="NationalIdentity"/> object.
        /// </summary>
        public NationalIdentity() {
            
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
        /// Gets or sets the Kind.
        /// </summary>
        public NamedReference Kind { get; set; }

        /// <summary>
        /// Gets or sets the CompanyId.
        /// </summary>
        public string CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the Identity.
        /// </summary>
        public string Identity { get; set; }

        /// <summary>
        /// Gets or sets the Masked.
        /// </summary>
        public string Masked { get; set; }

        /// <summary>
        /// Gets or sets the CountryOfRegistration.
        /// </summary>
        public string CountryOfRegistration { get; set; }
    }
}
