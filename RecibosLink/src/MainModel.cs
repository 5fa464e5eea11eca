using Org.BouncyCastle.Security.Certificates;
using Spire.Pdf;
using Spire.Pdf.Security;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using CymeDex;
using CymeDex.SecurityServices.DTOs;
using Encode.PayslipsAPI;
using Encode.PayslipsAPI.Enumerations;
using Encode.PayslipsAPI.Interface;
using MelvaBex.OnvioClientInterface.Utilities;
using Newtonsoft.Json;
using RecibosLink.Exceptions;
using RecibosLink.HelperClasses;
using RecibosLink.HelperClasses.Interface;
using RecibosLink.Interfaces;
using RecibosLink.Properties;
using Utils = RecibosLink.HelperClasses.Utils;

namespace RecibosLink
{
    /// <summary>
    /// Employee and employer flows share one instance; the employer methods reuse
    /// CertificateRequestStatus and the PDF path properties as the employee flow does, so the two
    /// flows should not run interleaved on the same object.
    /// </summary>
    public class MainModel : IMainModel
    {
        /// <summary>
        /// Creates the default helpers and endpoints; their public setters let callers replace them
        /// before any request is made.
        /// </summary>
        public MainModel()
        {
            PostponedActions = new List<Action>();
            HttpHelper = new HttpHelper();
            FileHelper = new FileHelper();
            CertificateRequestStatusEndpoint = new CertificateRequestStatusEndpoint();
            CertificateSchemaEndpoint = new CertificateSchemaEndpoint();
            // This sets a process-wide static, so every ServicePointManager-based connection in
            // the application is limited to TLS 1.2 from the first construction on.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Does nothing when OpenHelpUri is null; otherwise it opens the URI with the shell's
        /// default handler.
        /// </summary>
        public void OpenHelp()
        {
            if (null != OpenHelpUri)
            {
                // Process.Start runs on a background task, so a slow or failing launch does not
                // block the calling (UI) thread, and any exception it raises stays on that task
                // unobserved.
                Task.Factory.StartNew(() => Process.Start(OpenHelpUri.ToString()));
            }
        }

        public SessionBindings SessionBindings { get; set; }

        /// <summary>
        /// True only when the session exists and its permission map holds "SaMBa" -&gt; "Employee"
        /// with the value "Granted"; any missing level yields false instead of a
        /// KeyNotFoundException.
        /// </summary>
        public bool IsStaffUser
        {
            get
            {
                // The ContainsKey checks run left to right under && short-circuiting, so each
                // indexer is only reached once its key is known to exist;
                // FeatureResourcePermissions itself is assumed non-null.
                return SessionBindings != null
                       && SessionBindings.FeatureResourcePermissions.FeatureResourcePermissionsMap.ContainsKey(ApplicationsFRP)
                       && SessionBindings.FeatureResourcePermissions.FeatureResourcePermissionsMap[ApplicationsFRP].ContainsKey(SambaFRP)
                       && SessionBindings.FeatureResourcePermissions.FeatureResourcePermissionsMap[ApplicationsFRP][SambaFRP] == Granted;
            }
        }

        /// <summary>
        /// Created empty in the constructor and exposed for callers to queue work; no method in
        /// this class adds to it or runs it.
        /// </summary>
        public List<Action> PostponedActions { get; private set; }

        /// <summary>
        /// ApplicationsFRP doubles as the CreatedByProduct value in UploadDocumentComment, so
        /// changing it changes what comments report as their origin.
        /// </summary>
        private const string ApplicationsFRP = "SaMBa";
        private const string SambaFRP = "Employee";
        private const string Granted = "Granted";
        public NotificationModel CurrentNotification { get; set; }

        private string _userId;
        public string UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        private string _userName;
        public string Username
        {
            get { return _userName; }
            // PropertyChanged fires only on an actual change, so assigning the same name again
            // raises no event.
            set
            {
                if (value != _userName)
                {
                    _userName = value;
                    RaisePropertyChanged("Username");
                }
            }
        }

        public Uri OpenHelpUri { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the delegate into a local first keeps a handler that unsubscribes between the
        /// null check and the call from causing a NullReferenceException.
        /// </summary>
        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Set by DownloadCertificate or DownloadCertificateCompany to a file in the temp folder;
        /// the signing methods read it for non-Token schemas together with certificatePassword.
        /// </summary>
        private string certificatePath { get; set; }
        public string certificatePassword { get; set; }
        public string certificateSchema { get; set; }
        public string certificateSchemaDescription { get; set; }
        public string ContainerId { get; set; }
        public string DocumentId { get; set; }
        public bool IsPatagonia { get; set; }
        /// <summary>
        /// Set by DownloadDocument and reused as the PUT target by UploadDocument and
        /// UploadUnsignedDocument, so those uploads require a prior DownloadDocument.
        /// </summary>
        private string UrlPdf { get; set; }
        public string Token { get; set; }
        /// <summary>
        /// PdfSourcePath holds the downloaded original and PdfTargetPath the path the signed copy
        /// is written to; publish and upload methods reset both to empty when they finish.
        /// </summary>
        private string PdfSourcePath { get; set; }
        public string PdfTargetPath { get; set; }
        public string DisagreementComment { get; set; }
        public string FileId { get; set; }
        public bool IsEmployerUser { get; set; } = false;
        public CertificateStatusRequestCompanyV1Dto CertificateRequestStatusCompany { get; set; }
        public EmployerSettingsDto EmployerSettings { get; set; }
        public EmployeeDto Employee { get; set; }
        public EncodeEmployeeInformationV1Dto EmployeeEncode { get; set; }
        public CompanyV1Dto Company { get; set; }
        public EncodeCompanyInformationV1Dto CompanyEncode { get; set; }
        public CertificateRequestStatusV1Dto CertificateRequestStatus { get; set; }
        public IHttpHelper HttpHelper { get; set; }
        public IFileHelper FileHelper { get; set; }
        public ICertificateRequestStatusEndpoint CertificateRequestStatusEndpoint { get; set; }
        public ICertificateSchemaEndpoint CertificateSchemaEndpoint { get; set; }
        public string CertificateSubjectNameHint { get; set; }

        /// <summary>
        /// Loads the employee whose primary contact matches the session's ContactId; Employee ends
        /// up null when the search returns no items, and any failure is shown to the user rather
        /// than thrown.
        /// </summary>
        public void SetEmployee()
        {
            try
            {
                // Accept is cleared and only Authorization is set; .Result blocks the calling
                // thread until the POST and the body read complete.
                using (var httpClient = HttpHelper.GetHttpClient())
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("UDSLongToken", Token);

                    HttpResponseMessage httpResponse = httpClient.PostAsync(GetEmployeeUrl(), EmployeeFilters()).Result;
                    httpResponse.EnsureSuccessStatusCode();

                    // FirstOrDefault keeps only the first match, so with several employees for one
                    // contact the rest are ignored.
                    Employee = JsonConvert
                        .DeserializeObject<EmployeeListDto>(httpResponse.Content.ReadAsStringAsync().Result)
                        .Items.FirstOrDefault();

                }
            }
            catch (Exception ex)
            {
                Utils.ShowMessage(ex.Message, MessageBoxButton.OK,
                    MessageBoxImage.None);
            }
        }

        /// <summary>
        /// The company id comes from SessionBindings.CompanyId and is URL-encoded before replacing
        /// the {companyId} placeholder; the samba endpoints below use
        /// ApplicationConfiguration["CompanyId"] instead, without encoding.
        /// </summary>
        private string GetEmployeeUrl()
        {
            var url = AuthorizationSingleton.Instance.Domain + "/api/core/v3/companies/{companyId}/employees/search";
            url = url.Replace("{companyId}", HttpUtility.UrlEncode(SessionBindings.CompanyId));

            return url;
        }

        /// <summary>
        /// Builds the search body: one equality filter on primaryContact.id plus an expand list
        /// that makes the response include the contact and its national identities, which
        /// SetCetificateSubjectNameHint later reads.
        /// </summary>
        private HttpContent EmployeeFilters()
        {
            var postSearchDto = new PostSearchDto
            {
                FilterSearchSort = new FilterSearchSortRequest()
            };

            var expand = new[] { "primaryContactExpanded", "primaryContactExpanded.nationalIdentitiesExpanded" };

            var filterList = new
            {
                items = new List<object>()
            };

            // The verbatim identifier @operator serializes as a JSON property named "operator",
            // which cannot be written as a plain C# identifier.
            var filterPrimaryContactId = new
            {
                property = "primaryContact.id",
                @operator = "EQ",
                value = SessionBindings.ApplicationConfiguration["ContactId"]
            };

            filterList.items.Add(filterPrimaryContactId);

            // string.Join yields
            // "primaryContactExpanded,primaryContactExpanded.nationalIdentitiesExpanded", appended
            // to Expand.
            postSearchDto.Expand += string.Join(",", expand);
            // The filter is serialized on its own first, so it travels as a JSON string inside the
            // outer body rather than as a nested object, e.g.
            // "{\"items\":[{\"property\":\"primaryContact.id\",\"operator\":\"EQ\",...}]}".
            postSearchDto.FilterSearchSort.Filter = JsonConvert.SerializeObject(filterList);

            return new StringContent(JsonConvert.SerializeObject(postSearchDto), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Requires Employee from SetEmployee; unlike SetEmployee it has no catch, so a null
        /// Employee, a network error or a non-success status propagates to the caller.
        /// </summary>
        public void SetEmployeeEncode()
        {
            using (var httpClient = HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("UDSLongToken", Token);

                var url = AuthorizationSingleton.Instance.Domain + "/api/samba-payslip/v1/employee-information/" + Employee.Id;

                HttpResponseMessage httpResponse = httpClient.GetAsync(url).Result;
                httpResponse.EnsureSuccessStatusCode();

                EmployeeEncode = JsonConvert.DeserializeObject<EncodeEmployeeInformationV1Dto>(httpResponse.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// Fetches the company record by ApplicationConfiguration["CompanyId"]; errors propagate to
        /// the caller.
        /// </summary>
        public void SetCompany()
        {
            using (var httpClient = HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("UDSLongToken", Token);

                var url = AuthorizationSingleton.Instance.Domain + "/api/samba-contact/v1/companies/" + SessionBindings.ApplicationConfiguration["CompanyId"];

                HttpResponseMessage httpResponse = httpClient.GetAsync(url).Result;
                httpResponse.EnsureSuccessStatusCode();

                Company = JsonConvert.DeserializeObject<CompanyV1Dto>(httpResponse.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// Same pattern as SetCompany against the payslip company-information endpoint, storing the
        /// result in CompanyEncode.
        /// </summary>
        public void SetCompanyEncode()
        {
            using (var httpClient = HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("UDSLongToken", Token);

                var url = AuthorizationSingleton.Instance.Domain + "/api/samba-payslip/v1/company-information/" + SessionBindings.ApplicationConfiguration["CompanyId"];

                HttpResponseMessage httpResponse = httpClient.GetAsync(url).Result;
                httpResponse.EnsureSuccessStatusCode();

                CompanyEncode = JsonConvert.DeserializeObject<EncodeCompanyInformationV1Dto>(httpResponse.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// Shorthand for a status change with no certificate bytes; 1900-01-01 is sent as the
        /// expiration date in that case.
        /// </summary>
        public async Task UpdateCertificateStatus(string code, string description, int schemaId)
        {
            await UpdateCertificateStatus(code, description, null, new DateTime(1900, 1, 1), schemaId);
        }

        /// <summary>
        /// Reads the current request first because the update must carry its server Id; the update
        /// call then runs on a thread-pool task so the blocking endpoint call does not hold the
        /// caller.
        /// </summary>
        public async Task UpdateCertificateStatus(string code, string description, byte[] pkcs12, DateTime dateOfExpiration, int schemaId)
        {
            // This Get receives Token alone, while DownloadCertificate prefixes it with
            // "UDSLongToken "; the endpoint is given whatever string each caller builds.
            CertificateRequestStatus = CertificateRequestStatusEndpoint.Get(Employee.Id, Token);
            await Task.Run(() =>
            {
                return CertificateRequestStatusEndpoint.Update(
                    new CertificateRequestStatusV1Dto()
                    {
                        CertificateStatus = new CertificateStatusDto()
                        {
                            Code = code,
                            Description = description
                        },
                        CompanyId = SessionBindings.CompanyId,
                        EmployeeId = Employee.Id,
                        Certificate = pkcs12,
                        Id = CertificateRequestStatus.Id,
                        DateOfExpiration = dateOfExpiration,
                        CertificateSchema = new CertificateSchemaDto() { Id = schemaId }
                    },
                    Token
                    );
            });
            // The local copy is patched after the update succeeds so callers see the new code and
            // description without fetching the request again; if Update throws, these lines are
            // skipped and the local status stays as read.
            CertificateRequestStatus.CertificateStatus.Code = code;
            CertificateRequestStatus.CertificateStatus.Description = description;
        }

        /// <summary>
        /// Fetches the employee's certificate request, writes its certificate bytes to a temp file
        /// and records the path and schema description for the signing step.
        /// </summary>
        public void DownloadCertificate()
        {
            CertificateRequestStatus = CertificateRequestStatusEndpoint.Get(Employee.Id, "UDSLongToken " + Token);
            // A missing schema is treated as Id 0, so the checks below and in the signing methods
            // never dereference a null schema.
            CertificateRequestStatus.CertificateSchema = CertificateRequestStatus.CertificateSchema ?? new CertificateSchemaDto() { Id = 0 };
            // The Token schema stores a public certificate (.cer) whose private key must come from
            // the user's store; every other schema is written as .pfx and later opened with
            // certificatePassword.
            var certificateName = "PayslipCertificate" +
                                  (CertificateRequestStatus.CertificateSchema.Id == (int)Encode.PayslipsAPI.Enumerations.CertificateSchemaType.Token ? ".cer" : ".pfx");
            this.certificateSchemaDescription = CymeDex.HelperClasses.CertificateSchemaUtil.GetCertificateSchemaDescription(CertificateRequestStatus.CertificateSchema.Id);
            // The fixed name means each download overwrites the previous certificate file in the
            // temp folder.
            this.certificatePath = Path.Combine(Path.GetTempPath(), certificateName);
            FileHelper.WriteAllBytes(this.certificatePath, CertificateRequestStatus.Certificate);
        }

        /// <summary>
        /// Loads the company signing settings and, when an employee is known, copies the employee's
        /// code, company, name, language and contact into them.
        /// </summary>
        public async Task SetEmployerSettings()
        {
            var url = AuthorizationSingleton.Instance.Domain + "/api/samba-payslip/v1/company-sign-settings";

            try
            {
                using (var httpClient = HttpHelper.GetHttpClient())
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("UDSLongToken", Token);

                    HttpResponseMessage httpResponse = await httpClient.GetAsync($"{url}");
                    httpResponse.EnsureSuccessStatusCode();

                    string stringData = await httpResponse.Content.ReadAsStringAsync();
                    EmployerSettings = JsonConvert.DeserializeObject<EmployerSettingsDto>(stringData);

                    // Employee.Id is read without a null check on Employee; if Employee is null
                    // the exception is raised inside the try and ends as a message box with
                    // EmployerSettings already assigned.
                    if (!string.IsNullOrEmpty(Employee.Id))
                    {
                        EmployerSettings.Code = Employee.Code;
                        EmployerSettings.CompanyId = Employee.CompanyId;
                        EmployerSettings.Name = Employee.Name;
                        EmployerSettings.Lang = Employee.Lang;
                        EmployerSettings.PrimaryContactExpanded = Employee.PrimaryContactExpanded;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.ShowMessage(ex.Message, MessageBoxButton.OK,
                    MessageBoxImage.None);
            }
        }

        /// <summary>
        /// Resolves the storage base URL, downloads the document into the temp folder and derives
        /// the signed file's path by prefixing the file name with "S_".
        /// </summary>
        public async Task DownloadDocument()
        {
           
            string uri = "";
            // A "DocumentServices" route in the session overrides the default storage path under
            // the authorization domain; the same choice is repeated in every storage call below.
            if (SessionBindings.RoutingTable.ContainsKey("DocumentServices"))
            {
                uri = SessionBindings.RoutingTable["DocumentServices"];
            }
            else
            {

                uri = AuthorizationSingleton.Instance.Domain + "/api/storage";
            }

            UrlPdf = uri + "/v1/Folders/" + ContainerId + "/documents/" + DocumentId;

            using (var httpClient = HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue(
                        "UDSLongToken", Token);

                HttpResponseMessage httpResponse = await httpClient.GetAsync(UrlPdf);
                httpResponse.EnsureSuccessStatusCode();

                var httpResponseStream = await httpResponse.Content.ReadAsStreamAsync();
                // The file name comes from the response's Content-Disposition filename* value, and
                // Path.GetFileName drops any directory part; a response without that header makes
                // ContentDisposition null and this line throws.
                PdfSourcePath = Path.Combine(Path.GetTempPath(),
                    Path.GetFileName(httpResponse.Content.Headers.ContentDisposition.FileNameStar));
               
                // An earlier copy with the same name is removed first, since OpenWrite would
                // otherwise leave trailing bytes of a longer old file.
                if (FileHelper.Exists(PdfSourcePath))
                {
                    FileHelper.Delete(PdfSourcePath);
                }

                using (FileStream fileStream = FileHelper.OpenWrite(PdfSourcePath))
                {
                    httpResponseStream.CopyTo(fileStream);
                }

                // Path.GetTempPath ends with a separator, so inserting at its length puts "S_" at
                // the start of the file name, e.g. temp "C:\Temp\" and "U_recibo.pdf" give
                // "C:\Temp\S_U_recibo.pdf".
                PdfTargetPath = PdfSourcePath.Insert(Path.GetTempPath().Length, "S_");

                // Continuing the example, "S_U_" collapses to "S_", giving "C:\Temp\S_recibo.pdf";
                // a name without a "U_" prefix keeps the plain "S_" prefix. The first letter of
                // this name later becomes the published status.
                PdfTargetPath = PdfTargetPath.Replace("S_U_", "S_");
                
            }
           

        }

        /// <summary>
        /// Signs the last page of PdfSourcePath with the employee certificate and writes the result
        /// to PdfTargetPath; needs DownloadDocument and DownloadCertificate (which sets
        /// CertificateRequestStatus) to have run.
        /// </summary>
        public void SignDocument()
        {
            var doc = new PdfDocument();
            doc.LoadFromFile(PdfSourcePath);

            // For the Token schema the key comes from the Windows certificate store; otherwise the
            // downloaded .pfx at certificatePath is opened with certificatePassword.
            PdfCertificate cert =
                CertificateRequestStatus.CertificateSchema.Id ==
                (int)Encode.PayslipsAPI.Enumerations.CertificateSchemaType.Token ?
                this.getPDFCertificateFromToken() :
                new PdfCertificate(certificatePath, certificatePassword);

            // The expiration string is parsed with the current culture; an expired certificate
            // stops signing before the document is touched, so no output file is written.
            if (DateTime.Parse(cert.GetExpirationDateString()) < DateTime.Now)
            {
                throw new CertificateExpiredException("Certificado Expirado.");
            }

            // These are the default signature box coordinates. A disagreement comment moves the
            // box sideways only, and the Patagonia layout uses its own pair of values.
            var x = 250;
            var y = 450;
           
            if (!string.IsNullOrEmpty(DisagreementComment))
            {
                x = 340;
                y = 450;
            }

            if (IsPatagonia)
            {
                x = 195;
                y = 532;

                if (!string.IsNullOrEmpty(DisagreementComment))
                {
                    x = 302;
                    y = 532;
                }
            }

            // The signature box is 90 by 45 units at the chosen x, y on the last page; a
            // single-page document places it on page one.
            var sign = new PdfSignature(doc, doc.Pages[doc.Pages.Count - 1], cert, "Requested");
            sign.Bounds = new System.Drawing.RectangleF(new System.Drawing.PointF(x, y), new System.Drawing.SizeF(90, 45));
            sign.IsTag = true;
            sign.DigitalSignerLable = Resources.DigitalSignerLable;
            sign.DigitalSigner = Username;

            // The reason line appears only for a disagreement, so a plain signature carries no
            // reason label.
            if (!string.IsNullOrEmpty(DisagreementComment))
            {
                sign.ReasonLabel = Resources.ReasonLabel;
                sign.Reason = DisagreementComment;
            }

            sign.DateLabel = Resources.DateLabel;
            sign.Date = DateTime.Now;
            sign.ContactInfoLabel = Resources.ContactInfoLabel;
            sign.ContactInfo = Username;
            sign.Certificated = false;
            // Certificated is false, so this is an approval signature, with ForbidChanges recorded
            // as the permission flag; SaveToFile writes to PdfTargetPath, leaving the downloaded
            // original untouched.
            sign.DocumentPermissions = PdfCertificationFlags.ForbidChanges;
            doc.SaveToFile(PdfTargetPath);
            doc.Close();
        }

        /// <summary>
        /// Uploads the signed file to UrlPdf, retrying under a new name on 409 Conflict, then reads
        /// the document's storage metadata and sends a republish request built from it; both PDF
        /// paths are cleared at the end.
        /// </summary>
        public async Task UploadDocument()
        {
            using (var httpClient = HttpHelper.GetHttpClient())
            {
                int count = 0;
                bool fileUpload = false;

                // Headers and the multipart form are rebuilt on each pass because a request
                // message and its content cannot be sent twice.
                do
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json"));
                    httpClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue(
                            "UDSLongToken", Token);

                    var form = new MultipartFormDataContent("---------" + Guid.NewGuid().ToString());
                    var arch = new StreamContent(FileHelper.OpenRead(PdfTargetPath));

                    arch.Headers.Add("Content-Type", "application/pdf");

                    form.Add(arch, "file[]", Path.GetFileName(PdfTargetPath));

                    var httpRequest = new HttpRequestMessage(HttpMethod.Put, UrlPdf)
                    {
                        Content = form
                    };

                    // The request is sent before the try, so network exceptions leave the method
                    // directly; only status-code failures reach the catch.
                    var httpResponse = await httpClient.SendAsync(httpRequest);

                    try
                    {
                        httpResponse.EnsureSuccessStatusCode();
                        fileUpload = true;
                    }
                    catch (Exception ex)
                    {
                        // The conflict case is recognised by the exception message text containing
                        // "409 (Conflict)"; any other failure is rethrown and ends the upload.
                        if (ex.Message.Contains(
                                "409 (Conflict)")) // si la respuesta es status code 409, se renombra el archivo con sufijo numerico y se vuelve a intentar
                        {
                            count++;
                            string path;

                            // First retry appends "1" before the extension: "S_recibo.pdf" becomes
                            // "S_recibo1.pdf".
                            if (count == 1)
                            {
                                path = PdfTargetPath.Replace(".pdf", count + ".pdf");
                            }
                            else
                            {
                                // Later retries strip the previous number plus ".pdf" and append
                                // the new one: count 2 removes 4 + 1 characters ("1.pdf") to give
                                // "S_recibo2.pdf"; count 10 removes "9.pdf" and gives
                                // "S_recibo10.pdf".
                                path = PdfTargetPath.Substring(0, PdfTargetPath.Length - 4 - (count - 1).ToString().Length) +
                                       count + ".pdf";
                            }

                            // The file is renamed on disk so the next pass uploads it under the
                            // new name, and PdfTargetPath follows it.
                            System.IO.File.Move(PdfTargetPath, path);
                            PdfTargetPath = path;
                        }
                        else
                        {
                            throw ex;
                        }
                    }

                } while (!fileUpload);
            }

            // The modified date from this storage read is echoed into the republish body, so the
            // read must follow the successful upload.
            StorageV1Dto storage = null;
            using (var httpClient = HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue(
                        "UDSLongToken", Token);

                var uri = string.Empty;

                if (SessionBindings.RoutingTable.ContainsKey("DocumentServices"))
                {
                    uri = SessionBindings.RoutingTable["DocumentServices"];
                }
                else
                {
                    uri = AuthorizationSingleton.Instance.Domain + "/api/storage";
                }

                // This URL uses lowercase "folders" while UrlPdf uses "Folders"; both point at
                // ContainerId and DocumentId.
                uri = uri + "/v1/folders/" + ContainerId + "/documents/" + DocumentId;

                var httpRequest = new HttpRequestMessage(HttpMethod.Get, uri);
                var httpResponse = await httpClient.SendAsync(httpRequest);

                try
                {
                    httpResponse.EnsureSuccessStatusCode();
                    storage = JsonConvert.DeserializeObject<StorageV1Dto>(
                        await httpResponse.Content.ReadAsStringAsync());
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            using (var httpClient = HttpHelper.GetHttpClient())
            {
                // The status sent is the first character of the file name, which is "S" for names
                // built by DownloadDocument; title is the final file name after any conflict
                // renames.
                PublishItemV1Dto item = new PublishItemV1Dto()
                {
                    id = DocumentId,
                    title = Path.GetFileName(PdfTargetPath),
                    data = new Dictionary<string, object>
                    {
                        {"modifiedDate", storage.Data.ModifiedDate},
                        {"status", Path.GetFileName(PdfTargetPath).Substring(0, 1)},
                    }
                };

                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue(
                        "UDSLongToken", Token);

                var url = AuthorizationSingleton.Instance.Domain + "/api/samba-payslip/v1/search/republish";

                var httpRequest = new HttpRequestMessage(HttpMethod.Put, url)
                {
                    Content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")
                };

                var httpResponse = await httpClient.SendAsync(httpRequest);

                try
                {
                    httpResponse.EnsureSuccessStatusCode();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            // Clearing both paths marks the document as finished; a later DeleteDocument then does
            // nothing.
            PdfSourcePath = string.Empty;
            PdfTargetPath = string.Empty;
        }

        /// <summary>
        /// Posts the disagreement text as a comment attached to DocumentId, created by the
        /// session's contact; with no comment nothing is sent.
        /// </summary>
        public async Task UploadDocumentComment()
        {
            if (!string.IsNullOrEmpty(DisagreementComment))
            {
                using (var httpClient = HttpHelper.GetHttpClient())
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json"));
                    httpClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue(
                            "UDSLongToken", Token);

                    var url = AuthorizationSingleton.Instance.Domain + "/api/notes/v1/comments";


                    var content = new StringContent(
                        JsonConvert.SerializeObject(new
                        {
                            items = new List<CommentV1Dto>
                            {
                                new CommentV1Dto
                                {
                                    CompanyId = SessionBindings.ApplicationConfiguration["CompanyId"],
                                    CreatedByContactId = SessionBindings.ApplicationConfiguration["ContactId"],
                                    CreatedByProduct = ApplicationsFRP,
                                    EntityId = DocumentId,
                                    IsDeleted = false,
                                    NoteData = DisagreementComment,
                                    NoteNumber = 0,
                                    NoteType = "Melvabex.DMS",
                                    Parent = ""
                                }
                            }
                        }
                        ), Encoding.UTF8, "application/json");

                    var httpRequest = new HttpRequestMessage(HttpMethod.Post, url)
                    {
                        Content = content
                    };

                    var httpResponse = await httpClient.SendAsync(httpRequest);

                    httpResponse.EnsureSuccessStatusCode();
                }
            }
        }

        /// <summary>
        /// Posts an empty-bodied notification request for the current employee, only when a
        /// disagreement comment exists; Employee must be set.
        /// </summary>
        public async Task SendEmailNotification()
        {
            if (!string.IsNullOrEmpty(DisagreementComment))
            {
                using (var httpClient = HttpHelper.GetHttpClient())
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json"));
                    httpClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue(
                            "UDSLongToken", Token);

                    var url = AuthorizationSingleton.Instance.Domain + "/api/samba-payslip/v1/payslip/SendDisagreementNotification/" + Employee.Id;

                    var httpRequest = new HttpRequestMessage(HttpMethod.Post, url);

                    var httpResponse = await httpClient.SendAsync(httpRequest);

                    httpResponse.EnsureSuccessStatusCode();
                }
            }
        }

        /// <summary>
        /// Puts the original, unsigned download back to UrlPdf without the conflict retry, then
        /// clears both paths; DownloadDocument must have run first.
        /// </summary>
        public async Task UploadUnsignedDocument()
        {

            using (var httpClient = HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue(
                        "UDSLongToken", Token);

                var form = new MultipartFormDataContent("---------" + Guid.NewGuid().ToString());
                var arch = new StreamContent(FileHelper.OpenRead(PdfSourcePath));

                arch.Headers.Add("Content-Type", "application/pdf");

                form.Add(arch, "file[]", Path.GetFileName(PdfSourcePath));

                var httpRequest = new HttpRequestMessage(HttpMethod.Put, UrlPdf)
                {
                    Content = form
                };

                var httpResponse = await httpClient.SendAsync(httpRequest);

                httpResponse.EnsureSuccessStatusCode();
            }

            PdfSourcePath = string.Empty;
            PdfTargetPath = string.Empty;
        }

        /// <summary>
        /// Only the downloaded source file is removed; a signed copy at PdfTargetPath stays on disk
        /// while its path is cleared. Nothing happens once the paths are already empty.
        /// </summary>
        public void DeleteDocument()
        {
            if (!String.IsNullOrEmpty(PdfSourcePath))
            {
                File.Delete(PdfSourcePath);
                PdfSourcePath = string.Empty;
                PdfTargetPath = string.Empty;
            }
        }

        /// <summary>
        /// Sets the subject hint from the company signer's national id for employers, or from the
        /// employee's "AR-CUIL" identity otherwise, with hyphens removed, e.g. "12-345-6" becomes
        /// "123456".
        /// </summary>
        public void SetCetificateSubjectNameHint(bool isEmployer)
        {
            if (isEmployer)
            {
                // The async settings load is run synchronously and awaited with Wait, so the hint
                // is set before this method returns; load errors are already shown inside
                // SetEmployerSettings.
                Task.Run(() => this.SetEmployerSettings()).Wait();
                // When the settings are missing or carry no signer id, the hint keeps whatever
                // value it had before.
                if (EmployerSettings != null && !string.IsNullOrEmpty(EmployerSettings.CompanySignerNationalId))
                {
                    this.CertificateSubjectNameHint = EmployerSettings.CompanySignerNationalId.Replace("-", string.Empty);
                }
            }
            else if (Employee != null)
            {
                // Reads the identities expanded by EmployeeFilters; a null PrimaryContactExpanded
                // or NationalIdentitiesExpanded would throw here.
                var cuilEmployee = from c in Employee.PrimaryContactExpanded.NationalIdentitiesExpanded
                             where c.Kind.Id == "AR-CUIL"
                             select c;

                var cuil = cuilEmployee.FirstOrDefault();
                // Without an "AR-CUIL" identity there is no hint.
                this.CertificateSubjectNameHint = cuil?.Masked.Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Company-level counterpart of UpdateCertificateStatus: reads the current company request,
        /// sends the new status with the certificate as Base64 text, then mirrors the code and
        /// description locally.
        /// </summary>
        public async Task UpdateCertificateEmployerStatus(string code, string description, byte[] pkcs12, DateTime dateOfExpiration, int schemaId)
        {
            CertificateRequestStatusCompany = CertificateRequestStatusEndpoint.GetCertificateCompany(Token);
            await Task.Run(() =>
            {
                return CertificateRequestStatusEndpoint.UpdateCertificateCompany(
                    new CertificateStatusRequestCompanyV1Dto()
                    {
                        CertificateStatus = new CertificateStatusDto()
                        {
                            Code = code,
                            Description = description
                        },
                        Certificate = null,
                        CertificateBase64 = Convert.ToBase64String(pkcs12),
                        ExpirationDate = dateOfExpiration,
                        CertificateSchema = new CertificateSchemaDto()
                        {
                            Id = schemaId,
                            Code = ((CertificateSchemaType)schemaId).GetText(),
                            Description = CymeDex.HelperClasses.CertificateSchemaUtil.GetCertificateSchemaDescription(schemaId)
                        }
                    },
                    Token
                    );
            });
            CertificateRequestStatusCompany.CertificateStatus.Code = code;
            CertificateRequestStatusCompany.CertificateStatus.Description = description;
        }

        /// <summary>
        /// Fetches the company certificate, decodes its Base64 payload into Certificate and writes
        /// it to the same temp file name used for employee certificates, overwriting it.
        /// </summary>
        public void DownloadCertificateCompany()
        {
            CertificateRequestStatusCompany = CertificateRequestStatusEndpoint.GetCertificateCompany("UDSLongToken " + Token);
            CertificateRequestStatusCompany.CertificateSchema = CertificateRequestStatusCompany.CertificateSchema ?? new CertificateSchemaDto() { Id = 0 };
            // An invalid or null CertificateBase64 makes this throw before anything is written to
            // disk.
            CertificateRequestStatusCompany.Certificate = Convert.FromBase64String(CertificateRequestStatusCompany.CertificateBase64);
            var certificateName = "PayslipCertificate" +
                                  (CertificateRequestStatusCompany.CertificateSchema.Id == (int)Encode.PayslipsAPI.Enumerations.CertificateSchemaType.Token ? ".cer" : ".pfx");
            this.certificateSchemaDescription = CymeDex.HelperClasses.CertificateSchemaUtil.GetCertificateSchemaDescription(CertificateRequestStatusCompany.CertificateSchema.Id);
            this.certificatePath = Path.Combine(Path.GetTempPath(), certificateName);
            FileHelper.WriteAllBytes(this.certificatePath, CertificateRequestStatusCompany.Certificate);
        }

        /// <summary>
        /// Downloads a document by explicit container and document ids into the temp folder; unlike
        /// DownloadDocument it leaves UrlPdf alone and sets the target to the same path, so signing
        /// overwrites the download in place.
        /// </summary>
        public async System.Threading.Tasks.Task DownloadDocumentDMSAsync(string containerId, string documentId)
        {
            string uri;
            string dmsUri;
            if (SessionBindings.RoutingTable.TryGetValue("DocumentServices", out dmsUri))
            {
                uri = dmsUri;
            }
            else
            {
                uri = AuthorizationSingleton.Instance.Domain + "/api/storage";
            }

            string urlPdf = uri + "/v1/folders/" + containerId + "/documents/" + documentId;

            using (HttpClient httpClient = HttpHelper.GetHttpClient())
            {
                // All default headers are cleared here, not only Accept, before Authorization is
                // set.
                httpClient.DefaultRequestHeaders.Clear();
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("UDSLongToken", Token);

                HttpResponseMessage httpResponse = await httpClient.GetAsync(urlPdf);

                httpResponse.EnsureSuccessStatusCode();

                using (var httpResponseStream = await httpResponse.Content.ReadAsStreamAsync())
                {
                    PdfSourcePath = Path.Combine(Path.GetTempPath(),
                        Path.GetFileName(httpResponse.Content.Headers.ContentDisposition.FileNameStar));

                    if (FileHelper.Exists(PdfSourcePath))
                    {
                        FileHelper.Delete(PdfSourcePath);
                    }

                    using (FileStream fileStream = FileHelper.OpenWrite(PdfSourcePath))
                    {
                        // The copy is awaited, and the response stream is disposed with its using
                        // block, so the file is complete and closed before the paths are set.
                        await httpResponseStream.CopyToAsync(fileStream);
                    }
                }
            }

            PdfTargetPath = PdfSourcePath;
        }

        /// <summary>
        /// Signs the last page with the company certificate; needs DownloadCertificateCompany and
        /// DownloadDocumentDMSAsync first. The box position is given in centimetres converted at 96
        /// units per inch.
        /// </summary>
        public void SignDocumentEmployer(bool isPatagonia)
        {
            int dpi = 96;
            // 17 cm × 96 / 2.54 ≈ 642.5 and 11.9 cm ≈ 449.8; with isPatagonia the values become 18
            // cm ≈ 680.3 and 14.1 cm ≈ 532.9.
            float x = 17.0f * dpi / 2.54f;
            float y = 11.9f * dpi / 2.54f;

            if (isPatagonia)
            {
                x = 18.0f * dpi / 2.54f;
                y = 14.1f * dpi / 2.54f;
            }

            var doc = new PdfDocument();
            doc.LoadFromFile(this.PdfSourcePath);

            // CertificateRequestStatus is rebuilt from the company status because the schema check
            // below and getPDFCertificateFromToken both read that property.
            this.CertificateRequestStatus = new CertificateRequestStatusV1Dto()
            {
                Certificate = CertificateRequestStatusCompany.Certificate,
                CertificateSchema = CertificateRequestStatusCompany.CertificateSchema,
                CertificateStatus = CertificateRequestStatusCompany.CertificateStatus,
                DateOfExpiration = CertificateRequestStatusCompany.ExpirationDate,
                Expired = CertificateRequestStatusCompany.ExpirationDate < DateTime.Now
            };

            PdfCertificate cert =
                CertificateRequestStatus.CertificateSchema.Id ==
                (int)Encode.PayslipsAPI.Enumerations.CertificateSchemaType.Token ?
                this.getPDFCertificateFromToken() :
                new PdfCertificate(certificatePath, certificatePassword);

            if (DateTime.Parse(cert.GetExpirationDateString()) < DateTime.Now)
            {
                throw new CertificateExpiredException("Certificado Expirado.");
            }

            PdfSignature sign = new PdfSignature(doc, doc.Pages[doc.Pages.Count - 1], cert, "Requested");
            sign.Bounds = new System.Drawing.RectangleF(new System.Drawing.PointF(x, y), new System.Drawing.SizeF(110, 45));
            sign.IsTag = true;
            sign.DigitalSignerLable = Resources.DigitalSignerLable + ":\n";

            // The signer shown is the certificate's common name, e.g. subject "CN=Signer One,
            // O=Org" gives "Signer One"; without a CN the session Username is used.
            Regex regex = new Regex("CN=([^,]+)");
            Match match = regex.Match(cert.Subject);

            if (match.Success)
            {
                sign.DigitalSigner = match.Groups[1].Value;
            }
            else
            {
                sign.DigitalSigner = Username;
            }

            // The reason field carries the company signer's name, with its label blanked so only
            // the value shows.
            sign.ReasonLabel = "";

            if (EmployerSettings != null && !string.IsNullOrEmpty(EmployerSettings.CompanySignerName))
            {
                sign.Reason = EmployerSettings.CompanySignerName;
            }
            else
            {
                sign.Reason = "";
            }

            // When no signer reason is configured, the contact label and value keep the library
            // defaults.
            if (EmployerSettings != null && !string.IsNullOrEmpty(EmployerSettings.CompanySignerReason))
            {
                sign.ContactInfoLabel = "";
                sign.ContactInfo = EmployerSettings.CompanySignerReason;
            }

            sign.Certificated = false;
            sign.DocumentPermissions = PdfCertificationFlags.ForbidChanges;
            doc.SaveToFile(this.PdfTargetPath);
            doc.Close();
        }

        /// <summary>
        /// Uploads PdfTargetPath by PUT to the given container and document without any conflict
        /// handling; the file stream is closed once the request completes.
        /// </summary>
        public async System.Threading.Tasks.Task UploadDocumentDMSAsync(string containerId, string documentId)
        {
            string uri;
            string dmsUri;
            if (SessionBindings.RoutingTable.TryGetValue("DocumentServices", out dmsUri))
            {
                uri = dmsUri;
            }
            else
            {
                uri = AuthorizationSingleton.Instance.Domain + "/api/storage";
            }


            string urlPdf = uri + "/v1/Folders/" + containerId + "/documents/" + documentId;

            using (HttpClient httpClient = this.HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue(
                        "UDSLongToken", Token);

                MultipartFormDataContent form = new MultipartFormDataContent("---------" + Guid.NewGuid().ToString());

                using (FileStream pdfStream = File.OpenRead(this.PdfTargetPath))
                {
                    StreamContent sContent = new StreamContent(pdfStream);
                    sContent.Headers.ContentType = new MediaTypeHeaderValue("application/pdf");

                    form.Add(sContent, "file[]", Path.GetFileName(PdfTargetPath));

                    HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Put, urlPdf)
                    {
                        Content = form
                    };

                    HttpResponseMessage httpResponse = await httpClient.SendAsync(httpRequest);
                    httpResponse.EnsureSuccessStatusCode();
                }
            }
        }

        /// <summary>
        /// Returns the storage metadata of the given document; PublishUpdateDocumentEmployerAsync
        /// and its operation variant take it to supply modifiedDate.
        /// </summary>
        public async System.Threading.Tasks.Task<StorageV1Dto> GetDocumentMetadataEmployerAsync(string containerId, string documentId)
        {
            string uri;
            string dmsUri;
            if (SessionBindings.RoutingTable.TryGetValue("DocumentServices", out dmsUri))
            {
                uri = dmsUri;
            }
            else
            {
                uri = AuthorizationSingleton.Instance.Domain + "/api/storage";
            }

            uri = uri + "/v1/folders/" + containerId + "/documents/" + documentId;

            using (var httpClient = this.HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue(
                        "UDSLongToken", Token);

                HttpResponseMessage httpResponse = await httpClient.GetAsync(uri);

                httpResponse.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<StorageV1Dto>(await httpResponse.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Posts the employer signature record for the document, using the file name of
        /// PdfTargetPath as title and its first letter as status, then clears both paths; an empty
        /// PdfTargetPath makes Substring(0, 1) throw.
        /// </summary>
        public async System.Threading.Tasks.Task PublishUpdateDocumentEmployerAsync(StorageV1Dto storage, string documentId)
        {
            var item = new PublishItemV1Dto()
            {
                id = documentId,
                title = Path.GetFileName(PdfTargetPath),
                data = new Dictionary<string, object>
                    {
                        {"modifiedDate", storage.Data.ModifiedDate},                                
                        {"status", Path.GetFileName(PdfTargetPath).Substring(0,1)},
                    }
            };
            using (var httpClient = HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue(
                        "UDSLongToken", Token);

                var url = AuthorizationSingleton.Instance.Domain + "/api/samba-payslip/v1/document-sign/sambalink-signature-employer";

                HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url);
                httpRequest.Content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");

                HttpResponseMessage httpResponse = await httpClient.SendAsync(httpRequest);

                httpResponse.EnsureSuccessStatusCode();
            }

            PdfSourcePath = string.Empty;
            PdfTargetPath = string.Empty;
        }

        /// <summary>
        /// Lists the sign-process entries of an operation; the id uses Guid's default hyphenated
        /// format here, unlike the operation-monitoring calls that use "N" (32 digits, no hyphens).
        /// </summary>
        public async System.Threading.Tasks.Task<IList<DocumentSignProcessV1Dto>> DocumentSignProcessByOperationIdAsync(Guid operationId)
        {
            using (var httpClient = this.HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue(
                        "UDSLongToken", Token);
                var url = $"{AuthorizationSingleton.Instance.Domain}/api/samba-payslip/v1/document-sign-process/operation/{operationId.ToString()}";
                var httpRequest = new HttpRequestMessage(HttpMethod.Get, url);
                var httpResponse = await httpClient.SendAsync(httpRequest);

                httpResponse.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<IList<DocumentSignProcessV1Dto>>(await httpResponse.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Metadata must be non-null; a non-empty value is wrapped in double quotes on any side
        /// that lacks one, e.g. abc becomes "abc" and "abc stays "abc" with one closing quote
        /// added, while an empty string is sent unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task<OperationV1Dto> UpdateOperationAsync(Guid operationId, OperationV1Dto updatedOperation)
        {
            if(updatedOperation.Metadata.Length > 0 && updatedOperation.Metadata[0] != '\"')
            {
                updatedOperation.Metadata = "\"" + updatedOperation.Metadata;
            }

            if (updatedOperation.Metadata.Length > 0 && updatedOperation.Metadata[updatedOperation.Metadata.Length - 1] != '\"')
            {
                updatedOperation.Metadata += "\"";
            }

            using (var httpClient = this.HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue(
                        "UDSLongToken", Token);
                // The updated operation is returned as the server echoes it after the PUT.
                var url = $"{AuthorizationSingleton.Instance.Domain}/api/operation-monitoring/v1/operations/{operationId.ToString("N")}";

                HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Put, url);
                httpRequest.Content = new StringContent(JsonConvert.SerializeObject(updatedOperation), Encoding.UTF8, "application/json");

                HttpResponseMessage httpResponse = await httpClient.SendAsync(httpRequest);
                httpResponse.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<OperationV1Dto>(await httpResponse.Content.ReadAsStringAsync());
            }
        }

        public async System.Threading.Tasks.Task<OperationV1Dto> GetOperationAsync(Guid operationId)
        {
            using (var httpClient = this.HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue(
                        "UDSLongToken", Token);
                var url = $"{AuthorizationSingleton.Instance.Domain}/api/operation-monitoring/v1/operations/{operationId.ToString("N")}";

                HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, url);

                HttpResponseMessage httpResponse = await httpClient.SendAsync(httpRequest);
                httpResponse.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<OperationV1Dto>(await httpResponse.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Same publish body as PublishUpdateDocumentEmployerAsync, posted to the per-operation
        /// endpoint, returning the operation from the response; the initial empty OperationV1Dto is
        /// replaced on success and never returned on failure, since the status check throws first.
        /// </summary>
        public async System.Threading.Tasks.Task<OperationV1Dto> PublishUpdateDocumentEmployerByOperationIdAsync(StorageV1Dto storage, string documentId, Guid operationId)
        {
            OperationV1Dto operationRespuesta = new OperationV1Dto();
            var item = new PublishItemV1Dto()
            {
                id = documentId,
                title = Path.GetFileName(PdfTargetPath),
                data = new Dictionary<string, object>
                    {
                        {"modifiedDate", storage.Data.ModifiedDate},                                
                        {"status", Path.GetFileName(PdfTargetPath).Substring(0,1)},
                    }
            };
            using (var httpClient = this.HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue(
                        "UDSLongToken", Token);

                var url = AuthorizationSingleton.Instance.Domain + "/api/samba-payslip/v1/document-sign/sambalink-signature-employer/operation/" + operationId.ToString("N");

                HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url);
                httpRequest.Content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");

                HttpResponseMessage httpResponse = await httpClient.SendAsync(httpRequest);

                httpResponse.EnsureSuccessStatusCode();
                operationRespuesta = JsonConvert.DeserializeObject<OperationV1Dto>(await httpResponse.Content.ReadAsStringAsync());
            }

            PdfSourcePath = string.Empty;
            PdfTargetPath = string.Empty;

            return operationRespuesta;
        }

        /// <summary>
        /// Signs the last page of PdfSourcePath in place with the employee certificate, naming
        /// Employee.Name as signer; it needs CertificateRequestStatus and, for non-Token schemas,
        /// certificatePath.
        /// </summary>
        public void SignFile()
        {
            var doc = new PdfDocument();
            doc.LoadFromFile(PdfSourcePath);

            PdfCertificate cert =
                CertificateRequestStatus.CertificateSchema.Id ==
                (int)Encode.PayslipsAPI.Enumerations.CertificateSchemaType.Token ?
                this.getPDFCertificateFromToken() :
                new PdfCertificate(certificatePath, certificatePassword);

            if (DateTime.Parse(cert.GetExpirationDateString()) < DateTime.Now)
            {
                throw new CertificateExpiredException("Certificado Expirado.");
            }

            PdfPageBase page = doc.Pages[doc.Pages.Count - 1];

            float pageWidth = page.Size.Width;
            float pageHeight = page.Size.Height;

            SizeF signSize = new SizeF(120f, 50f);

            // The 120 by 50 box sits 10 units from the right edge and 5 from the bottom, e.g. a
            // 595 × 842 page gives location (465, 787).
            PointF signLocation = new PointF(pageWidth - signSize.Width - 10f, pageHeight - signSize.Height - 5f);

            PdfSignature sign = new PdfSignature(doc, page, cert, "Requested");
            sign.Bounds = new System.Drawing.RectangleF(signLocation, signSize);
            sign.IsTag = true;
            sign.DigitalSignerLable = Resources.DigitalSignerLable + ":\n";
            sign.DigitalSigner = Employee.Name;
            sign.DateLabel = Resources.DateLabel;
            sign.Date = DateTime.Now;
            sign.ContactInfoLabel = Resources.ContactInfoLabel;
            sign.ContactInfo = Username;
            sign.Certificated = false;
            sign.DocumentPermissions = PdfCertificationFlags.ForbidChanges;
            // The signed file replaces the source file, so PdfTargetPath is not used by this path.
            doc.SaveToFile(PdfSourcePath);
            doc.Close();
        }

        /// <summary>
        /// Marks the file as signed with a bodyless PUT for fileId and then clears both PDF paths.
        /// </summary>
        public async System.Threading.Tasks.Task PublishUpdateFileEmployeeAsync(string fileId)
        {
            using (var httpClient = HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue(
                        "UDSLongToken", Token);

                var url = AuthorizationSingleton.Instance.Domain + "/api/samba-payslip/v1/file/signature/" + fileId;

                HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Put, url);

                HttpResponseMessage httpResponse = await httpClient.SendAsync(httpRequest);

                httpResponse.EnsureSuccessStatusCode();
            }

            PdfSourcePath = string.Empty;
            PdfTargetPath = string.Empty;
        }

        /// <summary>
        /// Finds the store certificate whose subject matches the downloaded public certificate and
        /// pairs its raw data with its RSA private key for Spire.Pdf.
        /// </summary>
        private PdfCertificate getPDFCertificateFromToken()
        {
            try
            {
                X509Certificate2 certificate = new X509Certificate2(CertificateRequestStatus.Certificate);
                // The store is closed right after its collection is read; the search runs on that
                // in-memory collection, taking the first match if several share the subject.
                X509Store store = new X509Store(StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                X509Certificate2Collection col = store.Certificates;
                store.Close();
                X509Certificate2Collection find = col.Find(X509FindType.FindBySubjectDistinguishedName, certificate.Subject, false);
                // With no match, certificate becomes null and the next line throws; that, a
                // non-RSA key or an inaccessible key all end in the catch below.
                certificate = find.Count > 0 ? find[0] : null;
                return new PdfCertificate(certificate.GetRawCertData()) { PrivateKey = (RSACryptoServiceProvider)certificate.PrivateKey };
            }
            catch (Exception ex)
            {
                // Every failure here is rethrown as PersonalTokenException carrying only the
                // original message.
                throw new PersonalTokenException(ex.Message);
            }
        }
    }
}
