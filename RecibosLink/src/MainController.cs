/*
 * Drives a desktop signing client by connecting an IMainView to an IMainModel and running one
 * workflow for each protocol argument. An argument may start with "samba:" and then holds an
 * action prefix followed by Base64 JSON. ProcessArguments turns it into one of five request DTOs
 * and sets the company on AuthorizationSingleton. HandleProtocolFiring checks the session token
 * and, until a login confirms the Samba grants, queues the chosen flow in the model's
 * PostponedActions. Each flow (sign a document, a document list or a file, or request or generate
 * a certificate) stores its prefix in currentProcess, so a later password or schema event from the
 * view resumes the right step. Successful signing flows and schema submissions end in
 * LogOutAndMinimize.
 */
using CymeDex;
using CymeDex.SecurityServices;
using CymeDex.SecurityServices.DTOs;
using Encode;
using Encode.PayslipsAPI.Enumerations;
using Encode.PayslipsAPI;
using Encode.PKCS;
using Encode.Utilities;
using Encode.XmlRequestEntities;
using MelvaBex.SambaClientInterface.PKCS;
using Newtonsoft.Json;
using Org.BouncyCastle.Security.Certificates;
using RecibosLink.Enums;
using RecibosLink.Exceptions;
using RecibosLink.HelperClasses;
using RecibosLink.Interfaces;
using RecibosLink.Models;
using RecibosLink.Properties;
using Spire.License;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;

namespace RecibosLink
{
    /// <summary>
    /// The view event handlers and the async flows read and write the same instance fields without
    /// locks. Awaits started on the view's thread resume there, and the authorization handler is
    /// marshalled to it, so these steps interleave only at awaits.
    /// </summary>
    public class MainController
    {
        /// <summary>
        /// Raises the login, submit, cancel, logout, help and exit events handled here, and shows
        /// the dialog or state each flow ends in.
        /// </summary>
        private IMainView _view;
        /// <summary>
        /// Holds the session, the employee or company data, the certificate status and the current
        /// document ids that the steps of one flow pass to each other.
        /// </summary>
        private IMainModel _model;

        /// <summary>
        /// Keys into SessionBindings.FeatureResourcePermissions.FeatureResourcePermissionsMap: the
        /// outer key is Samba, then a resource name whose value must equal Granted for the
        /// permission to count.
        /// </summary>
        private const string Samba = "SaMBa";
        private const string PayslipsSignature = "PayslipsSignature";
        private const string Employee = "Employee";
        private const string Employer = "Employer";
        private const string Granted = "Granted";

        /// <summary>
        /// Optional handler prefix, removed before the action prefix is looked for.
        /// </summary>
        private const string SambaHandler = "samba:";
        /// <summary>
        /// Action prefixes. Each one is matched by Contains in ProcessArguments, and the same value
        /// is stored in currentProcess while its flow waits for the view. "sign-list:" and
        /// "signfile:" do not contain "sign:", because that match needs the colon right after
        /// "sign".
        /// </summary>
        private const string SignDocumentPrefix = "sign:";
        private const string SignListDocumentPrefix = "sign-list:";
        private const string GenerateCertificatePrefix = "generate:";
        private const string RequestCertificatePrefix = "request:";
        private const string SignFilePrefix = "signfile:";
        /// <summary>
        /// Provider name passed both to the PKCS#10 request generator and into the subscriber data
        /// sent with the subscription.
        /// </summary>
        private const string CryptographicProvider = "Microsoft Enhanced Cryptographic Provider v1.0";

        /// <summary>
        /// Passed unchanged to PKCS10Generator.GenerateRequest.
        /// </summary>
        private const string certificateRequestConfigString = "1101111000011";
        /// <summary>
        /// Suffix of the registry value that holds the certificate request id. The full name is the
        /// user id followed by this text, so user "u42" gives "u42requestid".
        /// </summary>
        private const string requestIdRegistryName = "requestid";
        /// <summary>
        /// Key size in bits for the key pair generated for each certificate request.
        /// </summary>
        private const int keyPairLenght = 2048;
        private const string KeyName = "tyrosine";
        private const string saltKey = "SALT_PLACEHOLDER";
        /// <summary>
        /// Organization id sent in the subscription and passed to the repository's upload and
        /// certificate download calls.
        /// </summary>
        private const string EncodeCompanyID = "EMP";
        /// <summary>
        /// When a certificate status has this schema id, the sign flows skip the password view and
        /// sign at once.
        /// </summary>
        private const int DirectSignCertificateSchemaId = (int)CertificateSchemaType.Token;

        /// <summary>
        /// Holds one of the action prefixes, set when a flow starts. handlePostCertPassDisplay and
        /// the PostCertPass methods branch on it once the view returns a password.
        /// </summary>
        private string currentProcess;
        /// <summary>
        /// Request parsed from the last protocol argument. HandleProtocolFiring clears all five
        /// before parsing, so at most one is set, and that one decides which flow starts.
        /// </summary>
        private SignDocumentRequestDto SignDocumentRequestDto { get; set; }
        private SignListDocumentRequestDto SignListDocumentRequestDto { get; set; }
        private GenerateCertificateRequestDto GenerateCertificateRequestDto { get; set; }
        private RequestCertificateRequestDto RequestCertificateRequestDto { get; set; }
        private SignFileRequestDto SignFileRequestDto { get; set; }
        /// <summary>
        /// Set by the host window. While MinimizeApp is null, LogOutAndMinimize does nothing at
        /// all, not even deleting the token.
        /// </summary>
        public Action MinimizeApp { get; set; }
        public Action MaximizeApp { get; set; }

        /// <summary>
        /// Taken from the request payload, or from the loaded employee for sign-file requests. It
        /// is copied into AuthorizationSingleton and into the certificate status built for
        /// employers.
        /// </summary>
        private string CompanyId { get; set; }
        
        /// <summary>
        /// GenerateProcess sets both fields; GenerateCertificateEncode reads them after the
        /// password is entered. certificate is the parsed certificate, and cer holds the raw bytes
        /// later saved as the .cer file.
        /// </summary>
        private X509Certificate certificate;
        private byte[] cer;

        /// <summary>
        /// The authorization change handler is invoked through the view's dispatcher, so it runs on
        /// the view's thread whichever thread raised Changed.
        /// </summary>
        public MainController(IMainView view, IMainModel model)
        {
            _view = view;
            _model = model;
            _view.SetDataContext(_model);

            InitializeViewEvents();
            AuthorizationSingleton.Instance.Changed += (sender, args) =>
            {
                _view.ThreadDispatcher.Invoke(HandleAuthorizationChange);
            };

            Spire.License.LicenseProvider.SetLicenseKey("SPIRE_LICENSE_KEY_PLACEHOLDER");
        }

        /// <summary>
        /// An invalid token shows the login without asking for local access. A valid token
        /// re-checks the grants and reloads the user's data.
        /// </summary>
        private async void HandleAuthorizationChange()
        {
            if (!await AuthorizationSingleton.Instance.IsTokenValid())
            {
                DisplayLogin();
                return;
            }
            handlePostLoginDisplay();
        }

        /// <summary>
        /// With forceShow the method also calls _view.OpenAccess and discards the result. This is
        /// used for a new run and when an action has to wait for login.
        /// </summary>
        private void DisplayLogin(bool forceShow = false)
        {
            _view.ForceLoginDisplay();
            if (forceShow)
                _view.OpenAccess();
        }

        /// <summary>
        /// Startup entry point. The stored token is deleted before the token check at the end.
        /// ProcessArguments only has a lasting effect on CompanyId and the authorization company,
        /// because the DTOs it fills are cleared right after; no signing or certificate flow starts
        /// here, only from HandleProtocolFiring.
        /// </summary>
        public async void Run(string arguments)
        {
            AuthorizationSingleton.Instance.DeleteToken();
            ProcessArguments(arguments);
            SignDocumentRequestDto = null;
            SignListDocumentRequestDto = null;
            GenerateCertificateRequestDto = null;
            RequestCertificateRequestDto = null;
            SignFileRequestDto = null;
            if (await AuthorizationSingleton.Instance.IsTokenValid())
                handlePostLoginDisplay();
            else
                DisplayLogin(true);
        }

