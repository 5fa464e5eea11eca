/*
 * A log4net filter that judges each event by whether its message object is an instance of the type
 * named in ClassNameFilter. It combines that match with AcceptOnMatch, and Neutrality turns some
 * outcomes into Neutral so that later filters in the chain can decide. A name that cannot be
 * resolved counts as no match.
 */
using System;
using log4net.Core;
using log4net.Filter;

namespace Cobalt.Infrastructure.Logging
{
    /// <summary>
    /// This is a filter class that is used as a property filter to filter the LogRecord object
    /// </summary>
    public class ClassFilter : FilterSkeleton
    {
        //log4net specific
        private bool m_acceptOnMatch = true;
        private string m_classNameFilter;
        private bool m_neutrality;

        /// <summary>
        /// @see LogRecord
        /// </summary>
        public override FilterDecision Decide(LoggingEvent le)
        {
            bool result = false;
            // A null message is denied before any type lookup is tried.
            if (le.MessageObject == null)
            {
                return FilterDecision.Deny;
            }

            try
            {
                // A null or unresolvable name throws here or on the next line; the empty catch
                // leaves result false.
                Type type = Type.GetType(m_classNameFilter);
                result = type.IsInstanceOfType(le.MessageObject);
            }
            catch (Exception)
            {
            }

            // does accept on match 
            if ((m_acceptOnMatch == true && result == true) || (m_acceptOnMatch == false && result == false))
            {
                // With AcceptOnMatch false and Neutrality true, a non-matching message gets
                // Neutral rather than Accept, and a match falls through to Deny.
                if (m_neutrality == true && m_acceptOnMatch == false)
                {
                    return FilterDecision.Neutral;
                }

            return FilterDecision.Accept;
            }

            // does accept not on match 
            if (m_neutrality == true && m_acceptOnMatch == true)
            {
                return FilterDecision.Neutral;
            }

            return FilterDecision.Deny;
        }

        public bool AcceptOnMatch
        {
            get { return m_acceptOnMatch; }
            set { m_acceptOnMatch = value; }
        }

        public string ClassNameFilter
        {
            get { return m_classNameFilter; }
            set { m_classNameFilter = value; }
        }

        public bool Neutrality
        {
            get { return m_neutrality; }
            set { m_neutrality = value; }
        }
    }
}
