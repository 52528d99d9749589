/*
 * Hands the constructor's story to the XAML story control, logs a page view under the page's class
 * name and starts playback each time the page appears, and pops itself off the navigation stack
 * when the control raises Canceled.
 */
using InstaStoriesXamarin.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace InstaStoriesXamarin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoryViewerPage : ContentPage
    {
        public StoryViewModel Story { get; set; }

        public StoryViewerPage(StoryViewModel story)
        {
            InitializeComponent();

            Story = story;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            App.FirebaseService.LogEvent("PageView", GetType().Name);

            StoryViewer.ShowStory(Story);
        }

        /// <summary>
        /// Wired to the control's Canceled event in the XAML.
        /// </summary>
        void StoryViewer_Canceled(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
