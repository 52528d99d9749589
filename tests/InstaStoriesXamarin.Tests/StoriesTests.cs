/*
 * These tests cover the story screens reached after alice signs in: opening a user from the tray
 * or from search, private, followed-private and blocking accounts, downloads to the Pictures
 * folder, the story viewer, and the links out to Instagram. Taps pick items by index in the
 * current list, and clicks pick buttons by text, with an optional index. Wherever a page or a
 * result can appear after the action returns, the test waits with Eventually. Checks read
 * Screen.Texts, where an image is listed as "image" plus its URL and a video adds its status.
 */
using System;
using System.IO;
using System.Linq;
using FormsVideoLibrary;
using InstaStoriesXamarin.CustomControls;
using StorySaverHost;
using Xamarin.Forms;
using Xunit;
using static InstaStoriesXamarin.Tests.AppDriver;

namespace InstaStoriesXamarin.Tests
{
    public class StoriesTests
    {
        /// <summary>
        /// This helper waits for both of frank's Download buttons, so his stories have loaded
        /// before any test taps or clicks.
        /// </summary>
        private static void OpenFrankFromTray()
        {
            SignIn("alice", "wonderland");
            Screen.Tap(1);
            Eventually(() => Host.CurrentPage is UserStoriesPage && Screen.Texts().Count(t => t == "<Download>") == 2);
        }

        [Fact]
        public void TrayTapShowsTheUsersProfileAndStories()
        {
            OpenFrankFromTray();

            var texts = Screen.Texts();
            // The profile name is the first text on the page.
            Assert.Equal("frank", texts[0]);
            Assert.Contains("Hello from frank", texts);
            Assert.Contains("<Following (disabled)>", texts);
            // The story shows the large rendition served from the test server.
            Assert.Contains("image " + Host.ServerUrl + "media/story-large.png", texts);
        }

        [Fact]
        public void SearchFindsAccountsAndOpensTheTappedOne()
        {
            SignIn("alice", "wonderland");

            // Typing in the search box moves to the search page. Each new query replaces the
            // results, and Tap(0) opens the first result listed.
            Screen.Type("searchBox", "fra");
            Eventually(() => Host.CurrentPage is SearchPage && Screen.Texts().Contains("frank"));
            Screen.Type("searchBox", "nobody-here");
            Eventually(() => Screen.Texts().Contains("No results found."));
            Screen.Type("searchBox", "Frank");
            Eventually(() => Screen.Texts().Contains("Frank Example"));
            Screen.Tap(0);

            Eventually(() => Host.CurrentPage is UserStoriesPage && Screen.Texts().Contains("Hello from frank"));
        }

        [Fact]
        public void PrivateAccountHidesStoriesAndTakesAFollowRequest()
        {
            SignIn("alice", "wonderland");
            Screen.Type("searchBox", "hank");
            Eventually(() => Screen.Texts().Contains("Hank Example"));
            Screen.Tap(0);
            Eventually(() => Screen.Texts().Contains("This account is private."));

            // Following a private account turns the button into a disabled Requested. The stories
            // stay hidden, so no Download button appears.
            Screen.Click("Follow");

            Eventually(() => Screen.Texts().Contains("<Requested (disabled)>"));
            Assert.DoesNotContain("<Download>", Screen.Texts());
        }

        [Fact]
        public void FollowedPrivateAccountShowsItsStoriesAndThatItFollowsBack()
        {
            SignIn("alice", "wonderland");
            // Tap(0) opens dave, the first tray entry, a private account that alice follows.
            Screen.Tap(0);

            Eventually(() => Host.CurrentPage is UserStoriesPage && Screen.Texts().Count(t => t == "<Download>") == 2);
            Assert.Contains("follows you", Screen.Texts());

            // dave's second story has no pictures: it shows the placeholder and an empty viewer.
            Assert.Contains("image ms-appx:///Assets/StoryPlaceHolder.png", Screen.Texts());
            // A story without pictures still opens the viewer, and X returns to dave's page.
            Screen.Tap(1);
            Eventually(() => Host.CurrentPage is StoryViewerPage);
            Screen.Click("X");
            Eventually(() => Host.CurrentPage is UserStoriesPage);
        }

        [Fact]
        public void BlockingAccountCannotBeFollowedNorSeen()
        {
            SignIn("alice", "wonderland");
            Screen.Type("searchBox", "erin");
            Eventually(() => Screen.Texts().Contains("Erin Example"));
            Screen.Tap(0);

            // For a blocking account, the follow button is disabled as Unavailable and no stories
            // are listed.
            Eventually(() => Screen.Texts().Contains("<Unavailable (disabled)>") && Screen.Texts().Contains("No stories right now."));
        }

        [Fact]
        public void DownloadSavesTheTallestRenditionAndOpensIt()
        {
            OpenFrankFromTray();
            // The count is reset so that a count left by an earlier test in the same process
            // cannot trigger the offer.
            ViewModels.UserSettingsViewModel.Current.TodayDownloadNumber = 0;

            Screen.Click("Download", 1);

            Eventually(() => Screen.Texts().Contains("Saved in Pictures!"));
            string saved = Path.Combine(Host.PicturesFolder, "StorySaver-frank1.png");
            // The saved bytes must match the large test image, which shows the tallest rendition
            // was the one downloaded.
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data/media/story-large.png")), File.ReadAllBytes(saved));
            Assert.Equal(1, ViewModels.UserSettingsViewModel.Current.TodayDownloadNumber);
            // Open asks the host to launch the saved file itself.
            Screen.Click("Open");
            Assert.Equal(saved, Host.LaunchedFiles.Last());

            Screen.Click("Download");
            // The second save is detected only by its file appearing, because the saved message is
            // already on screen from the first.
            Eventually(() => File.Exists(Path.Combine(Host.PicturesFolder, "StorySaver-frank2.mp4")));
        }

        [Fact]
        public void ViewerShowsImageOrPlayingVideoAndCloses()
        {
            OpenFrankFromTray();

            Screen.Tap(0);
            Eventually(() => Host.CurrentPage is StoryViewerPage);
            Assert.Contains("image " + Host.ServerUrl + "media/story-large.png", Screen.Texts());
            Screen.Click("X");
            Eventually(() => Host.CurrentPage is UserStoriesPage);

            Screen.Tap(1);
            Eventually(() => Host.CurrentPage is StoryViewerPage);
            Assert.Contains("video " + Host.ServerUrl + "media/story.mp4 Playing", Screen.Texts());
            Assert.Contains("45m", Screen.Texts());
            // A pause reported by the player is undone at once.
            var player = Host.CurrentPage.FindByName<StoryViewerCustomControl>("StoryViewer").FindByName<ContentView>("ContentControl").Content as VideoPlayer;
            ((IVideoPlayerController)player).Status = VideoStatus.Paused;
            Assert.Equal(VideoStatus.Playing, player.Status);
        }

        [Fact]
        public void OpenInInstagramOpensTheProfile()
        {
            OpenFrankFromTray();

            Screen.Click("Open in Instagram");

            // The profile link uses the Instagram app's user URI with the username as a query
            // value.
            Assert.Equal(new Uri("instagram://user?username=frank"), Host.OpenedUris.Last());
        }

        [Fact]
        public void LogoutReturnsToLoginAndForgetsTheSession()
        {
            SignIn("alice", "wonderland");

            Screen.Click("Logout");

            Assert.IsType<LoginPage>(Host.CurrentPage);
            // Logout also clears the signed-in state, not just the page.
            Assert.False(ViewModels.AccountViewModel.Current.IsLoggedIn);
        }
    }
}
