/*
 * Handles the second step of a two-factor sign-in: the user enters a security code, and LoginAsync
 * sends it to AccountViewModel.Current together with the username, identifier and password carried
 * by the view model passed to the constructor. A true result navigates to MainPage. Login and
 * checkpoint errors show their own message, argument and JSON parse errors show a fixed message,
 * and every caught failure is sent to App Center Crashes with the username. A checkpoint error
 * that carries a URL also opens BrowserPage.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using InstaStoriesXamarin.Exceptions;
using InstaStoriesXamarin.ViewModels;

namespace InstaStoriesXamarin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginTwoFactorPage : ContentPage
    {
        /// <summary>
        /// Re-entry guard, set at the start of LoginAsync and cleared in its finally block, so a
        /// second tap while a login is awaiting returns at once.
        /// </summary>
        private bool isLoggingIn;
        public TwoFactorNavigationViewModel TwoFactorNavigationModel { get; set; }

        /// <summary>
        /// Setting the view model as BindingContext is what lets the XAML label show its
        /// MessageText.
        /// </summary>
        public LoginTwoFactorPage(TwoFactorNavigationViewModel model)
        {
            InitializeComponent();
            TwoFactorNavigationModel = model;
            BindingContext = TwoFactorNavigationModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Logs a PageView event named after the runtime type each time the page appears.
            App.FirebaseService.LogEvent("PageView", GetType().Name);
        }

        /// <summary>
        /// Event handlers must be async void. LoginAsync catches its own failures by type and shows
        /// them on the page.
        /// </summary>
        private async void ConfirmButton_Click(object sender, EventArgs e)
        {
            await LoginAsync();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private async Task LoginAsync()
        {
            if (isLoggingIn)
            {
                return;
            }

            try
            {
                isLoggingIn = true;

                // The null-conditional guards a never-typed Entry. Trim means a code like " 123456
                // " is sent as "123456".
                string code = SecurityCodeTextBox.Text?.Trim();
                // Clears any earlier error before a new attempt, even when the code turns out to
                // be empty.
                ErrorMessageTextBlock.Text = "";

                // An empty or blank code returns before the spinner is shown. The finally block
                // still resets the guard.
                if (string.IsNullOrWhiteSpace(code))
                {
                    return;
                }

                // The spinner and button share a grid row, so the spinner appears in the button's
                // place while the button is disabled against repeat taps.
                progressRing.IsVisible = true;
                confirmButton.IsEnabled = false;

                bool login = await AccountViewModel.Current.LoginAsync(
                    TwoFactorNavigationModel.Username,
                    TwoFactorNavigationModel.TwoFactorIdentifier,
                    code,
                    TwoFactorNavigationModel.Password);

                // The controls are restored before the result is checked, so a false result leaves
                // the page usable with no error text.
                progressRing.IsVisible = false;
                confirmButton.IsEnabled = true;

                if (!login)
                {
                    return;
                }
                await Classes.Navigate.ToAsync(this, new MainPage(), true);
            }
            catch (LoginException exception)
            {
                ErrorMessageTextBlock.Text = exception.Message;
                progressRing.IsVisible = false;
                confirmButton.IsEnabled = true;

                var properties = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Master", TwoFactorNavigationModel.Username },
                    { "Status", "Failed" },
                    { "Text", exception.Message }
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exception, properties);
            }
            catch (CheckPointRequiredException exception)
            {
                ErrorMessageTextBlock.Text = exception.Message;
                progressRing.IsVisible = false;
                confirmButton.IsEnabled = true;
                // It is a Checkpoint we should trigger the challenge
                if (exception.Data.Contains("checkpointUrl"))
                {
                    var challenge = exception.Data["checkpointUrl"] as string;
                    await Classes.Navigate.ToAsync(this, new BrowserPage(challenge), false);
                }

                var properties = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Master", TwoFactorNavigationModel.Username },
                    { "Status", "Failed" },
                    { "Text", exception.Message }
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exception, properties);
            }
            catch (Exception exception) when (exception is ArgumentException || exception is Newtonsoft.Json.JsonReaderException)
            {
                ErrorMessageTextBlock.Text = "Couldn't log in. Please try again";
                progressRing.IsVisible = false;
                confirmButton.IsEnabled = true;

                var properties = new System.Collections.Generic.Dictionary<string, string> {
                    { "Master" , TwoFactorNavigationModel.Username },
                    { "Status", "Failed"},
                    { "Text", exception.Message },
                    { "Trace", exception.StackTrace }
                };

                Microsoft.AppCenter.Crashes.Crashes.TrackError(exception, properties);
            }
            catch (Exception exception)
            {
                // A null or blank message, or one starting with the checked prefix, is replaced by
                // a generic message. Any other message is shown as it is.
                ErrorMessageTextBlock.Text = exception == null || string.IsNullOrWhiteSpace(exception.Message) || exception.Message.StartsWith(".-") ? "Something wrong happened, please try again" : exception.Message;
                progressRing.IsVisible = false;
                confirmButton.IsEnabled = true;

                var properties = new System.Collections.Generic.Dictionary<string, string> {
                    { "Master" , TwoFactorNavigationModel.Username },
                    { "Status","Failed"}
                };

                // Text and Trace are added only for a non-null exception, so the dictionary never
                // holds values read from null.
                if (exception != null)
                {
                    properties.Add("Text", exception.Message);
                    properties.Add("Trace", exception.StackTrace);
                }

                Microsoft.AppCenter.Crashes.Crashes.TrackError(exception, properties);
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the next tap can start
                // a new attempt.
                isLoggingIn = false;
            }
        }
    }
}
