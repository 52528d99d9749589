/*
 * Holds display data for another app shown to the user: its name, short description, store id,
 * image address and link. Each property is stored through SetProperty from NotificationBase.
 * Unlike the story and profile models, ImageUrl has no placeholder fallback, so a blank value
 * reaches the view unchanged.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace InstaStoriesXamarin.ViewModels
{
    public class OtherAppViewModel : NotificationBase
    {
        private string appName;
        private string shortDescription;

        private string appId;

        private string imageUrl;

        private string url;

        public string AppName
        {
            get
            {
                return appName;
            }

            set
            {
                SetProperty(ref appName, value);
            }
        }

        public string ShortDescription
        {
            get
            {
                return shortDescription;
            }

            set
            {
                SetProperty(ref shortDescription, value);
            }
        }

        public string AppId
        {
            get
            {
                return appId;
            }

            set
            {
                SetProperty(ref appId, value);
            }
        }

        public string ImageUrl
        {
            get
            {
                return imageUrl;
            }

            set
            {
                SetProperty(ref imageUrl, value);
            }
        }

        public string Url
        {
            get
            {
                return url;
            }

            set
            {
                SetProperty(ref url, value);
            }
        }

        public async Task LaunchAsync()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(Url))
                {
                    Device.OpenUri(new Uri(Url, UriKind.RelativeOrAbsolute));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