        /// <summary>
        /// Parses one protocol argument into a request DTO and sets CompanyId. An empty string
        /// returns at once and changes nothing.
        /// </summary>
        private void ProcessArguments(string arguments)
        {
            if (arguments == string.Empty)
                return;

            // Only the first "samba:" is removed, so "samba:sign:eyJ..." becomes "sign:eyJ...".
            // Text without it is used as it is.
            var indexOfSambaHandlerPrefix = arguments.IndexOf(SambaHandler, StringComparison.Ordinal);
            var s = indexOfSambaHandlerPrefix != -1? arguments.Remove(indexOfSambaHandlerPrefix, SambaHandler.Length) : arguments;

            // The first prefix found wins, in the order sign, generate, request, sign-list,
            // signfile. Text with none of them leaves every DTO unset, and CompanyId keeps any
            // earlier value for the check below.
            if (s.Contains(SignDocumentPrefix))
            {
                SignDocumentRequestDto = ToSignDocumentRequest(s);
                CompanyId = SignDocumentRequestDto.CompanyId;
            }
            else if (s.Contains(GenerateCertificatePrefix))
            {
                GenerateCertificateRequestDto = ToGenerateCertificateRequest(s);
                CompanyId = GenerateCertificateRequestDto.CompanyId;
            }
            else if (s.Contains(RequestCertificatePrefix))
            {
                RequestCertificateRequestDto = ToRequestCertificateRequest(s);
                CompanyId = RequestCertificateRequestDto.CompanyId;
            }
            else if(s.Contains(SignListDocumentPrefix))
            {
                SignListDocumentRequestDto = ToSignListDocumentRequest(s);
                CompanyId = SignListDocumentRequestDto.CompanyId;
            }
            else if(s.Contains(SignFilePrefix))
            {
                // A sign-file payload supplies no company here; the company of the already loaded
                // employee is used. Without one the method returns early, so no company error is
                // shown and AuthorizationSingleton keeps its old company.
                SignFileRequestDto = ToSignFileRequest(s);

                if (!string.IsNullOrEmpty(_model.Employee?.CompanyId))
                {
                    CompanyId = _model.Employee?.CompanyId;
                    AuthorizationSingleton.Instance.CompanyId = CompanyId;
                }
                else
                    return;
            }

            // A blank company shows the company mismatch error but does not stop the caller.
            // HandleProtocolFiring still goes on to the token check.
            if(!string.IsNullOrWhiteSpace(CompanyId))
                AuthorizationSingleton.Instance.CompanyId = CompanyId;
            else
                displayError(Resources.SignFailedCompanyMismatch);
        }

        /// <summary>
        /// Called once, from the constructor, so each handler is attached one time.
        /// </summary>
        private void InitializeViewEvents()
        {
            _view.OnSuccessfulLogin += OnSuccessfulLogin;
            _view.OnSuccessfulSubmit += OnSuccessfulSubmit;
            _view.OnSuccessfulSchemaSubmit += OnSuccessfulSubmitSchema;
            _view.OnCancel += OnCancel;
            _view.LogoutClicked += View_LogoutClicked;
            _view.HelpClicked += View_HelpClicked;
            _view.ExitButtonClicked += View_ExitClicked;
        }

        /// <summary>
        /// With a valid token, the current user's details are refreshed and the action runs at
        /// once. Otherwise the action is queued in PostponedActions and the login is forced;
        /// PostLoginSuccessful runs the queue and clears it after the next successful login. A null
        /// action only performs the check.
        /// </summary>
        private async void CheckAuthToken(Action a = null)
        {
            if (await AuthorizationSingleton.Instance.IsTokenValid())
            {
                changeMetadataFiles(AuthorizationSingleton.Instance.UserId);
                a?.Invoke();
            }
            else
            {
                if (a != null)
                    _model.PostponedActions.Add(a);

                DisplayLogin(true);
            }
        }

        /// <summary>
        /// Shows the message of any exception thrown while the grants are checked and the display
        /// is switched.
        /// </summary>
        private void OnSuccessfulLogin(string userId)
        {
            try
            {
                handlePostLoginDisplay();
            }
            catch (Exception ex)
            {
                displayError(ex.Message);
            }
        }

        private void handlePostLoginDisplay()
        {
            changeMetadataFiles(AuthorizationSingleton.Instance.UserId);

            // Bindings are read on every call. They are stored in the model only when the user
            // passes the grant check below.
            var sessionBindings = SecurityEndpoints.GetSessionBindings();
            // An employer flag of an earlier session is cleared, because IsEmployer below is
            // reached only when the Employee grant is absent.
            _model.IsEmployerUser = false;
            // The user is allowed only if the Samba map grants PayslipsSignature and also grants
            // Employee or passes IsEmployer. The && chain short-circuits, so IsEmployer runs only
            // when the Employee grant is missing and the Samba key is already known to exist.
            if (sessionBindings.FeatureResourcePermissions.FeatureResourcePermissionsMap.ContainsKey(Samba)
                && sessionBindings.FeatureResourcePermissions.FeatureResourcePermissionsMap[Samba]
                    .ContainsKey(PayslipsSignature)
                && sessionBindings.FeatureResourcePermissions.FeatureResourcePermissionsMap[Samba][PayslipsSignature] ==
                Granted
                && ((sessionBindings.FeatureResourcePermissions.FeatureResourcePermissionsMap[Samba]
                         .ContainsKey(Employee)
                     && sessionBindings.FeatureResourcePermissions.FeatureResourcePermissionsMap[Samba][Employee] ==
                     Granted) || IsEmployer(sessionBindings)))
            {
                _model.SessionBindings = sessionBindings;

                var userType = _model.IsStaffUser ? "staff" : "client";

                // The configured language, "en-us" by default, is lowered, split at the hyphen and
                // swapped for the help path: "en-us" gives "us-en", and "es-AR" gives "ar-es".
                var locale = (ConfigurationManager.AppSettings["Language"] ?? "en-us").ToLower().Split('-');
                var newLocale = string.Format("{0}-{1}", locale[1], locale[0]);

                // For a non-staff user with the default language this gives
                // {Domain}/ua/smb/us-en/client/core/browse-subjects-staff.htm.
                _model.OpenHelpUri =
                    new Uri($"{AuthorizationSingleton.Instance.Domain}/ua/smb/{newLocale}/{userType}/core/browse-subjects-staff.htm");

                handleSuccessfulLogin();
            }
            else
            {
                // Without the grants, the help link is removed and the view shows its
                // no-permission state; no employee data is loaded.
                _model.OpenHelpUri = null;
                handleNotPermitted();
            }
        }


        /// <summary>
        /// Acts only when the signed-in user differs from the one in the model. Actions queued for
        /// a previous user are dropped. Actions queued before the first login, while UserId was
        /// still blank, are kept, so they run once that login succeeds.
        /// </summary>
        private void changeMetadataFiles(string currentUserId)
        {
            if (currentUserId == _model.UserId)
                return;

            var userChanged = !string.IsNullOrWhiteSpace(_model.UserId);
            if (userChanged) 
                _model.PostponedActions.Clear();
                
            _model.UserId = currentUserId;
            // The username comes from the login data stored in the registry, not from the token.
            _model.Username = CymeDex.DMS.Login.LoginModel.CreateFromRegistry().Username;
        }

        /// <summary>
        /// Shows the login without the local-access prompt, unlike a forced display.
        /// </summary>
        private void View_LogoutClicked()
        {
            AuthorizationSingleton.Instance.DeleteToken();
            DisplayLogin();
        }

        private void View_HelpClicked()
        {
            _model.OpenHelp();
        }

        private void View_ExitClicked() => Application.Current.Shutdown();
      
        private void displayError(string message) => Utils.ShowMessage(message, MessageBoxButton.OK, MessageBoxImage.Error);

        /// <summary>
        /// The token is copied into the model before PostLoginSuccessful loads data with it.
        /// </summary>
        private void handleSuccessfulLogin()
        {
            _view.SuccessfulLoginResponse();
            _model.Token = AuthorizationSingleton.Instance.AuthorizationToken;
            PostLoginSuccessful();
        }

