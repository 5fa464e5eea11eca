namespace Cobalt.Infrastructure.Logging.Trmr
{
	using System;

	using log4net;
	using System.Configuration;
	using System.Collections.Generic;
	using System.Diagnostics;

	//=========================================================================
	/// <summary>
	/// The vertical TRMR transaction.  Allows the transaction to be recorded
	/// and logs the Vertical event when it ends.
	/// Note that Api and StatusCode should be set in the action completed event handler
	/// rather than in the action executed event handler as they could change
	/// when filters process.
	/// </summary>
	//=========================================================================
	public class TrmrContext
	{
		/// <summary>
		/// Settings are copied into statics once, when the type is first used; later configuration
		/// changes take effect only after the application restarts.
		/// </summary>
		static ILog logger = null;
		private String mUri = null;
		private String mRequestorUri = null;
		private String mApi = null;
		private String mAppApiVersion = null;
		private int mStatusCode = 200;
		private int mErrorCount = 0;
		private String mSynchronousIndicator = null;
		private long mStartTime = 0;
		private long mResponseTime = 0;
		private String mHttpMethod;
		private bool mDeprecated = false;
		// Default these to undefined unless the configuration
		// sets it or a value is read from the response.
		private EndpointStatus mEndpointStatus = EndpointStatus.Undefined;
		private String mRemoteAddress = null;
		private String mCallStackHash = null;
		private String mMetaInfo = null;
		/// <summary>
		/// These statics start at the section defaults so that a missing or unreadable section
		/// still leaves usable values.
		/// </summary>
		internal static String headerRootGuid = TrmrConfigurationSection.DEFAULT_HEADER_ROOT_GUID;
		internal static String headerParentGuid = TrmrConfigurationSection.DEFAULT_HEADER_PARENT_GUID;
		internal static String headerExecType = TrmrConfigurationSection.DEFAULT_HEADER_EXEC_TYPE;
		internal static String headerUserGuid = TrmrConfigurationSection.DEFAULT_HEADER_USER_GUID;
		internal static String headerSessionId = TrmrConfigurationSection.DEFAULT_HEADER_SESSION_ID;
		internal static String headerProduct = TrmrConfigurationSection.DEFAULT_HEADER_PRODUCT;
		internal static String headerBusinessUnit = TrmrConfigurationSection.DEFAULT_HEADER_BUSINESS_UNIT;
		internal static String headerLogProfile = TrmrConfigurationSection.DEFAULT_HEADER_LOG_PROFILE;
		internal static String headerProductView = TrmrConfigurationSection.DEFAULT_HEADER_PRODUCT_VIEW;
		internal static String apiVersionPattern = TrmrConfigurationSection.DEFAULT_API_VERSION_PATTERN;
		internal static int statusCodeErrorRangeStart = TrmrConfigurationSection.DEFAULT_STATUS_CODE_ERROR_RANGE_START;
		internal static int statusCodeErrorRangeEnd = TrmrConfigurationSection.DEFAULT_STATUS_CODE_ERROR_RANGE_END;
		internal static bool statusCodeErrorRangeUse = TrmrConfigurationSection.DEFAULT_STATUS_CODE_ERROR_RANGE_USE;
		internal static bool appSpecifiesLogVerticalTransaction = TrmrConfigurationSection.DEFAULT_APP_SPECIFIES_LOG_VERTICAL_TRANSACTION;
		/// <summary>
		/// This list is only filled by the static constructor and is then read by every request
		/// without locking.
		/// </summary>
		internal static List<int> statusCodeErrorExcludeList = new List<int>();
		internal static bool reportDeprecatedApi = TrmrConfigurationSection.DEFAULT_REPORT_DEPRECATED_API;

		//-------------------------------------------------------------------------
		/// <summary>
		/// Configures TRMR Observability.
		/// </summary>
		//-------------------------------------------------------------------------
		static TrmrContext()
		{
			logger = LogManager.GetLogger("root");
			TrmrConfigurationSection trmrConfigurationSection;

			try
			{
				trmrConfigurationSection = (TrmrConfigurationSection)ConfigurationManager.GetSection("trmrConfigurationGroup/trmrConfiguration");

				// A null section means the section is absent from configuration, and the defaults
				// stay in place.
				if (trmrConfigurationSection != null)
				{
					headerRootGuid = trmrConfigurationSection.HeaderRootGuid;
					headerParentGuid = trmrConfigurationSection.HeaderParentGuid;
					headerExecType = trmrConfigurationSection.HeaderExecType;
					headerUserGuid = trmrConfigurationSection.HeaderUserGuid;
					headerSessionId = trmrConfigurationSection.HeaderSessionId;
					headerProduct = trmrConfigurationSection.HeaderProduct;
					headerBusinessUnit = trmrConfigurationSection.HeaderBusinessUnit;
					headerLogProfile = trmrConfigurationSection.HeaderLogProfile;
					headerProductView = trmrConfigurationSection.HeaderProductView;

					// Convert status code settings
					statusCodeErrorRangeStart = trmrConfigurationSection.StatusCodeErrorRangeStart;
					statusCodeErrorRangeEnd = trmrConfigurationSection.StatusCodeErrorRangeEnd;
					statusCodeErrorRangeUse = trmrConfigurationSection.StatusCodeErrorRangeUse;
					appSpecifiesLogVerticalTransaction = trmrConfigurationSection.AppSpecifiesLogVerticalTransaction;

					// Each entry is parsed on its own, so "404,abc,409" excludes 404 and 409 and
					// ignores "abc".
					if ((trmrConfigurationSection.StatusCodeErrorExcludeList != null) && (trmrConfigurationSection.StatusCodeErrorExcludeList.Length > 0))
					{
						String[] strings = trmrConfigurationSection.StatusCodeErrorExcludeList.Split(',');

						foreach (String s in strings)
						{
							try
							{
								statusCodeErrorExcludeList.Add(Int32.Parse(s));
							}
							catch (Exception)
							{
								// NO-OP
							}
						}
					}

					// Convert reporting deprecated endpoint settings.
					reportDeprecatedApi = trmrConfigurationSection.ReportDeprecatedAPI;
					apiVersionPattern = trmrConfigurationSection.ApiVersionPattern;
				}
			}
			catch (Exception e)
			{
				string instanceName;
				string source;

				instanceName = ConfigurationManager.AppSettings["instanceName"];
				source = "TrmrConfigurationSection";

				if (instanceName != null)
				{
					source = source + "(" + instanceName + ")";
				}

				// Creating an event source can need administrative rights; any failure is
				// swallowed inside the writer.
				WindowsEventWriter.CreateSource(); //this will register the source if it needs to
				try
				{
					// The message text is written with the writer's fixed source, so the source
					// computed here only appears as a prefix of the message.
					WindowsEventWriter.Write(source + "Error with TrmrConfigurationSection, " + e.ToString() + ", Trmr logging may not work", EventLogEntryType.Warning);
				}
				catch (Exception)
				{ } // if event sourcing fails, we don't want to kill the service itself
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of Uri
		///</summary>
		//-------------------------------------------------------------------------
		public String Uri
		{
			get
			{
				return this.mUri;
			}
			set
			{
				this.mUri = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of RequestorUri
		///</summary>
		//-------------------------------------------------------------------------
		public String RequestorUri
		{
			get
			{
				return this.mRequestorUri;
			}
			set
			{
				this.mRequestorUri = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of Api
		///</summary>
		//-------------------------------------------------------------------------
		public String Api
		{
			get
			{
				return this.mApi;
			}
			set
			{
				this.mApi = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Api version specified by the client application.
		///</summary>
		//-------------------------------------------------------------------------
		public String AppApiVersion
		{
			get
			{
				return this.mAppApiVersion;
			}
			set
			{
				this.mAppApiVersion = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of StatusCode
		///</summary>
		//-------------------------------------------------------------------------
		public int StatusCode
		{
			get
			{
				return this.mStatusCode;
			}
			set
			{
				this.mStatusCode = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of ErrorCount
		///</summary>
		//-------------------------------------------------------------------------
		public int ErrorCount
		{
			get
			{
				return this.mErrorCount;
			}
			set
			{
				// The value is clamped to 0 or 1, so setting 5 stores 1 and setting -2 stores 0.
				if (value < 0)
				{
					value = 0;
				}
				else if (value > 1)
				{
					value = 1;
				}

				this.mErrorCount = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Indicates if the endpoint invoked has been marked as
		/// deprecated by the microservice being called.
		///</summary>
		//-------------------------------------------------------------------------
		public bool Deprecated
		{
			get
			{
				return this.mDeprecated;
			}
			set
			{
				this.mDeprecated = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Exposes the microservice status of the endpoint invoked.
		///</summary>
		//-------------------------------------------------------------------------
		public EndpointStatus EndpointStatus
		{
			get
			{
				return this.mEndpointStatus;
			}
			set
			{
				this.mEndpointStatus = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of CallStackHash
		///</summary>
		//-------------------------------------------------------------------------
		public string CallStackHash
		{
			get
			{
				return this.mCallStackHash;
			}
			set
			{
				this.mCallStackHash = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of Synchronous
		///</summary>
		//-------------------------------------------------------------------------
		public String Synchronous
		{
			get
			{
				return this.mSynchronousIndicator;
			}
			set
			{
				this.mSynchronousIndicator = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of HttpMethod
		///</summary>
		//-------------------------------------------------------------------------
		public String HttpMethod
		{
			get
			{
				return this.mHttpMethod;
			}
			set
			{
				this.mHttpMethod = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of RemoteAddress
		///</summary>
		//-------------------------------------------------------------------------
		public String RemoteAddress
		{
			get
			{
				return this.mRemoteAddress;
			}
			set
			{
				this.mRemoteAddress = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of MetaInfo
		///</summary>
		//-------------------------------------------------------------------------
		public String MetaInfo
		{
			get
			{
				return this.mMetaInfo;
			}
			set
			{
				this.mMetaInfo = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Starts the response time timer.
		///</summary>
		//-------------------------------------------------------------------------
		public void Start()
		{
			// The log function for the appender gives us the timestamp in the
			// form we need it.
			DateTime t = DateTime.UtcNow;
			this.mStartTime = (t.Ticks - 621355968000000000L) / TimeSpan.TicksPerMillisecond;
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Stops the response time timer and computes the response time.
		///</summary>
		//-------------------------------------------------------------------------
		public void Stop()
		{
			// The log function for the appender gives us the timestamp in the
			// form we need it.
			DateTime t = DateTime.UtcNow;
			long time = (t.Ticks - 621355968000000000L) / TimeSpan.TicksPerMillisecond;
			// Both ends come from the wall clock, so a clock adjustment during the request can
			// make this negative or inflated.
			this.mResponseTime = time - this.mStartTime;
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Creates a TRMR Vertical message and logs it.
		///</summary>
		//-------------------------------------------------------------------------
		public void LogEvent()
		{
			// The "deprecated" field carries the endpoint status enum, not the Deprecated flag, so
			// its logged value follows the enum numbering.
			LogRecord logRecord = new LogRecord("TRMRTransaction");
			logRecord.put("eventType", "Vertical");
			logRecord.put("elapsedTime", this.mResponseTime);
			logRecord.put("uri", this.mUri);
			logRecord.put("requestorURI", this.mRequestorUri);
			logRecord.put("api", this.mApi);
			logRecord.put("appApiVersion", this.mAppApiVersion);
			logRecord.put("statusCode", this.mStatusCode);
			// The error count is computed fresh here from the errored flag and the status code;
			// the ErrorCount property is not used for the log record.
			logRecord.put("errorCount", getErrorCount());
			logRecord.put("synchronousIndicator", this.mSynchronousIndicator);
			logRecord.put("httpMethod", this.mHttpMethod);
			logRecord.put("deprecated", this.mEndpointStatus);
			logRecord.put("remoteAddress", this.mRemoteAddress);
			logRecord.put("callStackHash", this.mCallStackHash);
			logRecord.put("metainfo", this.mMetaInfo);
			logger.Info(logRecord);
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Computes the value to use for the error count.
		///</summary>
		/// <returns>
		/// errorCount
		/// </returns>
		//-------------------------------------------------------------------------
		private int getErrorCount()
		{
			// Determine if an error occurred
			if (RequestValues.getErrored())
			{
				return 1;
			}
			else
			{
				if (TrmrContext.statusCodeErrorRangeUse)
				{
					// With the defaults, a 404 status gives 1 and a 302 status gives 0, unless 404
					// is in the exclude list.
					if ((this.mStatusCode >= TrmrContext.statusCodeErrorRangeStart) && (this.mStatusCode <= TrmrContext.statusCodeErrorRangeEnd))
					{
						if (TrmrContext.statusCodeErrorExcludeList.Count > 0)
						{
							foreach (int statusCode in TrmrContext.statusCodeErrorExcludeList)
							{
								if (statusCode == this.mStatusCode)
								{
									return 0;
								}
							}
						}

						return 1;
					}
				}

				return 0;
			}
		}
	}
}
