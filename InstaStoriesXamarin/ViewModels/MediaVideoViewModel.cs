/*
 * Converts an InstaSharper MediaVideo into a bindable view-model, copying its URL, width, height
 * and integer type unchanged.
 */
using InstaSharper.Classes.Models;

namespace InstaStoriesXamarin.ViewModels
{
    public class MediaVideoViewModel : NotificationBase
    {
        private string url;
        private int width;
        private int height;
        private int type;

        public string Url { get => url; set => SetProperty(ref url, value); }
        public int Width { get => width; set => SetProperty(ref width, value); }
        public int Height { get => height; set => SetProperty(ref height, value); }
        public int Type { get => type; set => SetProperty(ref type, value); }

        internal static MediaVideoViewModel FromMediaVideo(MediaVideo item)
        {
            // Null input returns null rather than an empty view-model, so callers that bind the
            // result must check for null first.
            if (item is null)
            {
                return null;
            }
            return new MediaVideoViewModel
            {
                Height = item.Height,
                Url = item.Url,
                Type = item.Type,
                Width = item.Width
            };
        }
    }
}