        /// <summary>
        /// Loads the data for the signed-in role, shows it, then runs the actions queued while the
        /// user was logged out. Employers get company settings and the company certificate;
        /// employees get their own record and certificate status. Any failure shows the employee
        /// loading error and forces the login again, and the queued actions then stay queued.
        /// </summary>
        private async void PostLoginSuccessful()
        {
            try
            {
                if (_model.IsEmployerUser)
                {
                    // SetEmployee runs on a worker thread, while the company certificate download
                    // that follows runs on the calling thread.
                    await Task.Run(() => { _model.SetEmployee();});
                    await _model.SetEmployerSettings();
                    _model.DownloadCertificateCompany();

                    // A company with no certificate bytes and schema id 0 is shown as PENDING.
                    // Only the status code changes; the other fields stay as downloaded.
                    if (_model.CertificateRequestStatusCompany.Certificate == null || _model.CertificateRequestStatusCompany.Certificate.Length == 0)
                        if (_model.CertificateRequestStatusCompany.CertificateSchema.Id == 0)
                            _model.CertificateRequestStatusCompany.CertificateStatus.Code = "PENDING";

                    _view.SetEmployer(_model.EmployerSettings);
                    _view.SetCertificateStatusCompany(_model.CertificateRequestStatusCompany);
                }
                else
                {
                    await Task.Run(() => { _model.SetEmployee(); });
                    await Task.Run(() => { _model.DownloadCertificate(); });

                    _view.SetEmployee(_model.Employee);
                    _view.SetCertificateStatus(_model.CertificateRequestStatus);
                }
                // The queued actions are async lambdas from HandleProtocolFiring, so each Invoke
                // returns at the lambda's first await, and the queue is cleared before those flows
                // finish.
                _model.PostponedActions.ForEach(a => a.Invoke());
                _model.PostponedActions.Clear();
            }
            catch (Exception)
            {
                displayError(Resources.LoadingEmployeeException);
                DisplayLogin(true);
            }
        }

        /// <summary>
        /// Resumes the waiting flow with the password the user entered.
        /// </summary>
        private void OnSuccessfulSubmit(string CertPass)
        {
            try
            {
                handlePostCertPassDisplay(CertPass);
            }
            catch (Exception ex)
            {
                displayError(ex.Message);
            }
        }

        /// <summary>
        /// Resumes the certificate request flow with the schema the user picked.
        /// </summary>
        private void OnSuccessfulSubmitSchema(string CertSchema)
        {
            try
            {
                handlePostCertSchemaDisplay(CertSchema);
            }
            catch (Exception ex)
            {
                displayError(ex.Message);
            }
        }

        /// <summary>
        /// Cancelling the password view deletes the downloaded document, then logs out and
        /// minimizes.
        /// </summary>
        private void OnCancel(string CertPass)
        {
            try
            {
                handleCancelCertPassDisplay();
            }
            catch (Exception ex)
            {
                displayError(ex.Message);
            }
        }

        private void handleCancelCertPassDisplay()
        {
            _view.CancelResponse();
            _model.DeleteDocument();
            LogOutAndMinimize();
        }

        private async void handlePostCertPassDisplay(string CertPass)
        {
            _view.SuccessfulSubmitResponse();
            // Kept in the model, where the sign steps and GenerateCertificateEncode read it.
            _model.certificatePassword = CertPass;
            // Employers are routed by single document versus list. Employees are routed by
            // sign-file versus the switch in PostCertPassProces. Each flow runs on this (UI)
            // thread, because it shows message boxes and dialogs and updates the view.
            if (_model.IsEmployerUser)
                if (currentProcess == SignListDocumentPrefix)
                    await PostCertPassProcesListEmployerAsync();
                else
                    await PostCertPassProcesEmployerAsync();
            else
                if(currentProcess == SignFilePrefix)
                    await PostCertPassFileProcessEmployeeAsync();
                else
                    PostCertPassProces();
        }

        /// <summary>
        /// The schema text is stored in the model and also passed on, where it is compared with the
        /// WebService number.
        /// </summary>
        private void handlePostCertSchemaDisplay(string CertSchema)
        {
            _view.SuccessfulSubmitSchemaResponse();
            _model.certificateSchema = CertSchema;

            PostCertSchemaProcess(CertSchema);
        }

        /// <summary>
        /// Employee step that runs after a password is given, or at once for a direct-sign
        /// certificate. It acts only on the sign and generate prefixes; any other value of
        /// currentProcess does nothing.
        /// </summary>
        private async void PostCertPassProces()
        {
            switch (currentProcess)
            {
                case SignDocumentPrefix:
                    // Signing errors are sorted by type. An expired certificate or a personal
                    // token problem ends the sign process with a message. Any other failure is
                    // treated as a wrong password and reopens the password view for another try.
                    try
                    {
                        _model.SignDocument();
                    }
                    catch (CertificateExpiredException)
                    {
                        displayError(Resources.CertificateExpired);
                        _view.SuccessfulSignProcess();
                        return;
                    }
                    catch (PersonalTokenException)
                    {
                        displayError(Resources.CertificatePersonalTokenException);
                        _view.SuccessfulSignProcess();
                        return;
                    }
                    catch (Exception)
                    {
                        displayError(Resources.CertificatePasswordException);
                        _view.showCertificatePasswordView();
                        return;
                    }
                    
                    // Set to 1 when any of the three upload steps throws, so the fallback runs
                    // outside the catch block.
                    var uploadDocFailed = 0;

                    // The comment, the signed document and the email are sent in this order. The
                    // session closes and the window minimizes only when all three succeed.
                    try
                    {
                        await _model.UploadDocumentComment();
                        await _model.UploadDocument();
                        await _model.SendEmailNotification();
                        _view.SuccessfulSignProcess();
                        LogOutAndMinimize();
                    }
                    catch(Exception)
                    {
                        uploadDocFailed = 1;
                    }

                    // After an upload failure the unsigned document is uploaded instead. The sign
                    // process is marked done even if that upload fails too.
                    if(uploadDocFailed == 1)
                    {
                        displayError(Resources.UploadingDocException);                        
                        try
                        {
                            await UploadUnsignDocument();
                        }
                        catch (Exception)
                        {
                            // The upload error is shown above; a failed unsigned upload adds none.
                        }
                        _view.SuccessfulSignProcess();
                    }                    
                    break;
                // Once the password for a generated certificate is entered, the PKCS#12 is built,
                // offered for upload and saved.
                case GenerateCertificatePrefix:
                    GenerateCertificateEncode();
                    break;
            }
        }

        /// <summary>
        /// Handles the schema chosen in the schema view. The WebService schema starts the
        /// certificate request at once; any other schema only refreshes and shows the current
        /// certificate status. Either way the session is closed ten seconds later.
        /// </summary>
        private async void PostCertSchemaProcess(string schema)
        {
            // ToString("D") gives the enum's number as decimal text, so the view must return the
            // schema number, not its name.
            if (schema == CertificateSchemaType.WebService.ToString("D"))
                await RequestProcessEncode();
            else
            {
                if (_model.IsEmployerUser)
                {
                    // Employers have no personal certificate status, so the company status is
                    // copied into one. Expired is true when the expiration date lies before the
                    // local time now.
                    _model.DownloadCertificateCompany();

                    _model.CertificateRequestStatus = new CertificateRequestStatusV1Dto
                    {
                        Certificate = _model.CertificateRequestStatusCompany.Certificate,
                        CertificateSchema = _model.CertificateRequestStatusCompany.CertificateSchema,
                        CertificateStatus = _model.CertificateRequestStatusCompany.CertificateStatus,
                        DateOfExpiration = _model.CertificateRequestStatusCompany.ExpirationDate,
                        Expired = _model.CertificateRequestStatusCompany.ExpirationDate < DateTime.Now,
                        CompanyId = CompanyId
                    };
                }
                else
                {
                    // The employee status is downloaded again on a worker thread before it is
                    // shown.
                    await Task.Run(() => { _model.DownloadCertificate(); });
                }
                
                _view.SetCertificateStatus(_model.CertificateRequestStatus);
            }

            // Waits ten seconds, without blocking the calling thread, before logging out and
            // minimizing.
            await Task.Delay(10000);
            LogOutAndMinimize();
        }

        private void handleNotPermitted()
        {
            _view.NoPermissionResponse();
        }

        /// <summary>
        /// Removes the first ordinal "sign:" and reads the rest as Base64 of UTF-8 JSON. Bad Base64
        /// or bad JSON gives an empty DTO instead of an exception, and its blank ids then fail the
        /// checks in SignProcess.
        /// </summary>
        private static SignDocumentRequestDto ToSignDocumentRequest(string s)
        {
            var indexOfSignPrefix = s.IndexOf(SignDocumentPrefix, StringComparison.Ordinal);
            s = indexOfSignPrefix != -1? s.Remove(indexOfSignPrefix, SignDocumentPrefix.Length) : s;

            try
            {
                var data = Convert.FromBase64String(s);
                var jsonStr = Encoding.UTF8.GetString(data);
                return JsonConvert.DeserializeObject<SignDocumentRequestDto>(jsonStr);
            }
            catch
            {
                return new SignDocumentRequestDto();
            }
        }

