/*
 * The user's settings, shared through Current and kept in the application properties: today's
 * download count (it starts again at 0 on a new day), the number of app starts, and the opt-outs of
 * the two purchase offers.
 */
using System;
using Xamarin.Forms;

namespace InstaStoriesXamarin.ViewModels
{
    public class UserSettingsViewModel : NotificationBase
    {
        private static UserSettingsViewModel current;

        public static UserSettingsViewModel Current => current ?? (current = new UserSettingsViewModel());

        public int TodayDownloadNumber
        {
            get => Get<string>("TodayDownloadDate") == Today ? Get<int>(nameof(TodayDownloadNumber)) : 0;
            set
            {
                Application.Current.Properties["TodayDownloadDate"] = Today;
                Set(value);
            }
        }

        public uint UsageNumber { get => Get<uint>(nameof(UsageNumber)); set => Set(value); }

        public bool DontShowAdFreeOffer { get => Get<bool>(nameof(DontShowAdFreeOffer)); set => Set(value); }

        public bool DontShowUnlimitedDownloadOffer { get => Get<bool>(nameof(DontShowUnlimitedDownloadOffer)); set => Set(value); }

        private static string Today => DateTime.Today.ToString("yyyy-MM-dd");

        private static T Get<T>(string key)
        {
            return Application.Current.Properties.TryGetValue(key, out object value) && value != null
                ? (T)Convert.ChangeType(value, typeof(T))
                : default(T);
        }

        private void Set<T>(T value, [System.Runtime.CompilerServices.CallerMemberName] string key = null)
        {
            Application.Current.Properties[key] = value;
            Application.Current.SavePropertiesAsync();
            RaisePropertyChanged(key);
        }
    }
}
