namespace MelvaBex.SambaClientInterface.Dtos
{
    /// <summary>
    /// The <see cref=" AccountV1Dto"/> is the container to reduce overhead while retrieving account information.
    /// </summary>
    public class AccountV1Dto
    {
        /// <summary>
        /// Account summary; ids and the creation date are kept as strings.
        /// </summary>
        public string AccountName { get; set; }

        public bool Active { get; set; }

        public string MelvabexFirmId { get; set; }

        public string Bluid { get; set; }

        public string CompanyId { get; set; }

        public string CompanyName { get; set; }

        public string ContactId { get; set; }

        public string CreateDate { get; set; }

        public bool Home { get; set; }

        public string LinkedAccountId { get; set; }

        public string PrimaryProduct { get; set; }
    }
}