        /// <summary>
        /// Unlike the other parsers, this one finds the prefix without regard to case, so
        /// "REQUEST:" is stripped too. Failed decoding gives an empty DTO.
        /// </summary>
        private static RequestCertificateRequestDto ToRequestCertificateRequest(string s)
        {
            const string prefix = RequestCertificatePrefix;
            var indexOfReqCertPrefix = s.IndexOf(prefix, StringComparison.InvariantCultureIgnoreCase);
            s = indexOfReqCertPrefix != -1? s.Remove(indexOfReqCertPrefix, prefix.Length) : s;

            try
            {
                var data = Convert.FromBase64String(s);
                var jsonStr = Encoding.UTF8.GetString(data);
                return JsonConvert.DeserializeObject<RequestCertificateRequestDto>(jsonStr);
            }
            catch
            {
                return new RequestCertificateRequestDto();
            }
        }

        /// <summary>
        /// Decodes like the sign parser. On failure the empty DTO reaches GenerateProcess, whose
        /// only payload check is on UserId.
        /// </summary>
        private static GenerateCertificateRequestDto ToGenerateCertificateRequest(string s)
        {
            var indexOfGenerateCertPrefix = s.IndexOf(GenerateCertificatePrefix, StringComparison.Ordinal);
            s = indexOfGenerateCertPrefix != -1? s.Remove(indexOfGenerateCertPrefix, GenerateCertificatePrefix.Length) : s;

            try
            {
                var data = Convert.FromBase64String(s);
                var jsonStr = Encoding.UTF8.GetString(data);
                return JsonConvert.DeserializeObject<GenerateCertificateRequestDto>(jsonStr);
            }
            catch
            {
                return new GenerateCertificateRequestDto();
            }
        }

        /// <summary>
        /// Entry point for each protocol launch while the app runs. Clearing all five DTOs first
        /// leaves only the one parsed from this argument. The window is raised before the token
        /// check.
        /// </summary>
        public void HandleProtocolFiring(string s)
        {
            SignDocumentRequestDto = null;
            SignListDocumentRequestDto = null;
            GenerateCertificateRequestDto = null;
            RequestCertificateRequestDto = null;
            SignFileRequestDto = null;

            ProcessArguments(s);
            Maximize();
            // The lambda runs at once with a valid token, or after the next successful login
            // through PostponedActions.
            CheckAuthToken(async () =>
            {
                // The user is asked for local access first; a denial stops here without a message.
                var localFileAccessStatus = _view.OpenAccess();
                if (OpenLocalAccess.AccessDenied == localFileAccessStatus)
                    return;

                // The branches are tried in this order and only one runs. The sign and request
                // flows have separate employer and employee versions; list signing has only an
                // employer version, and file signing only an employee version.
                if (SignDocumentRequestDto != null)
                {
                    if (_model.IsEmployerUser)
                        await SignProcessEmployer(SignDocumentRequestDto);
                    else
                        await SignProcess(SignDocumentRequestDto);
                }
                else if (GenerateCertificateRequestDto != null)
                    GenerateProcess(GenerateCertificateRequestDto);
                else if (RequestCertificateRequestDto != null)
                {
                    if (_model.IsEmployerUser)
                        await CertificateSchemaProcessEmployer(RequestCertificateRequestDto);
                    else
                        await CertificateSchemaProcessAsync(RequestCertificateRequestDto);
                }
                else if (SignListDocumentRequestDto != null)
                    await SignListProcessEmployer(SignListDocumentRequestDto);
                else if (SignFileRequestDto != null)
                    await SignFileProcessEmployee(SignFileRequestDto);
            });
        }

        /// <summary>
        /// Deletes the token and shows the login before minimizing, so the next protocol launch
        /// needs a new login.
        /// </summary>
        public void LogOutAndMinimize()
        {
            Action action = MinimizeApp;
            if (action != null)
            {
                AuthorizationSingleton.Instance.DeleteToken();
                DisplayLogin();
                action();
            }
        }

        /// <summary>
        /// MaximizeApp is optional; without it the window state is left as it is.
        /// </summary>
        private void Maximize()
        {
            Action action = MaximizeApp;
            if (action != null)
                action();
        }

        /// <summary>
        /// Web-service certificate request. It reloads company and employee data, builds the
        /// subscription and sends it as XML, then checks the reply code and stores the reply as the
        /// request id in the registry. Next it fetches the distinguished name, generates a key pair
        /// and a PKCS#10 request, uploads the request and marks the status IN_PROGRESS. Any
        /// exception shows its message, and the loading indicator is always cleared.
        /// </summary>
        private async Task RequestProcessEncode()
        {
            _view.LoadingCertificate();
            try
            {
                // These model loads run on the calling thread, while the repository calls below go
                // to worker threads.
                _model.SetCompany();
                _model.SetCompanyEncode();
                _model.SetEmployee();
                _model.SetEmployeeEncode();

                EncodeRepository repo = new EncodeRepository();
                SubscriptionDto subscription = null;

                BuildSubcription(ref subscription);

                // The XML is written with the es-ES culture, so formatted numbers and dates follow
                // that culture whatever the machine's locale.
                string subscriptionXml = Serializer.ObjectToStringXML<SubscriptionDto>(
                    subscription, new System.Globalization.CultureInfo("es-ES"));

                string response = string.Empty;

                try
                {
                    response = repo.SendRequest(subscriptionXml);
                }
                catch (Exception)
                {
                    throw;
                }

                EncodeSubscriptionResponceDto ObjectResponseSendRequest =
                    Serializer.XmlDeserialize<EncodeSubscriptionResponceDto>(response);

                // Throws for an error code in the reply, so a failed request is never written to
                // the registry.
                CertificateRequestResponseChecker(ObjectResponseSendRequest.Respuesta);
                // GenerateProcess later reads this value under the same name to fetch the issued
                // certificate.
                CymeDex.RegistryAccessor.WriteToRegistry(_model.UserId + requestIdRegistryName, ObjectResponseSendRequest.Respuesta);

                string distinguishedName = HelperMethods.DistiguishedNameDataTableToString(await Task.Run(() => repo.GetDistinguishedName(subscription.Subscriber.Cuil.ToString(),
                    subscription.Company.Cuit, ObjectResponseSendRequest.Respuesta)));

                // A new key pair of keyPairLenght bits is made for each request.
                var keyPair = PKCS10Generator.AsymentricCipherKeyPairGenerator(keyPairLenght);
                string certificateRequest = PKCS10Generator.GenerateRequest(distinguishedName, CryptographicProvider,
                    certificateRequestConfigString, keyPair);
                // The upload is awaited, so a failure reaches the catch below and the status is
                // set to IN_PROGRESS only after the request was uploaded.
                await Task.Run(() => repo.UploadRequest(subscription.Subscriber.Cuil.ToString(),
                    subscription.Company.Cuit, EncodeCompanyID, certificateRequest, "B"));
                verifyModelIntances();
                await _model.UpdateCertificateStatus("IN_PROGRESS", "Certificate request send and waiting for approval", (int)CertificateSchemaType.WebService);
                _view.SetCertificateStatus(_model.CertificateRequestStatus);
            }
            catch (Exception e)
            {
                displayError(e.Message);
            }
            finally
            {
                _view.DisableLoading();
            }
        }

        /// <summary>
        /// Employee certificate request entry. A payload UserId that is set and differs from the
        /// model's user stops the flow; a blank one passes. If the stored status already uses the
        /// WebService schema, the request is sent at once. Otherwise the schema view opens, and the
        /// choice comes back through OnSuccessfulSubmitSchema.
        /// </summary>
        private async Task CertificateSchemaProcessAsync(RequestCertificateRequestDto requestCertificateRequest)
        {
            _view.LoadingCertificate();
            try
            {
                // Set before the checks, so even a rejected request changes currentProcess.
                currentProcess = RequestCertificatePrefix;

                if (!string.IsNullOrWhiteSpace(requestCertificateRequest.UserId) && _model.UserId != requestCertificateRequest.UserId)
                {
                    displayError(String.Format(Properties.Resources.RequestCertificateFailedUserMismatch, Properties.Resources.ApplicationName));
                    return;
                }

                await Task.Run(() => { _model.DownloadCertificate(); });

                if (_model.CertificateRequestStatus.CertificateSchema.Id == (int)CertificateSchemaType.WebService)
                {
                    await RequestProcessEncode();
                    return;
                }

                _view.showCertificateSchemaView(_model.CertificateRequestStatus.CertificateSchema.Id);
            }
            catch (Exception e)
            {
                displayError(e.Message);
            }
        }

