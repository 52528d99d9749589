/*
 * Holds the content of an update notice: title, body text, target app id, new version, button
 * label and a flag saying whether to update. Each property is stored through SetProperty from
 * NotificationBase. NewVersion is kept as a plain string rather than a parsed version.
 */
namespace InstaStoriesXamarin.ViewModels
{
    public class UpdateMessageViewModel : NotificationBase
    {
        private string title;
        private string content;
        private string appId;
        private string newVersion;
        private string buttonText;
        private bool shouldUpdate;

        public string Title
        {
            get
            {
                return title;
            }

            set
            {
                SetProperty(ref title, value);
            }
        }

        public string Content
        {
            get
            {
                return content;
            }

            set
            {
                SetProperty(ref content, value);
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

        public string NewVersion
        {
            get
            {
                return newVersion;
            }

            set
            {
                SetProperty(ref newVersion, value);
            }
        }

        public string ButtonText
        {
            get
            {
                return buttonText;
            }

            set
            {
                SetProperty(ref buttonText, value);
            }
        }

        public bool ShouldUpdate
        {
            get
            {
                return shouldUpdate;
            }

            set
            {
                SetProperty(ref shouldUpdate, value);
            }
        }

        public static bool IsNewerUpdate(UpdateMessageViewModel update)
        {
            return update != null && System.Version.TryParse(update.NewVersion, out var version)
                && version > typeof(App).Assembly.GetName().Version;
        }
    }
}
