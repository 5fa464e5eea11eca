using System;

namespace Cobalt.Infrastructure.Logging
{
	/// <summary>
	/// Names of app settings read by the logging set-up.
	/// </summary>
	public class PropertyLoader
	{
		/// <summary>
		/// App setting that, when "true", resolves a relative log4netConfigurationFile against the
		/// AppDomain base directory instead of the ASP.NET application path.
		/// </summary>
		public const string USE_APPDOMAIN_BASEDIRECTORY = "useAppDomainBaseDirectory";
	}
}