        /// <summary>
        /// Maps a reply from the certificate service to an error by substring, checked in this
        /// order. A reply with "-1" but not "-19" gives the personalized error, so "-15" lands
        /// there. "-2", "-3" or "-4" give the no-specific error, and "-20" also matches "-2". Then
        /// come "-5", "-6" and "-7", and last "-19". A reply with none of these passes.
        /// </summary>
        private void CertificateRequestResponseChecker(string response)
        {
            string message = Resources.EncodeCertificateUploadError + ": ";

            if (response.Contains("-1") && !response.Contains("-19"))
            {
                throw new Exception(message + Resources.EncodePersonalizedErrors);
            }
            if (response.Contains("-2") | response.Contains("-3") | response.Contains("-4"))
            {
                throw new Exception(message + Resources.EncodeNoSpecificError);
            }
            if (response.Contains("-5"))
            {
                throw new Exception(message + Resources.EncodeCompanyError);
            }
            if (response.Contains("-6"))
            {
                throw new Exception(message + Resources.EncodeSubscriptorError);
            }
            if (response.Contains("-7"))
            {
                throw new Exception(message + Resources.EncodeRequestError);
            }
            if (response.Contains("-19"))
            {
                throw new Exception(message + Resources.EncodeCertificateAtributesError);
            }
        }

        /// <summary>
        /// Fills a new SubscriptionDto from the loaded company and its CompanyEncode data, and from
        /// the employee and EmployeeEncode. The company CUIT is the first national identity of kind
        /// AR-CUIT with its hyphens removed. int.Parse throws on non-numeric company codes.
        /// FirstOrDefault returns null when no identity, address, phone or email exists, so the
        /// member access after it throws. Either way the exception reaches RequestProcessEncode.
        /// </summary>
        private void BuildSubcription(ref SubscriptionDto subscription)
        {
            string cuit = string.Empty;

            try
            {
                cuit = _model.Company.CompanyDetails.NationalIdentitiesExpanded.Where(x => x.Kind.Id == "AR-CUIT")
                    .FirstOrDefault().Masked.Replace("-", string.Empty);
                subscription = new SubscriptionDto();
                subscription.Company = new CompanyDto();
                subscription.Company.UserName = cuit;
                subscription.Company.Password = _model.CompanyEncode.OrganizationId;
                subscription.Company.OrganizationId = EncodeCompanyID;
                subscription.Company.IdCondicionIva = int.Parse(_model.CompanyEncode.VatConditionId);
                subscription.Company.Locality = int.Parse(_model.CompanyEncode.CityId);
                subscription.Company.StateProvinceId = int.Parse(_model.CompanyEncode.ProvinceId);
                subscription.Company.CountryId = 1;
                subscription.Company.CompanyTypeId = int.Parse(_model.CompanyEncode.CompanyTypeId);
                subscription.Company.CompanyName = _model.Company.CompanyDetails.CompanyName.ToUpper();
                subscription.Company.Cuit = cuit;
                subscription.Company.Street = _model.Company.CompanyDetails.Addresses.FirstOrDefault().AddressLine1.ToUpper();
                // The street number is read from the second address line, with 0 when that line is
                // empty.
                subscription.Company.NroCalle = int.Parse(string.IsNullOrEmpty(_model.Company.CompanyDetails.Addresses.FirstOrDefault().AddressLine2)? "0" : _model.Company.CompanyDetails.Addresses.FirstOrDefault().AddressLine2);
                subscription.Company.Piso = _model.Company.CompanyDetails.Addresses.FirstOrDefault().AddressLine3;
                subscription.Company.ActividadPrincipal = _model.CompanyEncode.MainActivity;
                subscription.Company.ActividadSecuendaria = string.Empty; 
                subscription.Company.PostalCode = _model.Company.CompanyDetails.Addresses.FirstOrDefault().Zip;
                subscription.Company.PhoneNumber1 = _model.Company.CompanyDetails.Phones.FirstOrDefault().PhoneNumber;
                subscription.Company.PhoneNumber2 = string.Empty; 
                subscription.Company.EmailAddress = _model.Company.CompanyDetails.Emails.FirstOrDefault().Email; 
                subscription.Company.CantEmpleados = 0; 
                subscription.Company.AccountNumber = 0; 
                subscription.Company.Depto = string.Empty; 
                subscription.Company.Fax = string.Empty; 
                subscription.Company.CellphoneNumber = string.Empty; 

                subscription.Subscriber = new SubscriberDto();
                subscription.Subscriber.Apellido = _model.Employee.PrimaryContactExpanded.FamilyName.ToUpper();
                subscription.Subscriber.Ar = 31; 
                subscription.Subscriber.Nombre = _model.Employee.PrimaryContactExpanded.GivenName.ToUpper();
                subscription.Subscriber.TipoDocumento = "DNI"; 
                
                string dni = _model.Employee.PrimaryContactExpanded.NationalIdentitiesExpanded.Where(x => x.Kind.Id == "AR-CUIL")
                    .FirstOrDefault().Masked;
                // The masked CUIL is split at the hyphens. "20-12345678-9" gives document number
                // 12345678 from the middle part, and Cuil 20123456789 from all the digits.
                subscription.Subscriber.NumeroDocumento = int.Parse(string.IsNullOrEmpty(dni.Split("-".ToCharArray())[1])? "0" : dni.Split("-".ToCharArray())[1]);
                subscription.Subscriber.Sexo = _model.EmployeeEncode.Gender;
                subscription.Subscriber.EmailAddress = _model.Employee.PrimaryContactExpanded.EmailAddresses.FirstOrDefault().EmailAddress;
                subscription.Subscriber.Cuil = long.Parse(dni.Replace("-", string.Empty));
                subscription.Subscriber.FechaNacimiento = HelperMethods.DateFormating(_model.Employee.PrimaryContactExpanded.DateOfBirth);
                subscription.Subscriber.ClaseCertificadoFD = "B";
                subscription.Subscriber.Cargo = 4;
                subscription.Subscriber.Proveedor = CryptographicProvider;
                subscription.Subscriber.FormaPago = "VP";
                subscription.Subscriber.Depto = string.Empty;
                subscription.Subscriber.Domicilio = _model.Employee.PrimaryContactExpanded.Addresses.FirstOrDefault().AddressLine1;

            }
            catch (Exception)
            {
                // Any failure goes to the caller, which shows its message and sends nothing.
                throw;
            }
        }

        /// <summary>
        /// Fills in only what the model lacks: a new model if there is none, then company and
        /// employee data if not loaded. Data already loaded is not reloaded.
        /// </summary>
        private void verifyModelIntances()
        {
            if (_model == null)
                _model = new MainModel();
            if (_model.Company == null)
                _model.SetCompany();
            if (_model.Employee == null)
                _model.SetEmployee();
        }

        /// <summary>
        /// Second step of the web-service flow. It reads the request id stored by
        /// RequestProcessEncode and downloads the issued certificate for the employee's CUIL and
        /// the company's CUIT. The returned text is converted to UTF-8 bytes and parsed. On success
        /// the password view opens, and the certificate waits in the fields for
        /// GenerateCertificateEncode.
        /// </summary>
        private async void GenerateProcess(GenerateCertificateRequestDto generateCertificateRequest)
        {
            _view.LoadingCertificate();
            try
            {
                currentProcess = GenerateCertificatePrefix;

                if (!string.IsNullOrWhiteSpace(generateCertificateRequest.UserId) && _model.UserId != generateCertificateRequest.UserId)
                {
                    displayError(String.Format(Properties.Resources.GenerateCertificateFailedUserMismatch, Properties.Resources.ApplicationName));
                    return;
                }

                verifyModelIntances();
                EncodeRepository repo = new EncodeRepository();

                string cuit = _model.Company.CompanyDetails.NationalIdentitiesExpanded.Where(x => x.Kind.Id == "AR-CUIT")
                    .FirstOrDefault().Masked.Replace("-", string.Empty);

                string cuil = _model.Employee.PrimaryContactExpanded.NationalIdentitiesExpanded.Where(x => x.Kind.Id == "AR-CUIL")
                    .FirstOrDefault().Masked.Replace("-", string.Empty);

                string requestID = CymeDex.RegistryAccessor.ReadFromRegistry(_model.UserId + requestIdRegistryName);

                cer = Org.BouncyCastle.Utilities.Strings.ToUtf8ByteArray(await Task.Run(() => repo.GetMovilCertificate(cuil,
                    cuit, EncodeCompanyID, requestID)));

                certificate = new X509Certificate(cer);
                _view.showCertificatePasswordViewFirst();
            }
            catch (Exception e)
            {
                // A failure with exactly this message text is reported as a request that was not
                // found; any other failure shows its own message. The loading indicator is cleared
                // only on failure.
                if (e.Message == "Cannot find the requested object.\r\n")
                    displayError(Resources.EncodeRequestNotFound);
                else
                    displayError(e.Message);
                _view.DisableLoading();
            }
        }

