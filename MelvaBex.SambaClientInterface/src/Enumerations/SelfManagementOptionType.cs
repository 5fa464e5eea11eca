/*
 * Self-management option kinds, each with an upper-snake-case Text code.
 */
using MelvaBex.OnvioClientInterface.Attributes;

namespace MelvaBex.SambaClientInterface.Enumerations
{
    public enum SelfManagementOptionType
    {
        /// <summary>
        /// None comes first with implicit value 0, so an unset value reads as None; the later
        /// members number 1 to 6.
        /// </summary>
        [Text("NONE")]
        None,
        [Text("VACATIONS")]
        Vacations,
        [Text("OUT_OF_OFFICE")]
        OutOfOffice,
        [Text("PREPAYMENT")]
        Prepayment,
        [Text("OVERTIME")]
        Overtime,
        [Text("EXPENSES")]
        Expenses,
        [Text("PERSONAL_DATA")]
        PersonalData,
    }
}
