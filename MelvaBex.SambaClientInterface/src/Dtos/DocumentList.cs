/*
 * Wraps a list of document entries together with a message and a status string.
 */
using System.Collections.Generic;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class DocumentList
    {
        public IList<DocumentProperties> Documents { get; set; }

        public string Message { get; set; }

        public string Status { get; set; }
    }
}