        /// <summary>
        /// Runs after the password for a generated certificate is entered. It builds a PKCS#12 from
        /// the password and the downloaded certificate and asks whether to upload it. On Yes it
        /// stores the PKCS#12 with status CLOSED and the certificate's expiration date. It then
        /// offers to save a .pfx file and a .cer file.
        /// </summary>
        private async void GenerateCertificateEncode()
        {
            _view.EnableLoading();
            try
            {
                var password = _model.certificatePassword;

                var pkcs12 = PKCS12.GeneratePkcs12(password, certificate);
                string authToken = AuthorizationSingleton.Instance.AuthorizationToken;

                try
                {
                    var userAgrees =
                        Utils.ShowMessage(Resources.UploadCertificateMessageAgreement, MessageBoxButton.YesNo,
                            MessageBoxImage.Question);
                    // A No answer throws only to show the disagreement message. Errors in this
                    // block are shown, and the save dialogs still follow.
                    if (userAgrees == MessageBoxResult.Yes)
                    {
                        // The PKCS#12 is opened with the same password to read the expiration
                        // date, which is parsed with the current culture.
                        var certData = new X509Certificate(pkcs12, password);
                        if (_model.IsEmployerUser)
                            await _model.UpdateCertificateEmployerStatus("CLOSED", "Certificate Generated", pkcs12,
                            DateTime.Parse(certData.GetExpirationDateString()), (int)CertificateSchemaType.WebService);
                        else
                            await _model.UpdateCertificateStatus("CLOSED", "Certificate Generated", pkcs12,
                            DateTime.Parse(certData.GetExpirationDateString()), (int)CertificateSchemaType.WebService);
                    }
                    else if (userAgrees == MessageBoxResult.No)
                    {
                        throw new ApplicationException(Resources.ErrorAgree);
                    }
                }
                catch(Exception e)
                {
                    Utils.ShowMessage(e.Message);
                }

                try
                {
                    Utils.ShowMessage(Resources.EncodeMessageForPFX);
                    System.Windows.Forms.SaveFileDialog savePFXFileDialog = new System.Windows.Forms.SaveFileDialog();
                    savePFXFileDialog.Filter = "Personal Information Exchange | *.pfx";
                    savePFXFileDialog.Title = Resources.EncodeInformationExchangeSaveTitle;
                    savePFXFileDialog.FileName = "SignPersonalInformation";
                    savePFXFileDialog.DefaultExt = "pfx";
                    savePFXFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    savePFXFileDialog.ShowDialog();
                    savePFXFileDialog.CheckFileExists = true;
                    savePFXFileDialog.CheckPathExists = true;
                    savePFXFileDialog.ValidateNames = true;

                    // The dialog's result is not read. If the user cancels, FileName keeps its
                    // default, so the file is written only when a path was chosen.
                    if (savePFXFileDialog.FileName != "SignPersonalInformation")
                        PKCS12.GeneratePFX(pkcs12, savePFXFileDialog.FileName);

                    savePFXFileDialog.Dispose();
                    savePFXFileDialog = null;

                    Utils.ShowMessage(Resources.EncodeCertificateSaveMessage);
                    System.Windows.Forms.SaveFileDialog saveCERFileDialog = new System.Windows.Forms.SaveFileDialog();
                    saveCERFileDialog.Filter = "Certificate | *.cer";
                    saveCERFileDialog.Title = Resources.EncodeCertificateSaveMessageTitle;
                    saveCERFileDialog.FileName = "PersonalCertificate";
                    saveCERFileDialog.DefaultExt = "cer";
                    saveCERFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    saveCERFileDialog.ShowDialog();
                    saveCERFileDialog.CheckFileExists = true;
                    saveCERFileDialog.CheckPathExists = true;
                    saveCERFileDialog.ValidateNames = true;

                    if(saveCERFileDialog.FileName != "PersonalCertificate")
                        HelperMethods.SaveCertificate(cer, saveCERFileDialog.FileName);
                }
                catch (Exception e)
                {
                    Utils.ShowMessage(e.Message);
                }

                // Set even when the upload was declined or failed.
                _model.CertificateRequestStatus.Expired = false;
            }
            catch (Exception e)
            {
                displayError(e.Message);
            }

            // The status shown is refreshed and loading cleared after every outcome, errors
            // included.
            _view.SetCertificateStatus(_model.CertificateRequestStatus);
            _view.DisableLoading();
        }

        /// <summary>
        /// Employee single-document sign entry. A payload UserId that is set must match the model's
        /// user, and the folder and document ids must be present. Each failed check shows its own
        /// message and stops.
        /// </summary>
        private async Task SignProcess(SignDocumentRequestDto signDocumentRequest)
        {
            try
            {
                currentProcess = SignDocumentPrefix;

                if (!string.IsNullOrWhiteSpace(signDocumentRequest.UserId) && _model.UserId != signDocumentRequest.UserId)
                {
                    displayError(Properties.Resources.SignFailedUserMismatch);
                    return;
                }

                if (string.IsNullOrWhiteSpace(signDocumentRequest.FolderId))
                {
                    displayError(Properties.Resources.SignFailedFolderMismatch);
                    return;
                }

                if (string.IsNullOrWhiteSpace(signDocumentRequest.DocumentId))
                {
                    displayError(String.Format(Properties.Resources.SignFailedDocumentMismatch, Properties.Resources.ApplicationName));
                    return;
                }

                _view.LoadingCertificate();
                await SignDocProces(signDocumentRequest);
            }
            catch (Exception e)
            {
                displayError(e.Message);
            }
        }

        /// <summary>
        /// Copies the request into the model and downloads the document. With a direct-sign
        /// certificate, signing starts at once, and because PostCertPassProces is async void this
        /// method returns before signing ends. Otherwise the password view opens, and signing
        /// resumes from OnSuccessfulSubmit.
        /// </summary>
        private async Task SignDocProces(SignDocumentRequestDto signDocumentRequest)
        {
            try
            {
                _model.ContainerId = signDocumentRequest.FolderId;
                _model.DocumentId = signDocumentRequest.DocumentId;
                _model.DisagreementComment = signDocumentRequest.DisagreementComment;
                _model.IsPatagonia = signDocumentRequest.IsPatagonia;
                await _model.DownloadDocument();
                if (_model.CertificateRequestStatus.CertificateSchema.Id == DirectSignCertificateSchemaId)
                {
                    _view.SuccessfulSubmitResponse();
                    PostCertPassProces();
                    return;
                }
                _view.showCertificatePasswordView();
            }
            catch (Exception)
            {
                displayError(Resources.DownloadingDocException);
                _view.SuccessfulSignProcess();
            }
        }

        /// <summary>
        /// Marks the sign process done only when the unsigned upload succeeds; if it fails, the
        /// caller does so.
        /// </summary>
        private async Task UploadUnsignDocument()
        {
            await _model.UploadUnsignedDocument();
            _view.SuccessfulSignProcess();
        }

        /// <summary>
        /// Sets and returns the model's employer flag. It is true only when the permission map
        /// exists, is not empty and its Samba entry grants Employer. The Samba key is indexed
        /// without a check; handlePostLoginDisplay calls this only after finding that key.
        /// </summary>
        private bool IsEmployer(SessionBindings sessionBindings)
        {
            _model.IsEmployerUser = false;
            if (sessionBindings.FeatureResourcePermissions != null && sessionBindings.FeatureResourcePermissions.FeatureResourcePermissionsMap != null
                && sessionBindings.FeatureResourcePermissions.FeatureResourcePermissionsMap.Count > 0
                    && sessionBindings.FeatureResourcePermissions.FeatureResourcePermissionsMap[Samba].ContainsKey(Employer)
                    && sessionBindings.FeatureResourcePermissions.FeatureResourcePermissionsMap[Samba][Employer] ==
                    Granted)
            {
                _model.IsEmployerUser = true;
            }
            return _model.IsEmployerUser;
        }
        
