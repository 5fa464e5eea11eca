/*
 * Shows one of four child views at a time plus a loading overlay, as the controller asks through
 * IMainView. User actions return to the controller by callback: the child view models' events are
 * relayed to OnSuccessfulLogin, OnSuccessfulSubmit, OnSuccessfulSchemaSubmit or OnCancel, and the
 * three buttons call HelpClicked, LogoutClicked or ExitButtonClicked. Each callback is invoked
 * with ?., so an action whose callback is still unset is dropped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CymeDex.DMS.CertificatePassword;
using CymeDex.DMS.CertificateSchema;
using CymeDex.DMS.Login;
using CymeDex.HelperClasses;
using Encode.PayslipsAPI;
using RecibosLink.Enums;
using RecibosLink.HelperClasses;
using RecibosLink.Interfaces;

namespace RecibosLink
{
    /// <summary>
    /// The window's content: login, certificate password, certificate schema, and the panel with
    /// the user's data and certificate status. The controller calls it from worker threads too, so
    /// every call runs on this control's Dispatcher.
    /// </summary>
    public partial class MainView : UserControl, IMainView
    {
        /// <summary>Raised when the window must be shown.</summary>
        public event EventHandler ShowUI;

        /// <summary>
        /// Sets texts from resources, then creates each child view model, relays its events and
        /// makes it its control's DataContext. The relay lambdas read the callback properties when
        /// fired, so callbacks assigned after construction still take effect.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
            btnHelp.Content = Properties.Resources.Help;
            btnLogout.Content = Properties.Resources.Logout;
            btnExit.Content = Properties.Resources.Exit;
            txtNoPermission.Text = Properties.Resources.NoPermission;
            loading.Text = Properties.Resources.Loading;

            var loginViewModel = new LoginViewModel();
            loginViewModel.LoginSuccessful += (sender, e) => OnSuccessfulLogin?.Invoke(e.UserId);
            loginControl.DataContext = loginViewModel;

            var certPassViewModel = new CertPassViewModel();
            certPassViewModel.SubmitSuccessful += (sender, e) => OnSuccessfulSubmit?.Invoke(e.CertPass);
            // Both cancel events pass null to OnCancel; the argument carries nothing.
            certPassViewModel.Cancel += (sender, e) => OnCancel?.Invoke(null);
            certPassControl.DataContext = certPassViewModel;

            var certSchemaViewModel = new CertSchemaViewModel();
            certSchemaViewModel.SubmitSuccessful += (sender, e) => OnSuccessfulSchemaSubmit?.Invoke(e.CertSchema);
            certSchemaViewModel.Cancel += (sender, e) => OnCancel?.Invoke(null);
            certSchemaControl.DataContext = certSchemaViewModel;
        }

        public Dispatcher ThreadDispatcher => Dispatcher;

        public string CertPass { get; set; }
        public Action LogoutClicked { get; set; }
        public Action HelpClicked { get; set; }
        public Action<string> OnSuccessfulLogin { get; set; }
        public Action<string> OnSuccessfulSubmit { get; set; }
        public Action<string> OnSuccessfulSchemaSubmit { get; set; }
        public Action<string> OnCancel { get; set; }
        public Action ExitButtonClicked { get; set; }

        /// <summary>
        /// Each visibility property goes through OnUi, so a worker thread waits until the UI thread
        /// has read or set the element.
        /// </summary>
        public Visibility PnlMainVisibility
        {
            get => OnUi(() => pnlMain.Visibility);
            set => OnUi(() => pnlMain.Visibility = value);
        }

        public Visibility LoadingBkgVisibility
        {
            get => OnUi(() => loadingBkg.Visibility);
            set => OnUi(() => loadingBkg.Visibility = value);
        }

        public Visibility LoadingVisibility
        {
            get => OnUi(() => loading.Visibility);
            set => OnUi(() => loading.Visibility = value);
        }

        /// <summary>
        /// Bindings of this control and of children without their own DataContext follow it; the
        /// three child controls keep the view models set in the constructor.
        /// </summary>
        public void SetDataContext(object dataContext) => OnUi(() => DataContext = dataContext);

        /// <summary>
        /// Returns to login with the overlay hidden, the password box emptied and the login
        /// control's own spinner stopped, so a retry starts from an empty form.
        /// </summary>
        public void ForceLoginDisplay() => OnUi(() =>
        {
            Show(loginControl);
            Loading(false);
            loginControl.ClearPasswordField();
            loginControl.setLoadingActive(false);
        });

        public void SuccessfulLoginResponse() => OnUi(() =>
        {
            // Collapsed here because NoPermissionResponse leaves this note visible on the same
            // panel.
            txtNoPermission.Visibility = Visibility.Collapsed;
            Show(pnlMain);
        });

        public void NoPermissionResponse() => OnUi(() =>
        {
            // Name and certificate status are blanked so text from an earlier call does not show
            // beside the note.
            txtName.Text = txtCertificateStatus.Text = string.Empty;
            txtNoPermission.Visibility = Visibility.Visible;
            Show(pnlMain);
        });

        /// <summary>
        /// Leaves the main panel under the overlay; CancelResponse or DisableLoading removes it
        /// later.
        /// </summary>
        public void SuccessfulSubmitResponse() => OnUi(() =>
        {
            Show(pnlMain);
            Loading(true);
        });

        public void SuccessfulSubmitSchemaResponse() => SuccessfulSubmitResponse();

        /// <summary>
        /// Raises ShowUI so the window is up before the modal question; the call blocks, from a
        /// worker thread too, until the user answers, and only Yes gives AccessGranted.
        /// </summary>
        public OpenLocalAccess OpenAccess() => OnUi(() =>
        {
            ShowUI?.Invoke(this, EventArgs.Empty);
            return Utils.ShowMessage(Properties.Resources.OpenLocally, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes
                ? OpenLocalAccess.AccessGranted
                : OpenLocalAccess.AccessDenied;
        });

        public void showCertificatePasswordView() => OnUi(() => ShowCertificatePassword(false));

        public void showCertificatePasswordViewFirst() => OnUi(() => ShowCertificatePassword(true));

        public void showCertificateSchemaView(int schema) => OnUi(() =>
        {
            Loading(false);
            Show(certSchemaControl);
        });

        /// <summary>
        /// SetEmployee and SetEmployer write the same txtName, so the later call wins; a null
        /// argument blanks the name.
        /// </summary>
        public void SetEmployee(EmployeeDto employeeDto) => OnUi(() => txtName.Text = employeeDto?.Name);

        public void SetEmployer(EmployerSettingsDto employerSettings) => OnUi(() => txtName.Text = employerSettings?.Name);

        /// <summary>
        /// A null argument or null status reaches StatusText as a null status and clears the text.
        /// </summary>
        public void SetCertificateStatus(CertificateRequestStatusV1Dto CertificateRequestStatus) =>
            OnUi(() => txtCertificateStatus.Text = StatusText(CertificateRequestStatus?.CertificateStatus, CertificateRequestStatus?.CertificateSchema, CertificateRequestStatus?.DateOfExpiration));

        /// <summary>
        /// Same text from the company DTO, whose expiry field is ExpirationDate.
        /// </summary>
        public void SetCertificateStatusCompany(CertificateStatusRequestCompanyV1Dto CertificateStatusRequestCompany) =>
            OnUi(() => txtCertificateStatus.Text = StatusText(CertificateStatusRequestCompany?.CertificateStatus, CertificateStatusRequestCompany?.CertificateSchema, CertificateStatusRequestCompany?.ExpirationDate));

        public void LoadingCertificate() => EnableLoading();

        public void EnableLoading() => OnUi(() => Loading(true));

        public void DisableLoading() => OnUi(() => Loading(false));

        /// <summary>
        /// A finished sign process returns to the main panel with the overlay off, as a cancel
        /// does.
        /// </summary>
        public void SuccessfulSignProcess() => CancelResponse();

        public void CancelResponse() => OnUi(() =>
        {
            Show(pnlMain);
            Loading(false);
        });

        /// <summary>
        /// Picks the first-time or later variant of the password control, empties its password box,
        /// then shows it with the overlay off; callers reach it through OnUi, so it runs on the UI
        /// thread.
        /// </summary>
        private void ShowCertificatePassword(bool first)
        {
            if (first)
                certPassControl.ShowFirst();
            else
                certPassControl.HideFirst();
            certPassControl.ClearPasswordField();
            Loading(false);
            Show(certPassControl);
        }

        /// <summary>Shows one of the four views and hides the others.</summary>
        private void Show(UIElement view)
        {
            // Setting all four each time keeps exactly one visible; a view outside this list
            // leaves all four collapsed.
            foreach (var element in new UIElement[] { pnlMain, loginControl, certPassControl, certSchemaControl })
                element.Visibility = element == view ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The chained assignment gives background and text the same visibility, so here they
        /// change together.
        /// </summary>
        private void Loading(bool active) => loadingBkg.Visibility = loading.Visibility = active ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Builds label, code, a space and description, then appends the schema description in
        /// brackets when the schema id is non-zero and the short date when present. Example: code
        /// A, description Active, schema id 0 and no expiry give the label followed by "A Active"
        /// only.
        /// </summary>
        private static string StatusText(CertificateStatusDto status, CertificateSchemaDto schema, DateTime? expiration)
        {
            if (status == null)
                return string.Empty;
            var text = Properties.Resources.CertificateStatus + status.Code + " " + status.Description;
            if (schema != null && schema.Id != 0)
                text += " (" + CertificateSchemaUtil.GetCertificateSchemaDescription(schema.Id) + ")";
            // Year 1900 or earlier, such as an unset DateTime.MinValue, counts as no date and is
            // left out.
            if (expiration.HasValue && expiration.Value.Year > 1900)
                text += " - " + expiration.Value.ToShortDateString();
            return text;
        }

        private void OnUi(Action action)
        {
            // On a worker thread, Dispatcher.Invoke blocks until the UI thread has run the action,
            // and an exception thrown there comes back to the caller.
            if (Dispatcher.CheckAccess())
                action();
            else
                Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Generic form for getters and results, returning the value computed on the UI thread.
        /// </summary>
        private T OnUi<T>(Func<T> action) => Dispatcher.CheckAccess() ? action() : Dispatcher.Invoke(action);

        private void BtnHelp_OnClick(object sender, RoutedEventArgs e) => HelpClicked?.Invoke();

        private void BtnLogout_OnClick(object sender, RoutedEventArgs e) => LogoutClicked?.Invoke();

        private void BtnExit_OnClick(object sender, RoutedEventArgs e) => ExitButtonClicked?.Invoke();
    }
}
