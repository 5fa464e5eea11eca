/*
 * Holds the values of one widget transaction, which the caller fills through the properties, and
 * writes them as a single "Widget" event when LogEvent is called. Nothing here measures time or
 * reads the request; every field, including the elapsed time, comes from the caller. A static
 * constructor fetches the shared logger once, before any instance is used. The PageGUID and
 * RootGUID setters write each other's field, so the two always hold the same value. ErrorCount is
 * clamped so the logged error count is always 0 or 1.
 */
namespace Cobalt.Infrastructure.Logging.Trmr
{
	using System;

	using log4net;

	//=========================================================================
	/// <summary>
	/// The vertical TRMR transaction.  Allows the transaction to be recorded
	/// and logs the Vertical event when it ends.
	/// </summary>
	//=========================================================================
	public class TrmrWidgetContext
	{
		/// <summary>
		/// Shared by every instance and set once in the static constructor to the "root" logger,
		/// the same name TrmrContext uses.
		/// </summary>
		static ILog logger = null;

		/// <summary>
		/// Logged exactly as given; unlike TrmrContext there is no Start/Stop, so the caller must
		/// compute and set the elapsed milliseconds.
		/// </summary>
		private long mResponseTime;
		private String mTransactionGUID;
		private String mParentGUID;
		private String mPageGUID;
		private String mRootGUID;
		/// <summary>
		/// Fields that are never set are logged as null, or as 0 for the numeric ones.
		/// </summary>
		private String mPageName = null;
		private String mWidgetName;
		private String mWidgetAction;
		private String mSessionID;
		/// <summary>
		/// Starts at 0, so an event logged without setting ErrorCount reports no error.
		/// </summary>
		private int mErrorCount;
		private String mUserGUID;


		//-------------------------------------------------------------------------
		/// <summary>
		/// Configures TRMR Observability.
		/// </summary>
		//-------------------------------------------------------------------------
		static TrmrWidgetContext()
		{
			logger = LogManager.GetLogger("root");
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of ResponseTime
		///</summary>
		//-------------------------------------------------------------------------
		public long ResponseTime
		{
			get
			{
				return this.mResponseTime;
			}
			set
			{
				this.mResponseTime = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of TransactionGUID
		///</summary>
		//-------------------------------------------------------------------------
		public String TransactionGUID
		{
			get
			{
				return this.mTransactionGUID;
			}
			set
			{
				this.mTransactionGUID = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of ParentGUID
		///</summary>
		//-------------------------------------------------------------------------
		public String ParentGUID
		{
			get
			{
				return this.mParentGUID;
			}
			set
			{
				this.mParentGUID = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of PageGUID
		///</summary>
		//-------------------------------------------------------------------------
		[Obsolete("Use RootGUID")]
		public String PageGUID
		{
			get
			{
				return this.mPageGUID;
			}
			set
			{
				this.mPageGUID = value;

				// Keeps the root GUID in step with the page GUID; for example, setting PageGUID to
				// "abc" makes RootGUID "abc" too, and both pageGUID and rootGUID log "abc".
				this.mRootGUID = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of RootGUID
		///</summary>
		//-------------------------------------------------------------------------
		public String RootGUID
		{
			get
			{
				return this.mRootGUID;
			}
			set
			{
				// Mirrors the PageGUID setter. Whichever of the two is set last decides the value
				// logged in both fields.
				this.mRootGUID = value;

				this.mPageGUID = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of PageName
		///</summary>
		//-------------------------------------------------------------------------
		public String PageName
		{
			get
			{
				return this.mPageName;
			}
			set
			{
				this.mPageName = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of WidgetName
		///</summary>
		//-------------------------------------------------------------------------
		public String WidgetName
		{
			get
			{
				return this.mWidgetName;
			}
			set
			{
				this.mWidgetName = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of WidgetAction
		///</summary>
		//-------------------------------------------------------------------------
		public String WidgetAction
		{
			get
			{
				return this.mWidgetAction;
			}
			set
			{
				this.mWidgetAction = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Property of SessionID
		///</summary>
		//-------------------------------------------------------------------------
		public String SessionID
		{
			get
			{
				return this.mSessionID;
			}
			set
			{
				this.mSessionID = value;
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
				// Clamps any value into 0..1; for example, -3 becomes 0 and 5 becomes 1. No status
				// code or request error flag is consulted, unlike TrmrContext.getErrorCount.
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
		/// Property of UserGUID
		///</summary>
		//-------------------------------------------------------------------------
		public String UserGUID
		{
			get
			{
				return this.mUserGUID;
			}
			set
			{
				this.mUserGUID = value;
			}
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Creates a TRMR Vertical message and logs it.
		///</summary>
		//-------------------------------------------------------------------------
		public void LogEvent()
		{
			// Uses the same record name as the vertical event in TrmrContext, so eventType is the
			// field that tells widget records apart from vertical ones.
			LogRecord logRecord = new LogRecord("TRMRTransaction");
			logRecord.put("eventType", "Widget");
			logRecord.put("elapsedTime", this.mResponseTime);
			logRecord.put("transactionGUID", this.mTransactionGUID);
			logRecord.put("parentGUID", this.mParentGUID);
			logRecord.put("pageGUID", this.mPageGUID);
			logRecord.put("rootGUID", this.mRootGUID);
			logRecord.put("sessionID", this.mSessionID);
			logRecord.put("userGUID", this.mUserGUID);
			logRecord.put("widgetName", this.mWidgetName);
			logRecord.put("widgetAction", this.mWidgetAction);
			// Logs the stored count directly, without the request-level errored check that the
			// vertical event applies.
			logRecord.put("errorCount", this.mErrorCount);
			logRecord.put("pageName", this.mPageName);
			// Always logged at Info level, even when the error count is 1.
			logger.Info(logRecord);
		}
	}
}
