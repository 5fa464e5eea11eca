namespace Cobalt.Infrastructure.Logging.Trmr
{
	using System;
	using System.Configuration;

	//=========================================================================
	/// <summary>
	/// Configuration section for Trmr logging.
	/// Access the section in the application configuration file through this class.
	/// </summary>
	//=========================================================================
	public class TrmrConfigurationSection : ConfigurationSection
	{
		/// <summary>
		/// Header names here are read as comma-separated lists by the filter, so a configured value
		/// such as "A,B" tries header A first and then B.
		/// </summary>
		internal const string DEFAULT_HEADER_ROOT_GUID = "X-TRMR-RootGuid";
		internal const string DEFAULT_HEADER_PARENT_GUID = "X-TRMR-ParentGuid";
		internal const string DEFAULT_HEADER_EXEC_TYPE = "X-TRMR-ExecType";
		internal const string DEFAULT_HEADER_USER_GUID = "X-TRMR-UserGuid";
		internal const string DEFAULT_HEADER_SESSION_ID = "X-TRMR-SessionId";
		internal const string DEFAULT_HEADER_PRODUCT = "X-TRMR-Product";
		internal const string DEFAULT_HEADER_BUSINESS_UNIT = "X-TRMR-BusinessUnit";
		/// <summary>
		/// This default is lower case while the others are mixed case; header lookup through the
		/// request header collection ignores case, so either form matches.
		/// </summary>
		internal const string DEFAULT_HEADER_LOG_PROFILE = "x-cobalt-security-logprofile";
		internal const string DEFAULT_HEADER_PRODUCT_VIEW = "X-Cobalt-Security-ProductView";
		/// <summary>
		/// The filter wraps this pattern in slashes, so with "v\d+" the path "/api/v2/items" yields
		/// the version "2".
		/// </summary>
		internal const string DEFAULT_API_VERSION_PATTERN = @"v\d+";
		/// <summary>
		/// The error range is inclusive at both ends, so 400 and 599 both count as errors.
		/// </summary>
		internal const int DEFAULT_STATUS_CODE_ERROR_RANGE_START = 400;
		internal const int DEFAULT_STATUS_CODE_ERROR_RANGE_END = 599;
		/// <summary>
		/// Turning this off leaves the explicit errored flag as the only source of a non-zero error
		/// count.
		/// </summary>
		internal const bool DEFAULT_STATUS_CODE_ERROR_RANGE_USE = true;
		/// <summary>
		/// When false, every request is logged at end of request; when true, only requests that
		/// have asked for logging are.
		/// </summary>
		internal const bool DEFAULT_APP_SPECIFIES_LOG_VERTICAL_TRANSACTION = false;
		internal const bool DEFAULT_REPORT_DEPRECATED_API = false;

		//-----------------------------------------------------------
		/// <summary>
		/// The HTTP Header that contains the guid of the vertical transaction.
		/// Default is DEFAULT_HEADER_ROOT_GUID.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("rootGuid", DefaultValue = DEFAULT_HEADER_ROOT_GUID, IsRequired = false)]
		public String HeaderRootGuid
		{
			get { return (String)this["rootGuid"]; }
			set { this["rootGuid"] = value; }
		}


		//-----------------------------------------------------------
		/// <summary>
		/// The HTTP Header that contains the guid of the parent transaction.
		/// Default is DEFAULT_HEADER_PARENT_GUID.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("parentGuid", DefaultValue = DEFAULT_HEADER_PARENT_GUID, IsRequired = false)]
		public String HeaderParentGuid
		{
			get { return (String)this["parentGuid"]; }
			set { this["parentGuid"] = value; }
		}


		//-----------------------------------------------------------
		/// <summary>
		/// The HTTP Header that contains the Sync indicator.
		/// Default is DEFAULT_HEADER_EXEC_TYPE.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("execType", DefaultValue = DEFAULT_HEADER_EXEC_TYPE, IsRequired = false)]
		public String HeaderExecType
		{
			get { return (String)this["execType"]; }
			set { this["execType"] = value; }
		}


		//-----------------------------------------------------------
		/// <summary>
		/// The HTTP Header that contains the guid referring to the user.
		/// Default is DEFAULT_HEADER_USER_GUID.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("userGuid", DefaultValue = DEFAULT_HEADER_USER_GUID, IsRequired = false)]
		public String HeaderUserGuid
		{
			get { return (String)this["userGuid"]; }
			set { this["userGuid"] = value; }
		}


		//-----------------------------------------------------------
		/// <summary>
		/// The HTTP Header that contains the guid of session.
		/// Default is DEFAULT_HEADER_SESSION_ID.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("sessionId", DefaultValue = DEFAULT_HEADER_SESSION_ID, IsRequired = false)]
		public String HeaderSessionId
		{
			get { return (String)this["sessionId"]; }
			set { this["sessionId"] = value; }
		}


		//-----------------------------------------------------------
		/// <summary>
		/// The HTTP Header that contains the Product indicator.
		/// Default is DEFAULT_HEADER_PRODUCT.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("product", DefaultValue = DEFAULT_HEADER_PRODUCT, IsRequired = false)]
		public String HeaderProduct
		{
			get { return (String)this["product"]; }
			set { this["product"] = value; }
		}


		//-----------------------------------------------------------
		/// <summary>
		/// The HTTP Header that contains the Business Unit indicator.
		/// Default is DEFAULT_HEADER_BUSINESS_UNIT.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("businessUnit", DefaultValue = DEFAULT_HEADER_BUSINESS_UNIT, IsRequired = false)]
		public String HeaderBusinessUnit
		{
			get { return (String)this["businessUnit"]; }
			set { this["businessUnit"] = value; }
		}


		//-----------------------------------------------------------
		/// <summary>
		/// The HTTP Header that contains the Vertical Log Indicator.
		/// Default is DEFAULT_HEADER_LOG_PROFILE.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("logProfile", DefaultValue = DEFAULT_HEADER_LOG_PROFILE, IsRequired = false)]
		public String HeaderLogProfile
		{
			get { return (String)this["logProfile"]; }
			set { this["logProfile"] = value; }
		}


		//-----------------------------------------------------------
		/// <summary>
		/// The HTTP Header that contains the Product View indicator.
		/// Default is DEFAULT_HEADER_PRODUCT_VIEW.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("productView", DefaultValue = DEFAULT_HEADER_PRODUCT_VIEW, IsRequired = false)]
		public String HeaderProductView
		{
			get { return (String)this["productView"]; }
			set { this["productView"] = value; }
		}


		//-----------------------------------------------------------
		/// <summary>
		/// If StatusCodeErrorRangeUse is true and the httpStatus is greater than
		/// or equal to this value the vertical errorCount is incremented by one.
		/// Default is 400.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("statusCodeErrorRangeStart", DefaultValue = DEFAULT_STATUS_CODE_ERROR_RANGE_START, IsRequired = false)]
		public int StatusCodeErrorRangeStart
		{
			get { return (int)this["statusCodeErrorRangeStart"]; }
			set { this["statusCodeErrorRangeStart"] = value; }
		}


		//-----------------------------------------------------------
		/// <summary>
		/// If StatusCodeErrorRangeUse is true and the httpStatus is less than
		/// or equal to this value the vertical errorCount is incremented by one.
		/// Default is 599.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("statusCodeErrorRangeEnd", DefaultValue = DEFAULT_STATUS_CODE_ERROR_RANGE_END, IsRequired = false)]
		public int StatusCodeErrorRangeEnd
		{
			get { return (int)this["statusCodeErrorRangeEnd"]; }
			set { this["statusCodeErrorRangeEnd"] = value; }
		}


		//-----------------------------------------------------------
		/// <summary>
		/// If true and the httpStatus is greater than or equal to StatusCodeErrorRangeStart
		/// and less than or equal to StatusCodeErrorRangeEnd the vertical
		/// errorCount will be incremented by one.  If the errorCount is already 1
		/// there will be no visible change.
		/// Default is true.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("statusCodeErrorRangeUse", DefaultValue = DEFAULT_STATUS_CODE_ERROR_RANGE_USE, IsRequired = false)]
		public bool StatusCodeErrorRangeUse
		{
			get { return (bool)this["statusCodeErrorRangeUse"]; }
			set { this["statusCodeErrorRangeUse"] = value; }
		}


		//-----------------------------------------------------------
		/// <summary>
		/// If false the vertical transaction will log itself when processing
		/// is complete.  If true the application will call the log function
		/// when it has decided that the vertical transaction should be logged.
		/// This is typically used when the response code and errored count are
		/// not the only indicators of a failed transaction.  Applications that
		/// log a top level event will be responsible for logging it.  Those
		/// that do not log a top level event do not require intervention.
		/// Default is false.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("appSpecifiesLogVerticalTransaction", DefaultValue = DEFAULT_APP_SPECIFIES_LOG_VERTICAL_TRANSACTION, IsRequired = false)]
		public bool AppSpecifiesLogVerticalTransaction
		{
			get { return (bool)this["appSpecifiesLogVerticalTransaction"]; }
			set { this["appSpecifiesLogVerticalTransaction"] = value; }
		}


		//-----------------------------------------------------------
		/// <summary>
		/// Comma delimited Http Statuses to cause exclusion from the errorCount.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("statusCodeErrorExcludeList", DefaultValue = null, IsRequired = false)]
		public String StatusCodeErrorExcludeList
		{
			get { return (String)this["statusCodeErrorExcludeList"]; }
			set { this["statusCodeErrorExcludeList"] = value; }
		}


		//-----------------------------------------------------------
		/// <summary>
		/// Indicates if a deprecated endpoint will be reported.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("reportDeprecatedAPI", DefaultValue = DEFAULT_REPORT_DEPRECATED_API, IsRequired = false)]
		public bool ReportDeprecatedAPI
		{
			get { return (bool)this["reportDeprecatedAPI"]; }
			set { this["reportDeprecatedAPI"] = value; }
		}


		//-----------------------------------------------------------
		/// <summary>
		/// Regular expression that identifies the API version in the uri.
		/// </summary>
		//-----------------------------------------------------------
		[ConfigurationProperty("apiVersionPattern", DefaultValue = DEFAULT_API_VERSION_PATTERN, IsRequired = false)]
		public String ApiVersionPattern
		{
			get { return (String)this["apiVersionPattern"]; }
			set { this["apiVersionPattern"] = value; }
		}
	}
}