        /// <summary>
        /// Employer version of the certificate request. The company certificate status is
        /// downloaded on a worker thread and copied into the personal status shape, together with
        /// the request's company. The same WebService and schema view branches then follow.
        /// </summary>
        private async Task CertificateSchemaProcessEmployer(RequestCertificateRequestDto requestCertificateRequest)
        {
            _view.LoadingCertificate();
            try
            {
                currentProcess = RequestCertificatePrefix;
                if (!string.IsNullOrWhiteSpace(requestCertificateRequest.UserId) && _model.UserId != requestCertificateRequest.UserId)
                {
                    displayError(String.Format(Properties.Resources.RequestCertificateFailedUserMismatch, Properties.Resources.ApplicationName));
                    return;
                }
                await Task.Run(() => { _model.DownloadCertificateCompany(); });

                _model.CertificateRequestStatus = new CertificateRequestStatusV1Dto
                {
                    Certificate = _model.CertificateRequestStatusCompany.Certificate,
                    CertificateSchema = _model.CertificateRequestStatusCompany.CertificateSchema,
                    CertificateStatus = _model.CertificateRequestStatusCompany.CertificateStatus,
                    DateOfExpiration = _model.CertificateRequestStatusCompany.ExpirationDate,
                    Expired = _model.CertificateRequestStatusCompany.ExpirationDate < DateTime.Now,
                    CompanyId = CompanyId
                };

                if (_model.CertificateRequestStatus.CertificateSchema.Id == (int)CertificateSchemaType.WebService)
                {
                    await RequestProcessEncode();
                    return;
                }

                _view.showCertificateSchemaView(_model.CertificateRequestStatus.CertificateSchema.Id);
            }
            catch (Exception e)
            {
                displayError(e.Message);
            }
        }

        /// <summary>
        /// Decodes like the other parsers, for "sign-list:".
        /// </summary>
        private static SignListDocumentRequestDto ToSignListDocumentRequest(string s)
        {
            var indexOfSignPrefix = s.IndexOf(SignListDocumentPrefix, StringComparison.Ordinal);
            s = indexOfSignPrefix != -1 ? s.Remove(indexOfSignPrefix, SignListDocumentPrefix.Length) : s;

            try
            {
                var data = Convert.FromBase64String(s);
                var jsonStr = Encoding.UTF8.GetString(data);
                return JsonConvert.DeserializeObject<SignListDocumentRequestDto>(jsonStr);
            }
            catch
            {
                return new SignListDocumentRequestDto();
            }
        }

        /// <summary>
        /// Employer single-document sign. It checks the payload like SignProcess and downloads the
        /// document from the DMS. The company certificate loaded at login serves as the signing
        /// status. Direct-sign certificates are signed at once and awaited; other schemas wait for
        /// the password view.
        /// </summary>
        private async Task SignProcessEmployer(SignDocumentRequestDto signDocumentRequest)
        {
            try
            {
                currentProcess = SignDocumentPrefix;

                if (!string.IsNullOrWhiteSpace(signDocumentRequest.UserId) && _model.UserId != signDocumentRequest.UserId)
                {
                    displayError(Properties.Resources.SignFailedUserMismatch);
                    return;
                }

                if (string.IsNullOrWhiteSpace(signDocumentRequest.FolderId))
                {
                    displayError(Properties.Resources.SignFailedFolderMismatch);
                    return;
                }

                if (string.IsNullOrWhiteSpace(signDocumentRequest.DocumentId))
                {
                    displayError(String.Format(Properties.Resources.SignFailedDocumentMismatch, Properties.Resources.ApplicationName));
                    return;
                }

                _view.LoadingCertificate();
                _model.ContainerId = signDocumentRequest.FolderId;
                _model.DocumentId = signDocumentRequest.DocumentId;
                _model.IsPatagonia = signDocumentRequest.IsPatagonia;

                await _model.DownloadDocumentDMSAsync(_model.ContainerId, _model.DocumentId);

                _model.CertificateRequestStatus = new CertificateRequestStatusV1Dto
                {
                    Certificate = _model.CertificateRequestStatusCompany.Certificate,
                    CertificateSchema = _model.CertificateRequestStatusCompany.CertificateSchema,
                    CertificateStatus = _model.CertificateRequestStatusCompany.CertificateStatus,
                    DateOfExpiration = _model.CertificateRequestStatusCompany.ExpirationDate,
                    Expired = _model.CertificateRequestStatusCompany.ExpirationDate < DateTime.Now,
                    CompanyId = CompanyId
                };

                if (_model.CertificateRequestStatus.CertificateSchema.Id == DirectSignCertificateSchemaId)
                {
                    _view.SuccessfulSubmitResponse();
                    await PostCertPassProcesEmployerAsync();
                    return;
                }
                _view.showCertificatePasswordView();
            }
            catch (Exception)
            {
                displayError(Resources.DownloadingDocException);
                _view.SuccessfulSignProcess();
            }
        }

        /// <summary>
        /// Employer list sign. The operation id must parse as a GUID. No document is downloaded
        /// here, because each one is fetched in the list step. The company certificate decides
        /// between signing at once and asking for the password. No exception is caught here.
        /// </summary>
        private async Task SignListProcessEmployer(SignListDocumentRequestDto signListDocumentRequest)
        {
            currentProcess = SignListDocumentPrefix;

            if (!string.IsNullOrWhiteSpace(signListDocumentRequest.UserId) &&
                _model.UserId != signListDocumentRequest.UserId)
            {
                displayError(Properties.Resources.SignFailedUserMismatch);
                return;
            }

            // The parsed GUID is not kept; PostCertPassProcesListEmployerAsync parses the id again
            // from the DTO field.
            if (string.IsNullOrWhiteSpace(signListDocumentRequest.OperationId) || !Guid.TryParse(signListDocumentRequest.OperationId, out Guid opId))
            {
                displayError(Properties.Resources.SignListFailedOperationId);
                return;
            }

            _view.LoadingCertificate();

            _model.CertificateRequestStatus = new CertificateRequestStatusV1Dto
            {
                Certificate = _model.CertificateRequestStatusCompany.Certificate,
                CertificateSchema = _model.CertificateRequestStatusCompany.CertificateSchema,
                CertificateStatus = _model.CertificateRequestStatusCompany.CertificateStatus,
                DateOfExpiration = _model.CertificateRequestStatusCompany.ExpirationDate,
                Expired = _model.CertificateRequestStatusCompany.ExpirationDate < DateTime.Now,
                CompanyId = CompanyId
            };

            if (_model.CertificateRequestStatus.CertificateSchema.Id == DirectSignCertificateSchemaId)
            {
                _view.SuccessfulSubmitResponse();
                await PostCertPassProcesListEmployerAsync();
            }
            else
                _view.showCertificatePasswordView();
        }

        /// <summary>
        /// Employer step after the password, or at once for direct-sign. For a document it signs,
        /// uploads to the DMS, reads back the metadata and publishes the update, then closes the
        /// session. For generate it copies the company status without a company id and runs
        /// GenerateCertificateEncode on the view's dispatcher.
        /// </summary>
        private async Task PostCertPassProcesEmployerAsync()
        {
            switch (currentProcess)
            {
                case SignDocumentPrefix:
                    // The catch order puts specific types first. An expired certificate, a
                    // personal token problem, or an HTTP or JSON error ends the process with a
                    // message. ArgumentNullException shows the local-access denial, and any other
                    // error is treated as a wrong password; both reopen the password view.
                    try
                    {
                        _model.SignDocumentEmployer(_model.IsPatagonia);
                        await _model.UploadDocumentDMSAsync(_model.ContainerId, _model.DocumentId);

                        StorageV1Dto document = await _model.GetDocumentMetadataEmployerAsync(_model.ContainerId, _model.DocumentId);
                        await _model.PublishUpdateDocumentEmployerAsync(document, _model.DocumentId);

                        _view.SuccessfulSignProcess();
                        LogOutAndMinimize();
                    }
                    catch (CertificateExpiredException)
                    {
                        displayError(Resources.CertificateExpired);
                        _view.SuccessfulSignProcess();
                    }
                    catch (PersonalTokenException)
                    {
                        displayError(Resources.CertificatePersonalTokenException);
                        _view.SuccessfulSignProcess();
                    }
                    catch (HttpRequestException)
                    {
                        displayError(Resources.UploadingDocException);
                        _view.SuccessfulSignProcess();
                    }
                    catch (JsonException)
                    {
                        displayError(Resources.UploadingDocException);
                        _view.SuccessfulSignProcess();
                    }
                    catch (ArgumentNullException)
                    {
                        displayError(Resources.OpenLocallyPermissionDenied);
                        _view.showCertificatePasswordView();
                    }
                    catch (Exception)
                    {
                        displayError(Resources.CertificatePasswordException);
                        _view.showCertificatePasswordView();
                    }
                    break;
                case GenerateCertificatePrefix:
                    _model.CertificateRequestStatus = new CertificateRequestStatusV1Dto
                    {
                        Certificate = _model.CertificateRequestStatusCompany.Certificate,
                        CertificateSchema = _model.CertificateRequestStatusCompany.CertificateSchema,
                        CertificateStatus = _model.CertificateRequestStatusCompany.CertificateStatus,
                        DateOfExpiration = _model.CertificateRequestStatusCompany.ExpirationDate,
                        Expired = _model.CertificateRequestStatusCompany.ExpirationDate < DateTime.Now
                    };
                    // GenerateCertificateEncode is async void, so Invoke returns at its first
                    // await, and this method does not wait for the upload or the save dialogs.
                    _view.ThreadDispatcher.Invoke(GenerateCertificateEncode);
                    break;
            }
        }

