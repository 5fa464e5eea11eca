using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.IO;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cobalt.Infrastructure.Logging
{
    /**
     * Holds name/value pairs accessible by anything which has visibility to this class.  
     * Expected values are set using the provided convenience methods, e.g.: <code>RequestValues.setParentGUID(parentGUID)</code>.
     * If HttpContext is active, values are stored in HttpContext.Items. Otherwise, thread local storage is used to store values.
     * HttpContext-based storage allows async processes to properly have access to the correct RequestValues.
     * NOTE: If there is an active HttpContext, but the request is not a true http request (1.1, 2.0), thread local storage is still used.
     */

    public class RequestValues
    {
        public const string PARENT_GUID = "parentGUID";
        public const string PAGE_GUID = "pageGUID";
        public const string ROOT_GUID = "rootGUID";
        public const string TRANSACTION_GUID = "transactionGUID";
        public const string SESSION_ID = "sessionID";
        public const string USER_GUID = "userGUID";
        public const string PRODUCT = "product";
        public const string BUSINESS_UNIT = "businessUnit";
        public const string ERRORED = "errored";
        public const string API = "api";
        public const string META_INFO = "metainfo";
        public const string COOKIES = "cookies";
        public const string COOKIE = "cookie";
        public const string HEADERS = "headers";
        public const string HEADER = "header";
        public const string STACK = "requestValuesStack";
        public const string LOG_VERTICAL_TRANSACTION = "logVerticalTransaction";
        public const string HEADER_REQUEST_ID = "x-HEADER_REQUEST_ID";
        public const string DEPRECATED_API = "deprecatedAPI";
        public const string ENDPOINT_STATUS = "endpointStatus";
        public const string CALL_STACK_HASH = "callStackHash";
        public const string LOG_PROFILE = "logProfile";
        public const string PRODUCT_VIEW = "productview";

        /// <summary>
        /// Each thread gets its own dictionary, so a value set on one worker thread outside a
        /// request is never seen on another.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<string, object> threadRequestData;

        /// <summary>
        /// Picks the store for this call: the per-request dictionary in HttpContext.Items keyed by
        /// the request-id header, or the thread dictionary when there is no context or any
        /// exception while reading the request.
        /// </summary>
        private static IDictionary<string,object> GetRequestData()
        {
            IDictionary<string,object> requestData = null;

            try
            {
                if (HttpContext.Current != null && HttpContext.Current.Request != null)
                {
                    // The header value is the key into HttpContext.Items, so every caller in the
                    // same request that sees this header shares one dictionary.
                    String requestToken = Convert.ToString(HttpContext.Current.Request.Headers[HEADER_REQUEST_ID]);
                    if (String.IsNullOrEmpty(requestToken))
                    {
                        // Example token: "i" followed by 32 hex digits, since the dashes are
                        // stripped from the GUID text.
                        requestToken = "i" + Guid.NewGuid().ToString().Replace("-", "");
                        // set HttpContext header with a guid for this and all async processes
                        HttpContext.Current.Request.Headers.Add(HEADER_REQUEST_ID, requestToken);
                        // initialize a new Dictionary to contain future requestValues access
                        HttpContext.Current.Items[requestToken] = new Dictionary<string, object>();
                    }
                    // This is null when the header arrived from the client but no dictionary was
                    // stored under it yet, so one is created for this request then.
                    requestData = (IDictionary<string, object>)HttpContext.Current.Items[requestToken];
                    if (requestData == null)
                    {
                        HttpContext.Current.Items[requestToken] = requestData = new Dictionary<string, object>();
                    }
                }
                else
                {
                    requestData = GetRequestValuesFromThread();
                }
            }
            catch   // If there is no HttpContext or an exception, use thread storage
            {
                requestData = GetRequestValuesFromThread();
            }

            return requestData;
        }

        private static Dictionary<string, object> GetRequestValuesFromThread()
        {
            if (threadRequestData == null)
            {
                threadRequestData = new Dictionary<string, object>();
            }
            return threadRequestData;
        }

        /*
         * Sets the appropriate RequestValues based on the provided key.  Removes the value is value is null.
         */
        private static void SetContextItem(String key, Object value)
        {
            IDictionary<string, object> requestData;
            // One static lock serialises every read and write across all requests, because the
            // Dictionary instances are not safe for concurrent use.
            lock (requestValuesLock)
            {
                requestData = GetRequestData();
                // A null value deletes the key, so a getter afterwards returns null rather than a
                // stored null.
                if (value == null) requestData.Remove(key);
                else requestData[key] = value;
            }
        }

        /*
         * Gets the approriate RequestValues based on the provided key.
         */
        private static Object GetContextItem(String key)
        {
            IDictionary<string, object> requestData;
            lock (requestValuesLock)
            {
                requestData = GetRequestData();
                // The lock covers only the lookup; a returned collection or stack is used by the
                // caller outside the lock.
                return requestData.ContainsKey(key) ? requestData[key] : null;
            }
        }

        /**
         * Sets the parentGUID-is the GUID of the transaction that is parent to the current transaction.
         *
         * param_name="parentGUID" The GUID
         */
        public static void setParentGUID(String parentGUID)
        {
            SetContextItem(PARENT_GUID, parentGUID);
        }

        /**
         * Sets the pageGUID, which is the globally unique identifier of the "page", or the top most entry into this
         * system.
         *
         * param_name="pageGUID" The GUID
         * @deprecated use setRootGuid(String)
         */
        [Obsolete("Use setRootGuid(String)")]
        public static void setPageGUID(String pageGUID)
        {
            // Page and root GUIDs are written together so either getter returns the same value.
            SetContextItem(PAGE_GUID, pageGUID);
            SetContextItem(ROOT_GUID, pageGUID);
        }

        /**
         * Sets the rootGUID, which is the globally unique identifier of the "page", or the top most entry into this
         * system.
         * Some products may refer to this value as a rootGUID.
         *
         * param_name="rootGUID" The GUID
         */
        public static void setRootGUID(String rootGUID)
        {
            SetContextItem(ROOT_GUID, rootGUID);
            SetContextItem(PAGE_GUID, rootGUID);
        }

        /**
         * Sets the transactionGUID, which is the unique identifier of the current step in a "page".
         *
         * param_name="transactionGUID" The GUID
         */
        public static void setTransactionGUID(String transactionGUID)
        {
            SetContextItem(TRANSACTION_GUID, transactionGUID);
        }

        /**
         * Sets the sessionID, which is the identifier of the current session of a server-based process.
         *
         * param_name="sessionID" The identifier
         */
        public static void setSessionID(String sessionID)
        {
            SetContextItem(SESSION_ID, sessionID);
        }

        /**
         * Set the userGUID, which identifies the current user of the system in text form.
         *
         * param_name="userGUID" The identifier
         */
        public static void setUserGUID(String userGUID)
        {
            SetContextItem(USER_GUID, userGUID);
        }

        /**
         * Set the product, which identifies the product or system in cases where that is important.
         *
         * param_name="product" The identifier
         */
        public static void setProduct(String product)
        {
            SetContextItem(PRODUCT, product);
        }

        /**
         * Set the businessUnit, which identifies the business unit, which can be a facet of product
         * in cases where that is important.
         *
         * param_name="businessUnit" The identifier
         */
        public static void setBusinessUnit(String businessUnit)
        {
            SetContextItem(BUSINESS_UNIT, businessUnit);
        }

        /**
         * Set the errored flag indicating if an error has occurred that may be important to logging later in this
         * same transaction instance.
         *
         * param_name="errored" true if an error has occurred
         */
        public static void setErrored(bool errored)
        {
            // Stored as the text "True" or "False"; getErrored parses it back with bool.Parse.
            SetContextItem(ERRORED, errored.ToString());
        }

        /**
         * Sets the flag that determines whether a Vertical Transaction is logged.
         *
         * param_name="log"> true to log the Vertical Transaction
         */
        public static void setLogVerticalTransaction(bool log)
        {
            SetContextItem(LOG_VERTICAL_TRANSACTION, log.ToString());
        }

        /**
         * Set the name of the API that has been invoked.
         *
         * param_name="api" The name of the API
         */
        public static void setAPI(String api)
        {
            SetContextItem(API, api);
        }

        /**
         * Set product specific meta information that will be captured as part of the Vertical Transaction.
         *
         * param_name="metainfo" A string containing product specific meta info
         */
        public static void setMetaInfo(String metainfo)
        {
            SetContextItem(META_INFO, metainfo);
        }

        /**
         * Set the logProfile to indicate which log profiles(summary, product, system) will consume this session's log messages.
         * 
         * param_name="logProfile" The product view(s) that need this session's log messages
         */
        public static void setLogProfile(String logProfile)
        {
            SetContextItem(LOG_PROFILE, logProfile);
            // The log profile is also mirrored into the log4net MDC so layouts can print it; an
            // empty or whitespace value clears it there.
            if (String.IsNullOrWhiteSpace(logProfile)) MDC.Remove(LOG_PROFILE);
            else MDC.Set(LOG_PROFILE, logProfile);
        }

        /**
         * Set the productview to indicate which product(s) need to receive this session's log messages.
         * 
         * param_name="productview" The product view(s) that need this session's log messages
         */
        public static void setProductView(String productView)
        {
            SetContextItem(PRODUCT_VIEW, productView);
        }

        /**
         * Sets the deprecatedAPI parameter
         *
         * param_name="deprecatedAPI" true when a deprecated API is accessed, false otherwise
         * @deprecated Use setEndpointStatus(Enums.EndpointStatus)
         */
        [Obsolete("Use setEndpointStatus(Enums.EndpointStatus)")]
        public static void setDeprecated(bool deprecated)
        {
            EndpointStatus endpointStatus = EndpointStatus.Undefined;
            if (deprecated) endpointStatus = EndpointStatus.Deprecated;
            // Passing false stores Undefined, not a separate "not deprecated" state.
            SetContextItem(ENDPOINT_STATUS, endpointStatus);
        }

        /**
         * Sets the endpointStatus parameter
         *
         * param_name="endpointstatus" the endpoint status for a service call
         */
        public static void setEndpointStatus(EndpointStatus endpointStatus)
        {
            SetContextItem(ENDPOINT_STATUS, endpointStatus);
        }

        /**
         * Sets the callStackHash parameter
         *
         * param_name="callStackHash" the hash of the call stack when the log was written
         */
        public static void setCallStackHash(String callStackHash)
        {
            SetContextItem(CALL_STACK_HASH, callStackHash);
        }

        /**
         * Set the cookies which are part of this transaction.
         *
         * param_name="cookies" The cookies
         */
        public static void setCookies(HttpCookieCollection cookies)
        {
            SetContextItem(COOKIES, cookies);
        }

        /**
         * Set the headers which are part of this transaction.
         *
         * param_name="headers" The headers
         */
        public static void setHeaders(NameValueCollection headers)
        {
            SetContextItem(HEADERS, headers);
        }

        /**
         * Set a header which is part of this transaction.
         *
         * param_name="name" Name of the header
         * param_name="value" Value of the header
         */
        public static void setHeader(String name, String value)
        {
            // getHeaders already creates and stores an empty collection, so the null branch below
            // does not run through this path. The lock keeps concurrent work of one request from
            // creating or changing the shared collection at the same time.
            lock (requestValuesLock)
            {
                NameValueCollection headers = getHeaders();
                if (headers == null)
                {
                    headers = new NameValueCollection();
                    setHeaders(headers);
                }
                // Add appends, so setting the same name twice keeps both values as a comma-joined
                // entry rather than replacing it.
                headers.Add(name, value);
            }
        }

        /**
        * Push the current transactionGUID and parentGUID onto the stack of RequestValues.
        */
        public static void push()
        {
            // The stack is created lazily and lives in the same per-request or per-thread store as
            // the values it saves. The lock keeps concurrent work of one request from creating or
            // changing the shared stack at the same time.
            lock (requestValuesLock)
            {
                Stack<RequestValuesStackItem> stack = (Stack<RequestValuesStackItem>)GetContextItem(STACK);
                if (stack == null)
                {
                    stack = new Stack<RequestValuesStackItem>();
                    SetContextItem(STACK, stack);
                }
                stack.Push(new RequestValuesStackItem(getTransactionGUID(), getParentGUID()));
            }
        }

        /**
         * Pop the top item off the stack of RequestValues, and restore it using RequestValues.setTransactionGUID()
         * and RequestValues.setParentGUID().
         */
        public static void pop()
        {
            lock (requestValuesLock)
            {
                Stack<RequestValuesStackItem> stack = (Stack<RequestValuesStackItem>)GetContextItem(STACK);
                // Popping an empty or absent stack leaves the current transaction and parent GUIDs
                // unchanged.
                if (stack != null && stack.Count != 0)
                {
                    RequestValuesStackItem stackItem = stack.Pop();
                    setTransactionGUID(stackItem.getTransactionGUID());
                    setParentGUID(stackItem.getParentGUID());
                }
            }
        }

        /**
         * Pop everything off the RequestValues stack, restoring the last item.
         */
        public static void flatten()
        {
            lock (requestValuesLock)
            {
                Stack<RequestValuesStackItem> stack = (Stack<RequestValuesStackItem>)GetContextItem(STACK);
                if (stack != null)
                {
                    // Each pop overwrites the GUIDs, so after the loop they hold the bottom item, the
                    // values saved by the first push.
                    while (stack.Count != 0)
                    {
                        RequestValuesStackItem stackItem = stack.Pop();
                        setTransactionGUID(stackItem.getTransactionGUID());
                        setParentGUID(stackItem.getParentGUID());
                    }
                }
            }
        }

        /**
         * Clear all of the request values.
         */
        public static void clearRequestValues()
        {
            setPageGUID(null);
            setRootGUID(null);
            setParentGUID(null);
            setSessionID(null);
            setTransactionGUID(null);
            setUserGUID(null);
            setProduct(null);
            setBusinessUnit(null);
            // false and Undefined are stored as values rather than removed, so after clearing
            // these keys still exist.
            setErrored(false);
            setAPI(null);
            setProductView(null);
            setMetaInfo(null);
            setCookies(null);
            setHeaders(null);
            // Goes through setLogProfile so the MDC entry is removed too.
            setLogProfile(null);
            setLogVerticalTransaction(false);
            // Dropping the stack discards any unbalanced push calls from earlier work.
            SetContextItem(STACK, null);
            setEndpointStatus(EndpointStatus.Undefined);
        }

        /**
         * Get the parentGUID, which is the GUID of the transaction that is parent to the current transaction.
         *
         * return return The parent's GUID
         */
        public static String getParentGUID()
        {
            return (String)GetContextItem(PARENT_GUID);
        }

        /**
         * Get the pageGUID, which is the globally unique identifier of the "page", or the top most entry into this
         * system, for this transaction.
         *
         * return return the pageGUID
         * @deprecated use getRootGuid()
         */
        [Obsolete("Use getRootGuid()")]
        public static String getPageGUID()
        {
            return (String)GetContextItem(PAGE_GUID);
        }

        /**
         * Get the pageGUID, which is the globally unique identifier of the "page", or the top most entry into this
         * system, for this transaction.
         * Some products may refer to this value as a rootGUID.
         *
         * return return the pageGUID
         */
        public static String getRootGUID()
        {
            return (String)GetContextItem(ROOT_GUID);
        }

        /**
         * Get the transactionGUID, which is the unique identifier of the current step in a "page".
         *
         * return return the transactionGUID
         */
        public static String getTransactionGUID()
        {
            return (String)GetContextItem(TRANSACTION_GUID);
        }

        /**
         * Get the sessionID, which is the identifier of the current session of a server-based process.
         *
         * return return the sessionID
         */
        public static String getSessionID()
        {
            return (String)GetContextItem(SESSION_ID);
        }

        /**
         * Get the userGUID, which identifies the current user of the system in text form.
         *
         * return return the userGUID
         */
        public static String getUserGUID()
        {
            return (String)GetContextItem(USER_GUID);
        }

        /**
         * Get the product, which identifies the product or system in cases where that is important.
         *
         * return return the product
         */
        public static String getProduct()
        {
            return (String)GetContextItem(PRODUCT);
        }

        /**
         * Get the businessUnit, which identifies the businessUnit, which can be a facet of a product in cases
         * where that is important.
         *
         * return return the businessUnit
         */
        public static String getBusinessUnit()
        {
            return (String)GetContextItem(BUSINESS_UNIT);
        }

        /**
         * Get the errored flag indicating if an error has occurred that may be important to logging later in this
         * same transaction instance.
         *
         * return return true if an error has occurred
         */
        public static bool getErrored()
        {
            String value = (String)GetContextItem(ERRORED);
            // An unset flag reads as false.
            return value != null ? bool.Parse(value) : false;
        }

        /**
         * Determines whether is logged for this session
         *
         * return true to log the Vertical Transaction
         */
        public static bool getLogVerticalTransaction()
        {
            String value = (String)GetContextItem(LOG_VERTICAL_TRANSACTION);
            return value != null ? bool.Parse(value) : false;
        }

        /**
         * Get the api which has been invoked
         *
         * return return the name of the API
         */
        public static String getAPI()
        {
            return (String)GetContextItem(API);
        }

        /**
         * Get product specific meta information that will be captured as part of the Vertical Transaction.
         *
         * return return the meta information
         */
        public static String getMetaInfo()
        {
            return (String)GetContextItem(META_INFO);
        }

        public static String getLogProfile()
        {
            return (String)GetContextItem(LOG_PROFILE);
        }

        public static String getProductView()
        {
            return (String)GetContextItem(PRODUCT_VIEW);
        }

        /**
         * Gets the endpoint status Deprecated.
         *
         * return return the endpoint status
         * @deprecated Use getEndpointStatus()
         */
        [Obsolete("Use getEndpointStatus()")]
        public static bool getDeprecated()
        {
            Object endpointStatus = GetContextItem(ENDPOINT_STATUS);
            // The type check guards the cast; anything other than an EndpointStatus reads as not
            // deprecated.
            if (endpointStatus != null && endpointStatus.GetType() == EndpointStatus.Undefined.GetType())
            {
                EndpointStatus endpointStatusObj = (EndpointStatus)endpointStatus;
                // Retired also counts as deprecated for this legacy boolean.
                if (endpointStatusObj == EndpointStatus.Deprecated  || endpointStatusObj == EndpointStatus.Retired)
                {
                    return true;
                }
            }
            return false;
        }

        /**
         * Gets the endpoint status.
         *
         * return return the endpoint status (default is undefined is not set)
         */
         public static EndpointStatus getEndpointStatus()
         {
            Object endpointStatus = GetContextItem(ENDPOINT_STATUS);
            if (endpointStatus != null && endpointStatus.GetType() == EndpointStatus.Undefined.GetType())
            {
                return (EndpointStatus)endpointStatus;
            }
            return EndpointStatus.Undefined;
         }

        /**
         * Gets the call stack hash.
         *
         * return return the call stack hash
         */
        public static String getCallStackHash()
        {
            return (String)GetContextItem(CALL_STACK_HASH);
        }

        /**
         * Get the cookies which are part of this transaction.
         *
         * return return the cookies
         */
        public static HttpCookieCollection getCookies()
        {
            // The getter stores an empty collection when none exists, so calling it creates the
            // entry as a side effect.
            HttpCookieCollection cookies = (HttpCookieCollection)GetContextItem(COOKIES);
            if (cookies == null)
            {
                cookies = new HttpCookieCollection();
                SetContextItem(COOKIES, cookies);
            }
            return cookies;
        }

        /**
         * Get the headers which are part of this transaction.
         *
         * return return the headers
         */
        public static NameValueCollection getHeaders()
        {
            NameValueCollection headers = (NameValueCollection)GetContextItem(HEADERS);
            if (headers == null)
            {
                headers = new NameValueCollection();
                SetContextItem(HEADERS, headers);
            }
            return headers;
        }

        /**
         * Get a header which is part of this transaction.
         *
         * param_name="name" Name of the header
         * return return the header value of null if not found
         */
        public static String getHeader(String name)
        {
            NameValueCollection headers = (NameValueCollection)GetContextItem(HEADERS);
            // Unlike getHeaders, this does not create an empty collection.
            return headers != null ? headers.Get(name) : null;
        }

        /**
         * Serialize the RequestValues to a JSON string.
         *
         * return return the JSON string
         */
        public static String serialize()
        {
            JObject jo = new JObject();
            addValue(jo, PAGE_GUID, getPageGUID());
            addValue(jo, ROOT_GUID, getRootGUID());
            addValue(jo, PARENT_GUID, getParentGUID());
            addValue(jo, SESSION_ID, getSessionID());
            addValue(jo, TRANSACTION_GUID, getTransactionGUID());
            addValue(jo, USER_GUID, getUserGUID());
            addValue(jo, PRODUCT, getProduct());
            addValue(jo, BUSINESS_UNIT, getBusinessUnit());
            addValue(jo, API, getAPI());
            addValue(jo, META_INFO, getMetaInfo());
            // Always present, since getEndpointStatus falls back to Undefined; deserialize relies
            // on this key.
            addValue(jo, ENDPOINT_STATUS, getEndpointStatus().ToString());
            addValue(jo, CALL_STACK_HASH, getCallStackHash());
            addValue(jo, LOG_PROFILE, getLogProfile());
            addValue(jo, PRODUCT_VIEW, getProductView());

            // Read directly instead of through getCookies so serializing does not add an empty
            // collection to the store.
            HttpCookieCollection cookies = (HttpCookieCollection)GetContextItem(COOKIES);
            if (cookies != null && cookies.Count > 0)
            {
                StringBuilder cookieNameList = new StringBuilder();
                String[] cookieNames = cookies.AllKeys;
                HashSet<String> cookieNameHash = new HashSet<String>();
                // Duplicate cookie names are written once, keeping the first occurrence's value.
                for (int i = 0; i < cookies.Count; i++)
                {
                    if (!cookieNameHash.Contains(cookies[i].Name))
                    {
                        // Each cookie becomes a property such as "cookie-NAME", and COOKIES lists
                        // the names so deserialize can find them. A name containing a comma would
                        // be split apart on the way back in.
                        addValue(jo, COOKIE + "-" + cookies[i].Name, cookies[i].Value);
                        cookieNameHash.Add(cookies[i].Name);
                        if (cookieNameList.Length > 0)
                        {
                            cookieNameList.Append(',');
                        }
                        cookieNameList.Append(cookies[i].Name);
                    }
                }
                addValue(jo, COOKIES, cookieNameList.ToString());
            }

            
            NameValueCollection headers = (NameValueCollection)GetContextItem(HEADERS);
            if (headers != null && headers.Count > 0)
            {
                StringBuilder headerNameList = new StringBuilder();
                String[] headerNames = headers.AllKeys;
                // A header with several values is written as the single comma-joined string that
                // Get returns.
                foreach (String headerName in headerNames)
                {
                    addValue(jo, HEADER + "-" + headerName, headers.Get(headerName));
                    if (headerNameList.Length > 0)
                    {
                        headerNameList.Append(',');
                    }
                    headerNameList.Append(headerName);
                }
                addValue(jo, HEADERS, headerNameList.ToString());
            }

            StringBuilder jsonStr = new StringBuilder();
            JsonTextWriter writer = new JsonTextWriter(new StringWriter(jsonStr));
            writer.Formatting = Formatting.None;
            jo.WriteTo(writer, null);
            return jsonStr.ToString();
        }

        /**
         * Adds a JSON property to an existing JSON object
         *
         * param_name="jsonObject" JSON object which will get the new property
         * param_name="name" name of the new property
         * param_name="value" value of the new property
         */
        private static void addValue(JObject jsonObject, String name, String value)
        {
            // Null values are left out of the JSON entirely, and deserialize reads a missing
            // property as null.
            if (value != null) jsonObject.Add(new JProperty(name, value));
        }

        /**
         * Deserialize a JSON string to RequestValues.  Takes a Serialized RequestValues string and recreates the
         * RequestValues instance of these values
         *
         * param_name="serializedRequestValues" The JSON string to deserialize
         */
        public static void deserialize(String serializedRequestValues)
        {
            // Every key is overwritten from the JSON, so a field missing from the input clears the
            // current value.
            JObject jo = JObject.Load(new JsonTextReader(new StringReader(serializedRequestValues)));
            setTransactionGUID(getPropertyValue(jo, TRANSACTION_GUID));
            // setRootGUID runs next and overwrites both page and root GUIDs, so the serialized
            // rootGUID wins if the two differ.
            setPageGUID(getPropertyValue(jo, PAGE_GUID));
            setRootGUID(getPropertyValue(jo, ROOT_GUID));
            setParentGUID(getPropertyValue(jo, PARENT_GUID));
            setSessionID(getPropertyValue(jo, SESSION_ID));
            setUserGUID(getPropertyValue(jo, USER_GUID));
            setProduct(getPropertyValue(jo, PRODUCT));
            setBusinessUnit(getPropertyValue(jo, BUSINESS_UNIT));
            setAPI(getPropertyValue(jo, API));
            setMetaInfo(getPropertyValue(jo, META_INFO));
            // Enum.Parse throws when the endpointStatus property is missing or unknown, leaving
            // the values set so far in place and the rest untouched.
            setEndpointStatus((EndpointStatus)Enum.Parse(typeof(EndpointStatus),getPropertyValue(jo, ENDPOINT_STATUS)));
            setCallStackHash(getPropertyValue(jo, CALL_STACK_HASH));
            setLogProfile(getPropertyValue(jo, LOG_PROFILE));
            setProductView(getPropertyValue(jo, PRODUCT_VIEW));

            String cookieNames = getPropertyValue(jo, COOKIES);
            HttpCookieCollection cc = new HttpCookieCollection();
            // Fresh cookie and header collections replace any existing ones, even when the JSON
            // lists none.
            SetContextItem(COOKIES, cc);
            if (cookieNames != null)
            {
                String[] cookieNameArray = cookieNames.Split(',');
                foreach (String cookieName in cookieNameArray)
                {
                    cc.Add(new HttpCookie(cookieName, getPropertyValue(jo, COOKIE + "-" + cookieName)));
                }
            }

            String headerNames = getPropertyValue(jo, HEADERS);
            NameValueCollection nvc = new NameValueCollection();
            SetContextItem(HEADERS, nvc);
            if (headerNames != null)
            {
                String[] headerNameArray = headerNames.Split(',');
                foreach (String headerName in headerNameArray)
                {
                    nvc.Add(headerName, getPropertyValue(jo, HEADER + "-" + headerName));
                }
            }
            // A restored context starts with no pushed transactions.
            SetContextItem(STACK, null);
        }

        /**
         * Get a JSON property from a JSON object
         *
         * param_name="jsonObject" The JSON object containing the property
         * param_name="propertyName" The name of the property
         * @return the value of the property
         */
        private static String getPropertyValue(JObject jsonObject, String propertyName)
        {
            if (jsonObject != null)
            {
                try
                {
                    JProperty jp = jsonObject.Property(propertyName);
                    if (jp != null)
                    {
                        String value = jp.Value.ToString();
                        // A string value's ToString is already its bare text, quotes included; only
                        // another token's text wrapped in quotes has the outer pair stripped.
                        if (jp.Value.Type != JTokenType.String && value.StartsWith("\"") && value.EndsWith("\""))
                        {
                            value = value.Substring(1, value.Length - 2);
                        }
                        return value;
                    }
                    return null;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else return null;
        }


        private static Object requestValuesLock = new Object();

        private class RequestValuesStackItem
        {

            private String transactionGUID;
            private String parentGUID;

            public RequestValuesStackItem(String transactionGUID, String parentGUID)
            {
                this.transactionGUID = transactionGUID;
                this.parentGUID = parentGUID;
            }

            public String getTransactionGUID()
            {
                return transactionGUID;
            }

            public String getParentGUID()
            {
                return parentGUID;
            }
        }

    }
}
