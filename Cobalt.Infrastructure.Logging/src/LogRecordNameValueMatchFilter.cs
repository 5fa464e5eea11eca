using System;

using log4net.Core;

namespace Cobalt.Infrastructure.Logging
{
	/// <summary>
	/// This filter is based upon the log4net LevelMatchFilter, in that it can filter
	/// specific name-value pairs based upon the name of the paramter being logged on LogRecord 
	/// objects.  Though this does depend upon the LogRecord class, it just utilizes
	/// a package visibility instance variable to access any of the name-value pairs.
	/// 
	/// br/>
	/// The subscriber filters configured for log4net automatically utilize this filter, 
    /// by  defaulting the name and values to the subscriber service definitions.  See
	/// how these are confgured in the cobaltX.log4net.config files.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This is a very simple filter based on name/value pairs in the LogRecord. 
	/// The event will be delivered if the name/value pair matches.
	/// This can be used to filter subscriber name/value pairs.
	/// </para>
	/// </remarks>
	public class LogRecordNameValueMatchFilter : log4net.Filter.FilterSkeleton
	{
		/// <summary>
		/// Flag to indicate when to accept (true) or deny (false) the message.
		/// The default is to accept the message.
		/// </summary>
		private bool m_acceptOnMatch = true;
		private bool m_containsString;
		private bool m_endsWithString;
		private bool m_ignoreCase;
		private string m_name;
		private string m_value;

		/// <summary>
		/// Decide if the message is to be filtered.
		/// </summary>
		/// <param name="le">the event to filter</param>
		/// <returns>see <see cref="FilterDecision"/></returns>
		/// <remarks>
		/// <para>
		/// Events whose message is not a LogRecord are denied.
		/// The return value otherwise depends on the
		/// <see cref="AcceptOnMatch"/> property.
		/// If <see cref="AcceptOnMatch"/> is <c>true</c> and the
		/// name-value pair of the <paramref ref="le"/> matches the 
		/// <see cref="LogRecordNameValueMatchFilter"/> then <see cref="FilterDecision.Accept"/> is returned. 
		/// If <see cref="AcceptOnMatch"/> is <c>false</c> and the
		/// name-value pair of the <paramref ref="le"/> matches the 
		/// <see cref="LogRecordNameValueMatchFilter"/> then <see cref="FilterDecision.Deny"/> is returned. 
		/// If the name-value pair does not match then <see cref="FilterDecision.Neutral"/> is returned.
		/// </para>
		/// </remarks>
		public override log4net.Filter.FilterDecision Decide(LoggingEvent le)
		{
			// verify that we are using a LogRecord logging event, otherwise deny it
			if ((le.MessageObject == null) || (! (le.MessageObject is LogRecord)))
			{
				// Any event whose message is not a LogRecord is denied, not left neutral, so this
				// filter stops all other events.
				return log4net.Filter.FilterDecision.Deny;
			}
			
			// verify we have a name-value defined
			if ((m_name != null) && (m_value != null))
			{
				// check the name-value pair
				LogRecord rec = (LogRecord)le.MessageObject;
				string aValue = rec.getValue(m_name);

				// A record without the named value yields Neutral, whatever AcceptOnMatch is set
				// to.
				if (aValue != null)
				{
					if (m_ignoreCase)
					{
						// Only the record's value is lowercased here; m_value was already
						// lowercased by the setters.
						aValue = aValue.ToLower();
					}
				
					// test for equals
					if (((! m_containsString) && (! m_endsWithString) && (aValue.Equals(m_value))) || 
						((m_endsWithString) && (aValue.EndsWith(m_value))) ||
						((m_containsString) && (aValue.Contains(m_value))))
					{
						if (m_acceptOnMatch)
						{
							return log4net.Filter.FilterDecision.Accept;
						}
						else
						{
							return log4net.Filter.FilterDecision.Deny;
						}
					}
				}
			}
			return log4net.Filter.FilterDecision.Neutral;
		}

		/// <summary>
		/// Gets or sets the flag to indicate if the filter should accept 
		/// (<c>true</c>) or deny (<c>false</c>) the message.
		/// </summary>
		/// <value>A flag indicating if the filter should accept or deny the message.</value>
		/// <remarks>
		/// <para>
		/// The <c>AcceptOnMatch</c> property indicates if the filter it is
		/// to accept or deny the message. The filter will accept the 
		/// message if it matches otherwise the filter will deny the message.
		/// </para>
		/// </remarks>
		public bool AcceptOnMatch
		{
			get { return m_acceptOnMatch; }
			set { m_acceptOnMatch = value; }
		}

		/// <summary>
		/// Gets or sets a flag indicating if the name-value pair to compare (if specified) 
		/// is contained in the actual name-value pair of the LogRecord (message) being compared
		/// to this filter.  The default is false, so the match succeeds if the name-value pairs are
		/// equal without regard for any other data in the other name-value pair.
		/// </summary>
		/// <value>A boolean indicating if the name-value pair is contained or not.</value>
		public bool ContainsString
		{
			get { return m_containsString; }
			set { m_containsString = value; }
		}

		/// <summary>
		/// Gets or sets a flag indicating if the name-value pair to compare (if specified) 
		/// ends with in the actual name-value pair of the LogRecord (message) being compared
		/// to this filter.  The default is false, so the match succeeds if the name-value pairs are
		/// equal without regard for any other data in the other name-value pair.
		/// </summary>
		/// <value>A boolean indicating if the name-value pair ends with this filter or not.</value>
		public bool EndsWithString
		{
			get { return m_endsWithString; }
			set { m_endsWithString = value; }
		}

		/// <summary>
		/// Gets or sets whether the name-value pair comparison should ignore case or not (true).
        /// Defaults to false (no ignoring case).
		/// </summary>
		/// <value>A boolean indicating if we should compare ignoring cases.</value>
		public bool IgnoreCase
		{
			get { return m_ignoreCase; }
			set 
			{ 
				m_ignoreCase = value; 
				// Both setters lowercase the value, so the result is the same whichever order
				// log4net sets IgnoreCase and Value. Setting IgnoreCase back to false does not
				// restore the original case.
				if ((m_ignoreCase) && (null != m_value))
				{
					// convert our value
					m_value = m_value.ToLower();
				}
			}
		}

		/// <summary>
		/// Gets or sets the name of the name-value pair within a LogRecord used 
		/// to compare against this filter's value.
		/// </summary>
		/// <value>The name part of a name-value pair.</value>
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// Gets or sets the value of the name-value pair within a LogRecord used 
		/// to compare against this filter's value.
		/// </summary>
		/// <value>The value part of a name-value pair.</value>
		public string Value
		{
			get { return m_value; }
			set 
			{ 
				if ((m_ignoreCase) && (null != value))
				{
					// we require lower case values
					value = value.ToLower();
				}

				m_value = value; 
			}
		}
	}
}
