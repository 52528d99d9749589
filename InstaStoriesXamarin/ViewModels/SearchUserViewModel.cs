/*
 * Wraps one account returned by a user search for display in a list. The InstaUser constructor
 * copies the account's counts, flags, names and picture address into properties set through
 * SetProperty. ProfilePicUrl substitutes a bundled placeholder path when no picture address is
 * set. The parameterless constructor leaves every property at its default value.
 */
using InstaSharper.Classes.Models;

namespace InstaStoriesXamarin.ViewModels
{
    public class SearchUserViewModel : NotificationBase
    {
        private bool following;
        private string username;
        private string profilePicUrl;
        /// <summary>
        /// Stays 0 when the object is built from an InstaUser, because that constructor does not
        /// set it.
        /// </summary>
        private double mutualFollowersCount;
        private bool outgoingRequest;
        private string id;
        private bool isPrivate;
        private string fullName;
        private int followersCount;
        private bool isVerified;
        private int unseenCount;

        public bool Following
        {
            get
            {
                return following;
            }

            set
            {
                SetProperty(ref following, value);
            }
        }

        public string Username
        {
            get
            {
                return username;
            }

            set
            {
                SetProperty(ref username, value);
            }
        }

        /// <summary>
        /// The placeholder is returned only when the property is read. The field keeps the null or
        /// blank value, so assigning the same blank value again is not a change.
        /// </summary>
        public string ProfilePicUrl
        {
            get
            {
                if (string.IsNullOrWhiteSpace(profilePicUrl))
                {
                    return "ms-appx:///Assets/ProfilePicPlaceHolder.png";
                }

                return profilePicUrl;
            }

            set
            {
                SetProperty(ref profilePicUrl, value);
            }
        }

        public double MutualFollowersCount
        {
            get
            {
                return mutualFollowersCount;
            }

            set
            {
                SetProperty(ref mutualFollowersCount, value);
            }
        }

        public bool OutgoingRequest
        {
            get
            {
                return outgoingRequest;
            }

            set
            {
                SetProperty(ref outgoingRequest, value);
            }
        }

        public string Id
        {
            get
            {
                return id;
            }

            set
            {
                SetProperty(ref id, value);
            }
        }

        public bool IsPrivate
        {
            get
            {
                return isPrivate;
            }

            set
            {
                SetProperty(ref isPrivate, value);
            }
        }

        public string FullName
        {
            get
            {
                return fullName;
            }

            set
            {
                SetProperty(ref fullName, value);
            }
        }

        public int FollowersCount
        {
            get
            {
                return followersCount;
            }

            set
            {
                SetProperty(ref followersCount, value);
            }
        }

        public bool IsVerified
        {
            get
            {
                return isVerified;
            }

            set
            {
                SetProperty(ref isVerified, value);
            }
        }

        public int UnseenCount
        {
            get
            {
                return unseenCount;
            }

            set
            {
                SetProperty(ref unseenCount, value);
            }
        }

        public SearchUserViewModel()
        {
        }

        /// <summary>
        /// searchUser must not be null, because every line reads from it. A null FriendshipStatus
        /// sets both Following and OutgoingRequest to false instead of throwing.
        /// </summary>
        public SearchUserViewModel(InstaUser searchUser)
        {
            FollowersCount = searchUser.FollowerCount;
            Following = searchUser.FriendshipStatus != null ? searchUser.FriendshipStatus.Following : false;
            FullName = searchUser.FullName;
            // The account's Pk becomes Id, so Id identifies the account rather than a position in
            // the list.
            Id = searchUser.Pk;
            IsPrivate = searchUser.IsPrivate;
            IsVerified = searchUser.IsVerified;
            OutgoingRequest = searchUser.FriendshipStatus != null ? searchUser.FriendshipStatus.OutgoingRequest : false;
            ProfilePicUrl = searchUser.ProfilePicture;
            UnseenCount = searchUser.UnseenCount;
            Username = searchUser.UserName;
        }
    }
}
