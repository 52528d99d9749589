/*
 * The signed-in account, shared through Current. The session is kept in the application
 * properties under "InstaSession" and restored on first access. LoginAsync signs in with a
 * password or a two-factor code; failures arrive as the exceptions of
 * SearchResultViewModel.ValidateResponse. LoadProfileAsync and LoadStoryTrayAsync fill the profile
 * and the tray of followed accounts with stories.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using InstaSharper.API;
using InstaSharper.API.Builder;
using InstaSharper.Classes;
using InstaSharper.Classes.Models;
using Xamarin.Forms;

namespace InstaStoriesXamarin.ViewModels
{
    public class AccountViewModel : NotificationBase
    {
        private const string sessionKey = "InstaSession";
        /// <summary>
        /// Backing field of Current. Logout sets it to null, so the next read of Current builds a
        /// new instance and its constructor reads the stored session again.
        /// </summary>
        private static AccountViewModel current;

        private string pk;
        private string username;
        private string profilePicUrl;
        private bool isProfileLoaded;
        private bool isLoadingProfile;
        private bool isLoadingStoryTray;
        private string checkpointUrl;
        private string searchQuery;
        private TrayItemViewModel selectedTrayItem;

        public static AccountViewModel Current => current ?? (current = new AccountViewModel());

        /// <summary>
        /// Not cached: each use reads InstaApiBuilder.Current.InstaApi afresh, the same property
        /// UserViewModel calls through.
        /// </summary>
        private static InstaApi Api => InstaApiBuilder.Current.InstaApi;

        private AccountViewModel()
        {
            // Runs only when Current builds an instance. The stored value goes through an as-cast,
            // so a value that is not a string reaches RestoreSession as null.
            if (Application.Current.Properties.TryGetValue(sessionKey, out object session))
            {
                Api.RestoreSession(session as string);
            }
        }

        /// <summary>
        /// Read live from the API and never announced through PropertyChanged. App reads it once,
        /// at construction, to choose between MainPage and LoginPage.
        /// </summary>
        public bool IsLoggedIn => Api.IsUserAuthenticated;

        public string Pk { get => pk; set => SetProperty(ref pk, value); }
        public string Username { get => username; set => SetProperty(ref username, value); }
        public string ProfilePicUrl
        {
            // A null, empty or blank URL gives the placeholder asset instead, so bindings always
            // get an image source. The field keeps the value that was set.
            get => string.IsNullOrWhiteSpace(profilePicUrl) ? "ms-appx:///Assets/ProfilePicPlaceHolder.png" : profilePicUrl;
            set => SetProperty(ref profilePicUrl, value);
        }
        public bool IsProfileLoaded { get => isProfileLoaded; set => SetProperty(ref isProfileLoaded, value); }
        public bool IsLoadingProfile { get => isLoadingProfile; set => SetProperty(ref isLoadingProfile, value); }
        public bool IsLoadingStoryTray { get => isLoadingStoryTray; set => SetProperty(ref isLoadingStoryTray, value); }
        public string CheckpointUrl { get => checkpointUrl; set => SetProperty(ref checkpointUrl, value); }
        public string SearchQuery { get => searchQuery; set => SetProperty(ref searchQuery, value); }
        public TrayItemViewModel SelectedTrayItem { get => selectedTrayItem; set => SetProperty(ref selectedTrayItem, value); }
        /// <summary>
        /// Get-only and filled in place by LoadStoryTrayAsync, so bindings keep the same collection
        /// object across reloads.
        /// </summary>
        public ObservableCollection<TrayItemViewModel> StoryTray { get; } = new ObservableCollection<TrayItemViewModel>();

        /// <summary>
        /// The key is removed before saving, so the written properties no longer hold the session,
        /// and current is cleared last so the next Current starts without it. LogoutAsync and
        /// SavePropertiesAsync are not awaited: the method returns before either finishes.
        /// </summary>
        public static void Logout()
        {
            Api.LogoutAsync();
            Application.Current.Properties.Remove(sessionKey);
            Application.Current.SavePropertiesAsync();
            current = null;
        }

        public async Task<bool> LoginAsync(string username, string password)
        {
            return await SaveSessionAsync(await Api.LoginAsync(username, password));
        }

        /// <summary>
        /// Finishes a sign-in that asked for a security code. The identifier and code go to
        /// TwoFactorLoginAsync, and the result is validated and saved exactly as for a password
        /// sign-in.
        /// </summary>
        public async Task<bool> LoginAsync(string username, string twoFactorIdentifier, string code, string password)
        {
            return await SaveSessionAsync(await Api.TwoFactorLoginAsync(twoFactorIdentifier, code));
        }

        /// <summary>
        /// IsLoadingProfile is reset in finally, even when ValidateResponse throws. On failure the
        /// previous Pk, Username and picture stay, and IsProfileLoaded keeps its old value.
        /// </summary>
        public async Task LoadProfileAsync()
        {
            IsLoadingProfile = true;
            try
            {
                var result = await Api.GetCurrentUserAsync();
                SearchResultViewModel.ValidateResponse(result);
                Pk = result.Value.Pk;
                Username = result.Value.UserName;
                ProfilePicUrl = result.Value.ProfilePicture;
                IsProfileLoaded = true;
            }
            finally
            {
                IsLoadingProfile = false;
            }
        }

        /// <summary>
        /// The tray is cleared only after validation passes, so a failed load keeps the previous
        /// items. A successful load replaces them all in the order the feed gives.
        /// </summary>
        public async Task LoadStoryTrayAsync()
        {
            IsLoadingStoryTray = true;
            try
            {
                var result = await Api.GetStoryFeedAsync();
                SearchResultViewModel.ValidateResponse(result);
                StoryTray.Clear();
                foreach (InstaStory story in result.Value.Items)
                {
                    StoryTray.Add(TrayItemViewModel.FromInstaStory(story));
                }
            }
            finally
            {
                IsLoadingStoryTray = false;
            }
        }

        /// <summary>
        /// ValidateResponse runs first, so a failed sign-in throws before anything is stored.
        /// Otherwise Api.SessionPk is written under sessionKey and saved, and this is the value the
        /// constructor later passes to RestoreSession.
        /// </summary>
        private async Task<bool> SaveSessionAsync(IResult<InstaUser> result)
        {
            SearchResultViewModel.ValidateResponse(result);
            Application.Current.Properties[sessionKey] = Api.SessionPk;
            await Application.Current.SavePropertiesAsync();
            return result.Succeeded;
        }
    }
}
