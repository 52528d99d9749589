// Starts the app through the host on a fresh home folder and a free port, and waits for results.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using InstaStoriesXamarin;
using InstaStoriesXamarin.Classes;
using StorySaverHost;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InstaStoriesXamarin.Tests
{
    public static class AppDriver
    {
        /// <summary>
        /// Runs once, before any AppDriver member is used. This means every AppDriver call in the
        /// process sees the same server URL and a new home folder under the temp path.
        /// </summary>
        static AppDriver()
        {
            // Port 0 lets the system choose a free loopback port. The listener is stopped right
            // away, so the port is known to be free only at that moment.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("STORYSAVER_SERVER_URL", $"http://localhost:{port}/");
            // The "N" format gives 32 hex digits with no hyphens. Each test run therefore gets its
            // own folder name.
            Environment.SetEnvironmentVariable("STORYSAVER_HOME", Path.Combine(Path.GetTempPath(), "storysaver-tests-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>Starts the app with nobody signed in, counting starts from 1 so that no upgrade offer opens.</summary>
        public static void StartSignedOut()
        {
            // Before the first start there is no application yet, so the usage counter is reset
            // only on later starts in the same process.
            if (Application.Current != null)
            {
                InstaStoriesXamarin.ViewModels.UserSettingsViewModel.Current.UsageNumber = 0;
            }

            Host.Start();
            // A start can resume a saved session and open the main page. Logging out makes the
            // assertion below hold.
            if (Host.CurrentPage is MainPage)
            {
                Screen.Click("Logout");
            }

            Assert.IsType<LoginPage>(Host.CurrentPage);
        }

        public static void Login(string username, string password)
        {
            Screen.Type("UsernameTextBox", username);
            Screen.Type("PasswordTextBox", password);
            Screen.Click("Log in");
        }

        public static void SignIn(string username, string password)
        {
            StartSignedOut();
            Login(username, password);
            // Sign-in completes after the click returns, so this waits until the main page shows
            // the user name.
            Eventually(() => Host.CurrentPage is MainPage && Screen.Texts().Contains(username));
        }

        /// <summary>
        /// Polls up to 200 times, 50 ms apart, which is about 10 seconds. It then checks once more,
        /// so a condition that turned true during the last sleep still passes. The condition may
        /// run many times, so it should only read state.
        /// </summary>
        public static void Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(50);
            }

            Assert.True(condition(), "Not reached; the screen shows: " + string.Join(" / ", Screen.Texts()));
        }
    }

    /// <summary>A store where every purchase goes through (the host's billing is always unpaid).</summary>
    public class PaidBilling : IBillingService
    {
        /// <summary>
        /// HashSet.Add returns false for an id already owned, so buying the same product twice
        /// reports false the second time. IsPurchased stays true once any purchase of that id has
        /// succeeded.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<string> owned = new System.Collections.Generic.HashSet<string>();

        public bool IsPurchased(string productId) => owned.Contains(productId);

        public Task<bool> PurchaseAsync(string productId) => Task.FromResult(owned.Add(productId));
    }
}
