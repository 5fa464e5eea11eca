/*
 * Internal routing names, each paired with a Text string equal to its member name.
 */
using MelvaBex.OnvioClientInterface.Attributes;

namespace MelvaBex.SambaClientInterface.Enumerations
{
    internal enum RoutingTableEntry
    {
        [Text("ProfileServices")]
        ProfileServices,
        [Text("SambaPayslipsServices")]
        SambaPayslipsServices
    }
}
