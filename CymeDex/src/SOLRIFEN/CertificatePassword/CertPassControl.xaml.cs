using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MelvaBex.SambaClientInterface.PKCS;
using CymeDex.DMS.CertificatePassword.interfaces;
using CymeDex.DMS.DTOs;
using CymeDex.SecurityServices;
using CymeDex.SecurityServices.DTOs;

namespace CymeDex.SOLRIFEN.CertificatePassword
{
    public partial class CertPassControl : UserControl, ICertPassView
    {

        /// <summary>
        /// Builds the panel with the regenerate elements hidden, so it starts in plain password
        /// entry mode.
        /// </summary>
        public CertPassControl() {
            InitializeComponent();
            LoadStrings();
            SeeRegeneratePfxElements(Visibility.Hidden);
            // Copy and paste handlers go on both password boxes; OnCancelCommand blocks them only
            // while the regenerate elements are shown.
            DataObject.AddPastingHandler(txt_Confirm_Password, OnCancelCommand);
            DataObject.AddCopyingHandler(txt_Confirm_Password, OnCancelCommand);
            DataObject.AddPastingHandler(txt_Password, OnCancelCommand);
            DataObject.AddCopyingHandler(txt_Password, OnCancelCommand);

        }

        /// <summary>
        /// Control the Cut, Copy or Paste event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelCommand(object sender, DataObjectEventArgs e) {
            // The load certificate button is the marker for regenerate mode, so a new password and
            // its confirmation must be typed and not pasted.
            if (btn_loadCertificate.Visibility == Visibility.Visible)
                e.CancelCommand();
        }

        /// <summary>
        /// Set the strings to UI
        /// </summary>
        private void LoadStrings() {
            lbl_Password.Content = Properties.Resources.CertificatePassword;
            lbl_PasswordFirst.Content = Properties.Resources.CertificatePasswordFirst;
            lbl_Submit.Content = Properties.Resources.Submit;
            lbl_Cancel.Content = Properties.Resources.Cancel;
            btn_loadCertificate.Content = Properties.Resources.LoadCertificate;
            Lbl_ForgotPass.Content = Properties.Resources.ForgotPassword;
            Lbl_Confirm_Password.Content = Properties.Resources.ConfirmCertificatePassword;
        }

        /// <summary>
        /// Show or hide the Regenerate pfx file UI elements
        /// </summary>
        /// <param name="visibility"></param>
        private void SeeRegeneratePfxElements(Visibility visibility) {
            btn_loadCertificate.Visibility = visibility;
            txt_CerPath.Visibility = visibility;
            txt_Confirm_Password.Visibility = visibility;
            Lbl_Confirm_Password.Visibility = visibility;
            Lbl_ForgotPass.Visibility = visibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
            // Regenerate mode pushes Submit and Cancel down below the certificate path box. Top
            // and bottom move by the same 63, from 149 and 100 to 212 and 37, so the label height
            // stays the same.
            double top = visibility == Visibility.Hidden ? 149 : 212;
            double bottom = visibility == Visibility.Hidden ? 100 : 37;
            lbl_Submit.Margin = new Thickness(26, top, 169, bottom);
            lbl_Cancel.Margin = new Thickness(163, top, 32, bottom);
        }

