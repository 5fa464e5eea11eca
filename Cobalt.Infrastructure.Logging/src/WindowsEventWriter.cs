namespace Cobalt.Infrastructure.Logging
{
	using System;
	using System.Diagnostics;

	//=========================================================================
	/// <summary>
	///
	/// Utility class with a set of static functions to write entries to the
	/// event stream.
	/// </summary>
	//=========================================================================
	public class WindowsEventWriter
	{
		/// <summary>
		/// These are public mutable statics, so changing SOURCE affects every later write from any
		/// caller.
		/// </summary>
		public static String SOURCE = "CobaltInfrastructure";
		public static String CATEGORY = "Application";
		/// <summary>
		/// One shared EventLog instance is used by every writer, and its Source is reassigned on
		/// each write.
		/// </summary>
		public static EventLog appLog = new EventLog();


		//-------------------------------------------------------------------------
		/// <summary>
		/// This should be called by the service. It registers the source for writing. This may happen through other installers but it is best to do it again.
		/// It registers a source in the application log 'Application'.
		/// </summary>
		//-------------------------------------------------------------------------
		public static void CreateSource()
		{
			CreateSource(null, null);
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// This should be called by the service. It registers the source for writing. This may happen through other installers but it is best to do it again.
		/// It registers a source in the application log 'Application'.
		/// </summary>
		//-------------------------------------------------------------------------
		public static void CreateSource(String source, String category)
		{
			if (source == null)
			{
				source = SOURCE;
			}

			if (category == null)
			{
				category = CATEGORY;
			}

			try
			{
				// SourceExists can throw without enough rights to search all logs; the catch keeps
				// that from reaching the caller.
				if (!EventLog.SourceExists(source))
					EventLog.CreateEventSource(source, category);
			}
			catch (Exception)
			{ }
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Writes to the application log
		/// </summary>
		/// <param name="msg">message to write to the log</param>
		/// <param name="type">Type of message (Warning, Error etc, see .Net documentation)</param>
		//-------------------------------------------------------------------------
		public static void Write(String msg, EventLogEntryType type)
		{
			try
			{
				// Writing always uses SOURCE, whatever source was passed to CreateSource.
				appLog.Source = SOURCE;
				// If the source is not registered and cannot be created, the write fails and the
				// exception is swallowed, so nothing is logged.
				appLog.WriteEntry(msg, type);
			}
			catch (Exception)
			{ }
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Writes to the application log as an information item
		/// </summary>
		/// <param name="msg">message to write to the log</param>
		//-------------------------------------------------------------------------
		public static void Write(String msg)
		{
			try
			{
				appLog.Source = SOURCE;
				appLog.WriteEntry(msg);

			}
			catch (Exception)
			{ }
		}
	}
}
