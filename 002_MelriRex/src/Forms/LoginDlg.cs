#region Using directives

using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;

using CadCore;
using Framework;
using Framework.CadObject;
using MelriRex.Controllers;
using MelriRex.REST;


#endregion

namespace MelriRex.Forms
{
    public partial class LoginDlg : Window
    {
        /// <summary>
        /// Starts signalled, so the first login attempt can proceed. Reset means a login is in
        /// flight; Set (by the callback or by closing the dialog) releases waiters in Login and
        /// lets LoginAsync start again.
        /// </summary>
        private static readonly ManualResetEvent _loginEvent = new ManualResetEvent(true);
        /// <summary>
        /// Holds either an e-mail address or a user name, depending on BrandUtils.LoginWithEmail.
        /// </summary>
        public string Id { get; set; }

        public string Password { get; private set; }

        public LoginDlg()
        {
            InitializeComponent();

            if (Application.Current.MainWindow.IsLoaded)
                Owner = Application.Current.MainWindow;

            // if the login in this brand is not email-based, make it username based.
            // In the code below I'm calling it Id, which can be email, or username.
            if (!BrandUtils.LoginWithEmail) EmailTitle.Text = "Username";
        }

        /// <summary>
        /// Refills the field from Id on every activation, so text typed before switching away is
        /// replaced by the last saved or submitted value.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            EMailEdit.Text = Id;
            EMailEdit.SelectAll();
            EMailEdit.Focus();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the Id is trimmed; the password is sent exactly as typed.
            Id = EMailEdit.Text.Trim();
            Password = PWBox.Password;

            // The button is disabled and hidden until the callback either closes the dialog or
            // restores it after a failed login.
            OkButton.IsEnabled = false;
            OkButton.Visibility = Visibility.Hidden;
           
            LoginProgressBar.Visibility = Visibility.Visible;
            SigningInText.Visibility = Visibility.Visible;
            
            MainWindow mainWin = Application.Current.MainWindow as MainWindow;
            if (mainWin != null)
            {
                mainWin.LoginLink.Content = "Logging in...";
                mainWin.LoginLink.IsEnabled = false;
            }

            // Clears any earlier no-internet cancellation before a new request is sent.
            EndpointServices.CanceledNoInternet = false;

            // Passing this as state lets the static callback find the dialog, close it and save
            // the credentials on success.
            new LoginEndpoint(Id, Password, new SendOrPostCallback(LoginCallback), this);
        }

        private void ForgotPassword_Click(object sender, RoutedEventArgs e)
        {
            if (BrandUtils.ForgotPasswordURL.Length == 0)
            {
                MessageBox.Show("link not defined yet");
                return;
            }

            BrandUtils.OpenURL(BrandUtils.ForgotPasswordURL);
        }

        private void Register_Click(object sender, RoutedEventArgs e)
        {
            BrandUtils.OpenURL(BrandUtils.SignupURL);
        }

