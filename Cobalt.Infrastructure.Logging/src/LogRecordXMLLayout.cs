/*
 * Subclasses LogRecordLayout and overrides only OutputType, which always returns
 * LogRecord.OUTPUT_TYPE.XML.
 */
namespace Cobalt.Infrastructure.Logging
{
public class LogRecordXMLLayout : LogRecordLayout 
{
	protected override LogRecord.OUTPUT_TYPE OutputType
	{
		get
		{
			return LogRecord.OUTPUT_TYPE.XML;
		}
	}
}

}
