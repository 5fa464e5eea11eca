using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using log4net.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cobalt.Infrastructure.Logging
{
	/// <summary>
	/// A class that represents a single log record.
	/// </summary>
	public class LogRecord
	{
		public enum CATEGORY
		{
			CUSTOMER,
			APPLICATION,
			EXITS,
			DAO,
			BATCH,
		}

		public enum OUTPUT_TYPE
		{
            XML,
			JSON,
		}

		public enum SUB_CATEGORY
		{
			AJAX,
			SJAX,
			NOVUS,
			PRISM,
			MIDDLETIER,
			VERTICAL,
            DATABASE,
            COHERENCE,
            BERKELEYDB,
            BILLING
		}

		private OUTPUT_TYPE defaultOutputType;
		private Hashtable nameValues = new Hashtable();
		private string rootTag = "logrecord";
		private Hashtable requestValues = new Hashtable();

		internal const string KEY = "key";
		internal const string TIMESTAMP = "timestamp";
		internal const string DATE = "date";

		internal const string EVENT_ID = "eventID";
		internal const string INSTANCE_NAME = "instanceName";
		internal const string INSTANCE_GROUP = "instanceGroup";
		internal const string APP_NAME = "appName";
		internal const string APP_BUILD_NUMBER = "appBuildNumber";
		internal const string APP_PORT_NUMBER = "appPortNumber";
		internal const string MACHINE = "machine";
		internal const string LOG_CATEGORY = "category";
		internal const string LOG_SUB_CATEGORY = "subCategory";
        internal const string APP_NAMESPACE = "appNamespace";
        internal const string PRODUCT_FAMILY = "productFamily";
        internal const string PRODUCT = "product";
		internal const string BUSINESS_UNIT = "businessUnit";

		protected Dictionary<string, string> debugValues = new Dictionary<string, string>();

        private JObject logRecordRoot = null;

		/// <summary>
		/// Creates a log record.  Probably should never call.  Use the appropriate factory.
		/// @see LogRecordFactory
		/// </summary>
		/// <param name="key">A string that represents the basis for naming this record</param>
		public LogRecord(string key)
		{
			if (key == null)
			{
				throw new ArgumentException("Key for a LogRecord cannot be null.");
			}

			key = key.Trim();
			if (key.Length == 0)
			{
				throw new ArgumentException("Key for a LogRecord cannot be empty.");
			}

			nameValues.Add(LogRecord.KEY, key);

			// 621355968000000000 is the tick count at 1970-01-01 UTC, so this gives Unix epoch
			// milliseconds.
			nameValues.Add(TIMESTAMP, (DateTime.UtcNow.Ticks - 621355968000000000L) / TimeSpan.TicksPerMillisecond);
			// DATE holds local time, while TIMESTAMP is based on UTC.
			nameValues.Add(DATE, DateTime.Now);

			// The event ID starts with "i" followed by 32 hex digits.
			nameValues.Add(EVENT_ID, ("i" + System.Guid.NewGuid().ToString().Replace("-", "")));

			// Request values are captured once, when the record is constructed, not when it is
			// formatted.
			requestValues.Add("sessionID", RequestValues.getSessionID());
			requestValues.Add("pageGUID", RequestValues.getPageGUID());
			requestValues.Add("rootGUID", RequestValues.getRootGUID());
			requestValues.Add("parentGUID", RequestValues.getParentGUID());
			requestValues.Add("transactionGUID", RequestValues.getTransactionGUID());
			requestValues.Add("userGUID", RequestValues.getUserGUID());
			requestValues.Add(PRODUCT, RequestValues.getProduct());
			requestValues.Add(BUSINESS_UNIT, RequestValues.getBusinessUnit());
			requestValues.Add("api", RequestValues.getAPI());
			requestValues.Add("logProfile", RequestValues.getLogProfile());
			requestValues.Add("productview", RequestValues.getProductView());
		}

		/// <summary>
		/// Allows one to specify an alternate  root tag name  when writing the LogRecord out as an XML.
		/// @see #getString
		/// </summary>
		/// <param name="key">A string that represents the basis for naming this record</param>
		/// <param name="alternateRootTag">An alternative xml element name to be used as the root tag</param>
		public LogRecord(string key, string alternateRootTag)
			: this(key)
		{
			if (alternateRootTag != null)
			{
				alternateRootTag = alternateRootTag.Trim();
				if (alternateRootTag.Length == 0)
				{
					throw new ArgumentException("Alternate root tag for a LogRecord cannot be empty.");
				}

				// Spaces are turned into underscores so the name can be used as an XML element
				// name.
				rootTag = alternateRootTag.Replace(' ', '_');
			}
		}

		/// <summary>
		/// Allows one to specify the outer json element to contain the final record.
		/// @see #getString
		/// </summary>
		/// <param name="key">A string that represents the basis for naming this record</param>
		/// <param name="logRecordRoot">The outer json element that receives the record's values</param>
		public LogRecord(string key, JObject logRecordRoot)
			: this(key)
		{
			// The JSON output adds its properties directly to this object, so formatting the same
			// record twice with one root throws on duplicate names.
			this.logRecordRoot = logRecordRoot; 
        }



		/// <summary>
		/// Adds the specified name/value pair to the log record.
		/// </summary>
		/// <param name="name">The name of the value that is going to be logged</param>
		/// <param name="value">The value that is going to be logged</param>
		public void put(string name, object value)
		{
			if (name == null)
			{
				throw new ArgumentException("Name for a name/value pair cannot be null.");
			}

			// Don't track nulls, because we can't track empty spaces either.
			if (value != null)
			{
				name = name.Trim();
				if (name.Length == 0)
				{
					throw new ArgumentException("Name for a name/value pair cannot be empty.");
				}

				// Hashtable.Add throws on a name that is already present; putOverride is the one
				// that replaces.
				nameValues.Add(name, value);
			}
		}

		internal void putOverride(string name, object value)
		{
			if (name == null)
			{
				throw new ArgumentException("Name for a name/value pair cannot be null.");
			}

			// Don't track nulls, because we can't track empty spaces either.
			if (value != null)
			{
				name = name.Trim();
				if (name.Length == 0)
				{
					throw new ArgumentException("Name for a name/value pair cannot be empty.");
				}

				if (nameValues.Contains(name))
				{
					nameValues.Remove(name);
				}

				nameValues.Add(name, value);
			}
		}

		/// <summary>
		/// A property to add an exception. A LogRecordFactory.createError method gets bundled with this
		/// </summary>
		public virtual System.Exception Exception
		{
			set
			{
				if (value != null)
				{
					// add the exception message properties
					try
					{
						put("stacktrace", value.ToString());
					}
					catch (Exception)
					{
					}
				}

				if (value is DebugInfoException)
				{
					DebugInfoException dex = (DebugInfoException)value;
					if (dex.getDebugInfo() != null)
					{
						foreach (var kv in dex.getDebugInfo())
						{
							debugValues[kv.Key] = kv.Value;
						}
					}
				}
			}

		}


        [System.Obsolete("Use isCustomerFacing(bool)")]
		public void putCustomerError()
		{
			IsCustomerFacing = true;
		}

        public bool IsCustomerFacing
        {
            get
            {
                object custErr = nameValues["custErr"];
                return custErr != null && custErr.ToString().Equals("Y");
            }

            // This can only be set once and only to true; false, or a key that is already present,
            // changes nothing.
            set
            {
                if (nameValues.Contains("custErr"))
                    return;

                if (!value)
                    return;

                nameValues.Add("custErr", "Y");
            }
        }

		/// <summary>
		/// Method that sets the blob output
		/// </summary>
        [System.Obsolete("Use MetaInfo")]
        public string Blob
        {
            get
            {
                object blobValue = nameValues["blob"];
                if (blobValue != null)
                {
                    return blobValue.ToString();
                }

                return null;
            }

            set
            {
                if (value == null || value.Length == 0)
                    return;
                // A blob longer than 4096 characters is cut to its first 4096.
                if (value.Length > 4096)
                    nameValues.Add("blob", value.Substring(0, 4096));
                else
                    nameValues.Add("blob", value);
            }
        }

        /// <summary>
        /// Method that sets the metainfo output
        /// </summary>
        public string MetaInfo
        {
            get
            {
                object mi = nameValues["metainfo"];
                if (mi != null)
                {
                    return mi.ToString();
                }

                return null;
            }

            set
            {
                 if (value == null || value.Length == 0)
                    return;

                nameValues.Add("metainfo", value);
            }
        }

		/// <summary>
		/// Used to add a category to a log record
		/// </summary>
		/// <param name="category">category to add to the log record</param>
		/// <param name="subCategory">sub category to add to the log record</param>
		public void putCategory(CATEGORY category, SUB_CATEGORY subCategory)
		{
			// These Add calls throw if a category is already set, and calling more than one
			// overload throws too.
			nameValues.Add(LOG_CATEGORY, category);
			nameValues.Add(LOG_SUB_CATEGORY, subCategory);
		}

		public void putCategory(string category, string subCategory)
		{
		    // The sub category is recorded only when a non-empty category is given.
		    if (category != null && !category.Equals(""))
		    {
		        nameValues.Add(LOG_CATEGORY, category.ToUpper());
		        if (subCategory != null && !subCategory.Equals(""))
		        {
		            nameValues.Add(LOG_SUB_CATEGORY, subCategory.ToUpper());
		        }
		    }
		}

		public void putCategory(CATEGORY category, string subCategory)
		{
			nameValues.Add(LOG_CATEGORY, category);
			if (subCategory != null && !subCategory.Equals(""))
			{
				nameValues.Add(LOG_SUB_CATEGORY, subCategory.ToUpper());
			}
		}

		/// <summary>
		/// Returns the category that was a member of the log record
		/// </summary>
		public string getCategory()
		{
			object cat = nameValues[LOG_CATEGORY];
			if (cat != null)
			{
				return cat.ToString();
			}
			return null;
		}

		/// <summary>
		/// Returns the sub category that was a member of the log record
		/// </summary>
		public string getSubcategory()
		{
			object subcat = nameValues[LOG_SUB_CATEGORY];
			if (subcat != null)
			{
				return subcat.ToString();
			}
			return null;
		}

		/// <summary>
		/// Returns the  string representation of the LogRecord.
		/// @see #getString(int, boolean, boolean)
		/// </summary>
		public override string ToString()
		{
			try
			{
				return getString(defaultOutputType);
			}
			catch (Exception e)
			{
				return "LogRecord could not be converted due to exception " + e.ToString();
			}

		}

		/// <summary>
		/// Get the string representation of the LogRecord adding neither local nor request
		/// added values
		/// @see #getString(int, boolean, boolean)
		/// </summary>
		/// <param name="outputType">One of LogRecord.XML or LogRecord.JSON</param>
		public string getString(OUTPUT_TYPE outputType)
		{
			return getString(outputType, false, false, null);
		}

		/// <summary>
		/// Get the string version of the LogRecord in the desired format.
		/// </summary>
		/// <param name="outputType">One of LogRecord.XML or LogRecord.JSON</param>
		/// <param name="addRequestValues">Whether or not RequestValues are to be added</param>
		/// <param name="addLocalValues">Whether or not values apropos for the current process, like server name, that do not change are to be  added.</param>
		/// <returns>A string representation of the log record in the format desired</returns>
		public string getString(OUTPUT_TYPE outputType, bool addRequestValues, bool addLocalValues, string level)
		{
			return getString(outputType, addRequestValues, addLocalValues, false, level);
		}

		/// <summary>
		/// Get the string version of the LogRecord in the desired format.
		/// </summary>
		/// <param name="outputType">One of LogRecord.XML or LogRecord.JSON</param>
		/// <param name="addRequestValues">Whether or not RequestValues are to be added</param>
		/// <param name="addLocalValues">Whether or not values apropos for the current process, like server name, that do not change are to be  added.</param>
		/// <param name="addDebugValues">Whether or not debugvalues are to be added.</param>
		/// <returns>A string representation of the log record in the format desired</returns>
		public string getString(OUTPUT_TYPE outputType, bool addRequestValues, bool addLocalValues, bool addDebugValues, string level)
		{
			switch (outputType)
			{
                case OUTPUT_TYPE.XML:
                    return getXMLString(addRequestValues, addLocalValues, addDebugValues, level);

				case OUTPUT_TYPE.JSON:
					return getJSONString(addRequestValues, addLocalValues, addDebugValues, level);

				default:
					throw new ArgumentException("Unsupported output type of " + outputType);
			}
		}

		private string getXMLString(bool addRequestVals, bool addLocalVals, bool addDebugValues, string level)
		{
            Dictionary<string, object> table = new Dictionary<string, object>();

			ICollection keys = nameValues.Keys;
			// Spaces in names become underscores. A later key that maps to the same name
			// overwrites an earlier one.
			foreach (string key in keys)
			{
                if (nameValues[key] != null)
                {
				    table[key.Replace(' ', '_')] = nameValues[key];
                }
			}

			{
				System.Text.StringBuilder buf = new System.Text.StringBuilder();

				buf.Append('<');
				buf.Append(this.rootTag);
				buf.Append('>');

				if (level != null)
				{
					// The level overwrites any "level" value put on the record. Request values
					// skip keys that already exist, but local values overwrite them.
					table["level"] = level;
				}

				if (addRequestVals)
				{
					addRequestValues(table);
				}

				if (addLocalVals)
				{
					addLocalValues(table);
				}

                foreach (var kv in table)
                {
                    if (kv.Value != null)
                    {
                        buf.Append('<');
                        buf.Append(kv.Key);
                        buf.Append('>');
                        buf.Append(Escape(kv.Value.ToString()));
                        buf.Append('<');
                        buf.Append('/');
                        buf.Append(kv.Key);
                        buf.Append('>');
                    }
                }

                if (addDebugValues)
                {
                    foreach (var kv in debugValues)
                    {
                        buf.Append('<').Append(kv.Key).Append('>');
                        // Debug values are written after all other elements; a null value is
                        // written as "#null".
                        buf.Append(null != kv.Value ? Escape(kv.Value) : "#null");
                        buf.Append("</").Append(kv.Key).Append('>');
                    }
                }

				buf.Append('<');
				buf.Append('/');
				buf.Append(this.rootTag);
				buf.Append('>');
				return buf.ToString();
			}
		}

		private string getJSONString(bool addRequestVals, bool addLocalVals, bool addDebugValues, string level)
		{
            // Debug values are added before the table. A name that appears in both throws on
            // JObject.Add.
            JObject outerRecord = logRecordRoot ?? new JObject();
            Dictionary<string, object> table = new Dictionary<string, object>();

			ICollection keys = nameValues.Keys;
			foreach (string key in keys)
			{
                if (nameValues[key] != null)
                {
				    table[key.Replace(' ', '_')] = nameValues[key];
                }
			}

			if (level != null)
			{
				table["level"] = level;
			}

			if (addRequestVals)
			{
				addRequestValues(table);
			}

			if (addLocalVals)
			{
				addLocalValues(table);
			}

            if (addDebugValues)
            {
                foreach (var kv in debugValues)
                {
                    outerRecord.Add(new JProperty(kv.Key, ((null != kv.Value)? kv.Value : "#null")));
                }
            }

            foreach (var kv in table.Where(item => item.Value != null))
            {
                // JToken values are embedded as they are; everything else is written as its
                // ToString text.
                if (kv.Value is JToken)
                {
                    outerRecord.Add(new JProperty(kv.Key, kv.Value));
                }
                else
                {
				    outerRecord.Add(new JProperty(kv.Key, kv.Value.ToString()));
                }
			}

		    return JsonConvert.SerializeObject(outerRecord, Newtonsoft.Json.Formatting.None);
		}

		private void addRequestValues(Dictionary<string, object> table)
		{
			ICollection keys = requestValues.Keys;
			foreach (string key in keys)
			{
                if (requestValues[key] != null && !table.ContainsKey(key))
				    table[key] = requestValues[key].ToString();
			}
		}

        private void addLocalValues(Dictionary<string, object> table)
        {
		    var instanceGroup = ConfigurationManager.AppSettings[INSTANCE_GROUP];
			if (instanceGroup != null)
			{
				table[INSTANCE_GROUP] = instanceGroup;
			}

            string moduleName = ConfigurationManager.AppSettings["moduleName"];
            var instanceName = ConfigurationManager.AppSettings[INSTANCE_NAME];
            if (instanceName != null)
            {
                table[INSTANCE_NAME] = instanceName;
                var split = instanceName.Split('_');
                if (split.Length == 3)
                {
                    if (moduleName != null && moduleName.Length > 0)
                    {
                        table[APP_NAME] = moduleName;
                    }
                    else
                    {
                        table[APP_NAME] = split[0];
                    }

                    table[APP_BUILD_NUMBER] = split[1];
                    table[APP_PORT_NUMBER] = split[2];
                }
            }
            else
            {
                if (moduleName != null && moduleName.Length > 0)
                {
                    table[APP_NAME] = moduleName;
                }
            }

			string machineName = null;
			try
			{
				machineName = Dns.GetHostName();

				int firstDot = machineName.IndexOf('.');
				// The domain is removed only for names ending in ".com"; for example,
				// "web01.example.com" becomes "web01".
				if (firstDot > 0 && machineName.ToLower().EndsWith(".com"))
				{
					machineName = machineName.Substring(0, firstDot);
				}
			}
			catch (Exception)
			{
			}

            // If host lookup fails, the null stored here is left out of the output later.
            table[MACHINE] = machineName;

            table[APP_NAMESPACE] = ConfigurationManager.AppSettings[APP_NAMESPACE];

            string productFamily = ConfigurationManager.AppSettings[PRODUCT_FAMILY];
            if (productFamily != null && productFamily.Length > 0)
            {
                table[PRODUCT_FAMILY] = productFamily;
            }

            string product = ConfigurationManager.AppSettings[PRODUCT];
            if (product != null && product.Length > 0)
            {
                table[PRODUCT] = product;
            }

            string businessUnit = ConfigurationManager.AppSettings[BUSINESS_UNIT];
            if (businessUnit != null && businessUnit.Length > 0)
            {
                table[BUSINESS_UNIT] = businessUnit;
            }
		}

		private static string QUOTE_ENCODE = "&quot;";
		private static string AMP_ENCODE = "&amp;";
		private static string LT_ENCODE = "&lt;";
		private static string GT_ENCODE = "&gt;";
		private static string APOS_ENCODE = "&apos;";

		private string Escape(string inString)
		{
			int loc = 0, len = 0;
			char[] val = inString.ToCharArray();
			char c;

			len = val.Length;
			int start = 0;

			System.Text.StringBuilder sb = new System.Text.StringBuilder((int)(len * 1.3));

			while (loc < len)
			{
				c = val[loc];
				switch (c)
				{
					case '<':
						if (loc > start)
						{
							sb.Append(val, start, loc - start);
						}

						start = loc + 1;
						sb.Append(LT_ENCODE);
						break;

					case '>':
						if (loc > start)
						{
							sb.Append(val, start, loc - start);
						}

						start = loc + 1;
						sb.Append(GT_ENCODE);
						break;

					case '&':
						if (loc > start)
						{
							sb.Append(val, start, loc - start);
						}

						start = loc + 1;
						sb.Append(AMP_ENCODE);
						break;

					case '"':
						if (loc > start)
						{
							sb.Append(val, start, loc - start);
						}

						start = loc + 1;
						sb.Append(QUOTE_ENCODE);
						break;

					case '\'':
						if (loc > start)
						{
							sb.Append(val, start, loc - start);
						}

						start = loc + 1;
						sb.Append(APOS_ENCODE);
						break;
					default:
						break;
				}

				loc++;
			}

			// If nothing needed escaping, the original string is returned as it is.
			if (start == 0)
			{
				return inString;
			}

			if (loc > start)
			{
				sb.Append(val, start, loc - start);
			}

			return sb.ToString();
		}

		public string getValue(string name)
		{
			if (name != null)
			{
				object obj = nameValues[name];
				if (obj != null)
				{
					return obj.ToString();
				}
			}

			return null;
		}

		public string getRequestValue(string name)
		{
			return (string)requestValues[name];
		}
	}
}
