/*
 * Runs the login form. A tap on the button goes through LoginAsync, which blocks overlapping
 * attempts with the isLoggingIn flag, checks and cleans the fields, signs in through
 * AccountViewModel.Current and, on success, navigates to MainPage. Other outcomes arrive as
 * exceptions, and the catch type picks the next step: a checkpoint reveals the Open button and may
 * open a BrowserPage, and a two-factor demand passes the username, password and identifiers to
 * LoginTwoFactorPage. Other errors show a message and clear the password. Every caught failure is
 * sent to Crashes tagged with the username, and the link labels hand off to the Instagram helper
 * class.
 */
using InstaStoriesXamarin.Classes;
using InstaStoriesXamarin.Exceptions;
using InstaStoriesXamarin.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace InstaStoriesXamarin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Set for the whole of LoginAsync and cleared in its finally block, so a second tap while
        /// the sign-in call is awaited returns at once instead of starting a parallel login.
        /// </summary>
        private bool isLoggingIn;

        public LoginPage()
        {
            this.InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The event value is the runtime type name, so this page reports "LoginPage".
            App.FirebaseService.LogEvent("PageView", this.GetType().Name);
        }

        private async void LoginButton_Click(object sender, EventArgs e)
        {
            // LoginAsync handles its failures in its own catch blocks, so this async void handler
            // only awaits it.
            await LoginAsync();
        }

        private async System.Threading.Tasks.Task LoginAsync()
        {
            if (this.isLoggingIn)
            {
                return;
            }

            this.isLoggingIn = true;
            // Declared before the try so every catch block can add the username to its report and
            // the two-factor branch can pass the password on.
            string username = null;
            string password = null;

            try
            {
                // True means a field is blank. Either blank field alone is enough to stop before
                // any sign-in call.
                var hasBlankField = false;
                username = this.UsernameTextBox.Text;
                password = this.PasswordTextBox.Text;
                this.ErrorMessageTextBlock.Text = "";

                if (string.IsNullOrWhiteSpace(username))
                {
                    hasBlankField = true;
                }

                if (string.IsNullOrWhiteSpace(password))
                {
                    hasBlankField = true;
                }

                var properties = new Dictionary<string, string>{

                    {"Master", username },
                    {"LoginAttempt", "login" },
                };
                // Sent before the blank-field check, so empty attempts are counted too, with a
                // null or blank "Master" value.
                Analytics.TrackEvent("NewAccount", properties);

                if (hasBlankField)
                {
                    this.ErrorMessageTextBlock.Text = "Please enter your username and password.";
                    return;
                }

                // Check if starts with "@"
                if (username.StartsWith("@"))
                {
                    // "@alice " becomes "alice " here and is written back to the box, then the
                    // Trim below gives "alice". Because trimming comes after this check, a leading
                    // space before "@" keeps the "@".
                    username = username.Remove(0, 1);
                    this.UsernameTextBox.Text = username;
                }

                username = username.Trim();
                // Trimming the password means one that really starts or ends with spaces is sent
                // without them.
                password = password.Trim();

                progressRing.IsVisible = true;
                loginButton.IsEnabled = false;

                // A false result is a plain refusal. The other outcomes reach the catch blocks
                // below as exceptions, which skip the ring and button reset that follows this
                // await.
                var result = await AccountViewModel.Current.LoginAsync(username, password);

                progressRing.IsVisible = false;
                loginButton.IsEnabled = true;

                if (!result)
                {
                    this.ErrorMessageTextBlock.Text = "Login failed";
                    return;
                }

                await Navigate.ToAsync(this, new MainPage(), true);
            }
            catch (LoginException lex)
            {
                // Each error branch resets the ring and button itself, because the reset after the
                // sign-in await does not run when it throws.
                this.ErrorMessageTextBlock.Text = lex.Message;
                progressRing.IsVisible = false;
                loginButton.IsEnabled = true;
                this.PasswordTextBox.Text = string.Empty;

                var properties = new Dictionary<string, string>{
                    {"Master", username},
                    {"Status", "Failed"},
                    {"Text", lex.Message},
                    { "LoginAttempt", "login" },
                };
                Crashes.TrackError(lex, properties);
            }
            catch (CheckPointRequiredException cex)
            {
                this.ErrorMessageTextBlock.Text = cex.Message;
                progressRing.IsVisible = false;
                loginButton.IsEnabled = true;
                this.PasswordTextBox.Text = string.Empty;
                // The Open button stays visible after this. When the exception carries a
                // checkpoint URL, that URL opens in a BrowserPage.
                openButton.IsVisible = true;

                if (cex.Data.Contains("checkpointUrl"))
                {
                    var url = cex.Data["checkpointUrl"] as string;
                    await Navigate.ToAsync(this, new BrowserPage(url), false);
                }

                var properties = new Dictionary<string, string>{
                    {"Master", username},
                    {"Status", "Failed"},
                    {"Text", cex.Message},
                    { "LoginAttempt", "login" },
                };
                Crashes.TrackError(cex, properties);
            }
            catch (TwoFactorRequiredException tfrex)
            {
                var model = new TwoFactorNavigationViewModel();
                // Each value is optional in the exception's Data, and a missing key leaves that
                // model property unset.
                if (tfrex.Data.Contains("username"))
                {
                    model.Username = tfrex.Data["username"] as string;
                }

                if (tfrex.Data.Contains("obfuscated_phone_number"))
                {
                    model.ObfuscatedPhoneNumber = tfrex.Data["obfuscated_phone_number"] as string;
                }

                if (tfrex.Data.Contains("two_factor_identifier"))
                {
                    model.TwoFactorIdentifier = tfrex.Data["two_factor_identifier"] as string;
                }

                // This is the trimmed password that was sent, so the two-factor page receives the
                // same value.
                model.Password = password;
                progressRing.IsVisible = false;
                loginButton.IsEnabled = true;

                await Navigate.ToAsync(this, new LoginTwoFactorPage(model), false);

                var properties = new Dictionary<string, string>{
                    {"Master", username},
                    {"Status", "Failed"},
                    {"Text", "TwoFactorRequired"},
                    { "LoginAttempt", "login" },
                };
                // Reported with the fixed text "TwoFactorRequired" rather than the exception
                // message.
                Crashes.TrackError(tfrex, properties);
            }
            catch (ArgumentException argex)
            {
                this.ErrorMessageTextBlock.Text = "Couldn't log in. Please try again";
                this.progressRing.IsVisible = false;
                loginButton.IsEnabled = true;
                this.PasswordTextBox.Text = string.Empty;

                var properties = new Dictionary<string, string>{
                    { "Master", username },
                    { "Status", "Failed" },
                    { "Text", argex.Message },
                    { "Trace", argex.StackTrace },
                    { "LoginAttempt", "login" },
                };
                // This branch and the JSON branch add the stack trace to the report. The
                // checkpoint and two-factor reports do not.
                Crashes.TrackError(argex, properties);
            }
            catch (JsonReaderException jex)
            {
                // Malformed JSON gets the same generic message as the ArgumentException branch.
                this.ErrorMessageTextBlock.Text = "Couldn't log in. Please try again";
                this.progressRing.IsVisible = false;
                loginButton.IsEnabled = true;
                this.PasswordTextBox.Text = string.Empty;

                var properties = new Dictionary<string, string>{
                    { "Master", username },
                    { "Status", "Failed" },
                    { "Text", jex.Message },
                    { "Trace", jex.StackTrace },
                    { "LoginAttempt", "login" },
                };
                Crashes.TrackError(jex, properties);
            }
            catch (Exception ex)
            {
                // Falls back to the generic text when the message is blank or starts with ".-".
                // Otherwise the exception's own message is shown.
                this.ErrorMessageTextBlock.Text = ex == null || string.IsNullOrWhiteSpace(ex.Message) || ex.Message.StartsWith(".-")
                    ? "Something wrong happened, please try again"
                    : ex.Message;
                this.progressRing.IsVisible = false;
                loginButton.IsEnabled = true;
                this.PasswordTextBox.Text = string.Empty;
                var props = new Dictionary<string, string>{
                    { "Master", username },
                    { "Status", "Failed" },
                };
                if (ex != null)
                {
                    props.Add("Text", ex.Message);
                    props.Add("Trace", ex.StackTrace);

                    if (ex.Data != null)
                    {
                        if (ex.Data.Contains("stage"))
                        {
                            // Added only when the exception's Data carries a "stage" key.
                            props.Add("stage", (string)ex.Data["stage"]);
                        }
                    }
                }
                props.Add("LoginAttempt", "login");
                Crashes.TrackError(ex, props);
            }
            finally
            {
                // Runs on every exit, including the early returns for blank fields and a false
                // result, so later taps are not blocked.
                this.isLoggingIn = false;
            }
        }

        private void OpenButton_Click(object sender, EventArgs e)
        {
            Instagram.OpenInstagram();
        }

        private void ResetPassword_Click(object sender, EventArgs e)
        {
            Instagram.ResetPassword();
        }

        private void Signup_Click(object sender, EventArgs e)
        {
            // Sign-up taps call the same OpenInstagram method as the Open button.
            Instagram.OpenInstagram();
        }
   }
}
