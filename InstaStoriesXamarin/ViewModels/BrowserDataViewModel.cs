/*
 * Holds a single bindable login checkpoint address, written through the base class's SetProperty.
 */
namespace InstaStoriesXamarin.ViewModels
{
    public class BrowserDataViewModel : NotificationBase
    {
        private string checkpointUrl;

        public string CheckpointUrl { get => checkpointUrl; set => SetProperty(ref checkpointUrl, value); }
    }
}