        /// <summary>
        /// Validate all fields to regenerate pfx elements
        /// </summary>
        private bool ValidateNewPfxFields() {
            bool success = true;
            ResetTxtControlBorderBrush();
            // Checks run in a fixed order and stop at the first failure, so only one message box
            // shows and one field turns red.
            if (txt_Password.Password == string.Empty) {
                MessageBox.Show(Properties.Resources.PasswordValidationMessage, Properties.Resources.ApplicationName, MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                SetBorderBrush(255, 0 ,0, txt_Password);
                success = false;
            }
            else if (txt_Confirm_Password.Password == string.Empty) {
                MessageBox.Show(Properties.Resources.ConfirmPasswordValidationMessage, Properties.Resources.ApplicationName, MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                SetBorderBrush(255, 0, 0, txt_Confirm_Password);
                success = false;
            }
            else if (txt_CerPath.Text == string.Empty || txt_CerPath.Text == "\r\n") {
                MessageBox.Show(Properties.Resources.CertPathValidationMessage, Properties.Resources.ApplicationName,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                SetBorderBrush(255, 0, 0, txt_CerPath);
                success = false;
            }
            else if (!File.Exists(txt_CerPath.Text)) {
                MessageBox.Show(Properties.Resources.CertFileValidationMessage, Properties.Resources.ApplicationName,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                SetBorderBrush(255, 0, 0, txt_CerPath);
                success = false;
            }
            else if (!ValidateCerFile()) {
                MessageBox.Show(Properties.Resources.CertFileValidationMessage, Properties.Resources.ApplicationName,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                SetBorderBrush(255, 0, 0, txt_CerPath);
                success = false;
            }
            else if (txt_Password.Password != txt_Confirm_Password.Password) {
                MessageBox.Show(Properties.Resources.ConfirmPasswordValidation, Properties.Resources.ApplicationName, MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                SetBorderBrush(255, 0, 0, txt_Confirm_Password);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Validates that certificate corresponds to selected Contact
        /// </summary>
        /// <returns></returns>
        private bool ValidateCerFile() {
            // Only a file that cannot be read as a certificate gives false, which the caller reports
            // as a bad certificate file; a failed contact lookup throws to the caller.
            try {
                SessionBindings sessionBindings = SecurityEndpoints.GetSessionBindings();
                HttpClientWrapper httpClient = new HttpClientWrapper();
                Contact contact = httpClient.Get<Contact>($"{SaMBaEndpoint.Domain}/api/samba-contact/v1/contacts/" +
                                                          $"{sessionBindings.ApplicationConfiguration["ContactId"]}");
                X509Certificate certificate = new X509Certificate(txt_CerPath.Text);
                // This takes the first comma separated part of the subject and removes the
                // "SERIALNUMBER=CUIL " prefix. It only matches when the serial number comes first
                // in the subject.
                string cerIdentityNumber = certificate.Subject.Split(',')[0].Replace("SERIALNUMBER=CUIL ", string.Empty);
                // Only the first national identity is compared; its dashes are removed so it can
                // match the undashed certificate number.
                string contactIdentityNumber = contact.NationalIdentitiesExpanded[0].Identity.Replace("-", string.Empty);
                return cerIdentityNumber == contactIdentityNumber;
            }
            catch (CryptographicException) { return false; }
        }

        /// <summary>
        /// Regenerates the pfx file when the regenerate elements are shown,
        /// otherwise executes the Submit command of the <see cref="ICertPassViewModel"/>.
        /// </summary>
        private async void DoSubmit() {
            // Submit has two meanings: in regenerate mode it builds and uploads a new key file,
            // otherwise it passes the password to the view model.
            if (btn_loadCertificate.Visibility == Visibility.Visible) {
                // Any failure, from the contact lookup to the status update and the download, is
                // shown to the user and leaves the panel in regenerate mode.
                try {
                    if (ValidateNewPfxFields()) {
                        // The model type is loaded by name at run time; it throws if that assembly or
                        // type cannot be found.
                        dynamic mainModel = Activator.CreateInstance(Type.GetType("RecibosLink.MainModel, RecibosLink", true));
                        mainModel.Token = SaMBaEndpoint.AuthorizationToken;
                        mainModel.SessionBindings = SecurityEndpoints.GetSessionBindings();
                        mainModel.SetEmployee();
                        X509Certificate cerFile = new X509Certificate(txt_CerPath.Text);
                        // The new key file is protected with the password just typed, and the upload
                        // sends the certificate's own expiration date with it.
                        var pkcs12 = PKCS12.GeneratePkcs12(txt_Password.Password, cerFile); 
                        await mainModel.UpdateCertificateStatus("CLOSED", "Certificate Generated", pkcs12, DateTime.Parse(cerFile.GetExpirationDateString()), 3);
                        mainModel.DownloadCertificate();
                        // The panel only returns to password entry after the status update and the
                        // download are done.
                        DoCancel();
                    }
                }
                catch (Exception ex) {
                    MessageBox.Show(ex.Message, Properties.Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else {
                ICertPassViewModel certPassViewModel = DataContext as ICertPassViewModel;
                // With no view model set as DataContext nothing is sent, but the password box is
                // still cleared.
                certPassViewModel?.SubmitCommand.Execute(txt_Password.Password);
                txt_Password.Clear();
            }
        }

        #region Events

        /// <summary>
        /// Listens for key presses on the password field
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_Password_OnKeyUp(object sender, KeyEventArgs e) {
            switch (e.Key) {
                //Listening "Enter" key for release
                case Key.Return:
                    // Enter in either password box acts the same as clicking Submit.
                    DoSubmit();
                    break;
            }
        }

        /// <summary>
        /// Listening key pressure on Confirm password field
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_Confirm_Password_OnKeyUp(object sender, KeyEventArgs e) {
            switch (e.Key) {
                //Listening "Enter" key for release
                case Key.Return:
                    DoSubmit();
                    break;
            }
        }

        /// <summary>
        /// Changes border color of the "Submit" button when is the mouse is hovered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lbl_Submit_OnMouseEnter(object sender, MouseEventArgs e) {
            // Darker border while hovered; mouse leave restores the border colour set in the XAML.
            lbl_Submit.BorderBrush = new SolidColorBrush(Color.FromRgb(162, 96, 8));
        }

        /// <summary>
        /// Restores border color of the "Submit" button to its original color
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lbl_Submit_OnMouseLeave(object sender, MouseEventArgs e) {
            lbl_Submit.BorderBrush = new SolidColorBrush(Color.FromRgb(220, 130, 11));
        }

        /// <summary>
        /// Changes border color of the "Cancel" button when is the mouse is hovered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lbl_Cancel_OnMouseEnter(object sender, MouseEventArgs e) {
            lbl_Cancel.BorderBrush = new SolidColorBrush(Color.FromRgb(162, 96, 8));
        }

        /// <summary>
        /// Restores border color of the "Cancel" button to its original color
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lbl_Cancel_OnMouseLeave(object sender, MouseEventArgs e) {
            lbl_Cancel.BorderBrush = new SolidColorBrush(Color.FromRgb(220, 130, 11));
        }

        /// <summary>
        /// GUI event click for Submit button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lbl_Submit_OnMouseUp(object sender, MouseButtonEventArgs e) {
            DoSubmit();
        }

        /// <summary>
        /// GUI event click for Cancel button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lbl_Cancel_OnMouseUp(object sender, MouseButtonEventArgs e) {
            DoCancel();
        }

        /// <summary>
        /// Event for Forgot label click. Show pfx regenerate UI elements.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lbl_ForgotPass_OnMouseUp(object sender, MouseButtonEventArgs e) {
            // The first password box now takes the new password for the regenerated file.
            lbl_Password.Content = Properties.Resources.NewPassword;
            SeeRegeneratePfxElements(Visibility.Visible);
            ClearPfxRegenerateFields();
        }

        #endregion

        /// <summary>
        /// Cleans pfx field, password field, confirm password and cer path fields
        /// </summary>
        private void ClearPfxRegenerateFields() {
            txt_Password.Password = string.Empty;
            txt_Confirm_Password.Password = string.Empty;
            txt_CerPath.Text = string.Empty;
        }

        /// <summary>
        /// Close window and clean password's field
        /// </summary>
        private void DoCancel() {
            ResetTxtControlBorderBrush();
            // In regenerate mode Cancel only goes back to password entry and does not call the
            // view model's cancel.
            if (btn_loadCertificate.Visibility == Visibility.Visible) {
                SeeRegeneratePfxElements(Visibility.Hidden);
                lbl_Password.Content = Properties.Resources.CertificatePassword;
                ClearPfxRegenerateFields();
                return;
            }
                
            ICertPassViewModel certPassViewModel = DataContext as ICertPassViewModel;
            // The typed password is passed to the view model's cancel command before the box is
            // cleared.
            certPassViewModel?.CancelCommand.Execute(txt_Password.Password);
            txt_Password.Clear();
        }

        /// <summary>
        /// Change border color of a text box
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        private void SetBorderBrush(byte r, byte g, byte b, Control c) {
            // Used to mark a failed field in red or to restore the default border.
            c.BorderBrush = new SolidColorBrush(Color.FromRgb(r, g, b));
        }

        /// <summary>
        /// Reset controls border color to default.
        /// </summary>
        private void ResetTxtControlBorderBrush() {
            // These values are the default #E3E9EF border set in the XAML.
            SetBorderBrush(227, 233, 239, txt_Password);
            SetBorderBrush(227, 233, 239, txt_Confirm_Password);
            SetBorderBrush(227, 233, 239, txt_CerPath);
        }

        #region ICertPassView

        public void ClearPasswordField() {
            txt_Password.Password = "";
        }

        public void ShowFirst() {
            lbl_PasswordFirst.Visibility = Visibility.Visible;
            lbl_Password.Visibility = Visibility.Hidden;
        }

        public void HideFirst() {
            lbl_PasswordFirst.Visibility = Visibility.Hidden;
            lbl_Password.Visibility = Visibility.Visible;
        }

        #endregion

        /// <summary>
        /// Pops up the windows to select the certificate file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_loadCertificate_Click(object sender, RoutedEventArgs e) {
            // ShowDialog returns before the Check flags are set, so they have no effect on this
            // dialog. If the dialog is closed without a choice, FileName is empty, and validation
            // reports a missing path.
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "Certificate | *.cer";
            dialog.Title = Properties.Resources.EncodeCertificateSelectMessage;
            dialog.DefaultExt = "cer";
            dialog.ShowDialog();
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            dialog.ValidateNames = true;
            txt_CerPath.Text = dialog.FileName;
        }
    }
}