        /// <summary>
        /// Static because automatic logins pass no dialog; loginDialog is null in that case. It
        /// only sets DialogResult when it is still null, because setting it again on a closed
        /// dialog would throw.
        /// </summary>
        private static void LoginCallback(object data)
        {
            EndpointResponse serverResponse = (EndpointResponse)data;
            LoginDlg loginDialog = serverResponse.State as LoginDlg;
            MainWindow mainWin = Application.Current.MainWindow as MainWindow;
            // Returning here leaves _loginEvent reset, so a caller blocked in Login stays blocked.
            if (mainWin == null) return;
           

            // Released before the response is examined, so a thread waiting in Login wakes while
            // LoggedIn may not be set yet.
            _loginEvent.Set();

            // On a transport error no message is shown and the dialog is closed with false rather
            // than reopened for another try.
            if (serverResponse.Exception != null)
            {
                mainWin.LoginLink.Content = "Log in";
                mainWin.LoginLink.IsEnabled = true;
                if (loginDialog != null && loginDialog.DialogResult == null)
                    loginDialog.DialogResult = false; // close LoginDlg

                return;
            }

            XElement xml = serverResponse.Xml;
          
            if (xml != null)
            {
                     XElement status = xml.Element("status");
                    if (status != null)
                    {
                        // Compared in lower case, so "OK" and "Ok" also count as success.
                        string statusValue = status.Value.ToString(CultureInfo.InvariantCulture).ToLower();
                        if (statusValue == "ok")
                        {
                            CadFramework.LoggedIn = true;
                            //get user access level
                            XElement user = xml.Element("user");
                            if (user != null)
                            {
                                XElement access = user.Element("access");
                                if (access != null)
                                {
                                    // sys level max value is 10 and min is 0. 
                                    // login server sends '2' for Admin and '10' for Guest. so we need to subtract this value from 10.
                                    // This value will overwrite the SysLevel property
                                    CadFramework.UserPermissionLevel = 10 - int.Parse(access.Value);
                                }


                                XElement company = user.Element("company");
                                // The server sends the literal text "false" when there is no
                                // company, so that value is skipped.
                                if (company != null && company.Value != "false")
                                {
                                    var schController = CadFramework.CurrentController as SchController;
                                    if (schController != null)
                                    {
                                        schController.Schematic[SysPropId.DesignCompany] = company.Value;
                                        schController.Schematic.ActivePage.RefreshTitleBlock();
                                    }
                                    CadFramework.CompanyName = company.Value;
                                }
                            }

                            mainWin.LoginLink.Content = "Log out";
                            mainWin.LoginLink.IsEnabled = true;
                            // Credentials are saved only for a login made through the dialog;
                            // automatic logins have no dialog and keep the stored ones.
                            if (loginDialog != null && loginDialog.DialogResult == null)
                            {
                                BrandUtils.SetLoginCredentials(loginDialog.Id, loginDialog.Password);
                               loginDialog.DialogResult = true;
                            }

                            // Sent after the link and dialog are updated, so handlers see the
                            // final logged-in state.
                            CadFramework.Mapper.SendMessage("LoggedIn", null);
                            
                        }
                        else // log in failed
                        {
                            CadFramework.LoggedIn = false;
                            mainWin.LoginLink.Content = "Log in";
                            mainWin.LoginLink.IsEnabled = true;
                            MessageBox.Show("Failed to log in. Make sure your user name and password are correct.");
                            if (loginDialog != null)
                            {
                                // If the dialog is already closed, its controls are left as they
                                // are.
                                if (loginDialog.DialogResult == null)
                                {
                                    loginDialog.OkButton.IsEnabled = true;
                                    loginDialog.OkButton.Visibility = Visibility.Visible;
                                    loginDialog.LoginProgressBar.Visibility = Visibility.Hidden;
                                    loginDialog.SigningInText.Visibility = Visibility.Hidden;
                                }
                            }

                        }
                    }
            }
            // Runs after any response with no exception, whether the login succeeded or failed.
            mainWin.SchTB.PartWizard.IsEnabled = true;    

        }


        /// <summary>
        /// Log in stays disabled until both fields have text; spaces alone count as text here.
        /// </summary>
        private void UpdateOkButtonStatus()
        {
            OkButton.IsEnabled = EMailEdit.Text.Length > 0 && PWBox.Password.Length > 0;
        }

