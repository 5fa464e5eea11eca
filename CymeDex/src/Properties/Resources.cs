/*
 * Each string property looks its value up through one lazily created ResourceManager at the moment
 * it is read, passing Culture. Setting Culture therefore changes the language of every later read.
 */
namespace CymeDex.Properties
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
        /// This is created on the first read of ResourceManager and kept for the life of the
        /// process.
        /// </summary>
        private static ResourceManager resourceMan;

        /// <summary>
        /// While this is null, the ResourceManager uses the current UI culture of the calling
        /// thread.
        /// </summary>
        private static CultureInfo resourceCulture;

        /// <summary>
        /// No instance is needed, since every member is static.
        /// </summary>
        internal Resources()
        {
        }

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    // The base name must match the resources embedded in this assembly. A wrong
                    // name shows only when a string is first read, as a
                    // MissingManifestResourceException.
                    resourceMan = new ResourceManager("CymeDex.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Set this before reading strings to force one language. A culture with no resources of
        /// its own falls back to the neutral Resources.resx strings.
        /// </summary>
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Each lookup returns null when the key is absent from the resources of every culture
        /// tried.
        /// </summary>
        internal static string ApplicationName => ResourceManager.GetString("ApplicationName", resourceCulture);

        internal static string Cancel => ResourceManager.GetString("Cancel", resourceCulture);

        internal static string CertFileValidationMessage => ResourceManager.GetString("CertFileValidationMessage", resourceCulture);

        internal static string CertPathValidationMessage => ResourceManager.GetString("CertPathValidationMessage", resourceCulture);

        internal static string CertificatePassword => ResourceManager.GetString("CertificatePassword", resourceCulture);

        internal static string CertificatePasswordFirst => ResourceManager.GetString("CertificatePasswordFirst", resourceCulture);

        internal static string CompleteAllFields => ResourceManager.GetString("CompleteAllFields", resourceCulture);

        internal static string ConfirmCertificatePassword => ResourceManager.GetString("ConfirmCertificatePassword", resourceCulture);

        internal static string ConfirmPasswordValidation => ResourceManager.GetString("ConfirmPasswordValidation", resourceCulture);

        internal static string ConfirmPasswordValidationMessage => ResourceManager.GetString("ConfirmPasswordValidationMessage", resourceCulture);

        internal static string CreateSeassionException => ResourceManager.GetString("CreateSeassionException", resourceCulture);

        internal static string EncodeCertificateSelectMessage => ResourceManager.GetString("EncodeCertificateSelectMessage", resourceCulture);

        internal static string ForgotPassword => ResourceManager.GetString("ForgotPassword", resourceCulture);

        internal static string InvalidUsernamePassword => ResourceManager.GetString("InvalidUsernamePassword", resourceCulture);

        internal static string LoadCertificate => ResourceManager.GetString("LoadCertificate", resourceCulture);

        internal static string Loading => ResourceManager.GetString("Loading", resourceCulture);

        internal static string NewPassword => ResourceManager.GetString("NewPassword", resourceCulture);

        internal static string Password => ResourceManager.GetString("Password", resourceCulture);

        internal static string PasswordValidationMessage => ResourceManager.GetString("PasswordValidationMessage", resourceCulture);

        internal static string SignIn => ResourceManager.GetString("SignIn", resourceCulture);

        internal static string SignInWithEmail => ResourceManager.GetString("SignInWithEmail", resourceCulture);

        /// <summary>
        /// CertSchemaControl reads this for its Submit button, as it reads Cancel for its Cancel
        /// button.
        /// </summary>
        internal static string Submit => ResourceManager.GetString("Submit", resourceCulture);

        internal static string Username => ResourceManager.GetString("Username", resourceCulture);
    }
}
