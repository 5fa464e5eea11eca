namespace CymeDex.SOLRIFEN.DTOs {
    /// <summary>
    /// Plain data holder for one contact phone; both properties start null and are not validated
    /// here.
    /// </summary>
    public class ContactPhone {
        /// <summary>
        /// Instantiates a new <see cref="ContactPhone"/> object.
        /// </summary>
        public ContactPhone() {
            
        }

        /// <summary>
        /// Gets or sets the Number.
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Gets or sets the PhoneType.
        /// </summary>
        public string PhoneType { get; set; }
    }
}
