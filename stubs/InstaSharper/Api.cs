/*
 * Stand-in for the InstaSharper package (no registry here serves it). Its "server" is a local JSON
 * data file of accounts, named by the setting STORYSAVER_DATA (default: data/instagram.json beside
 * the program). Sign-in, two-factor, search, the story tray, a user's stories and follow requests
 * are computed from that file for the signed-in account; follow requests live in memory. Media
 * paths in the file are made absolute with the setting STORYSAVER_SERVER_URL (default
 * http://localhost:5087/), where the host serves the media folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using InstaSharper.Classes;
using InstaSharper.Classes.Models;
using InstaSharper.Classes.ResponseWrappers;
using Newtonsoft.Json;

namespace InstaSharper.API.Builder
{
    /// <summary>
    /// In this stub the builder is one shared instance holding a single InstaApi, unlike
    /// InstaSharper, where a builder comes from CreateBuilder and Build makes a new API object.
    /// </summary>
    public class InstaApiBuilder
    {
        public static InstaApiBuilder Current { get; } = new InstaApiBuilder();

        public InstaApi InstaApi { get; } = new InstaApi();
    }
}

namespace InstaSharper.API
{
    public class InstaApi
    {
        private DataFile data;
        private Account viewer;
        private readonly Dictionary<string, Account> pendingTwoFactor = new Dictionary<string, Account>();

        public static string ServerUrl =>
            Environment.GetEnvironmentVariable("STORYSAVER_SERVER_URL") ?? "http://localhost:5087/";

        private DataFile Data
        {
            get
            {
                // The data file is read only on first use and then kept, so edits to the file
                // after that are not seen until the program starts again.
                if (data == null)
                {
                    string path = Environment.GetEnvironmentVariable("STORYSAVER_DATA")
                        ?? Path.Combine(AppContext.BaseDirectory, "data", "instagram.json");
                    data = JsonConvert.DeserializeObject<DataFile>(File.ReadAllText(path));
                }

                return data;
            }
        }

        public bool IsUserAuthenticated => viewer != null;

        /// <summary>The session to keep between runs: the signed-in account's pk, or null.</summary>
        public string SessionPk => viewer?.Pk;

        public void RestoreSession(string pk) => viewer = Data.Accounts.FirstOrDefault(a => a.Pk == pk);

        public Task<IResult<bool>> LogoutAsync()
        {
            viewer = null;
            return Reply(Result<bool>.Success(true));
        }

        public Task<IResult<InstaUser>> LoginAsync(string username, string password)
        {
            var account = Data.Accounts.FirstOrDefault(a =>
                string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(a.Email, username, StringComparison.OrdinalIgnoreCase));
            if (account == null)
                return Reply(Result<InstaUser>.Fail(ResponseType.InvalidUser, "The username you entered doesn't belong to an account."));
            if (account.Password != password)
                return Reply(Result<InstaUser>.Fail(ResponseType.BadPassword, "The password you entered is incorrect."));
            if (account.Checkpoint)
                return Reply(Result<InstaUser>.Fail(ResponseType.ChallengeRequired, "Please verify your account first.",
                    ServerUrl + "challenge/" + account.Pk + "/"));
            if (account.TwoFactor != null)
            {
                string identifier = Guid.NewGuid().ToString("N");
                pendingTwoFactor[identifier] = account;
                string phone = account.TwoFactor.Phone ?? "";
                var info = new TwoFactorLoginInfo
                {
                    Username = account.Username,
                    ObfuscatedPhoneNumber = phone.Length > 2 ? phone.Substring(phone.Length - 2) : phone,
                    TwoFactorIdentifier = identifier
                };
                return Reply(Result<InstaUser>.Fail(ResponseType.TwoFactorRequired, "Two factor authentication required.",
                    new LoginTwoFactorResponse { TwoFactorInfo = info }));
            }

            viewer = account;
            return Reply(Result<InstaUser>.Success(ToUser(account)));
        }

        public Task<IResult<InstaUser>> TwoFactorLoginAsync(string twoFactorIdentifier, string code)
        {
            if (twoFactorIdentifier == null || !pendingTwoFactor.TryGetValue(twoFactorIdentifier, out var account))
                return Reply(Result<InstaUser>.Fail(ResponseType.LoginRequired, "Please log in again."));
            if (account.TwoFactor.Code != code)
                return Reply(Result<InstaUser>.Fail(ResponseType.BadPassword, "Please check the security code we sent you and try again."));

            pendingTwoFactor.Remove(twoFactorIdentifier);
            viewer = account;
            return Reply(Result<InstaUser>.Success(ToUser(account)));
        }

        public Task<IResult<InstaUser>> GetCurrentUserAsync() =>
            Signed(() => Result<InstaUser>.Success(ToUser(viewer)));

        public Task<IResult<InstaUser>> GetUserInfoAsync(string pk) => Signed(() =>
        {
            var account = Find(pk);
            return account == null
                ? Result<InstaUser>.Fail(ResponseType.Unknown, "User not found.")
                : Result<InstaUser>.Success(ToUser(account));
        });

        public Task<IResult<InstaStoryFeed>> GetStoryFeedAsync() => Signed(() =>
        {
            var tray = viewer.Following.Select(Find)
                .Where(a => a != null)
                .Select(ToStory)
                .Where(s => s.Items.Any())
                .ToList();
            return Result<InstaStoryFeed>.Success(new InstaStoryFeed { Items = tray });
        });

        public Task<IResult<InstaStory>> GetUserStoryAsync(string pk) => Signed(() =>
        {
            var account = Find(pk);
            return account == null
                ? Result<InstaStory>.Fail(ResponseType.Unknown, "User not found.")
                : Result<InstaStory>.Success(ToStory(account));
        });

        /// <summary>Follows a public account at once; a private one gets a pending request.</summary>
        public Task<IResult<InstaFriendshipStatus>> FollowUserAsync(string pk) => Signed(() =>
        {
            var account = Find(pk);
            if (account == null)
                return Result<InstaFriendshipStatus>.Fail(ResponseType.Unknown, "User not found.");
            if (account.Blocking.Contains(viewer.Pk))
                return Result<InstaFriendshipStatus>.Fail(ResponseType.Unknown, "You can't follow this account.");

            // Follows and follow requests change only these in-memory lists and are never written
            // back to the data file, so they are lost when the program stops.
            if (account.IsPrivate && !account.FollowRequests.Contains(viewer.Pk))
                account.FollowRequests.Add(viewer.Pk);
            else if (!account.IsPrivate && !viewer.Following.Contains(pk))
                viewer.Following.Add(pk);
            return Result<InstaFriendshipStatus>.Success(Friendship(account));
        });

        public Task<IResult<InstaUserSearchResult>> SearchUserAsync(string query, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Task.FromCanceled<IResult<InstaUserSearchResult>>(cancellationToken);

            return Signed(() =>
            {
                string text = query.Trim().TrimStart('@');
                var users = Data.Accounts
                    .Where(a => a.Username.Contains(text, StringComparison.OrdinalIgnoreCase) ||
                                (a.FullName ?? "").Contains(text, StringComparison.OrdinalIgnoreCase))
                    .Select(ToUser)
                    .ToList();
                return Result<InstaUserSearchResult>.Success(new InstaUserSearchResult { Users = users });
            });
        }

        /// <summary>
        /// Every reply here is an already completed task with no network wait, whereas
        /// InstaSharper's calls wait on HTTP requests to Instagram.
        /// </summary>
        private static Task<IResult<T>> Reply<T>(IResult<T> result) => Task.FromResult(result);

        private Task<IResult<T>> Signed<T>(Func<IResult<T>> action) =>
            Reply(viewer == null ? Result<T>.Fail(ResponseType.LoginRequired, "Login required.") : action());

        private Account Find(string pk) => Data.Accounts.FirstOrDefault(a => a.Pk == pk);

        private static string Media(string path) =>
            string.IsNullOrEmpty(path) ? null : new Uri(new Uri(ServerUrl), path).ToString();

        private InstaFriendshipStatus Friendship(Account account) => new InstaFriendshipStatus
        {
            Following = viewer.Following.Contains(account.Pk),
            OutgoingRequest = account.FollowRequests.Contains(viewer.Pk),
            FollowedBy = account.Following.Contains(viewer.Pk),
            Blocking = account.Blocking.Contains(viewer.Pk)
        };

        private InstaUser ToUser(Account account) => new InstaUser
        {
            Pk = account.Pk,
            UserName = account.Username,
            FullName = account.FullName,
            ProfilePicture = Media(account.ProfilePicture),
            Biography = account.Biography,
            IsPrivate = account.IsPrivate,
            IsVerified = account.IsVerified,
            MediaCount = account.MediaCount,
            FollowerCount = Data.Accounts.Count(a => a.Following.Contains(account.Pk)),
            FollowingCount = account.Following.Count,
            UnseenCount = viewer == null || viewer.Seen.Contains(account.Pk) ? 0 : Visible(account).Count(),
            FriendshipStatus = viewer == null ? null : Friendship(account)
        };

        /// <summary>
        /// Stories younger than a day, and none of a private account the viewer doesn't follow or
        /// of an account that blocks the viewer.
        /// </summary>
        private IEnumerable<StoryData> Visible(Account account)
        {
            bool hidden = account != viewer && (account.Blocking.Contains(viewer.Pk) ||
                (account.IsPrivate && !viewer.Following.Contains(account.Pk)));
            return hidden ? Enumerable.Empty<StoryData>() : account.Stories.Where(s => s.AgeMinutes < 24 * 60);
        }

        private InstaStory ToStory(Account account)
        {
            var owner = ToUser(account);
            var items = Visible(account).Select(s =>
            {
                // Taken and expiry times are worked out from AgeMinutes against the current clock
                // on each call, so the same story gets a slightly later TakenAt each time it is
                // read.
                var takenAt = DateTime.UtcNow.AddMinutes(-s.AgeMinutes);
                var largest = s.Images.Concat(s.Videos).OrderByDescending(m => m.Height).FirstOrDefault();
                return new InstaStoryItem
                {
                    Pk = s.Pk,
                    Id = s.Pk + "_" + account.Pk,
                    Code = s.Code,
                    Caption = s.Caption == null ? null : new InstaCaption { Text = s.Caption },
                    TakenAt = takenAt,
                    ExpiringAt = takenAt.AddDays(1),
                    MediaType = s.Videos.Any() ? InstaMediaType.Video : InstaMediaType.Image,
                    HasAudio = s.Videos.Any(),
                    VideoDuration = s.VideoDuration,
                    OriginalWidth = largest?.Width ?? 0,
                    OriginalHeight = largest?.Height ?? 0,
                    User = owner,
                    Images = s.Images.Select(m => new MediaImage { URI = Media(m.Path), Width = m.Width, Height = m.Height }).ToList(),
                    VideoVersions = s.Videos.Select(m => new MediaVideo { Url = Media(m.Path), Width = m.Width, Height = m.Height, Type = m.Type }).ToList()
                };
            }).ToList();

            return new InstaStory
            {
                Id = account.Pk,
                Seen = viewer.Seen.Contains(account.Pk) ? 1 : 0,
                ExpiringAt = items.Any() ? items.Max(i => i.ExpiringAt) : DateTime.UtcNow,
                User = owner,
                Items = items
            };
        }

        private class DataFile
        {
            public List<Account> Accounts { get; set; } = new List<Account>();
        }

        private class Account
        {
            public string Pk { get; set; }
            public string Username { get; set; }
            public string Email { get; set; }
            public string Password { get; set; }
            public string FullName { get; set; }
            public string ProfilePicture { get; set; }
            public string Biography { get; set; }
            public int MediaCount { get; set; }
            public bool IsPrivate { get; set; }
            public bool IsVerified { get; set; }
            public bool Checkpoint { get; set; }
            public TwoFactorData TwoFactor { get; set; }
            public List<string> Following { get; set; } = new List<string>();
            public List<string> FollowRequests { get; set; } = new List<string>();
            public List<string> Blocking { get; set; } = new List<string>();
            /// <summary>Accounts whose current stories this account has already watched.</summary>
            public List<string> Seen { get; set; } = new List<string>();
            public List<StoryData> Stories { get; set; } = new List<StoryData>();
        }

        private class TwoFactorData
        {
            public string Code { get; set; }
            public string Phone { get; set; }
        }

        private class StoryData
        {
            public long Pk { get; set; }
            public string Code { get; set; }
            public string Caption { get; set; }
            public int AgeMinutes { get; set; }
            public double VideoDuration { get; set; }
            public List<MediaData> Images { get; set; } = new List<MediaData>();
            public List<MediaData> Videos { get; set; } = new List<MediaData>();
        }

        private class MediaData
        {
            public string Path { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            public int Type { get; set; }
        }
    }
}
