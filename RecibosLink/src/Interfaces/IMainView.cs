/*
 * Declares what the main window offers its model side. Its methods show the login, certificate
 * password and schema prompts, display employee, employer and certificate status data, and switch
 * the loading indicator on or off. Its settable delegates report login, submit, schema submit,
 * cancel, logout, help and exit. It extends IView and exposes visibility properties for the main
 * panel and the loading overlays.
 */
using System;

using System.Windows;
using System.Windows.Threading;
using RecibosLink.Enums;
using RecibosLink.HelperClasses;

namespace RecibosLink.Interfaces
{
    public interface IMainView : IView
    {
        #region Methods

        void SetDataContext(object dataContext);

        void ForceLoginDisplay();
        void SuccessfulLoginResponse();
        void SuccessfulSubmitResponse();
        void SuccessfulSubmitSchemaResponse();
        void NoPermissionResponse();
        /// <summary>
        /// Exposes the Dispatcher of the view's thread, so that work started on other threads can
        /// be marshalled onto the UI thread.
        /// </summary>
        Dispatcher ThreadDispatcher { get; }
        OpenLocalAccess OpenAccess();
        void showCertificatePasswordView();
        void showCertificatePasswordViewFirst();
        void showCertificateSchemaView(int schema);

        void SetEmployee(EmployeeDto employeeDto);

        void LoadingCertificate();

        void SuccessfulSignProcess();

        void SetCertificateStatus(Encode.PayslipsAPI.CertificateRequestStatusV1Dto CertificateRequestStatus);

        void CancelResponse();

        void EnableLoading();

        void DisableLoading();

        void SetEmployer(EmployerSettingsDto employerSettings);

        void SetCertificateStatusCompany(Encode.PayslipsAPI.CertificateStatusRequestCompanyV1Dto CertificateStatusRequestCompany);

        #endregion

        #region Properties

        string CertPass { get; set; }

        Action LogoutClicked { get; set; }

        Action HelpClicked { get; set; }

        /// <summary>
        /// Plain settable delegates rather than events, so assigning one replaces any handler set
        /// earlier.
        /// </summary>
        Action<string> OnSuccessfulLogin { get; set; }

        Action<string> OnSuccessfulSubmit { get; set; }

        Action<string> OnSuccessfulSchemaSubmit { get; set; }

        Action<string> OnCancel { get; set; }

        Action ExitButtonClicked { get; set; }

        /// <summary>
        /// WPF Visibility values, so Collapsed and Hidden remain distinct choices.
        /// </summary>
        System.Windows.Visibility PnlMainVisibility { get; set; }

        System.Windows.Visibility LoadingBkgVisibility { get; set; }

        System.Windows.Visibility LoadingVisibility { get; set; }

        #endregion
    }
}
