/*
 * Shows one user's profile and a grid of their stories, and handles follow, download, open and
 * story-tap actions. The two overloaded constructors build or take a UserViewModel, store it in
 * User, and make it the binding context of both the page and the follow button. On each appearance
 * the page loads the profile and then loads stories only when none are held. The appearance and
 * follow handlers map errors the same way: a checkpoint opens its URL in a browser page, a
 * login-required error opens the login page, a connection error shows its message, and any other
 * error shows a generic alert. The story buttons find their story by casting their own
 * BindingContext.
 */
using InstaStoriesXamarin.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DLToolkit.Forms.Controls;
using InstaStoriesXamarin.Exceptions;
using Microsoft.AppCenter.Crashes;
using InstaStoriesXamarin.Classes;
using InstaStoriesXamarin.CustomControls;

namespace InstaStoriesXamarin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserStoriesPage : ContentPage
    {
        /// <summary>
        /// The default value is null, and only the two overloaded constructors assign it.
        /// </summary>
        public static readonly BindableProperty UserProperty =
            BindableProperty.Create("User", typeof(UserViewModel), typeof(UserStoriesPage), null, BindingMode.OneWay);

        public UserViewModel User
        {
            get { return (UserViewModel)GetValue(UserProperty); }
            set { SetValue(UserProperty, value); }
        }

        public AdvertisementsViewModel AdModel { get; set; }

        /// <summary>
        /// InitializeComponent creates the named controls such as followButton. The other
        /// constructors chain here through this() so that followButton exists before they set its
        /// BindingContext.
        /// </summary>
        public UserStoriesPage()
        {
            InitializeComponent();
        }

        public UserStoriesPage(SearchUserViewModel searchUser):this()
        {
            // Only the id, names and picture are copied from the search result. The counts, bio
            // and follow flags that the page binds to are not set here.
            User = new UserViewModel
            {
                PK = searchUser.Id,
                FullName = searchUser.FullName,
                Username = searchUser.Username,
                ProfilePic = searchUser.ProfilePicUrl,
            };

            BindingContext = User;

            // followButton is given the same object explicitly, so its IsFollowing, IsBlocked and
            // request bindings resolve against User.
            followButton.BindingContext = User;
        }

        public UserStoriesPage(UserViewModel user) : this()
        {
            User = user;

            BindingContext = User;

            followButton.BindingContext = User;
        }

        /// <summary>
        /// This runs on every appearance, including a return from StoryViewerPage. Because it is
        /// async void, nothing can be thrown back to a caller, so each failure is caught here.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            App.FirebaseService.LogEvent("PageView", this.GetType().Name);

            try
            {
                await User.LoadProfileAsync();

                // For example, returning from the story viewer with stories already loaded reloads
                // the profile but skips the stories request.
                if(!User.HasStories)
                    await User.LoadStoriesAsync();
            }
            catch (CheckPointRequiredException ex)
            {
                // The checkpoint address is carried in the exception's Data dictionary. When that
                // key is missing, no page opens and the error is only reported.
                if (ex.Data.Contains("checkpointUrl"))
                {
                    string checkpointUrl = ex.Data["checkpointUrl"] as string;

                    await Navigate.ToAsync(this, new BrowserPage(checkpointUrl));
                }

                Crashes.TrackError(ex);
            }
            catch (LoginRequiredException ex)
            {
                await Navigate.ToAsync(this, new LoginPage());

                Crashes.TrackError(ex);
            }
            catch (ConnectionException ex)
            {
                // A blank message falls back to generic text. Unlike the other cases, connection
                // errors are not sent to Crashes.
                string message = string.IsNullOrWhiteSpace(ex.Message) ? "Something wrong happened." : ex.Message;

                await DisplayAlert("Error", message, "Ok");
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Something wrong happened", "Ok");

                Crashes.TrackError(ex);
            }
        }

        async void FollowButton_Click(object sender, EventArgs e)
        {
            try
            {
                // This returns early for a page built with the parameterless constructor, where
                // User was never set.
                if (User == null)
                    return;

                await User.FollowRequestedAsync();
            }
            catch (CheckPointRequiredException ex)
            {
                if (ex.Data.Contains("checkpointUrl"))
                {
                    string checkpointUrl = ex.Data["checkpointUrl"] as string;

                    await Navigate.ToAsync(this, new BrowserPage(checkpointUrl));
                }

                Crashes.TrackError(ex);
            }
            catch (LoginRequiredException ex)
            {
                await Navigate.ToAsync(this, new LoginPage());

                Crashes.TrackError(ex);
            }
            catch (ConnectionException ex)
            {
                string message = string.IsNullOrWhiteSpace(ex.Message) ? "Something wrong happened." : ex.Message;

                await DisplayAlert("Error", message, "Ok");
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Something wrong happened", "Ok");

                Crashes.TrackError(ex);
            }
        }

        async void DownloadButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The sender is a Button from the flow column template. The handler stops silently
                // if either cast fails.
                Button button = sender as Button;
                if (button == null)
                    return;

                StoryViewModel story = button.BindingContext as StoryViewModel;
                if (story == null)
                    return;

                await story.DownloadAsync();

                // The event is logged only after DownloadAsync finishes without throwing. Failures
                // go only to Crashes, and no alert is shown.
                App.FirebaseService.LogEvent("Action", "Download");
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void OpenButton_Click(object sender, EventArgs e)
        {
            try
            {
                Button button = sender as Button;
                if (button == null)
                    return;

                StoryViewModel story = button.BindingContext as StoryViewModel;
                if (story == null)
                    return;

                story.Open();

                App.FirebaseService.LogEvent("Action", "Open");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async void OpenInInstagram_Click(object sender, EventArgs e)
        {
            // Nothing opens when the username is null or whitespace.
            if (User == null || string.IsNullOrWhiteSpace(User.Username))
                return;

            Instagram.OpenProfile(User.Username);
        }

        private async void storyTrayListView_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A tapped item that is not a StoryViewModel is ignored. Otherwise the viewer opens
            // for that single story.
            StoryViewModel story = e.Item as StoryViewModel;
            if (story == null)
                return;

            await Navigate.ToAsync(this, new StoryViewerPage(story), false);
        }

        private void storyTrayListView_FlowItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
        }
    }
}
