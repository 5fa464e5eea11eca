namespace CymeDex.SOLRIFEN.DTOs {
    /// <summary>
    /// Plain data holder for one contact e-mail; both properties start null and nothing here checks
    /// their format.
    /// </summary>
    public class ContactEmail {
        /// <summary>
        /// Instantiates a new <see cref="ContactEmail"/> object.
        /// </summary>
        public ContactEmail() {
            
        }


        /// <summary>
        /// Gets or sets the Email.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the PrimaryEmail.
        /// </summary>
        public string PrimaryEmail { get; set; }
    }
}