        /// <summary>
        /// Signs every document of a list operation and records progress on the operation. A queued
        /// operation is first marked executing, with metadata holding the document count as five
        /// digits: 3 documents give "00003;". Each document is downloaded, signed with its own
        /// IsPatagonia flag, uploaded and published against the operation. A failure marks the
        /// operation failed with the failing id, adds that id to a list and moves on to the next
        /// document.
        /// </summary>
        private async Task PostCertPassProcesListEmployerAsync()
        {
            // Guid.Parse succeeds here because SignListProcessEmployer has already validated the
            // same field.
            Guid operationId = Guid.Parse(this.SignListDocumentRequestDto.OperationId);
            List<string> failedDocumentIds = new List<string>();

            var documentSignProcessList = await _model.DocumentSignProcessByOperationIdAsync(operationId);

            var operation = await _model.GetOperationAsync(operationId);
            if (operation.Status == OperationStatus.Queued.GetText())
            {
                operation.Progress = 0;
                operation.Status = OperationStatus.Executing.GetText();
                operation.Metadata = documentSignProcessList.Count().ToString("D5") + ";";
                await _model.UpdateOperationAsync(operationId, operation);
            }

            foreach (var documentSignProcess in documentSignProcessList)
            {
                // Ids are lowered before use. Entries lacking either id are skipped; they are
                // neither signed nor counted as failed.
                documentSignProcess.FolderId = documentSignProcess.FolderId?.ToLower();
                documentSignProcess.DocumentId = documentSignProcess.DocumentId?.ToLower();

                if (documentSignProcess != null && documentSignProcess.FolderId != null && documentSignProcess.DocumentId != null)
                {
                    try
                    {
                        await _model.DownloadDocumentDMSAsync(documentSignProcess.FolderId, documentSignProcess.DocumentId);
                        _model.SignDocumentEmployer(documentSignProcess.IsPatagonia);
                        await _model.UploadDocumentDMSAsync(documentSignProcess.FolderId, documentSignProcess.DocumentId);

                        StorageV1Dto document = await _model.GetDocumentMetadataEmployerAsync(documentSignProcess.FolderId, documentSignProcess.DocumentId);
                        operation = await _model.PublishUpdateDocumentEmployerByOperationIdAsync(document, documentSignProcess.DocumentId, operationId);
                    }
                    catch (Exception)
                    {
                        operation = await _model.GetOperationAsync(operationId);
                        operation.Status = OperationStatus.Failed.GetText();
                        operation.Metadata = documentSignProcessList.Count().ToString("D5") + ";" + documentSignProcess.DocumentId;
                        operation = await _model.UpdateOperationAsync(operationId, operation);
                        failedDocumentIds.Add(documentSignProcess.DocumentId);
                    }
                }
            }

            // The operation is read again, so its final status reflects the updates made by the
            // publish calls. If it is not failed, it becomes finished with metadata "00003". If it
            // is failed, the metadata becomes the count, the failed count and the failed ids, as
            // in "00003;2;idA;idB", with the id part cut to 245 characters.
            operation = await _model.GetOperationAsync(operationId);
            if (string.Compare(operation.Status, OperationStatus.Failed.GetText()) != 0)
            {
                operation.Status = OperationStatus.Finished.GetText();
                operation.Metadata = documentSignProcessList.Count().ToString("D5");
                await _model.UpdateOperationAsync(operationId, operation);
            }
            else
            {
                string ids = String.Join(";", failedDocumentIds);
                int docQuantity = failedDocumentIds.Count();

                operation.Metadata = documentSignProcessList.Count().ToString("D5") + ";" + docQuantity.ToString() + ";" + (ids.Length > 245 ? ids.Substring(0, 245) : ids);
                await _model.UpdateOperationAsync(operationId, operation);
            }

            // Reached whether or not documents failed; failures are recorded only on the
            // operation.
            _view.SuccessfulSignProcess();
            LogOutAndMinimize();
        }

        /// <summary>
        /// Decodes like the other parsers, for "signfile:".
        /// </summary>
        private static SignFileRequestDto ToSignFileRequest(string s)
        {
            var indexOfSignFilePrefix = s.IndexOf(SignFilePrefix, StringComparison.Ordinal);
            s = indexOfSignFilePrefix != -1 ? s.Remove(indexOfSignFilePrefix, SignFilePrefix.Length) : s;

            try
            {
                var data = Convert.FromBase64String(s);
                var jsonStr = Encoding.UTF8.GetString(data);
                return JsonConvert.DeserializeObject<SignFileRequestDto>(jsonStr);
            }
            catch
            {
                return new SignFileRequestDto();
            }
        }

        /// <summary>
        /// Employee file sign. It needs a logged-in user and a file id, both reported with the user
        /// mismatch message, plus the signed folder and document ids. The ids are lowered and the
        /// document is downloaded. The employee certificate status then decides between signing at
        /// once and asking for the password.
        /// </summary>
        private async Task SignFileProcessEmployee(SignFileRequestDto signFileRequest)
        {
            try
            {
                currentProcess = SignFilePrefix;

                if (string.IsNullOrEmpty(_model.UserId) || string.IsNullOrEmpty(signFileRequest.FileId))
                {
                    displayError(Properties.Resources.SignFailedUserMismatch);
                    return;
                }

                if (string.IsNullOrWhiteSpace(signFileRequest.SignedFolderId))
                {
                    displayError(Properties.Resources.SignFailedFolderMismatch);
                    return;
                }

                if (string.IsNullOrWhiteSpace(signFileRequest.SignedDocumentId))
                {
                    displayError(String.Format(Properties.Resources.SignFailedDocumentMismatch, Properties.Resources.ApplicationName));
                    return;
                }

                _view.LoadingCertificate();
                _model.ContainerId = signFileRequest.SignedFolderId.ToLower();
                _model.DocumentId = signFileRequest.SignedDocumentId.ToLower();
                _model.FileId = signFileRequest.FileId.ToLower();


                await _model.DownloadDocumentDMSAsync(_model.ContainerId, _model.DocumentId);

                if (_model.CertificateRequestStatus.CertificateSchema.Id == DirectSignCertificateSchemaId)
                {
                    _view.SuccessfulSubmitResponse();
                    await PostCertPassFileProcessEmployeeAsync();
                    return;
                }

                _view.showCertificatePasswordView();
            }
            catch (Exception)
            {
                displayError(Resources.DownloadingDocException);
                _view.SuccessfulSignProcess();
            }
        }

        /// <summary>
        /// Signs the downloaded file, uploads it to the same folder and document, and publishes the
        /// change for the file id before closing the session. Errors are mapped like in the
        /// employer sign step, except that an unknown error shows its own message instead of the
        /// password error.
        /// </summary>
        private async Task PostCertPassFileProcessEmployeeAsync()
        {
            try
            {
                _model.SignFile();

                await _model.UploadDocumentDMSAsync(_model.ContainerId, _model.DocumentId);
                await _model.PublishUpdateFileEmployeeAsync(_model.FileId);

                _view.SuccessfulSignProcess();
                LogOutAndMinimize();
            }
            catch (CertificateExpiredException)
            {
                displayError(Resources.CertificateExpired);
                _view.SuccessfulSignProcess();
            }
            catch (PersonalTokenException)
            {
                displayError(Resources.CertificatePersonalTokenException);
                _view.SuccessfulSignProcess();
            }
            catch (HttpRequestException)
            {
                displayError(Resources.UploadingDocException);
                _view.SuccessfulSignProcess();
            }
            catch (JsonException)
            {
                displayError(Resources.UploadingDocException);
                _view.SuccessfulSignProcess();
            }
            catch (ArgumentNullException)
            {
                displayError(Resources.OpenLocallyPermissionDenied);
                _view.showCertificatePasswordView();
            }
            catch (Exception e)
            {
                displayError(e.Message);
                _view.showCertificatePasswordView();
            }
        }
    }
}
