/*
 * Holds one session's details; UserInformationModel copies SessionId, PrismGuid and LongToken from
 * it into UdsSessionId, UserId and UdsLongToken.
 */
namespace MelvaBex.Bcl.Core.Models
{
    using System;

    /// <summary>
    /// This is model object with session information for a provided session.
    /// </summary>
    public sealed class MelvaBexSessionModel
    {
        public string SessionId { get; set; }

        public string PrismGuid { get; set; }

        public string Site { get; set; }

        public string Status { get; set; }

        public string ExpiresReason { get; set; }

        /// <summary>
        /// Both expiry times are nullable, so a session may carry neither, one or both.
        /// </summary>
        public DateTime? OrphanExpiresDateTime { get; set; }

        public DateTime? SessionExpiresDateTime { get; set; }

        public string ProductName { get; set; }

        public string SeamlessAuthenticationToken { get; set; }

        public string LongToken { get; set; }
    }
}
