namespace Cobalt.Infrastructure.Logging
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// An interface that exceptions can implement so the log function
	/// can provide additional information.
	/// </summary>
	public interface DebugInfoException
	{
		/// <summary>
		/// Implementations return extra key and value pairs to be added to the log output for the
		/// exception.
		/// </summary>
		IDictionary<String, String> getDebugInfo();
	}
}
