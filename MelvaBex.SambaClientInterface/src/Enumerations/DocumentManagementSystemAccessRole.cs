/*
 * Document-system access roles numbered 0 to 2; Owner is 0, so an unset value reads as Owner.
 */
using MelvaBex.OnvioClientInterface.Attributes;

namespace MelvaBex.SambaClientInterface.Enumerations
{
    public enum DocumentManagementSystemAccessRole
    {
        [Text("Owner")]
        Owner = 0,

        [Text("Contributor")]
        Contributor = 1,

        [Text("Reviewer")]
        Reviewer = 2
    }
}
