/*
 * Two internal header values, each tagged with its literal text.
 */
using MelvaBex.Bcl.Core.Utilities;

namespace MelvaBex.OnvioClientInterface.Enumerations
{
	internal enum HeaderType
	{
		[Text("application/json")]
		ApplicationJson,
		[Text("UDSLongToken")]
		UDSLongToken
	}
}
