namespace MelvaBex.Bcl.Core.Models
{
    using System;

    public sealed class UserInformationModel
    {
        // NOTE: for Moxy V2, this object will be created via the Auth Service. For Moxy V3, however,
        //		 this object may be created from the result of the Uds Session APIs.

        public UserInformationModel()
        {
            // Construct a blank instance to create deserialization class.
        }

        /// <summary>
        /// melvaBexSessionModel is dereferenced and must not be null. Null bindings, or bindings
        /// without ApplicationConfiguration, leave CompanyId and ContactId null.
        /// </summary>
        public UserInformationModel(MelvaBexSessionModel melvaBexSessionModel, MelvaBexSessionBindingsModel melvaBexSessionBindingsModel) : this()
        {
            UdsSessionId = melvaBexSessionModel.SessionId;
            UserId = melvaBexSessionModel.PrismGuid;
            UdsLongToken = melvaBexSessionModel.LongToken;
            UdsSessionBindings = melvaBexSessionBindingsModel;

            // Direct property assignments for Company Id and Contact Id
            if (UdsSessionBindings != null && UdsSessionBindings.ApplicationConfiguration != null)
            {
                Func<string, string> getValue = key =>
                {
                    // A missing key yields null instead of throwing KeyNotFoundException.
                    if (!UdsSessionBindings.ApplicationConfiguration.TryGetValue(key, out var value))
                    {
                        return null;
                    }
                    return value;
                };
                CompanyId = getValue("CompanyId");
                ContactId = getValue("ContactId");
            }
        }

        /// <summary>
        /// With private setters, only this class assigns these values.
        /// </summary>
        public string UserId { get; private set; }

        public string UdsSessionId { get; private set; }

        public string UdsLongToken { get; private set; }

        public MelvaBexSessionBindingsModel UdsSessionBindings { get; private set; }

        public string CompanyId { get; private set; }

        public string ContactId { get; private set; }
    }
}
