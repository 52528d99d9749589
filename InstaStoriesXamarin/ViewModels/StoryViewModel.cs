/*
 * Represents one story item: its timing, size, caption, owner, the image and video renditions it
 * offers, and the state of saving it to the device. FromInstaStoryItem builds it from an
 * InstaSharper story item. DownloadAsync checks the download allowance in LicenseInfoViewModel and
 * fetches the tallest rendition over HTTP. It then saves the file through App.StorageService under
 * a name from GetFileName and counts the download in UserSettingsViewModel. Open shows a saved
 * file again by FileName, IsDownloading prevents overlapping downloads, and DownloadStatus holds
 * the text shown at each stage.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using InstaSharper.Classes.Models;


namespace InstaStoriesXamarin.ViewModels
{
    public class StoryViewModel : NotificationBase
    {
        private DateTime takenAt;
        private DateTime expiringAt;
        private string pk;
        private string id;
        private MediaTypes mediaType;
        private string code;
        private int originalWidth;
        private int originalHeight;
        private UserViewModel user;
        private string caption;
        private double videoDuration;
        private bool hasAudio;
        private string thumbnailPic;
        /// <summary>
        /// Text for the latest download step. DownloadAsync sets it to a progress, success,
        /// permission or failure message.
        /// </summary>
        private string downloadStatus;
        private string fileName;
        private bool isDownloaded;
        private bool isDownloading;
        private ObservableCollection<MediaImageViewModel> images;
        private ObservableCollection<MediaVideoViewModel> videos;

        public DateTime TakenAt
        {
            get
            {
                return takenAt;
            }

            set
            {
                SetProperty(ref takenAt, value);
            }
        }

        public DateTime ExpiringAt
        {
            get
            {
                return expiringAt;
            }

            set
            {
                SetProperty(ref expiringAt, value);
            }
        }

        public string Pk
        {
            get
            {
                return pk;
            }

            set
            {
                SetProperty(ref pk, value);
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

        public MediaTypes MediaType
        {
            get
            {
                return mediaType;
            }

            set
            {
                SetProperty(ref mediaType, value);
            }
        }

        public string Code
        {
            get
            {
                return code;
            }

            set
            {
                SetProperty(ref code, value);
            }
        }

        public int OriginalWidth
        {
            get
            {
                return originalWidth;
            }

            set
            {
                SetProperty(ref originalWidth, value);
            }
        }

        public int OriginalHeight
        {
            get
            {
                return originalHeight;
            }

            set
            {
                SetProperty(ref originalHeight, value);
            }
        }

        public UserViewModel User
        {
            get
            {
                return user;
            }

            set
            {
                SetProperty(ref user, value);
            }
        }

        public string Caption
        {
            get
            {
                return caption;
            }

            set
            {
                SetProperty(ref caption, value);
            }
        }

        public double VideoDuration
        {
            get
            {
                return videoDuration;
            }

            set
            {
                SetProperty(ref videoDuration, value);
            }
        }

        public bool HasAudio
        {
            get
            {
                return hasAudio;
            }

            set
            {
                SetProperty(ref hasAudio, value);
            }
        }

        /// <summary>
        /// A blank value reads as a bundled placeholder path, while the field itself keeps the
        /// blank value.
        /// </summary>
        public string ThumbnailPic
        {
            get
            {
                if (string.IsNullOrWhiteSpace(thumbnailPic))
                {
                    return "ms-appx:///Assets/StoryPlaceHolder.png";
                }

                return thumbnailPic;
            }

            set
            {
                SetProperty(ref thumbnailPic, value);
            }
        }

        public string DownloadStatus
        {
            get
            {
                return downloadStatus;
            }

            set
            {
                SetProperty(ref downloadStatus, value);
            }
        }

        public string FileName
        {
            get
            {
                return fileName;
            }

            set
            {
                SetProperty(ref fileName, value);
            }
        }

        public bool IsDownloaded
        {
            get
            {
                return isDownloaded;
            }

            set
            {
                SetProperty(ref isDownloaded, value);
            }
        }
        public bool IsDownloading
        {
            get
            {
                return isDownloading;
            }

            set
            {
                SetProperty(ref isDownloading, value);
            }
        }

        public ObservableCollection<MediaImageViewModel> Images
        {
            get
            {
                return images;
            }

            set
            {
                SetProperty(ref images, value);
            }
        }

        public ObservableCollection<MediaVideoViewModel> Videos
        {
            get
            {
                return videos;
            }

            set
            {
                SetProperty(ref videos, value);
            }
        }

        /// <summary>
        /// Both rendition lists start empty, so FromInstaStoryItem can add to them directly.
        /// DownloadAsync's null checks only matter after a setter has assigned null.
        /// </summary>
        public StoryViewModel()
        {
            Images = new ObservableCollection<MediaImageViewModel>();
            Videos = new ObservableCollection<MediaVideoViewModel>();
        }


        public async Task DownloadAsync()
        {
            // A second call made while a download is running returns at once. Every later exit,
            // whether an early return or an exception, passes through the finally block that
            // clears the flag.
            if (IsDownloading)
            {
                return;
            }

            IsDownloading = true;
            try
            {
                // Once the limit is reached, the purchase dialog is shown and nothing is fetched.
                // DownloadStatus is left unchanged.
                if (LicenseInfoViewModel.Current.IsDownloadLimitExceeded)
                {
                    await LicenseInfoViewModel.Current.ShowPurchaseDialogAsync(Products.UnlimitedDownload);
                    return;
                }

                string url = string.Empty;
                // Any media type other than Image is treated as video. The rendition with the
                // greatest Height wins: given images 640 and 1080 high, the 1080 one's Url is
                // downloaded. An empty list ends the call without changing the status.
                if (MediaType == MediaTypes.Image)
                {
                    if (Images == null || !Images.Any())
                    {
                        return;
                    }

                    url = Images.OrderByDescending(x => x.Height).First().Url;
                }
                else
                {
                    if (Videos == null || !Videos.Any())
                    {
                        return;
                    }

                    url = Videos.OrderByDescending(x => x.Height).First().Url;
                }

                DownloadStatus = "Downloading..";
                using (HttpClient httpClient = new HttpClient())
                {
                    var result = await httpClient.GetAsync(url);
                    // A non-success status throws here. The catch below handles it by setting the
                    // failure text.
                    result.EnsureSuccessStatusCode();
                    if (result.IsSuccessStatusCode)
                    {
                        // The file name is built from Code, not Id, plus the extension of the URL
                        // path.
                        string fileName = GetFileName(url, Code);
                        bool isPictureSaved = false;
                        using (var fileInputStream = await result.Content.ReadAsStreamAsync())
                        {
                            // The response stream is disposed once the storage service has
                            // finished with it.
                            isPictureSaved = await App.StorageService.SavePictureAsync(fileInputStream, fileName);
                        }

                        // Only a completed save counts toward today's downloads. A false result is
                        // shown as a permission message and neither counts nor marks the item as
                        // downloaded.
                        if (isPictureSaved)
                        {
                            DownloadStatus = "Saved in Pictures!";
                            FileName = fileName;
                            IsDownloaded = true;
                            UserSettingsViewModel.Current.TodayDownloadNumber++;
                        }
                        else
                        {
                            DownloadStatus = "Permission to save";
                            IsDownloaded = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The status is set for the view and the exception is rethrown, so callers of
                // DownloadAsync must handle it.
                DownloadStatus = "Failed to download!";
                throw;
            }
            finally
            {
                IsDownloading = false;
            }
        }

        /// <summary>
        /// Opens the saved file by FileName through App.StorageService. Any exception from the
        /// storage service is ignored, so this method does not throw.
        /// </summary>
        public void Open()
        {
            try
            {
                if (!IsDownloaded && string.IsNullOrWhiteSpace(FileName))
                {
                    return;
                }

                App.StorageService.OpenPicture(FileName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns null for null input, and TrayItemViewModel skips such results. The caption text
        /// is taken only when a caption exists, and the numeric Pk becomes a string. Every media
        /// type other than InstaMediaType.Image maps to Video.
        /// </summary>
        public static StoryViewModel FromInstaStoryItem(InstaStoryItem instaStoryItem)
        {
            if (instaStoryItem == null)
            {
                return null;
            }

            var story = new StoryViewModel
            {
                Caption = instaStoryItem.Caption?.Text,
                Code = instaStoryItem.Code,
                ExpiringAt = instaStoryItem.ExpiringAt,
                HasAudio = instaStoryItem.HasAudio,
                Id = instaStoryItem.Id,
                OriginalHeight = instaStoryItem.OriginalHeight,
                OriginalWidth = instaStoryItem.OriginalWidth,
                Pk = instaStoryItem.Pk.ToString(),
                TakenAt = instaStoryItem.TakenAt,
                VideoDuration = instaStoryItem.VideoDuration,
                MediaType = instaStoryItem.MediaType == InstaMediaType.Image ? MediaTypes.Image : MediaTypes.Video
            };

            story.User = UserViewModel.FromInstaUser(instaStoryItem.User);

            if (instaStoryItem.Images != null)
            {
                foreach (var image in instaStoryItem.Images)
                {
                    var mediaImage = MediaImageViewModel.FromMediaItem(image);
                    // Renditions that convert to null are skipped, so Images may hold fewer
                    // entries than the source.
                    if (mediaImage != null)
                    {
                        story.Images.Add(mediaImage);
                    }
                }

                // The thumbnail is the first image in alphabetical order of its URI string, not
                // the largest one. An empty Images list leaves it null, which reads as the
                // placeholder.
                story.ThumbnailPic = instaStoryItem.Images.OrderBy(x => x.URI).FirstOrDefault()?.URI;
            }

            if (instaStoryItem.VideoVersions != null)
            {
                foreach (var video in instaStoryItem.VideoVersions)
                {
                    var mediaVideo = MediaVideoViewModel.FromMediaVideo(video);
                    if (mediaVideo != null)
                    {
                        story.Videos.Add(mediaVideo);
                    }
                }
            }

            return story;
        }

        /// <summary>
        /// Builds the save name from the URL path only, so any query string is dropped. For a URL
        /// whose path ends in photo.jpg followed by a query, and code abc, the result is
        /// StorySaver-abc.jpg. A path with no extension gives StorySaver-abc, and a null url gives
        /// null.
        /// </summary>
        private string GetFileName(string url, string code)
        {
            if (url == null)
            {
                return null;
            }

            var uri = new Uri(url, UriKind.RelativeOrAbsolute);
            var extension = System.IO.Path.GetExtension(uri.AbsolutePath);
            return string.Format("StorySaver-{0}{1}", code, extension);
        }
    }
}
