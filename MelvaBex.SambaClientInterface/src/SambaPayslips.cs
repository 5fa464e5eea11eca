/*
 * Uploads payslip zip archives with JSON metadata to a payslip service as multipart POST requests
 * and turns the per-employee process results into localized text; it also sets folder permissions,
 * reads the company's tax id, checks a signature permission, builds a PFX file and signs PDFs
 * locally. UploadDocuments sends the whole archive once, UploadDocumentsV2 sends one employee at a
 * time, and UploadDocumentsV3 makes sure the search index is migrated and then uploads in
 * concurrent groups of six through UploadDocumentsV3Task, with retries. Each per-employee upload
 * uses GenerateNewZip to cut the source archive down to that employee's entry, and
 * responseTranslate merges each reply into one accumulated response. Service calls first run
 * TryCredentials and send the linked account's long token under the UDSLongToken scheme. The
 * public signing overloads turn their certificate into a PdfCertificate and share one private
 * method, which signs the last page and replaces the source file.
 */
using MelvaBex.SambaClientInterface.Dtos;
using MelvaBex.SambaClientInterface.Enumerations;
using MelvaBex.SambaClientInterface.PKCS;
using MelvaBex.SambaClientInterface.Resources;
using MelvaBex.SambaClientInterface.Shared;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Spire.Pdf;
using Spire.Pdf.Security;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace MelvaBex.SambaClientInterface
{
    /// <summary>
    /// Uses SessionBindings, BaseRoute, LinkedAccountId, TryCredentials and GetHttpClient without
    /// declaring them in this class. Every request creates its own HttpClient through GetHttpClient
    /// and disposes it when the request is done.
    /// </summary>
    public class SambaPayslips : SambaBase
    {
        /// <summary>
        /// Builds the SavePayslipsV5 address with its query parameters; only UploadDocumentsV3Task
        /// uses it.
        /// </summary>
        private UriHelper UriHelper { get; set; }
        /// <summary>
        /// The helper is created once per instance, so every upload through this object shares it.
        /// </summary>
        public SambaPayslips() : base() { UriHelper = new UriHelper(); }

        /// <summary>
        /// Sends the whole archive and the caller's JSON, unchanged, in one POST to savePayslipsV3.
        /// It then rewrites each process name, status and error message into localized resource
        /// text and returns the reply as a JSON string. Any failure, including a non-success
        /// status, reaches the caller.
        /// </summary>
        public string UploadDocuments(string xJson, string xZIPFilePath)
        {
            try
            {
                TryCredentials();
                var fileName = default(string);
                Stream stream = null;
                // With a null or blank path no file part is added, and the request carries only
                // the metadata part.
                if (!string.IsNullOrWhiteSpace(xZIPFilePath))
                {
                    fileName = Path.GetFileName(xZIPFilePath);
                    // FileMode.Open throws if the file does not exist, so a wrong path fails
                    // before any request is sent.
                    stream = new FileStream(xZIPFilePath, FileMode.Open);
                }

                Uri uri = new Uri(
                    $@"{(SessionBindings.RoutingTable.ContainsKey("SambaPayslipsServices") ? SessionBindings.RoutingTable["SambaPayslipsServices"].Replace("https", BaseRoute.Substring(0, BaseRoute.IndexOf(":"))) : BaseRoute + "/api/samba-payslip")}/v1/payslip/savePayslipsV3"
                    );

                using (var httpClient = GetHttpClient(uri))
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // When the account's token entry is null, ?. passes a null parameter and the
                    // header carries the scheme alone.
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);

                    // A GUID makes the multipart boundary unique for each request.
                    using (var multipartFormDataContent = new MultipartFormDataContent("form-data" + Guid.NewGuid().ToString()))
                    {
                        if (stream != null)
                        {
                            var streamDataContent = new StreamContent(stream);
                            // The part is named "content" and keeps the source file's own name,
                            // unlike the per-employee uploads, which always send "Payslip.zip".
                            multipartFormDataContent.Add(streamDataContent, "content", fileName);
                        }

                        HttpResponseMessage httpResponse;
                        using (var jsonData = new StringContent(xJson))
                        {
                            // The caller's JSON goes as text in the part named "metadata", with no
                            // reshaping or camel-casing.
                            multipartFormDataContent.Add(jsonData, "metadata");

                            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, uri))
                            {
                                httpRequestMessage.Content = multipartFormDataContent;
                                // .Result blocks the calling thread, and a transport failure
                                // arrives wrapped in an AggregateException.
                                httpResponse = httpClient.SendAsync(httpRequestMessage).Result;
                            }
                        }
                        
                        // A non-2xx status throws HttpRequestException here, before the body is
                        // read or translated.
                        httpResponse.EnsureSuccessStatusCode();
                        var result = JsonConvert.DeserializeObject<UploadEmployeeDocumentResponseV2Dto>(httpResponse.Content.ReadAsStringAsync().Result);

                        foreach (var employee in result.Employees)
                        {
                            foreach (var process in employee.Processes)
                            {
                                // The process name becomes a resource key by removing its spaces,
                                // so "Upload Document" looks up "UploadDocument" in the current UI
                                // culture. ResourceManager.GetString returns null for an unknown
                                // key, so an untranslated name becomes null.
                                process.ProcessName = Resources.Resources.ResourceManager.GetString(process.ProcessName.Replace(" ", ""));
                                // This is a case-sensitive substring test, so "Failed" also counts
                                // as a failure. Every other status is replaced by the success
                                // text.
                                if (process.Status.Contains("Fail"))
                                {
                                    process.Status = Resources.Resources.StatusFail;
                                    // The longer "null or empty string" text must be tested before
                                    // "value cannot be null", which it contains, or it would never
                                    // be matched. Everything from the first colon on is kept:
                                    // "value cannot be null: Name" becomes NullException + ":
                                    // Name". The message must contain a colon, because otherwise
                                    // Substring receives -1 and throws.
                                    if (process.ErrorMessage.Contains("value cannot be null or empty string"))
                                    {
                                        process.ErrorMessage = Resources.Resources.NullOrEmptyException + process.ErrorMessage.Substring(process.ErrorMessage.IndexOf(":"));
                                    }
                                    else if (process.ErrorMessage.Contains("value cannot be null"))
                                    {
                                        process.ErrorMessage = Resources.Resources.NullException + process.ErrorMessage.Substring(process.ErrorMessage.IndexOf(":"));
                                    }
                                    else if (process.ErrorMessage.Contains("Code is already in use for other employee"))
                                    {
                                        // For the duplicate-code and duplicate-email conflicts,
                                        // the whole service message is replaced and no detail is
                                        // kept.
                                        process.ErrorMessage = Resources.Resources.ConflictPropertyValueAlreadyExists;
                                    }
                                    else if (process.ErrorMessage.Contains("Email is already in use for other employee"))
                                    {
                                        process.ErrorMessage = Resources.Resources.ClientOrStaffCenterPrimaryEmailAddressInUseError;
                                    }
                                    else if (process.ErrorMessage.Contains("MelvaBexWebException"))
                                    {
                                        process.ErrorMessage = Resources.Resources.MelvaBexWebException;
                                    }
                                }
                                else
                                {
                                    process.Status = Resources.Resources.StatusSuccess;
                                }
                            }
                        }
                        // Serialized with default settings, so property names keep their .NET
                        // casing, unlike the camel-cased metadata sent by V2 and V3.
                        return JsonConvert.SerializeObject(result);
                    }
                }
            } 
            catch (Exception)
            {
                // The bare throw rethrows with the original stack trace, so this catch changes
                // nothing.
                throw;
            }
        }

        /// <summary>
        /// xJson must be a JSON array of employee payslip entries. Each entry is posted alone, with
        /// a zip holding only its PayrollFileName entry, and the replies are merged into one
        /// response whose Fails and Success are the sums over all replies. The uploads run one
        /// after another, and the first failure stops the rest and reaches the caller. With a blank
        /// path nothing is sent, and the result is an empty response with zero counts.
        /// </summary>
        public string UploadDocumentsV2(string xJson, string xZIPFilePath, ref float total)
        {
            int percent = 0;
            try
            {
                TryCredentials();

                UploadEmployeeDocumentResponseV2Dto response = new UploadEmployeeDocumentResponseV2Dto()
                {
                    Employees = new List<EmployeeUploadProcessV1Dto>(),
                    Fails = 0,
                    Success = 0
                };

                if (!string.IsNullOrWhiteSpace(xZIPFilePath))
                {
                    // The array is parsed only when a path is given, so with a blank path even
                    // invalid JSON is never read.
                    IList<EmployeePayslipV1Dto> employeesList = JsonConvert.DeserializeObject<IList<EmployeePayslipV1Dto>>(xJson);

                    foreach (EmployeePayslipV1Dto employee in employeesList)
                    {
                        percent++;
                        // percent counts the employees sent so far, so with 4 employees the first
                        // upload reports 1*100/4=25 and the last 100. The result is integer
                        // division stored as a float.
                        total = (percent * 100) / employeesList.Count;
                        // The source archive is read again for each employee, because
                        // GenerateNewZip opens it on every call.
                        ZipFile createZip = GenerateNewZip(xZIPFilePath, employee.PayrollFileName);

                        MemoryStream stream = null;
                        using (stream = new MemoryStream())
                        {
                            // Save leaves the stream positioned at its end.
                            createZip.Save(stream);

                            List<EmployeePayslipV1Dto> employees = new List<EmployeePayslipV1Dto>();
                            employees.Add(employee);
                            // The metadata is a one-element array, so the service receives the
                            // same shape as a batch. Camel-case names match what
                            // UploadDocumentsV3Task sends.
                            string json = JsonConvert.SerializeObject(
                                employees,
                                new JsonSerializerSettings
                                {
                                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                                });

                            Uri uri = new Uri(
                                $@"{(SessionBindings.RoutingTable.ContainsKey("SambaPayslipsServices") ? SessionBindings.RoutingTable["SambaPayslipsServices"].Replace("https", BaseRoute.Substring(0, BaseRoute.IndexOf(":"))) : BaseRoute + "/api/samba-payslip")}/v1/payslip/savePayslipsV3"
                            );

                            using (var httpClient = GetHttpClient(uri))
                            {
                                httpClient.DefaultRequestHeaders.Accept.Clear();
                                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);

                                using (var multipartFormDataContent = new MultipartFormDataContent("form-data" + Guid.NewGuid().ToString()))
                                {
                                    if (stream != null)
                                    {
                                        // After Save, the position is at the end, so without this
                                        // reset StreamContent would send an empty body.
                                        stream.Position = 0; // <-- Important!
                                        var streamDataContent = new StreamContent(stream);
                                        multipartFormDataContent.Add(streamDataContent, "content", "Payslip.zip");
                                    }

                                    HttpResponseMessage httpResponse;
                                    using (var jsonData = new StringContent(json))
                                    {
                                        multipartFormDataContent.Add(jsonData, "metadata");

                                        using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, uri))
                                        {
                                            httpRequestMessage.Content = multipartFormDataContent;
                                            httpResponse = httpClient.SendAsync(httpRequestMessage).Result;
                                        }
                                    }

                                    httpResponse.EnsureSuccessStatusCode();
                                    
                                    var result = JsonConvert.DeserializeObject<UploadEmployeeDocumentResponseV2Dto>(httpResponse.Content.ReadAsStringAsync().Result);
                                    // responseTranslate appends the translated employees to the
                                    // accumulated response but leaves the counters alone, so they
                                    // are added on the next two lines.
                                    responseTranslate(response, result);
                                    response.Fails += result.Fails;
                                    response.Success += result.Success;
                                }
                            }
                        }
                    }
                }

                return JsonConvert.SerializeObject(response);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// First makes sure the search index is migrated. It then uploads the employees from xJson
        /// in groups of six: the uploads of a group start together, and each failed one is retried.
        /// The three flags reach the service as lowercase query values. Through the ref parameters,
        /// the caller's variables receive the percentage done, whether any upload has succeeded,
        /// and the ids gathered so far. Upload failures are recorded in the result instead of
        /// thrown, but failures of the migration call or of JSON parsing still reach the caller.
        /// </summary>
        public string UploadDocumentsV3(
            string xJson, 
            string xZIPFilePath, 
            ref float total, 
            ref bool xSuccess, 
            ref string xEmployee, 
            bool isSignatureEnabled = true, 
            bool isPatagonia = false,
            bool signCompany = false)
        {
            int percent = 0;

            // IsIndexMigrated returns false on any error, so an unreachable check also starts
            // MigrateIndex. The 10-second pause gives the migration time, because completion is
            // not polled.
            if (!IsIndexMigrated().Result)
            {
                MigrateIndex().Wait();
                Thread.Sleep(10000);
            }

            // This 5-second pause runs on every call, even when the index was already migrated.
            Thread.Sleep(5000);
            TryCredentials();

            UploadEmployeeDocumentResponseV2Dto response = new UploadEmployeeDocumentResponseV2Dto()
            {
                Employees = new List<EmployeeUploadProcessV1Dto>(),
                Fails = 0,
                Success = 0
            };

            if (!string.IsNullOrWhiteSpace(xZIPFilePath))
            {
                // One timestamp is shared by all employees of this call and stamped on each one
                // before its upload.
                DateTime documentUploadProcessDate = DateTime.Now;
                IList<EmployeePayslipV1Dto> employeesList = JsonConvert.DeserializeObject<IList<EmployeePayslipV1Dto>>(xJson);

                int employeeGroupSize = 6;

                // The condition counts groups: with 14 employees, i takes the values 0, 1 and 2
                // (0, 6 and 12 are below 14), which gives groups of 6, 6 and 2. An empty list runs
                // no group and leaves all ref outputs unchanged.
                for (int i = 0; i * employeeGroupSize < employeesList.Count; i++)
                {
                    // The 2-second pause also runs before the first group.
                    Thread.Sleep(2000);

                    List<UploadEmployeeDocumentResponseV2Dto> processData = new List<UploadEmployeeDocumentResponseV2Dto>();
                    List<Task<UploadEmployeeDocumentResponseV2Dto>> employeeTaskList = new List<Task<UploadEmployeeDocumentResponseV2Dto>>();

                    // Skip and Take select group i. The last group may be shorter than six.
                    List<EmployeePayslipV1Dto> employeeGroup = employeesList.Skip(i * employeeGroupSize).Take(employeeGroupSize).ToList();
                    
                    Dictionary<int, EmployeePayslipV1Dto> employeeByTaskId = new Dictionary<int, EmployeePayslipV1Dto>();
                    employeeGroup.ForEach(e => 
                    {
                        e.DocumentUploadProcessDate = documentUploadProcessDate;
                        ZipFile createZip = GenerateNewZip(xZIPFilePath, e.PayrollFileName);
                        // The async method runs synchronously up to its first await, which
                        // includes saving this zip into its own memory stream. The tasks of a
                        // group therefore overlap only in their network calls.
                        employeeTaskList.Add(UploadDocumentsV3Task(e, createZip, isSignatureEnabled, isPatagonia, signCompany));
                        // The task id maps back to its employee, so the catch below can rebuild
                        // that employee's upload.
                        employeeByTaskId.Add(employeeTaskList[employeeTaskList.Count - 1].Id, e);
                        // Disposing here is possible because the upload task has already copied
                        // the archive into memory before returning.
                        createZip.Dispose();
                    });
                    foreach (Task<UploadEmployeeDocumentResponseV2Dto> employeeTask in employeeTaskList)
                    {
                        try
                        {
                            // Tasks are awaited in list order, so processData keeps the group's
                            // employee order. .Result rethrows a faulted task's error as an
                            // AggregateException, which leads to the retries.
                            processData.Add(employeeTask.Result);
                        }
                        catch
                        {
                            // A failed upload is retried up to five times, five seconds apart.
                            // Setting r to 6 ends the loop after the first success. If all five
                            // attempts fail, the employee is counted as failed with the last error.
                            for (int r = 1; r <= 5; r++)
                            {
                                try
                                {
                                    Thread.Sleep(5000);
                                    // Each retry builds a fresh zip from the source archive and
                                    // waits for it synchronously, so the retries of one employee
                                    // never overlap.
                                    processData.Add(UploadDocumentsV3Task(employeeByTaskId[employeeTask.Id], GenerateNewZip(xZIPFilePath, employeeByTaskId[employeeTask.Id].PayrollFileName), isSignatureEnabled, isPatagonia, signCompany).Result);
                                    // Setting r past 5 ends the retry loop after the first
                                    // success.
                                    r = 6;
                                }
                                catch (Exception ex)
                                {
                                    // Only the fifth failure is recorded. Its message comes from
                                    // GetBaseException, the innermost exception, so the
                                    // AggregateException wrapper does not show. The entry counts
                                    // as one fail and zero successes.
                                    if (r == 5)
                                        processData.Add(new UploadEmployeeDocumentResponseV2Dto
                                        {
                                            Employees = new List<EmployeeUploadProcessV1Dto> { new EmployeeUploadProcessV1Dto
                                            {
                                                Employee = employeeByTaskId[employeeTask.Id],
                                                Processes = new List<ProcessInformationV1Dto> { new ProcessInformationV1Dto { ProcessName = Resources.Resources.UploadDocument, Status = Resources.Resources.StatusFail, ErrorMessage = ex.GetBaseException().Message } }
                                            } },
                                            Fails = 1
                                        });
                                    // This is the loop's last statement anyway, so it only moves
                                    // on to the next attempt.
                                    continue;
                                }
                            }
                        }
                    }
                    
                    string employeeIds = string.Empty;
                    // The replies' employees are appended to the shared response, which grows
                    // across all groups.
                    processData.ToList().ForEach(r =>
                    {
                        r.Employees.ToList().ForEach(e =>
                        {
                            response.Employees.Add(e);
                        });
                    });
                    // Because response.Employees holds every group so far, the id string after the
                    // second group lists the ids of groups one and two, comma-separated. The
                    // string is rebuilt from the start for each group. Every entry must have a
                    // non-null Employee.
                    employeeIds += string.Join(",", response.Employees.ToList().Select(e => e.Employee.EmployeeId));
                    // The counters come from each reply's own Fails and Success. A retry that ran
                    // out adds exactly one fail.
                    response.Fails += processData.Sum(r => r.Fails);
                    response.Success += processData.Sum(r => r.Success);

                    percent += employeeGroup.Count;
                    // percent counts the employees of the groups sent so far. The right-hand
                    // side is integer arithmetic, so the fraction is dropped before it is stored
                    // in the float. With 14 employees, the groups report 6*100/14=42,
                    // 12*100/14=85 and 100.
                    total = (percent * 100) / employeesList.Count;

                    // Since these are ref parameters, the writes go straight to the caller's
                    // variables after each group. xSuccess becomes true as soon as any upload so
                    // far has succeeded.
                    xSuccess = response.Success > 0;
                    xEmployee = employeeIds;
                }
            }

            return JsonConvert.SerializeObject(response);
        }

        /// <summary>
        /// Posts one employee and that employee's zip to the SavePayslipsV5 address and returns the
        /// translated reply, with its counts copied. The zip is saved into memory before the first
        /// await, so the caller may dispose it as soon as this method returns a task. It does not
        /// call TryCredentials. A non-success status or a transport error faults the returned task.
        /// </summary>
        public async Task<UploadEmployeeDocumentResponseV2Dto> UploadDocumentsV3Task(EmployeePayslipV1Dto xEmployee, ZipFile xEmployeeZipFile, bool isSignatureEnabled, bool isPatagonia, bool signCompany)
        {
            UploadEmployeeDocumentResponseV2Dto response = new UploadEmployeeDocumentResponseV2Dto()
            {
                Employees = new List<EmployeeUploadProcessV1Dto>(),
                Fails = 0,
                Success = 0
            };

            string json = string.Empty;

            List<EmployeePayslipV1Dto> employeesList = new List<EmployeePayslipV1Dto>();

            MemoryStream stream = null;

            using (stream = new MemoryStream())
            {
                xEmployeeZipFile.Save(stream);

                employeesList.Add(xEmployee);
                json = JsonConvert.SerializeObject(
                    employeesList,
                    new JsonSerializerSettings
                    {
                        ContractResolver = new CamelCasePropertyNamesContractResolver()
                    });

                // bool.ToString gives "True" or "False", so ToLower sends "true" or "false".
                // CheckMigrationIndex is always "false", because UploadDocumentsV3 checks the
                // migration before it starts any upload.
                Uri uri = UriHelper.GetUri(RoutingTableEntry.SambaPayslipsServices, SambaPayslipsServicesExternalServiceUrl.SavePayslipsV5, SessionBindings,
                    new KeyValuePair<Enum, string>(SambaPayslipsServicesUrlParamTypes.CheckMigrationIndex, "false"),
                    new KeyValuePair<Enum, string>(SambaPayslipsServicesUrlParamTypes.IsSignatureEnabled, isSignatureEnabled.ToString().ToLower()),
                    new KeyValuePair<Enum, string>(SambaPayslipsServicesUrlParamTypes.IsPatagonia, isPatagonia.ToString().ToLower()),
                    new KeyValuePair<Enum, string>(SambaPayslipsServicesUrlParamTypes.SignCompany, signCompany.ToString().ToLower())
                );

                using (var httpClient = GetHttpClient(uri))
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);

                    using (var multipartFormDataContent = new MultipartFormDataContent("form-data" + Guid.NewGuid().ToString()))
                    {
                        if (stream != null)
                        {
                            // The reset is needed because Save left the position at the end of the
                            // archive.
                            stream.Position = 0; // <-- Important!
                            var streamDataContent = new StreamContent(stream);
                            multipartFormDataContent.Add(streamDataContent, "content", "Payslip.zip");
                        }


                        HttpResponseMessage httpResponse;
                        using (var jsonData = new StringContent(json))
                        {
                            multipartFormDataContent.Add(jsonData, "metadata");

                            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, uri))
                            {
                                httpRequestMessage.Content = multipartFormDataContent;
                                // This is the first await. Everything above it ran on the caller's
                                // thread.
                                httpResponse = await httpClient.SendAsync(httpRequestMessage);
                                httpRequestMessage.Dispose();
                            }
                            jsonData.Dispose();
                        }

                        // A non-success status throws here and faults the task; UploadDocumentsV3
                        // catches that at .Result and retries.
                        httpResponse.EnsureSuccessStatusCode();

                        var result = JsonConvert.DeserializeObject<UploadEmployeeDocumentResponseV2Dto>(await httpResponse.Content.ReadAsStringAsync());
                        httpResponse.Dispose();
                        // The translation mutates the reply's objects in place and moves them into
                        // this method's own response.
                        responseTranslate(response, result);
                        response.Fails += result.Fails;
                        response.Success += result.Success;
                        multipartFormDataContent.Dispose();
                    }
                    httpClient.Dispose();
                }
                stream.Dispose();
                json = string.Empty;
                employeesList = null;
            }
            return response;
        }

        /// <summary>
        /// Asks the migrate-index/complete endpoint and returns its IsComplete flag. Any failure
        /// returns false instead of throwing, whether from credentials, the network, a non-success
        /// status or JSON parsing.
        /// </summary>
        public async Task<bool> IsIndexMigrated()
        {
            try
            {
                TryCredentials();
                Uri uri = new Uri(
                    $@"{(SessionBindings.RoutingTable.ContainsKey("SambaPayslipsServices") ? SessionBindings.RoutingTable["SambaPayslipsServices"].Replace("https", BaseRoute.Substring(0, BaseRoute.IndexOf(":"))) : BaseRoute + "/api/samba-payslip")}/v1/search/migrate-index/complete"
                );

                using (var httpClient = GetHttpClient(uri))
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);

                    // This call blocks through .Result, while the body below is awaited.
                    var httpResponse = httpClient.GetAsync(uri).Result;
                    httpResponse.EnsureSuccessStatusCode();

                    var result = JsonConvert.DeserializeObject<DocumentProcessResponseV1Dto>(await httpResponse.Content.ReadAsStringAsync());
                    return result.IsComplete;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Posts an empty body to migrate-index, and throws on a non-success status. It returns
        /// once the service answers, and UploadDocumentsV3 then waits a fixed time instead of
        /// checking for completion.
        /// </summary>
        public async Task MigrateIndex()
        {
            TryCredentials();
            Uri uri = new Uri(
                $@"{(SessionBindings.RoutingTable.ContainsKey("SambaPayslipsServices") ? SessionBindings.RoutingTable["SambaPayslipsServices"].Replace("https", BaseRoute.Substring(0, BaseRoute.IndexOf(":"))) : BaseRoute + "/api/samba-payslip")}/v1/search/migrate-index"
            );

            using (var httpClient = GetHttpClient(uri))
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);

                var response = await httpClient.PostAsync(uri, null);
                response.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Applies the same name, status and error rewriting as UploadDocuments, but looks names up
        /// in Resources.Culture, and appends every employee of result to response. It never touches
        /// Fails or Success, so callers add those themselves.
        /// </summary>
        private static void responseTranslate(UploadEmployeeDocumentResponseV2Dto response, UploadEmployeeDocumentResponseV2Dto result)
        {
            foreach (var employee in result.Employees)
            {
                foreach (var process in employee.Processes)
                {
                    // When Resources.Culture is null, ResourceManager falls back to the current UI
                    // culture, which gives the same lookup as in UploadDocuments.
                    process.ProcessName = Resources.Resources.ResourceManager.GetString(process.ProcessName.Replace(" ", ""), Resources.Resources.Culture);
                    if (process.Status.Contains("Fail"))
                    {
                        process.Status = Resources.Resources.StatusFail;
                        // The most specific null message is tested first here as well, so "value
                        // cannot be null or empty string: Code" maps to NullOrEmptyException + ":
                        // Code".
                        if (process.ErrorMessage.Contains("value cannot be null or empty string"))
                        {
                            process.ErrorMessage = Resources.Resources.NullOrEmptyException + process.ErrorMessage.Substring(process.ErrorMessage.IndexOf(":"));
                        }
                        else if (process.ErrorMessage.Contains("value cannot be null"))
                        {
                            process.ErrorMessage = Resources.Resources.NullException + process.ErrorMessage.Substring(process.ErrorMessage.IndexOf(":"));
                        }
                        else if (process.ErrorMessage.Contains("Code is already in use for other employee"))
                        {
                            process.ErrorMessage = Resources.Resources.ConflictPropertyValueAlreadyExists;
                        }
                        else if (process.ErrorMessage.Contains("Email is already in use for other employee"))
                        {
                            process.ErrorMessage = Resources.Resources.ClientOrStaffCenterPrimaryEmailAddressInUseError;
                        }
                        else if (process.ErrorMessage.Contains("MelvaBexWebException"))
                        {
                            process.ErrorMessage = Resources.Resources.MelvaBexWebException;
                        }
                    }
                    else
                    {
                        process.Status = Resources.Resources.StatusSuccess;
                    }
                }
                // Each employee is appended whether or not its processes failed.
                response.Employees.Add(employee);
            }
        }


        /// <summary>
        /// Builds a zip holding only the entries whose name exactly equals payrollFileName. If
        /// nothing matches, the zip has no entries but is still uploaded. The caller disposes it.
        /// </summary>
        private static ZipFile GenerateNewZip(string xZIPFilePath, string payrollFileName)
        {
            // Callers save this archive only to memory streams, so the name does not create a
            // file.
            string fileName = @"payslip.zip";
            ZipFile createZip = new ZipFile();
            createZip.Name = fileName;
            // The source archive is closed on return by the using, which is safe because each
            // matching entry was copied out as a byte array.
            using (ZipFile oldZip = ZipFile.Read(xZIPFilePath))
            {
                foreach (ZipEntry e in oldZip)
                {
                    // The name comparison is exact and case-sensitive and includes any folder path
                    // inside the archive. A PayrollFileName with a different case or path matches
                    // nothing.
                    if (e.FileName == payrollFileName)
                    {
                        using (MemoryStream m = new MemoryStream())
                        {
                            // Extracting decompresses the entry into memory, and ToArray copies
                            // the bytes into the new archive.
                            e.Extract(m);
                            createZip.AddEntry(e.FileName, m.ToArray());
                        }
                    }
                }

                return createZip;
            }
        }

        /// <summary>
        /// Sends a PUT with no body. Both employee ids go into the path unescaped, followed by the
        /// role's numeric value, so a role whose value is 2 ends the path with "/role/2". A
        /// non-success status throws.
        /// </summary>
        public void SetFolderPermissions(string ownerEmployeeId, string employeeToSetId, DocumentManagementSystemAccessRole documentManagementSystemAccessRole)
        {
            try
            {
                TryCredentials();
                var uri = new Uri(
                    $@"{(SessionBindings.RoutingTable.ContainsKey("SambaPayslipsServices") ? SessionBindings.RoutingTable["SambaPayslipsServices"].Replace("https", BaseRoute.Substring(0, BaseRoute.IndexOf(":"))) : BaseRoute + "/api/samba-payslip")}/v1/document-permissions/employee/{ownerEmployeeId}/folder-permissions/{employeeToSetId}/role/{(int)documentManagementSystemAccessRole}"
                );

                using (var httpClient = GetHttpClient(uri))
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);
                    HttpResponseMessage httpResponse = null;

                    // The request is disposed before the status is checked, but the response it
                    // produced is still readable.
                    using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Put, uri))
                    {
                        httpResponse = httpClient.SendAsync(httpRequestMessage).Result;
                    }

                    httpResponse.EnsureSuccessStatusCode();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Reads the company record for SessionBindings.CompanyId and returns the Masked value of
        /// the first national identity whose kind id is exactly "AR-CUIT". It returns an empty
        /// string when there is none.
        /// </summary>
        public string GetCompanyTaxId()
        {
            try
            {
                TryCredentials();
                // Unlike the payslip calls, this address always comes from BaseRoute and the
                // contact service path, never from the routing table.
                var uri = new Uri(BaseRoute + "/api/samba-contact" + $@"/v1/companies/{SessionBindings.CompanyId}");

                using (var httpClient = GetHttpClient(uri))
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);
                    var httpResponse = httpClient.GetAsync(uri).Result;
                    httpResponse.EnsureSuccessStatusCode();

                    var dto = JsonConvert.DeserializeObject<CompanyV1Dto>(httpResponse.Content.ReadAsStringAsync().Result);
                    foreach (var item in dto.CompanyDetails.NationalIdentitiesExpanded)
                    {
                        if (item.Kind.Id == "AR-CUIT")
                        {
                            return item.Masked;
                        }
                    }
                }
                return "";
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the "SaMBa" feature map holds "PayslipsSignature" with exactly
        /// the value "Granted". Any other value, or a missing key, gives false.
        /// </summary>
        public bool CanSign()
        {
            try
            {
                TryCredentials();
                return SessionBindings.FeatureResourcePermissions.FeatureResourcePermissionsMap["SaMBa"].ContainsKey("PayslipsSignature")
                        && SessionBindings.FeatureResourcePermissions.FeatureResourcePermissionsMap["SaMBa"]["PayslipsSignature"] == "Granted";
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Loads the certificate file at xCerPath and hands it, with the password, to
        /// PKCS12.GeneratePkcs12. The result is then written to xPfxPath through
        /// PKCS12.GeneratePFX.
        /// </summary>
        public void GeneratePfxFile(string xCerPath, string xPassword, string xPfxPath)
        {
            try
            {

                var certificateX509 = new X509Certificate(xCerPath);
                PKCS12.GeneratePFX(PKCS12.GeneratePkcs12(xPassword, certificateX509), xPfxPath);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the certificate and its key from a file protected by certificatePassword, then
        /// signs through the shared private overload. The arguments are reordered, because that
        /// overload takes includeLocationInSignature before the coordinates.
        /// </summary>
        public void SignLocalDocument(string pdfSourcePath, string certificatePath, string certificatePassword, string digitalSigner, string locationInfo, string reason, string contactInfo, float SignX = 630, float SignY = 470, bool includeLocationInSignature = false)
        {
            try
            {
                PdfCertificate cert = new PdfCertificate(certificatePath, certificatePassword);
                SignLocalDocument(pdfSourcePath, cert, digitalSigner, locationInfo, reason, contactInfo, includeLocationInSignature, SignX, SignY);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Builds the PdfCertificate from the raw certificate bytes and the private key. A private
        /// key that is not an RSACryptoServiceProvider makes the cast throw before anything is
        /// signed.
        /// </summary>
        public void SignLocalDocument(string pdfSourcePath, X509Certificate2 x509, string digitalSigner, string locationInfo, string reason, string contactInfo,float SignX = 630, float SignY = 470, bool includeLocationInSignature = false)
        {
            try
            {
                PdfCertificate cert = new PdfCertificate(x509.GetRawCertData()) { PrivateKey = (System.Security.Cryptography.RSACryptoServiceProvider)x509.PrivateKey };
                SignLocalDocument(pdfSourcePath, cert, digitalSigner, locationInfo, reason, contactInfo, includeLocationInSignature, SignX, SignY);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Signs the last page inside a 110 by 44 box at (SignX, SignY) and writes the signed copy
        /// as "&lt;name&gt;Signed&lt;ext&gt;" beside the source. That copy then replaces the source
        /// and is deleted. A failure while loading, signing or saving leaves the source untouched
        /// and reaches the caller.
        /// </summary>
        private void SignLocalDocument(string pdfSourcePath, PdfCertificate cert, string digitalSigner, string locationInfo, string reason, string contactInfo, bool includeLocationInSignature, float SignX = 630, float SignY = 470)
        {
            PdfDocument doc = null;
            try
            {
                //Create pdf document
                doc = new PdfDocument();
                //Load source pdf document
                doc.LoadFromFile(pdfSourcePath);

                //Create signature
                PdfSignature signature = new PdfSignature(doc, doc.Pages[doc.Pages.Count - 1], cert, "Requested");

                //Bounds for the signature
                signature.Bounds = new RectangleF(new PointF(SignX, SignY), new SizeF(110, 44));
                signature.IsTag = true;

                signature.DigitalSignerLable = Resources.Resources.DigitalSignerLable;
                signature.DigitalSigner = digitalSigner;
                // The distinguished name shown is contactInfo prefixed with "DN:", not taken from
                // the certificate.
                signature.DistinguishedName = "DN:" + contactInfo;

                // Location label and value appear only on request. Otherwise they are never set,
                // and the locationInfo argument is ignored.
                if (includeLocationInSignature)
                {
                    signature.LocationInfoLabel = Resources.Resources.LocationInfoLabel;
                    signature.LocationInfo = locationInfo;
                }

                signature.ReasonLabel = Resources.Resources.ReasonLabel;
                signature.Reason = reason;

                signature.DateLabel = Resources.Resources.DateLabel;
                // The signing time is the local clock at the moment of signing.
                signature.Date = DateTime.Now;

                signature.ContactInfoLabel = Resources.Resources.ContactInfoLabel;
                signature.ContactInfo = contactInfo;

                signature.Certificated = false;
                signature.DocumentPermissions = PdfCertificationFlags.ForbidChanges;

                // "Signed" goes before the file's extension, whatever its case.
                string filePath = Path.Combine(Path.GetDirectoryName(pdfSourcePath), Path.GetFileNameWithoutExtension(pdfSourcePath) + "Signed" + Path.GetExtension(pdfSourcePath));

                //Save pdf file
                try
                {
                    doc.SaveToFile(filePath);
                }
                catch (Exception ex)
                {
                    // A save error always rethrows, even when an output file exists, so the
                    // source is kept.
                    throw ex;
                }
                // The document is closed before the source is deleted, so any hold it keeps on the
                // loaded file is released first.
                doc.Close();
                // The source is deleted before the copy. If the copy then fails, only the "Signed"
                // file is left and the error reaches the caller.
                File.Delete(pdfSourcePath);
                File.Copy(filePath, pdfSourcePath);

                // Removing the temporary copy leaves the signed PDF only under the original path.
                File.Delete(filePath);
            }
            catch (Exception ex)
            {
                // The document is closed also when loading, signing or saving throws.
                doc?.Close();
                throw ex;
            }

        }
    }
}
