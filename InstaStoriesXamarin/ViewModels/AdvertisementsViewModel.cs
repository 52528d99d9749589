/*
 * Keeps ad-network identifiers and ad unit ids as bindable string properties, each written through
 * the base class's SetProperty, and opens a default ad link in the device's handler. The
 * constructor sets the banner unit id; the other instance ids stay null until assigned, while the
 * two AdMob app ids are static and shared by every instance. LaunchDefaultAdAsync reads
 * DefaultAdUrl, so that property must be assigned first.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace InstaStoriesXamarin.ViewModels
{
    public class AdvertisementsViewModel : NotificationBase
    {
        private string adduplexAppKey;
        private string adduplexAdUnitId;
        private string microsoftApplicationId;
        private string microsoft250One;
        private string microsoft250Two;
        private string microsoft90;
        private string microsoft50;
        private string defaultAdUrl;
        private string adMobBanner;

        public static string AdMobAndroidAppId { get; } = "YOUR_ADMOB_ANDROID_APP_ID";
        public static string AdMobIOSAppId { get; } = "YOUR_ADMOB_IOS_APP_ID";
        public string AdduplexAppKey { get => adduplexAppKey; set => SetProperty(ref adduplexAppKey, value); }
        public string AdduplexAdUnitId { get => adduplexAdUnitId; set => SetProperty(ref adduplexAdUnitId, value); }
        public string MicrosoftApplicationId { get => microsoftApplicationId; set => SetProperty(ref microsoftApplicationId, value); }
        public string Microsoft250One { get => microsoft250One; set => SetProperty(ref microsoft250One, value); }
        public string Microsoft250Two { get => microsoft250Two; set => SetProperty(ref microsoft250Two, value); }
        public string Microsoft90 { get => microsoft90; set => SetProperty(ref microsoft90, value); }
        public string Microsoft50 { get => microsoft50; set => SetProperty(ref microsoft50, value); }
        public string DefaultAdUrl { get => defaultAdUrl; set => SetProperty(ref defaultAdUrl, value); }
        public string AdMobBanner { get => adMobBanner; set => SetProperty(ref adMobBanner, value); }

        public AdvertisementsViewModel()
        {
            AdMobBanner = "YOUR_ADMOB_BANNER_UNIT_ID";
        }

        public async Task LaunchDefaultAdAsync()
        {
            // Any failure, such as a malformed link throwing from the Uri constructor, is
            // swallowed and the task still completes normally.
            try
            {
                // A null, empty or whitespace link skips the call, so an unset URL does nothing.
                if (!string.IsNullOrWhiteSpace(DefaultAdUrl))
                {
                    Device.OpenUri(new Uri(DefaultAdUrl, UriKind.RelativeOrAbsolute));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
