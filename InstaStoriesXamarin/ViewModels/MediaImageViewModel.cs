/*
 * Converts an InstaSharper MediaImage into a bindable view-model, copying its URI, width and
 * height.
 */
using InstaSharper.Classes.Models;

namespace InstaStoriesXamarin.ViewModels
{
    public class MediaImageViewModel : NotificationBase
    {
        private string url;
        private int width;
        private int height;

        public string Url { get => url; set => SetProperty(ref url, value); }
        public int Width { get => width; set => SetProperty(ref width, value); }
        public int Height { get => height; set => SetProperty(ref height, value); }

        public static MediaImageViewModel FromMediaItem(MediaImage item)
        {
            // Null input returns null instead of an empty view-model, so callers must check the
            // result before binding it.
            if (item is null)
            {
                return null;
            }
            return new MediaImageViewModel
            {
                Height = item.Height,
                Url = item.URI,
                Width = item.Width
            };
        }
    }
}
