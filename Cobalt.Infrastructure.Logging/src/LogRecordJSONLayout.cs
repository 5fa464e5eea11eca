/*
 * Subclasses LogRecordLayout and overrides only OutputType, which always returns
 * LogRecord.OUTPUT_TYPE.JSON.
 */
namespace Cobalt.Infrastructure.Logging
{
public class LogRecordJSONLayout : LogRecordLayout 
{
	protected override LogRecord.OUTPUT_TYPE OutputType
	{
		get
		{
			return LogRecord.OUTPUT_TYPE.JSON;
		}
	}
}

}
