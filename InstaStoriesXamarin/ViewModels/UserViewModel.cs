/*
 * One account as the viewer sees it: profile, counts, follow state and current stories.
 * FromInstaUser copies an InstaSharper user; LoadProfileAsync and LoadStoriesAsync fetch both again
 * by PK, and FollowRequestedAsync follows the account (a private one gets a pending request).
 * Failures arrive as the exceptions of SearchResultViewModel.ValidateResponse.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using InstaSharper.API.Builder;
using InstaSharper.Classes.Models;

namespace InstaStoriesXamarin.ViewModels
{
    public class UserViewModel : NotificationBase
    {
        private string pk;
        private string username;
        private string fullName;
        private string profilePic;
        private string bio;
        private int mediaCount;
        private int followersCount;
        private int followingCount;
        private bool isPrivate;
        private bool isFollowing;
        private bool isFollowedBy;
        private bool isBlocked;
        private bool isRequestedFollow;
        private bool isSendingFollowRequest;
        private bool isLoadingProfile;
        /// <summary>
        /// Marks a stories load only. Profile loads use isLoadingProfile and follow requests use
        /// isSendingFollowRequest, so each can be shown on its own.
        /// </summary>
        private bool isProcessing;

        public string PK { get => pk; set => SetProperty(ref pk, value); }
        public string Username { get => username; set => SetProperty(ref username, value); }
        public string FullName { get => fullName; set => SetProperty(ref fullName, value); }
        public string ProfilePic
        {
            // A null, empty or blank URL gives the placeholder asset, while the field keeps what
            // was set.
            get => string.IsNullOrWhiteSpace(profilePic) ? "ms-appx:///Assets/ProfilePicPlaceHolder.png" : profilePic;
            set => SetProperty(ref profilePic, value);
        }
        public string Bio { get => bio; set => SetProperty(ref bio, value); }
        public int MediaCount { get => mediaCount; set => SetProperty(ref mediaCount, value); }
        public int FollowersCount { get => followersCount; set => SetProperty(ref followersCount, value); }
        public int FollowingCount { get => followingCount; set => SetProperty(ref followingCount, value); }
        public bool IsPrivate { get => isPrivate; set => SetProperty(ref isPrivate, value); }
        public bool IsFollowing { get => isFollowing; set => SetProperty(ref isFollowing, value); }
        public bool IsFollowedBy { get => isFollowedBy; set => SetProperty(ref isFollowedBy, value); }
        public bool IsBlocked { get => isBlocked; set => SetProperty(ref isBlocked, value); }
        public bool IsRequestedFollow { get => isRequestedFollow; set => SetProperty(ref isRequestedFollow, value); }
        public bool IsSendingFollowRequest { get => isSendingFollowRequest; set => SetProperty(ref isSendingFollowRequest, value); }
        public bool IsLoadingProfile { get => isLoadingProfile; set => SetProperty(ref isLoadingProfile, value); }
        public bool IsProcessing { get => isProcessing; set => SetProperty(ref isProcessing, value); }
        /// <summary>
        /// Has no backing field, so Update raises it by hand. It is false while PK is null, so a
        /// blank view model never matches even when AccountViewModel.Current.Pk is also null. It
        /// stays false until AccountViewModel.LoadProfileAsync has filled that Pk.
        /// </summary>
        public bool IsSelfAccount => PK != null && PK == AccountViewModel.Current.Pk;
        public ObservableCollection<StoryViewModel> Stories { get; } = new ObservableCollection<StoryViewModel>();
        /// <summary>
        /// Computed from Stories, whose own changes do not raise this name, so LoadStoriesAsync
        /// raises it after filling.
        /// </summary>
        public bool HasStories => Stories.Any();
        /// <summary>
        /// Shows the private text only when the viewer cannot see the stories. For example,
        /// IsPrivate true and IsFollowing false on another account gives "This account is
        /// private.", while following it or viewing your own gives "No stories right now."
        /// </summary>
        public string CollectionText => IsPrivate && !IsFollowing && !IsSelfAccount ? "This account is private." : "No stories right now.";

        public static UserViewModel FromInstaUser(InstaUser instaUser)
        {
            // A null user gives null rather than an empty view model, so callers mapping a list
            // must expect null entries.
            if (instaUser == null)
            {
                return null;
            }

            var user = new UserViewModel();
            user.Update(instaUser);
            return user;
        }

        public async Task LoadProfileAsync()
        {
            IsLoadingProfile = true;
            try
            {
                // Needs PK to be set already. Update then overwrites every field, PK included,
                // from the answer.
                var result = await InstaApiBuilder.Current.InstaApi.GetUserInfoAsync(PK);
                SearchResultViewModel.ValidateResponse(result);
                Update(result.Value);
            }
            finally
            {
                IsLoadingProfile = false;
            }
        }

        public async Task LoadStoriesAsync()
        {
            IsProcessing = true;
            try
            {
                // Stories are cleared only after validation passes, so a failed load keeps the old
                // list. Items for which FromInstaStoryItem returns null are left out.
                var result = await InstaApiBuilder.Current.InstaApi.GetUserStoryAsync(PK);
                SearchResultViewModel.ValidateResponse(result);
                Stories.Clear();
                foreach (var item in result.Value.Items)
                {
                    var story = StoryViewModel.FromInstaStoryItem(item);
                    if (story != null)
                    {
                        Stories.Add(story);
                    }
                }
            }
            finally
            {
                // Raised in finally, even after a failure, because neither computed property
                // announces its own change.
                IsProcessing = false;
                RaisePropertyChanged(nameof(HasStories));
                RaisePropertyChanged(nameof(CollectionText));
            }
        }

        public async Task FollowRequestedAsync()
        {
            // Sends nothing when the account is already followed, already requested, or a request
            // is in flight, so a double tap sends one request.
            if (IsFollowing || IsRequestedFollow || IsSendingFollowRequest)
            {
                return;
            }

            IsSendingFollowRequest = true;
            try
            {
                var result = await InstaApiBuilder.Current.InstaApi.FollowUserAsync(PK);
                SearchResultViewModel.ValidateResponse(result);
                // Both flags come from the server's answer, not from the request itself. For
                // example, an answer with Following false and OutgoingRequest true leaves a
                // pending request that FollowButton shows as "Requested".
                IsFollowing = result.Value.Following;
                IsRequestedFollow = result.Value.OutgoingRequest;
            }
            finally
            {
                // Reset even when ValidateResponse throws. In that case IsFollowing and
                // IsRequestedFollow keep their old values, so the button can be tapped again.
                IsSendingFollowRequest = false;
            }
        }

        /// <summary>
        /// Copies every field through SetProperty, which raises PropertyChanged only for values
        /// that differ. IsSelfAccount and CollectionText have no setters, so they are raised by
        /// hand at the end.
        /// </summary>
        private void Update(InstaUser instaUser)
        {
            PK = instaUser.Pk;
            Username = instaUser.UserName;
            FullName = instaUser.FullName;
            ProfilePic = instaUser.ProfilePicture;
            Bio = instaUser.Biography;
            MediaCount = instaUser.MediaCount;
            FollowersCount = instaUser.FollowerCount;
            FollowingCount = instaUser.FollowingCount;
            IsPrivate = instaUser.IsPrivate;
            var friendship = instaUser.FriendshipStatus;
            // A missing FriendshipStatus counts as no relation: all four flags become false.
            IsFollowing = friendship?.Following ?? false;
            IsFollowedBy = friendship?.FollowedBy ?? false;
            IsBlocked = friendship?.Blocking ?? false;
            IsRequestedFollow = friendship?.OutgoingRequest ?? false;
            RaisePropertyChanged(nameof(IsSelfAccount));
            RaisePropertyChanged(nameof(CollectionText));
        }
    }
}
