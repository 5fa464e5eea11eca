namespace Cobalt.Infrastructure.Logging.Trmr
{
    using System;
	using System.Web;
	using System.Text.RegularExpressions;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	//=========================================================================
	/// <summary>
	/// Implementation of filter class that manages the TRMR vertical transaction.
	///</summary>
	//=========================================================================
	public class TrmrFilter : IHttpModule
	{
        /// <summary>
        /// Class Members
        /// </summary>
        private HttpApplication mContext;
        /// <summary>
        /// The handler delegates are kept so the same instances could be detached from the
        /// application events.
        /// </summary>
        private EventHandler mError;
        private EventHandler mBeginRequest;
        private EventHandler mEndRequest;

		public void Init(HttpApplication context)
		{
            this.mContext = context;

            this.mError = new EventHandler(this.OnError);
            this.mContext.Error += this.mError;

            this.mBeginRequest = new EventHandler(this.OnBeginRequest);
            this.mContext.BeginRequest += this.mBeginRequest;

            this.mEndRequest = new EventHandler(this.OnEndRequest);
            this.mContext.EndRequest += this.mEndRequest;
        }

        public void Dispose() { }

        //-------------------------------------------------------------------------
        /// <summary>
        /// Error Event Handling Method
        /// </summary>
        //-------------------------------------------------------------------------
        protected void OnError(Object sender, EventArgs ea)
		{
            HttpApplication app = (HttpApplication)sender;
            TrmrContext trmrContext;

            // The context is only looked up here; error counting happens later, at end of request.
            trmrContext = (TrmrContext)app.Context.Items["TrmrContext"];
        }

		//-------------------------------------------------------------------------
		/// <summary>
		/// Start the vertical TRMR transaction
		///</summary>
		//-------------------------------------------------------------------------
		protected void OnBeginRequest(Object sender, EventArgs ea)
		{
			HttpApplication app = (HttpApplication)sender;

			// The transaction identifier is set first so it can serve as the root identifier when
			// no header or template gives one.
			RequestValues.setTransactionGUID(TrmrFilter.CreateGuid());

			TrmrContext trmrContext;
			trmrContext = new TrmrContext();
			// Items.Add throws if the key is already present, so this handler must run only once
			// per request.
			app.Context.Items.Add("TrmrContext", trmrContext);

			trmrContext.Uri = app.Request.Url.PathAndQuery;
			trmrContext.HttpMethod = app.Request.HttpMethod;
			trmrContext.RequestorUri = app.Request.Headers.Get("referer");
			trmrContext.RemoteAddress = this.getRemoteAddress(app.Request);

			// Extract the API version from the URI.
			Regex regex = new Regex("/" + TrmrContext.apiVersionPattern + "/", RegexOptions.IgnoreCase);
			Match match = regex.Match(trmrContext.Uri);
			if (match.Success)
			{
				// The match includes both slashes; dropping the slash and the next character, then
				// the trailing slash, turns "/v2/" into "2". This assumes the pattern starts with
				// one fixed character.
				trmrContext.AppApiVersion = (match.Value).Substring(2, match.Value.Length - 3);
			}

			//
			// Extract guids for parent, root and user, and sync from headers.
			//
			try
			{
				string headerEventTemplate;
				JObject eventObject = null;

				headerEventTemplate = app.Request.Headers.Get("x-cobalt-event-template");

				// A template that is not valid JSON leaves eventObject null, and each template
				// lookup then returns null.
				if (headerEventTemplate != null)
				{
					try
					{
						eventObject = JObject.Load(new JsonTextReader(new System.IO.StringReader(headerEventTemplate)));
					}
					catch (Exception)
					{
						// NO-OP
					}
				}

				// For each identifier a header value takes priority and the event template is only
				// a fallback.
				RequestValues.setRootGUID(this.getMatchingHeader(app.Request, TrmrContext.headerRootGuid));

				if (RequestValues.getRootGUID() == null)
				{
					RequestValues.setRootGUID(this.getPropertyValue(eventObject, "pcid"));
				}

				// ---------- ParentGUID
				RequestValues.setParentGUID(this.getMatchingHeader(app.Request, TrmrContext.headerParentGuid));

				if (RequestValues.getParentGUID() == null)
				{
					RequestValues.setParentGUID(this.getPropertyValue(eventObject, "ptid"));
				}

				// ---------- setUserGUID
				RequestValues.setUserGUID(this.getMatchingHeader(app.Request, TrmrContext.headerUserGuid));

				if (RequestValues.getUserGUID() == null)
				{
					RequestValues.setUserGUID(this.getPropertyValue(eventObject, "userguid"));
				}

				// ---------- setSessionID
				RequestValues.setSessionID(this.getMatchingHeader(app.Request, TrmrContext.headerSessionId));

				if (RequestValues.getSessionID() == null)
				{
					RequestValues.setSessionID(this.getPropertyValue(eventObject, "ssid"));
				}

				RequestValues.setProduct(this.getMatchingHeader(app.Request, TrmrContext.headerProduct));
				RequestValues.setBusinessUnit(this.getMatchingHeader(app.Request, TrmrContext.headerBusinessUnit));
				RequestValues.setLogProfile(this.getMatchingHeader(app.Request, TrmrContext.headerLogProfile));
				RequestValues.setProductView(this.getMatchingHeader(app.Request, TrmrContext.headerProductView));

				trmrContext.Synchronous = this.getMatchingHeader(app.Request, TrmrContext.headerExecType);

				if (trmrContext.Synchronous == null)
				{
					// ---------- setSynchronous
					trmrContext.Synchronous = this.getPropertyValue(eventObject, "exectype");
				}

				// Without any supplied root identifier, this request becomes the root of its own
				// transaction.
				if (RequestValues.getRootGUID() == null)
				{
					RequestValues.setRootGUID(RequestValues.getTransactionGUID());
				}
			}
			catch (Exception)
			{ }

			// Start the response timer.
			trmrContext.Start();
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// End the vertical TRMR transaction
		///</summary>
		//-------------------------------------------------------------------------
		protected void OnEndRequest(Object sender, EventArgs ea)
		{
			HttpApplication app = (HttpApplication)sender;
			TrmrContext trmrContext;

			trmrContext = (TrmrContext)app.Context.Items["TrmrContext"];

			// Don't continue if the HttpApplication errored before issuing OnBeginRequest.
			if (trmrContext == null)
			{
				return;
			}

			// Stop the response timer.
			trmrContext.Stop();

			trmrContext.StatusCode = app.Response.StatusCode;

			//
			// Get Api to locate for next lines
			//

			trmrContext.Api = RequestValues.getAPI();

			if (trmrContext.Api == null)
			{
				// Derive the API name from the response header.
				// Strip the enclosing brackets.
				try
				{
					string eventsHeader = app.Response.Headers.Get("x-cobalt-events");

					if (eventsHeader != null)
					{
						// The header may hold a one-element JSON array; with the brackets stripped
						// it is parsed as a single object, and an array of several events fails to
						// parse and leaves Api null.
						if (eventsHeader.StartsWith("[") && eventsHeader.EndsWith("]"))
						{
							eventsHeader = eventsHeader.Substring(1, eventsHeader.Length - 2);
						}

						JObject eventObject = JObject.Load(new JsonTextReader(new System.IO.StringReader(eventsHeader)));

						trmrContext.Api = getPropertyValue(eventObject, "name");
					}
				}
				catch (Exception)
				{
					// NO-OP
				}
			}

			bool deprecated = RequestValues.getDeprecated();
			trmrContext.Deprecated = deprecated;

			// If this is a deprecated endpoint then communicate it via a response header.
			if ((deprecated) && (TrmrContext.reportDeprecatedApi))
			{
				// Include a header that says the API is deprecated.
				if (RequestValues.getAPI() == null)
				{
					app.Response.Headers.Add("x-trmr-deprecated", "UNKNOWN");
				}
				else
				{
					app.Response.Headers.Add("x-trmr-deprecated", RequestValues.getAPI().Trim());
				}
			}

			trmrContext.EndpointStatus = RequestValues.getEndpointStatus();
			trmrContext.CallStackHash = RequestValues.getCallStackHash();
			trmrContext.MetaInfo = RequestValues.getMetaInfo();

			// This ensures that datasets stored from the lookup list
			// have effect.
			RequestValues.flatten();

			// With the default setting every request is logged; otherwise only requests that set
			// the log flag are.
			if ((TrmrContext.appSpecifiesLogVerticalTransaction == false)
					|| (RequestValues.getLogVerticalTransaction()))
			{
				// Log the vertical event.
				trmrContext.LogEvent();
			}

			// Reset the request values after logging.
			RequestValues.clearRequestValues();
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Retrieve the value for a given property from a json object.
		/// Returned value is always a String.
		///
		/// Returns null if no value is found.
		///</summary>
		//-------------------------------------------------------------------------
		private String getPropertyValue(JObject jsonObject, String propertyName)
		{
			String propertyValue = null;

			if (jsonObject != null)
			{
				try
				{
					JProperty jsonProperty = jsonObject.Property(propertyName);

					if (jsonProperty != null)
					{
						propertyValue = jsonProperty.Value.ToString();

						// Token text for a JSON string can carry surrounding quotes, which are
						// removed so "\"abc\"" becomes "abc"; non-string values come back as their
						// JSON text.
						if (propertyValue.StartsWith("\"") && propertyValue.EndsWith("\""))
						{
							propertyValue = propertyValue.Substring(1, propertyValue.Length - 2);
						}
					}
				}
				catch (Exception)
				{ }
			}

			return propertyValue;
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Look in the headers for known representations of the remote
		/// address.  Return the first one found.
		///</summary>
		/// <returns>
		/// The first remote address found in the request
		/// </returns>
		//-------------------------------------------------------------------------
		private String getRemoteAddress(HttpRequest request)
		{
			String remoteAddress;

			remoteAddress = request.Headers.Get("remoteaddress");

			// An explicit remoteaddress header takes priority over the forwarding chain.
			if ((remoteAddress != null) && (remoteAddress.Length > 0))
			{
				return remoteAddress;
			}

			remoteAddress = request.Headers.Get("x-forwarded-for");

			if ((remoteAddress != null) && (remoteAddress.Length > 0))
			{
				try
				{
					String[] addresses = remoteAddress.Split(',');

					// Use the right most address
					remoteAddress = addresses[addresses.Length - 1].Trim();

					return remoteAddress;
				}
				catch (Exception)
				{
					return null;
				}
			}

			return null;
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Given a string of comma separated headers, look through all the
		/// headers for matches.  Return the first match.
		///</summary>
		/// <returns>
		/// Value of the header found
		/// </returns>
		//-------------------------------------------------------------------------
		private String getMatchingHeader(HttpRequest request, String possibleHeaders)
		{
			// Header names are tried in configured order, and the first header present wins even
			// when its value is empty.
			String[] possibleHeaderStrings = possibleHeaders.Split(',');

			foreach (String headerName in possibleHeaderStrings)
			{
				String headerValue = request.Headers.Get(headerName);

				if (headerValue != null)
				{
					return headerValue;
				}
			}

			return null;
		}


		//-------------------------------------------------------------------------
		/// <summary>
		/// Returns a random guid as a string
		///</summary>
		/// <returns>
		/// a random guid as a string
		/// </returns>
		//-------------------------------------------------------------------------
		internal static String CreateGuid()
		{
			// The result is "i" followed by 32 hexadecimal digits, for 33 characters in total.
			return "i" + System.Guid.NewGuid().ToString().Replace("-", "");
		}

	}
}
