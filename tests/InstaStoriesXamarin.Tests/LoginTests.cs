/*
 * These tests cover signing in with the test accounts. alice signs in directly, bob needs a
 * two-factor code, carol is sent to a checkpoint, and bad input is reported on the login page.
 * Each test starts signed out, either directly or through SignIn. It types into named text boxes,
 * clicks buttons by their text, and checks the current page, the visible texts and the URIs the
 * app asked the host to open.
 */
using System;
using System.Linq;
using InstaStoriesXamarin.ViewModels;
using StorySaverHost;
using Xunit;
using static InstaStoriesXamarin.Tests.AppDriver;

namespace InstaStoriesXamarin.Tests
{
    public class LoginTests
    {
        [Fact]
        public void StartOpensLoginPageSignedOutAndMainPageWithTheSavedSession()
        {
            SignIn("alice", "wonderland");

            // Restarting after a sign-in goes straight to the main page, because the session was
            // kept. After a logout, a restart lands on the login page.
            Host.Start();

            Assert.IsType<MainPage>(Host.CurrentPage);
            Screen.Click("Logout");
            Assert.IsType<LoginPage>(Host.CurrentPage);
            Host.Start();
            Assert.IsType<LoginPage>(Host.CurrentPage);
        }

        [Fact]
        public void BlankFieldsAskForBothWithoutSigningIn()
        {
            StartSignedOut();

            // A password made only of spaces counts as blank, so the message appears and no
            // sign-in is attempted.
            Login("alice", "  ");

            Assert.Contains("Please enter your username and password.", Screen.Texts());
            Assert.False(AccountViewModel.Current.IsLoggedIn);
        }

        [Fact]
        public void WrongPasswordOrUnknownUserShowTheReasonAndClearThePassword()
        {
            StartSignedOut();

            Login("alice", "wrong");
            Assert.Contains("The password you entered is incorrect.", Screen.Texts());
            // The password box is listed with empty contents, which shows the password was cleared
            // after the failure.
            Assert.Contains("[PasswordTextBox] ", Screen.Texts());

            // The second attempt is made on the same page without a restart, so the error message
            // is replaced in place.
            Login("nobody", "wonderland");
            Assert.Contains("The username you entered doesn't belong to an account.", Screen.Texts());
            Assert.IsType<LoginPage>(Host.CurrentPage);
        }

        [Fact]
        public void LoginWithAtSignAndSpacesShowsProfileAndStoryTray()
        {
            StartSignedOut();

            // The leading @ and the surrounding spaces are trimmed, so these inputs still sign
            // alice in.
            Login("@alice ", " wonderland ");

            Eventually(() => Host.CurrentPage is MainPage && Screen.Texts().Contains("alice"));
            var texts = Screen.Texts();
            // Followed accounts with current stories; gina's only story has expired.
            Assert.Contains("dave", texts);
            Assert.Contains("frank", texts);
            Assert.DoesNotContain("gina", texts);
            // dave's tray entry is flagged as already seen.
            Assert.True(AccountViewModel.Current.StoryTray.Single(t => t.User.Username == "dave").IsSeen);
        }

        [Fact]
        public void TwoFactorLoginAsksForTheCodeSentToThePhone()
        {
            StartSignedOut();
            Login("bob", "builder");
            Eventually(() => Host.CurrentPage is LoginTwoFactorPage);
            // Going back from the code page and logging in again reaches the code page a second
            // time, so an abandoned two-factor sign-in can be restarted.
            Screen.Back();
            Eventually(() => Host.CurrentPage is LoginPage);
            Screen.Click("Log in");
            Eventually(() => Host.CurrentPage is LoginTwoFactorPage);
            Assert.Contains("Enter the code we sent to your number ending in (42)", Screen.Texts());

            // A wrong code keeps the user on the code page with a message. The correct code is
            // accepted even with spaces around it.
            Screen.Type("SecurityCodeTextBox", "000000");
            Screen.Click("Confirm");
            Assert.Contains("Please check the security code we sent you and try again.", Screen.Texts());

            Screen.Type("SecurityCodeTextBox", " 123456 ");
            Screen.Click("Confirm");
            Eventually(() => Host.CurrentPage is MainPage && Screen.Texts().Contains("bob"));
        }

        [Fact]
        public void CheckpointOpensTheVerifyPageWhoseButtonOpensInstagram()
        {
            StartSignedOut();
            Login("carol", "singer");

            Eventually(() => Host.CurrentPage is BrowserPage);
            // carol's checkpoint opens the browser page on a challenge URL. Its button asks the
            // host to open the Instagram app's main feed.
            Assert.EndsWith("/challenge/1003/", ((BrowserPage)Host.CurrentPage).Url);
            Screen.Click("Open Instagram App");
            Assert.Equal(new Uri("instagram://mainfeed"), Host.OpenedUris.Last());

            Screen.Back();
            Eventually(() => Host.CurrentPage is LoginPage);
            // Going back from the verify page returns to the login page, which then shows an Open
            // entry.
            Assert.Contains("<Open>", Screen.Texts());
        }

        [Fact]
        public void LoginLinksOpenSignupAndPasswordReset()
        {
            StartSignedOut();

            // Signup opens the same app URI as the checkpoint button, while Reset opens the web
            // page for resetting a password.
            Screen.Click("Signup");
            Assert.Equal(new Uri("instagram://mainfeed"), Host.OpenedUris.Last());
            Screen.Click("Reset");
            Assert.Equal(new Uri("https://www.instagram.com/accounts/password/reset/"), Host.OpenedUris.Last());
        }
    }
}
