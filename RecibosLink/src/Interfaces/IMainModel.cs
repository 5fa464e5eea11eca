/*
 * Declares the contract for the main model of the client. It covers looking up employee and
 * company data, updating and downloading signing certificates, and taking documents through
 * download, signing, upload, comment and e-mail notification steps. It extends IModel and exposes
 * session details, the token, certificate settings, container, document and file ids, and helper
 * and endpoint objects as properties. Most document operations take no arguments, while the DMS
 * and operation methods receive container ids, document ids or an operation Guid explicitly.
 * Asynchronous members return Task and the rest are synchronous.
 */
using System;
using System.Collections.Generic;
using CymeDex.SecurityServices.DTOs;
using Encode.PayslipsAPI;
using Encode.PayslipsAPI.Interface;
using MelvaBex.OnvioClientInterface.Utilities;
using RecibosLink.HelperClasses;
using RecibosLink.HelperClasses.Interface;

namespace RecibosLink.Interfaces
{
    public interface IMainModel : IModel
    {
        #region Methods

        void OpenHelp();
        void SetEmployee();
        void SetEmployeeEncode();
        void SetCompany();
        void SetCompanyEncode();
        System.Threading.Tasks.Task UpdateCertificateStatus(string code, string description, int schemaId);

        /// <summary>
        /// Overload that also carries the certificate itself as PKCS#12 bytes, together with its
        /// expiry date. The shorter form passes only a status code, a description and a schema id.
        /// </summary>
        System.Threading.Tasks.Task UpdateCertificateStatus(
            string code,
            string description,
            byte[] pkcs12,
            DateTime dateOfExpiration,
            int schemaId);

        void DownloadCertificate();
        System.Threading.Tasks.Task DownloadDocument();
        void SignDocument();
        System.Threading.Tasks.Task UploadDocument();
        System.Threading.Tasks.Task UploadDocumentComment();
        System.Threading.Tasks.Task SendEmailNotification();
        System.Threading.Tasks.Task UploadUnsignedDocument();
        void DeleteDocument();
        void SetCetificateSubjectNameHint(bool isEmployer);

        #endregion

        #region Properties

        string UserId { get; set; }

        string Username { get; set; }

        /// <summary>
        /// Get-only, so callers add to or remove from this one list but cannot replace it through
        /// the interface.
        /// </summary>
        List<Action> PostponedActions { get; }

        NotificationModel CurrentNotification { get; set; }

        SessionBindings SessionBindings { get; set; }

        bool IsStaffUser { get; }

        Uri OpenHelpUri { get; set; }

        string Token { get; set; }

        string certificatePassword { get; set; }

        string certificateSchema { get; set; }

        string ContainerId { get; set; }

        string DocumentId { get; set; }

        string FileId { get; set; }

        bool IsPatagonia { get; set; }

        string DisagreementComment { get; set; }

        EmployeeDto Employee { get; set; }

        EncodeEmployeeInformationV1Dto EmployeeEncode { get; set; }

        CompanyV1Dto Company { get; set; }

        EncodeCompanyInformationV1Dto CompanyEncode { get; set; }

        CertificateRequestStatusV1Dto CertificateRequestStatus { get; set; }

        IHttpHelper HttpHelper { get; set; }

        IFileHelper FileHelper { get; set; }

        ICertificateRequestStatusEndpoint CertificateRequestStatusEndpoint { get; set; }

        string PdfTargetPath { get; set; }

        string CertificateSubjectNameHint { get; set; }

        bool IsEmployerUser { get; set; }

        CertificateStatusRequestCompanyV1Dto CertificateRequestStatusCompany { get; set; }

        EmployerSettingsDto EmployerSettings { get; set; }
        #endregion

        void DownloadCertificateCompany();

        System.Threading.Tasks.Task SetEmployerSettings();

        /// <summary>
        /// Employer counterpart of the full UpdateCertificateStatus overload, with the same
        /// parameters in the same order.
        /// </summary>
        System.Threading.Tasks.Task UpdateCertificateEmployerStatus(
            string code,
            string description,
            byte[] pkcs12,
            DateTime dateOfExpiration,
            int schemaId);

        /// <summary>
        /// Takes the container and document ids as arguments, unlike DownloadDocument, which takes
        /// none.
        /// </summary>
        System.Threading.Tasks.Task DownloadDocumentDMSAsync(string containerId, string documentId);
        
        /// <summary>
        /// The flag is passed in here, separately from the IsPatagonia property, so the two can
        /// differ.
        /// </summary>
        void SignDocumentEmployer(bool isPatagonia);

        /// <summary>
        /// Upload counterpart of DownloadDocumentDMSAsync, with the same explicit id pair.
        /// </summary>
        System.Threading.Tasks.Task UploadDocumentDMSAsync(string containerId, string documentId);


        System.Threading.Tasks.Task PublishUpdateDocumentEmployerAsync(StorageV1Dto storage, string documentId);

        /// <summary>
        /// Returns the StorageV1Dto type that the publish methods accept, so fetched metadata can
        /// be handed back to them.
        /// </summary>
        System.Threading.Tasks.Task<StorageV1Dto> GetDocumentMetadataEmployerAsync(string containerId, string documentId);
        
        System.Threading.Tasks.Task<IList<DocumentSignProcessV1Dto>> DocumentSignProcessByOperationIdAsync(Guid operationId);
        
        /// <summary>
        /// Takes both the id and the changed operation and returns an OperationV1Dto.
        /// </summary>
        System.Threading.Tasks.Task<OperationV1Dto> UpdateOperationAsync(Guid operationId, OperationV1Dto updatedOperation);
        
        System.Threading.Tasks.Task<OperationV1Dto> GetOperationAsync(Guid operationId);
        
        /// <summary>
        /// Like PublishUpdateDocumentEmployerAsync, but it also takes an operation id and returns
        /// the resulting OperationV1Dto instead of a bare Task.
        /// </summary>
        System.Threading.Tasks.Task<OperationV1Dto> PublishUpdateDocumentEmployerByOperationIdAsync(StorageV1Dto storage, string documentId, Guid operationId);

        void SignFile();

        System.Threading.Tasks.Task PublishUpdateFileEmployeeAsync(string fileId);
    }
}
