/*
 * Code-behind for a page asking the user to confirm their identity elsewhere: its button click
 * goes to a static helper, and each appearance logs a page view.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using InstaStoriesXamarin.Classes;

namespace InstaStoriesXamarin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrowserPage : ContentPage
    {
        public string Url { get; set; }

        public BrowserPage(string url)
        {
            InitializeComponent();

			Url = url;
        }

        void OpenInstagram_Click(object sender, EventArgs e)
        {
            Instagram.OpenInstagram();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // GetType() gives the runtime type, so a subclass would log its own name rather than
            // BrowserPage.
            App.FirebaseService.LogEvent("PageView", GetType().Name);
        }
    }
}
