/*
 * Drives the login form: it loads saved credentials from the registry into a LoginModel, exposes
 * Username, a write-only Password and error text for binding, and runs logins through
 * LoginCommand. A login validates the fields, asks AuthorizationSingleton for a token and then
 * checks it. The result goes out through LoginSuccessful or LoginFail, with any message in
 * LoginError. When AuthorizationSingleton raises Changed, the credentials are reloaded from the
 * registry on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using CymeDex.DMS.Login.interfaces;
using CymeDex.Properties;
using CymeDex.SecurityServices;

namespace CymeDex.DMS.Login
{
    using HelperClasses = DMSEndpoint.HelperClasses;

    public class LoginViewModel : ILoginViewModel, INotifyPropertyChanged
    {
        private string _loginError;

        public event PropertyChangedEventHandler PropertyChanged;

        // Dependencies
        private ILoginModel Model { get; set; }
        public ILoginView View { get; set; }

        // Constructors
        public LoginViewModel()
        {
            Model = LoginModel.CreateFromRegistry();

            // The command forwards its parameter, the password from the view, to DoLogin; a
            // parameter that is not a string arrives as null.
            LoginCommand = new CommandHandler(
                p => DoLogin(p as string), // excecute
                null // cannExecute
                );

            // update password and username in login form when a user 
            // first logges in through the launch caller
            AuthorizationSingleton.Instance.Changed += (sender, args) =>
            {
                // Invoke runs the reload synchronously on the UI thread, where the bound
                // properties can be updated.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => OnAuthorizationChanged(sender, args)));
            };
        }

        private void OnAuthorizationChanged(object sender, EventArgs eventArgs)
        {
            // A fresh model is read only so its values can be copied; assigning them through the
            // properties writes a changed username back to the registry and raises PropertyChanged
            // for bound fields.
            var model = LoginModel.CreateFromRegistry();
            Username = model.Username;
            Password = model.Password;
        }

        public ICommand LoginCommand { get; private set; }

        public event EventHandler<LoginEventArgs> LoginSuccessful;

        public event EventHandler<LoginEventArgs> LoginFail;

        public string LoginError
        {
            get { return _loginError; }
            set
            {
                if (_loginError != value)
                {
                    _loginError = value;
                    RaisePropertyChanged("LoginError");
                    // LoginErrorVisibility is derived from LoginError, so its change is announced
                    // as well.
                    RaisePropertyChanged("LoginErrorVisibility");
                }
            }
        }

        private void RouteLoginEvent(EventHandler<LoginEventArgs> eventHandler, LoginEventArgs args = null)
        {
            if (eventHandler != null)
                eventHandler(this, args);
        }

        public string LoginErrorVisibility
        {
            // Returns the strings Hidden or Visible, which the binding converts to a Visibility
            // value.
            get { return (string.IsNullOrWhiteSpace(LoginError)) ? "Hidden" : "Visible"; }
        }

        public string DisplayWaitCursor { get; set; }

        // Flag to Prevent Login-Button from bouncing
        private bool InLogin { get; set; }

        private async void DoLogin(string password)
        {
            // A second command while a login is still awaiting returns here, so double clicks or
            // repeated Enter presses start only one login.
            if (InLogin)
                return;

            InLogin = true;

            // The password is stored in the model first, so both the validation and CreateToken
            // read it from Model.
            Password = password; // set password internal

            var _log = HelperClasses.LogDMS.Instance;
            _log.WriteWithMethodName("LoginViewModel.cs DoLogin(string password)", "DoLogin");

            try
            {
                using (new WaitCursor())
                {
                    // Validate prior to query
                    if (String.IsNullOrWhiteSpace(Model.Username) || String.IsNullOrWhiteSpace(Model.Password))
                    {
                        // A blank password leaves Model.Password null, so it fails this check too.
                        LoginError = Resources.CompleteAllFields;
                        RouteLoginEvent(LoginFail);
                        return;
                    }

                    // Query
                    LoginError = String.Empty;
                    await AuthorizationSingleton.Instance.CreateToken(Model);

                    // The token is checked separately after it is created; a failed check, not an
                    // exception, is what maps to the invalid username or password message.
                    if (await AuthorizationSingleton.Instance.IsTokenValid() == false)
                    {
                        LoginError = Resources.InvalidUsernamePassword;
                        RouteLoginEvent(LoginFail);
                        return;
                    }

                    // Success
                    RouteLoginEvent(LoginSuccessful, new LoginEventArgs { UserId = AuthorizationSingleton.Instance.UserId });

                    LoginError = "";
                }
            }
            catch (Exception e)
            {
                // Any exception ends in LoginFail, with the exception message shown as the error
                // text.
                _log.WriteWithMethodName(string.Format("Exception occurred while DoLogin:\n\n{0}", e.Message), "DoLogin");
                LoginError = e.Message;
                RouteLoginEvent(LoginFail);
            }
            finally
            {
                // Resetting in finally lets every path, including the early returns and
                // exceptions, allow the next login.
                InLogin = false;
            }
        }

        public string Username
        {
            get
            {
                return Model.Username;
            }
            set
            {
                if (Model.Username == value)
                    return;
                Model.Username = value;
                RaisePropertyChanged("Username");
            }
        }

        public string Password
        {
            set
            {
                // Comparing against Model.Password decrypts the stored value, so setting the same
                // password again raises no change event.
                if (Model.Password == value)
                    return;
                Model.Password = value;
                RaisePropertyChanged("Password");
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
