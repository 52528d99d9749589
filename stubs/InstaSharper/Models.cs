/*
 * Stand-in for the InstaSharper package: the result and model types that the app reads. Written
 * from the app's callers; the "server" behind them is the data file read by InstaApi.
 */
using System;
using System.Collections.Generic;

namespace InstaSharper.Classes
{
    /// <summary>
    /// Only the seven response types the app reads are here; InstaSharper's ResponseType has more.
    /// </summary>
    public enum ResponseType
    {
        Unknown,
        OK,
        BadPassword,
        InvalidUser,
        LoginRequired,
        ChallengeRequired,
        TwoFactorRequired
    }

    public class ResultInfo
    {
        public ResponseType ResponseType { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
        /// <summary>The two-factor details or the checkpoint address that goes with the reply.</summary>
        public object Value { get; set; }
    }

    public interface IResult<out T>
    {
        bool Succeeded { get; }
        T Value { get; }
        ResultInfo Info { get; }
    }

    public class Result<T> : IResult<T>
    {
        public bool Succeeded { get; set; }
        public T Value { get; set; }
        public ResultInfo Info { get; set; }

        public static Result<T> Success(T value) =>
            new Result<T> { Succeeded = true, Value = value, Info = new ResultInfo { ResponseType = ResponseType.OK } };

        public static Result<T> Fail(ResponseType type, string message, object value = null) =>
            new Result<T> { Info = new ResultInfo { ResponseType = type, Message = message, Value = value } };
    }
}

namespace InstaSharper.Classes.ResponseWrappers
{
    public class TwoFactorLoginInfo
    {
        public string Username { get; set; }
        public string ObfuscatedPhoneNumber { get; set; }
        public string TwoFactorIdentifier { get; set; }
    }

    public class LoginTwoFactorResponse
    {
        public TwoFactorLoginInfo TwoFactorInfo { get; set; }
    }
}

namespace InstaSharper.Classes.Models
{
    /// <summary>
    /// There is no carousel value here, unlike InstaSharper, whose InstaMediaType also has
    /// Carousel.
    /// </summary>
    public enum InstaMediaType
    {
        Image = 1,
        Video = 2
    }

    public class InstaFriendshipStatus
    {
        public bool Following { get; set; }
        public bool OutgoingRequest { get; set; }
        public bool FollowedBy { get; set; }
        /// <summary>True when the account blocks the signed-in viewer.</summary>
        public bool Blocking { get; set; }
    }

    public class InstaUser
    {
        public string Pk { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public string ProfilePicture { get; set; }
        public string Biography { get; set; }
        public bool IsPrivate { get; set; }
        public bool IsVerified { get; set; }
        public int MediaCount { get; set; }
        public int FollowerCount { get; set; }
        public int FollowingCount { get; set; }
        public int UnseenCount { get; set; }
        public InstaFriendshipStatus FriendshipStatus { get; set; }
    }

    public class InstaCaption
    {
        public string Text { get; set; }
    }

    public class MediaImage
    {
        public string URI { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class MediaVideo
    {
        public string Url { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Type { get; set; }
    }

    public class InstaStoryItem
    {
        public long Pk { get; set; }
        public string Id { get; set; }
        public string Code { get; set; }
        public InstaCaption Caption { get; set; }
        public DateTime TakenAt { get; set; }
        public DateTime ExpiringAt { get; set; }
        public InstaMediaType MediaType { get; set; }
        public bool HasAudio { get; set; }
        public double VideoDuration { get; set; }
        public int OriginalWidth { get; set; }
        public int OriginalHeight { get; set; }
        public InstaUser User { get; set; }
        public List<MediaImage> Images { get; set; }
        public List<MediaVideo> VideoVersions { get; set; }
    }

    public class InstaStory
    {
        public string Id { get; set; }
        public long Seen { get; set; }
        public DateTime ExpiringAt { get; set; }
        public InstaUser User { get; set; }
        public List<InstaStoryItem> Items { get; set; }
    }

    public class InstaStoryFeed
    {
        public List<InstaStory> Items { get; set; }
    }

    public class InstaUserSearchResult
    {
        public List<InstaUser> Users { get; set; }
    }
}
