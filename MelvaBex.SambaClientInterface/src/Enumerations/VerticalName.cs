/*
 * Vertical names, each with a Text string identical to the member name.
 */
using MelvaBex.OnvioClientInterface.Attributes;

namespace MelvaBex.SambaClientInterface.Enumerations
{
    public enum VerticalName
    {
        [Text("SambaEFinancial")]
        SambaEFinancial,

        [Text("SambaESalesServices")]
        SambaESalesServices,

        [Text("SambaPayslipServices")]
        SambaPayslipServices
    }
}
