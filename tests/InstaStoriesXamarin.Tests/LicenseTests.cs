/*
 * These tests drive the daily download allowance and the upgrade offers through the app's own
 * screens. A helper signs alice in, opens frank's stories from the tray and sets the day's
 * download count, then each test clicks Download and checks the dialogs, the screen texts and the
 * Pictures folder. One test swaps in PaidBilling and restores the host's unpaid billing in a
 * finally block, because the tests share one process and run one at a time. Another test sets the
 * start count directly to check the periodic offers, and the last one calls the version comparison
 * directly.
 */
using System.IO;
using System.Linq;
using InstaStoriesXamarin.ViewModels;
using StorySaverHost;
using Xamarin.Forms;
using Xunit;
using static InstaStoriesXamarin.Tests.AppDriver;

namespace InstaStoriesXamarin.Tests
{
    public class LicenseTests
    {
        /// <summary>
        /// Tap(1) opens the second tray entry, frank. Waiting for both Download buttons means his
        /// stories have loaded before the count is set. Clearing the dialogs means later assertions
        /// see only dialogs raised after this point.
        /// </summary>
        private static void OpenFrankWithDownloadsToday(int downloads)
        {
            SignIn("alice", "wonderland");
            Screen.Tap(1);
            Eventually(() => Host.CurrentPage is UserStoriesPage && Screen.Texts().Count(t => t == "<Download>") == 2);
            UserSettingsViewModel.Current.TodayDownloadNumber = downloads;
            Host.Dialogs.Clear();
        }

        [Fact]
        public void TenDownloadsTodayOfferThePurchaseWhichTheUnpaidStoreRefuses()
        {
            OpenFrankWithDownloadsToday(10);

            Screen.Click("Download", 1);
            Eventually(() => Host.Dialogs.Any());
            // At 10 downloads today the click opens the offer instead of saving.
            Assert.StartsWith("Unlimited Download\nYou can download 10 stories per day.", Host.Dialogs.Single());
            Host.Answer("Buy");

            // The unpaid store refuses the purchase, so the limit still holds and nothing is
            // reported as saved.
            Assert.True(LicenseInfoViewModel.Current.IsDownloadLimitExceeded);
            Assert.DoesNotContain("Saved in Pictures!", Screen.Texts());
            // This fails only if the file exists and the count has also gone past 10.
            Assert.False(File.Exists(Path.Combine(Host.PicturesFolder, "StorySaver-frank1.png")) && UserSettingsViewModel.Current.TodayDownloadNumber > 10);
        }

        [Fact]
        public void NineDownloadsTodayOrTenOnAnEarlierDayStillDownload()
        {
            // At 9, one more download is still allowed and brings the count to 10.
            OpenFrankWithDownloadsToday(9);
            Screen.Click("Download", 1);
            Eventually(() => Screen.Texts().Contains("Saved in Pictures!"));

            // Moving the stored date to an earlier day makes the next download the first of a new
            // day, so the count is 1 rather than 11 and no offer opens.
            Application.Current.Properties["TodayDownloadDate"] = "2000-01-01";
            Screen.Click("Download");
            Eventually(() => Screen.Texts().Count(t => t == "Saved in Pictures!") == 2);
            Assert.Equal(1, UserSettingsViewModel.Current.TodayDownloadNumber);
            Assert.Empty(Host.Dialogs);
        }

        [Fact]
        public void BuyingUnlimitedDownloadLiftsTheAllowance()
        {
            OpenFrankWithDownloadsToday(10);
            // The billing service is replaced before the click, so the Buy answer goes through
            // PaidBilling and succeeds.
            App.BillingService = new PaidBilling();
            try
            {
                Screen.Click("Download", 1);
                Eventually(() => Host.Dialogs.Any());
                Host.Answer("Buy");
                // The purchase completes after Answer returns, so the test waits for the limit to
                // lift before downloading again.
                Eventually(() => !LicenseInfoViewModel.Current.IsDownloadLimited);

                Screen.Click("Download", 1);
                Eventually(() => Screen.Texts().Contains("Saved in Pictures!"));
            }
            finally
            {
                // The unpaid billing is rebuilt by reflection through its parameterless
                // constructor. Initialize then runs again so the license view model starts over
                // with the unpaid store for later tests.
                App.BillingService = (Classes.IBillingService)typeof(Host).Assembly.GetType("StorySaverHost.UnpaidBilling").GetConstructor(System.Type.EmptyTypes).Invoke(null);
                LicenseInfoViewModel.Current.Initialize();
            }
        }

        [Fact]
        public void EveryFourthStartOffersAnUpgradeUntilOptedOut()
        {
            StartSignedOut();
            // Starting from 6, the test expects no offer on the next start and the
            // unlimited-download offer on the one after. With one added per start, that is 7 and
            // then 8, a multiple of four.
            UserSettingsViewModel.Current.UsageNumber = 6;
            UserSettingsViewModel.Current.DontShowUnlimitedDownloadOffer = false;
            UserSettingsViewModel.Current.DontShowAdFreeOffer = false;
            Host.Dialogs.Clear();

            Host.Start();
            Assert.Empty(Host.Dialogs);
            Host.Start();
            Assert.StartsWith("Unlimited Download", Host.Dialogs.Single());
            // "Don't show again" opts out of the unlimited-download offer, so the next offer start
            // shows the ad-free offer instead.
            Host.Answer("Don't show again");

            UserSettingsViewModel.Current.UsageNumber = 11;
            Host.Start();
            // Last is used because the dialog list was not cleared after the first offer.
            Assert.StartsWith("Don't Show Ads", Host.Dialogs.Last());
            Host.Answer("Not now");
            // "Not now" only dismisses the offer, so the ad-free offer stays enabled.
            Assert.False(UserSettingsViewModel.Current.DontShowAdFreeOffer);
        }

        [Fact]
        public void OnlyAHigherVersionIsANewerUpdate()
        {
            // A higher version counts as newer. An equal version, text that is not a version, and
            // a null model all count as not newer.
            Assert.True(UpdateMessageViewModel.IsNewerUpdate(new UpdateMessageViewModel { NewVersion = "1.0.1" }));
            Assert.False(UpdateMessageViewModel.IsNewerUpdate(new UpdateMessageViewModel { NewVersion = "1.0.0" }));
            Assert.False(UpdateMessageViewModel.IsNewerUpdate(new UpdateMessageViewModel { NewVersion = "soon" }));
            Assert.False(UpdateMessageViewModel.IsNewerUpdate(null));
        }
    }
}
