/*
 * Finer classification paired with LogRecordCategory when logging errors; LogError falls back to
 * General (0x06) when no subcategory is given.
 */
namespace MelvaBex.Bcl.Core.Diagnostics
{
    public enum LogRecordSubcategory
    {
        Ajax = 0x00,

        Coherence = 0x01,

        Database = 0x02,

        Prism = 0x03,

        Sjax = 0x04,

        Vertical = 0x05,

        General = 0x06,

        Delivery = 0x07,

        Configuration = 0x08,

        Authentication = 0x09,

        DeprecatedCall = 0x0a,
    }
}
