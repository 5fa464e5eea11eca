using MelvaBex.Bcl.Core.Utilities;

namespace Encode.PayslipsAPI.Enumerations
{
    /// <summary>
    /// The states of a monitored operation, as the operation-monitoring service writes them.
    /// </summary>
    public enum OperationStatus
    {
        [Text("Queued")]
        Queued,

        [Text("Executing")]
        Executing,

        [Text("Failed")]
        Failed,

        [Text("Finished")]
        Finished
    }
}
