using System;
using System.Configuration;
using log4net;
using log4net.Core;
using log4net.Config;
using System.IO;

namespace Cobalt.Infrastructure.Logging
{
	/// <summary>
	/// LoggingInitializer.configure() is called by the framework at app startup, it initializes the following:
	/// 1) Values of the instanceName and appLogDir properties in the log4net framework
	/// 2) The Log4net configuration file (if specified).
	/// </summary>
	public class LoggingInitializer
	{
		public LoggingInitializer() {}

		/// <summary>
		/// this method configures the log4net logging framework.
		/// </summary>
		public static Boolean configure() 
		{

			string instanceName = ConfigurationManager.AppSettings["instanceName"];

			// Both values are stored in the log4net GlobalContext so that the log4net
			// configuration can refer to them.
			string appLogDir = ConfigurationManager.AppSettings[LOG_DIRECTORY];
		
			string name = "CobaltLoggingInitializer";
			if (instanceName != null)
				name += "(" + instanceName + ")";
			name += ": ";

			WindowsEventWriter.CreateSource();

			if (instanceName != null) 
			{
				log4net.GlobalContext.Properties["instanceName"] = instanceName;
			}
			else
			{
				WindowsEventWriter.Write(name + "App setting instanceName not set for the instance name, local logging may not work.", System.Diagnostics.EventLogEntryType.Warning);
			}

			// see if we are using a non temp file log directory
			if (appLogDir != null)
			{
				log4net.GlobalContext.Properties[LOG_DIRECTORY] = appLogDir;
			}
			else
			{

				// default log directory is %TEMP%\logs
				string tmplog = System.Environment.GetEnvironmentVariable("TEMP") + "\\logs";

				try
				{
					if (System.IO.Directory.Exists(tmplog))
					{
						log4net.GlobalContext.Properties[LOG_DIRECTORY] = tmplog;
						WindowsEventWriter.Write(name + "App setting " + LOG_DIRECTORY + " not set for the log directory, default %TEMP%\\logs, " + tmplog + " will be used instead.", System.Diagnostics.EventLogEntryType.Information);
					}
					else
					{
						WindowsEventWriter.Write(name + "App setting " + LOG_DIRECTORY + " not set for the log directory, default %TEMP%\\logs, " + tmplog + " does not physically exist either, local logging may not work.", System.Diagnostics.EventLogEntryType.Warning);
					}
				}
				catch (System.Exception e)
				{
					WindowsEventWriter.Write(name + "App setting " + LOG_DIRECTORY + " not set for the log directory, default %TEMP%\\logs, " + tmplog + " had an error determing  the existence, " + e.ToString() + ", local logging may not work.", System.Diagnostics.EventLogEntryType.Warning);
				}
			}


			// see if we initialize the log4net framework with a configuration file
			string log4netConfigFile = ConfigurationManager.AppSettings[LOG4NET_CONFIG_FILE_APP_SETTING];
			if (log4netConfigFile != null) 
			{
				// A relative path is prefixed to either the AppDomain base directory or the
				// ASP.NET application path, depending on the app setting.
				Boolean rootedLog4NetPath = Path.IsPathRooted(log4netConfigFile);
				if (!rootedLog4NetPath)
				{
					String baseDir;

					string useBaseString = ConfigurationManager.AppSettings[PropertyLoader.USE_APPDOMAIN_BASEDIRECTORY];

					if (useBaseString != null && useBaseString.ToLower().Equals("true"))
					{
						baseDir = AppDomain.CurrentDomain.BaseDirectory;
					}
					else
					{
						// Map to absolute path from web server relative path of log4net config file.
						baseDir = System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath;
					}

					// The two strings are joined directly, so the base directory must end with a
					// path separator.
					if (baseDir != null && baseDir.Length > 0) 
						log4netConfigFile = baseDir + log4netConfigFile;		
					else
						WindowsEventWriter.Write(name + "ApplicationPhysicalPath is null -- using specified relative pathname for log config file", System.Diagnostics.EventLogEntryType.Warning);
				}

				// log4net's dynamic reconfigure by updating config file this is how you configure log4net
				XmlConfigurator.ConfigureAndWatch(new System.IO.FileInfo(log4netConfigFile));

				// ConfigureAndWatch reloads the configuration whenever the file changes.
				WindowsEventWriter.Write(name + "Logging initialized via " + log4netConfigFile);
				return true;
			}
			else
			{
				WindowsEventWriter.Write(name + "Logging not initialized, app setting " + LOG4NET_CONFIG_FILE_APP_SETTING + " not set", System.Diagnostics.EventLogEntryType.Error);
				return false;
			}
		}

		// names of app settings used while processing the logging configuration
		public static string LOG4NET_CONFIG_FILE_APP_SETTING	= "log4netConfigurationFile";
		public static string LOG_DIRECTORY						= "appLogDir";
	}
}
