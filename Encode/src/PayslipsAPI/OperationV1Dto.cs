/*
 * An operation's Status text, an integer Progress and a Metadata text.
 */
namespace Encode.PayslipsAPI
{
    public class OperationV1Dto
    {
        public string Status { get; set; }
        public int Progress { get; set; }
        public string Metadata { get; set; }
    }
}
