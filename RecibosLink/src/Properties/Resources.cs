/*
 * Maps each key of the embedded RecibosLink.Properties.Resources table to a static string
 * property. Every property reads through the one lazily created ResourceManager and the shared
 * culture field, so setting Culture once changes the language of every later read. While Culture
 * stays null, ResourceManager uses the calling thread's CurrentUICulture. Nothing is cached per
 * property: each read is a fresh lookup, and a key missing from the table yields null rather than
 * an exception.
 */
namespace RecibosLink.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the strings of Resources.resx, in the shape the resource
    /// generator writes.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Created on first use by the ResourceManager getter, and every property depends on it.
        /// </summary>
        private static ResourceManager resourceMan;

        /// <summary>
        /// Null until Culture is set. It is passed as-is to every GetString call, where null means
        /// the current UI culture of the calling thread.
        /// </summary>
        private static CultureInfo resourceCulture;

        /// <summary>
        /// All members are static, so an instance holds no state of its own.
        /// </summary>
        internal Resources()
        {
        }

        internal static ResourceManager ResourceManager
        {
            get
            {
                // This check makes creation lazy: the manager is built on the first string read
                // rather than at type load, and is reused afterwards.
                if (ReferenceEquals(resourceMan, null))
                {
                    // The base name must equal the manifest name of the compiled resx in this
                    // assembly. If it differs, lookups throw MissingManifestResourceException
                    // instead of returning text.
                    resourceMan = new ResourceManager("RecibosLink.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Because the field is static, the value applies to every property of this class and to
        /// every thread at once. Assign it before reading the strings to get a language other than
        /// the UI culture.
        /// </summary>
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Each property passes its key as a string literal. Renaming the property alone changes
        /// nothing, but changing the literal needs a matching resx entry, or the property returns
        /// null.
        /// </summary>
        internal static string ApplicationName => ResourceManager.GetString("ApplicationName", resourceCulture);

        internal static string CertificateExpired => ResourceManager.GetString("CertificateExpired", resourceCulture);

        internal static string CertificatePasswordException => ResourceManager.GetString("CertificatePasswordException", resourceCulture);

        internal static string CertificatePersonalTokenException => ResourceManager.GetString("CertificatePersonalTokenException", resourceCulture);

        internal static string CertificateStatus => ResourceManager.GetString("CertificateStatus", resourceCulture);

        internal static string ContactInfoLabel => ResourceManager.GetString("ContactInfoLabel", resourceCulture);

        internal static string DateLabel => ResourceManager.GetString("DateLabel", resourceCulture);

        /// <summary>
        /// The key is read exactly as written here, so it must stay identical to its resx entry for
        /// the lookup to find it.
        /// </summary>
        internal static string DigitalSignerLable => ResourceManager.GetString("DigitalSignerLable", resourceCulture);

        internal static string DownloadingDocException => ResourceManager.GetString("DownloadingDocException", resourceCulture);

        internal static string EncodeCertificateAtributesError => ResourceManager.GetString("EncodeCertificateAtributesError", resourceCulture);

        internal static string EncodeCertificateSaveMessage => ResourceManager.GetString("EncodeCertificateSaveMessage", resourceCulture);

        internal static string EncodeCertificateSaveMessageTitle => ResourceManager.GetString("EncodeCertificateSaveMessageTitle", resourceCulture);

        internal static string EncodeCertificateUploadError => ResourceManager.GetString("EncodeCertificateUploadError", resourceCulture);

        internal static string EncodeCompanyError => ResourceManager.GetString("EncodeCompanyError", resourceCulture);

        internal static string EncodeInformationExchangeSaveTitle => ResourceManager.GetString("EncodeInformationExchangeSaveTitle", resourceCulture);

        internal static string EncodeMessageForPFX => ResourceManager.GetString("EncodeMessageForPFX", resourceCulture);

        internal static string EncodeNoSpecificError => ResourceManager.GetString("EncodeNoSpecificError", resourceCulture);

        internal static string EncodePersonalizedErrors => ResourceManager.GetString("EncodePersonalizedErrors", resourceCulture);

        internal static string EncodeRequestError => ResourceManager.GetString("EncodeRequestError", resourceCulture);

        internal static string EncodeRequestNotFound => ResourceManager.GetString("EncodeRequestNotFound", resourceCulture);

        internal static string EncodeSubscriptorError => ResourceManager.GetString("EncodeSubscriptorError", resourceCulture);

        internal static string ErrorAgree => ResourceManager.GetString("ErrorAgree", resourceCulture);

        internal static string Exit => ResourceManager.GetString("Exit", resourceCulture);

        /// <summary>
        /// Like every property here, the value is whatever the table holds for the active culture,
        /// with the neutral resources used when that culture has no entry.
        /// </summary>
        internal static string GenerateCertificateFailedUserMismatch => ResourceManager.GetString("GenerateCertificateFailedUserMismatch", resourceCulture);

        internal static string Help => ResourceManager.GetString("Help", resourceCulture);

        internal static string LoadingEmployeeException => ResourceManager.GetString("LoadingEmployeeException", resourceCulture);

        internal static string Loading => ResourceManager.GetString("Loading", resourceCulture);

        internal static string Logout => ResourceManager.GetString("Logout", resourceCulture);

        internal static string NoPermission => ResourceManager.GetString("NoPermission", resourceCulture);

        internal static string OpenLocally => ResourceManager.GetString("OpenLocally", resourceCulture);

        internal static string OpenLocallyPermissionDenied => ResourceManager.GetString("OpenLocallyPermissionDenied", resourceCulture);

        internal static string ReasonLabel => ResourceManager.GetString("ReasonLabel", resourceCulture);

        internal static string RequestCertificateFailedUserMismatch => ResourceManager.GetString("RequestCertificateFailedUserMismatch", resourceCulture);

        internal static string SignFailedCompanyMismatch => ResourceManager.GetString("SignFailedCompanyMismatch", resourceCulture);

        internal static string SignFailedDocumentMismatch => ResourceManager.GetString("SignFailedDocumentMismatch", resourceCulture);

        internal static string SignFailedFolderMismatch => ResourceManager.GetString("SignFailedFolderMismatch", resourceCulture);

        internal static string SignFailedUserMismatch => ResourceManager.GetString("SignFailedUserMismatch", resourceCulture);

        internal static string SignListFailedOperationId => ResourceManager.GetString("SignListFailedOperationId", resourceCulture);

        internal static string UploadCertificateMessageAgreement => ResourceManager.GetString("UploadCertificateMessageAgreement", resourceCulture);

        internal static string UploadingDocException => ResourceManager.GetString("UploadingDocException", resourceCulture);
    }
}