        private void EMailEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateOkButtonStatus();
        }

        private void PWBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            UpdateOkButtonStatus();
        }

        /// <summary>
        /// Starts the login without waiting for it to complete. Does nothing if already logged in or if a login is in progress.
        /// </summary>
        public static void LoginAsync(bool autoLogin)
        {
            if (CadFramework.LoggedIn) return;
            // WaitOne(0) tests the event without blocking. False means another login holds it, so
            // this call does nothing.
            if (!_loginEvent.WaitOne(0)) return;  // Will not wait. Returns false if already in wait state
            _loginEvent.Reset();

            EndpointServices.CanceledNoInternet = false;

            string id, pw;
            // Without saved credentials, or when autoLogin is false, the dialog opens prefilled
            // with whatever stored Id there is.
            if (autoLogin && BrandUtils.GetLoginCredentials(out id, out pw))
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MainWindow mainWin = Application.Current.MainWindow as MainWindow;
                    if (mainWin != null)
                    {
                        mainWin.LoginLink.Content = "Logging in...";
                        mainWin.LoginLink.IsEnabled = false;
                    }
                    // Made on the UI thread, the endpoint captures its context, so LoginCallback
                    // runs there.
                    new LoginEndpoint(id, pw, new SendOrPostCallback(LoginCallback), null);
                }));
            }
            else //need to login again
            {
                CadCore.BrandUtils.GetLoginCredentials(out id, out pw);
                System.Windows.Threading.Dispatcher dispacher = Application.Current.Dispatcher;
                // ShowLoginDialog creates a window, so it must run on the UI thread; from another
                // thread it is queued and this method returns at once.
                if (dispacher.CheckAccess()) // is UI thread
                {
                    ShowLoginDialog();
                }
                else // not UI thread
                {
                    dispacher.BeginInvoke(new Action(ShowLoginDialog));
                }
            }

        }

        /// <summary>
        /// Logins. This blocks the thread that calls this method to be waited until login is complete. Use from a thread other than the main thread for non-block login
        /// </summary>
        public static bool Login(bool autoLogin)
        {
            if (CadFramework.LoggedIn) return true;

            // Blocks until any login in progress ends; LoggedIn is checked again because that
            // login may have succeeded.
            _loginEvent.WaitOne();
            if (CadFramework.LoggedIn) return true;

            _loginEvent.Reset();

            string id, pw;
            if (autoLogin && CadCore.BrandUtils.GetLoginCredentials(out id, out pw))
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MainWindow mainWin = Application.Current.MainWindow as MainWindow;
                    if (mainWin != null)
                    {
                        mainWin.LoginLink.Content = "Logging in...";
                        mainWin.LoginLink.IsEnabled = false;
                    }
                    // Made on the UI thread, the endpoint captures its context, so LoginCallback
                    // runs there.
                    new LoginEndpoint(id, pw, new SendOrPostCallback(LoginCallback), null);
                }));
                // Waits for LoginCallback to set the event. On the UI thread the dispatcher keeps
                // running meanwhile, since the callback is sent to it.
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    var frame = new DispatcherFrame();
                    ThreadPool.RegisterWaitForSingleObject(_loginEvent, delegate { frame.Continue = false; }, null, -1, true);
                    System.Windows.Threading.Dispatcher.PushFrame(frame);
                }
                else
                    _loginEvent.WaitOne();
                if (CadFramework.LoggedIn) return true;
            }
            //need to login again
            System.Windows.Threading.Dispatcher dispacher = Application.Current.Dispatcher;
            if (dispacher.CheckAccess()) // is UI thread
            {
                ShowLoginDialog();
            }
            else // not UI thread
            {
                // BeginInvoke does not wait for the dialog, so from a worker thread the result
                // below reflects the state before the user answers.
                dispacher.BeginInvoke(new Action(ShowLoginDialog));
            }

            return CadFramework.LoggedIn;
        }

        private static void ShowLoginDialog()
        {
            string id, pw;
            CadCore.BrandUtils.GetLoginCredentials(out id, out pw);

            var loginDlg = new LoginDlg { Id = id };
            loginDlg.ShowDialog();
        }

        /// <summary>
        /// Always releases waiters, including when the user cancels without a reply, so Login and
        /// LoginAsync are never left stuck.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // either the login callback executed and _loginEvent was reset in Login() or
            // the user closed the dialog.
            _loginEvent.Set();
        }
    }
}
