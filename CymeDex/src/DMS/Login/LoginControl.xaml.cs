/*
 * WPF login view that collects the password and hands it to the view model found in its
 * DataContext. Pressing Enter in the password box or clicking the sign-in label runs DoLogin.
 * DoLogin shows a busy overlay, subscribes to the view model's LoginFail event and executes its
 * LoginCommand with the password. Only a LoginFail event, or an outside call to
 * setLoadingActive(false), removes the overlay and re-enables the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CymeDex.DMS.Login.interfaces;
using CymeDex.Properties;

namespace CymeDex.DMS.Login
{
    using HelperClasses = DMSEndpoint.HelperClasses;

    public partial class LoginControl : UserControl, ILoginView
    {
        public LoginControl()
        {
            InitializeComponent();
            LoadStrings();
        }

        private void LoadStrings()
        {
            // The control starts disabled under the loading overlay and stays that way until
            // setLoadingActive(false) is called.
            setLoadingActive(true);

            // Labels
            lbl_SignInWithEmail.Content = Properties.Resources.SignInWithEmail;
            lbl_Username.Content = Properties.Resources.Username;
            lbl_Password.Content = Properties.Resources.Password;
            lbl_SignIn.Content = Properties.Resources.SignIn;
            Loading.Content = Properties.Resources.Loading;
        }

        private void DoLogin()
        {
            var _log = HelperClasses.LogDMS.Instance;
            _log.EnableLogging();

            _log.WriteWithMethodName("LoginControl.xaml.cs DoLogin()", "DoLogin");

            setLoadingActive(true);
            var loginViewModel = DataContext as ILoginViewModel;
            if (loginViewModel != null)
            {
                // Removing the handler before adding it keeps exactly one subscription, so
                // repeated logins do not stack handlers on the same view model.
                loginViewModel.LoginFail -= loginViewModel_LoginFail;
                loginViewModel.LoginFail += loginViewModel_LoginFail;
                // The password travels as the command parameter because PasswordBox.Password is
                // not a dependency property and cannot be data-bound.
                loginViewModel.LoginCommand.Execute(txt_Password.Password);
            }
        }

        private void Txt_Password_OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                DoLogin();
        }
                
        private void Lbl_SignIn_OnMouseEnter(object sender, MouseEventArgs e)
        {
            lbl_SignIn.BorderBrush = new SolidColorBrush(Color.FromRgb(162, 96, 8));
        }

        private void Lbl_SignIn_OnMouseLeave(object sender, MouseEventArgs e)
        {            
            lbl_SignIn.BorderBrush = new SolidColorBrush(Color.FromRgb(220, 130, 11));
        }

        private void Lbl_SignInd_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            DoLogin();
        }

        public void ClearPasswordField()
        {
            txt_Password.Password = "";
        }

        public void setLoadingActive(bool activated)
        {
            if (activated)
            {
                // Disabling the whole control blocks further clicks and key presses while a login
                // is running.
                this.IsEnabled = false;
                LoadingBkg.Visibility = Visibility.Visible;
                Loading.Visibility = Visibility.Visible;
            }
            else
            {
                this.IsEnabled = true;
                LoadingBkg.Visibility = Visibility.Hidden;
                Loading.Visibility = Visibility.Hidden;
            }
        }

        private void loginViewModel_LoginFail(object sender, EventArgs e)
        {
            setLoadingActive(false);
        }
    }
}
