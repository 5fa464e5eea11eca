namespace MelvaBex.Bcl.Core.Diagnostics
{
    /// <summary>Log record categories (Log Types) of what log records are being logged from the application
    /// for the purpose of debugging and customer usage statistics. </summary>
    public enum LogRecordCategory
    {
        /// <summary>
        /// Customer is zero, so it is default(LogRecordCategory), not Application.
        /// </summary>
        Customer = 0x00,

        Application = 0x01,

        Exits = 0x02,

        Dao = 0x03,
    }
}
