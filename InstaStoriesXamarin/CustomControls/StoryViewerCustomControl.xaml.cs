/*
 * Shows one story full screen. ShowStory picks the tallest image or video rendition and places
 * either an Image or an autoplaying VideoPlayer in ContentControl. It records the rendition's
 * pixel size and publish date, sizes the content to the main page and makes the control visible.
 * Because the control is its own binding context, PublishDate notifications drive the age label.
 * The close button and a tap on the dimmed background share one path, which clears the content,
 * hides the control and raises Canceled.
 */
using FormsVideoLibrary;
using InstaStoriesXamarin.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace InstaStoriesXamarin.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoryViewerCustomControl : ContentView, INotifyPropertyChanged
    {
        /// <summary>
        /// Pixel size of the shown rendition; UpdateSize uses its aspect ratio.
        /// </summary>
        public Size ItemSize { get; set; }

        private DateTime publishDate;

        public StoryViewerCustomControl()
        {
            InitializeComponent();

            // Binding to itself lets the XAML label read PublishDate from this control.
            BindingContext = this;
        }

        public void ShowStory(StoryViewModel story)
        {
            if (story == null) return;
            if (story.MediaType == MediaTypes.Image)
            {
                // Ordering by height and taking the last item picks the tallest rendition. An
                // empty Images list leaves nothing to show.
                var tallestImage = story.Images.OrderBy(x => x.Height).LastOrDefault();
                if (tallestImage == null) return;
                var imageUrl = tallestImage.Url;
                ItemSize = new Size(tallestImage.Width, tallestImage.Height);
                ContentControl.Content = new Image
                {
                    Source = ImageSource.FromUri(new Uri(imageUrl, UriKind.RelativeOrAbsolute)),
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
            }
            else
            {
                // Any failure while building or starting the video is swallowed, including an
                // empty Videos list. ContentControl and ItemSize then keep their previous values,
                // while the date and visibility below still update.
                try
                {
                    var tallestVideo = story.Videos.OrderBy(x => x.Height).Last();
                    var videoUrl = tallestVideo.Url;
                    ItemSize = new Size(tallestVideo.Width, tallestVideo.Height);
                    VideoPlayer vPlayer = new VideoPlayer
                    {
                        Source = new UriVideoSource
                        {
                            Uri = videoUrl
                        },
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        AutoPlay = true,
                        AreTransportControlsEnabled = false
                    };
                    // The handler restarts playback whenever the player reports Paused.
                    vPlayer.UpdateStatus += VideoPlayer_UpdateStatus;
                    ContentControl.Content = vPlayer;

                    vPlayer.Play();
                }
                catch (Exception)
                {
                }
            }
            // Setting the property raises PropertyChanged, which refreshes the bound age label.
            PublishDate = story.TakenAt;
            UpdateSize();
            this.IsVisible = true;
        }


        /// <summary>
        /// Resumes playback whenever the video player reports a paused status.
        /// </summary>
        private void VideoPlayer_UpdateStatus(object sender, EventArgs e)
        {
            var videoPlayer = sender as VideoPlayer;
            if (videoPlayer == null)
            {
                return;
            }

            if (videoPlayer.Status == VideoStatus.Paused)
            {
                videoPlayer.Play();
            }
        }

        /// <summary>
        /// Requests the full main-page height and a width scaled by the media's aspect ratio,
        /// capped at the page width. It returns early while the media size or the page width is not
        /// yet known.
        /// </summary>
        private void UpdateSize()
        {
            if (ItemSize.Height <= 0)
            {
                return;
            }

            if (ItemSize.IsZero)
            {
                return;
            }
            // The main page's size is used rather than this control's own bounds, so resizing this
            // control only matters through ContentView_SizeChanged triggering a recompute.
            Rectangle parentRect = new Rectangle(0d, 0d, Application.Current.MainPage.Width, Application.Current.MainPage.Height);


            if (parentRect.IsEmpty || parentRect.Width == 0)
            {
                return;
            }

            double maximumWidth = parentRect.Width;
            double maximumHeight = parentRect.Height;


            double destinationHeight = Math.Floor(maximumHeight);
            // For example, a 1080x1920 video on a 400x800 page gives height 800 and width
            // floor(800*1080/1920) = 450, which is capped to 400. The height stays 800.
            double destinationWidth = Math.Floor(destinationHeight * ItemSize.Width / ItemSize.Height);
            // Verify we're positioned relative to width
            if (destinationWidth > maximumWidth)
            {
                destinationWidth = maximumWidth;
            }


            ContentControl.WidthRequest = destinationWidth;
            ContentControl.HeightRequest = destinationHeight;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Re-fits the content whenever this control's size changes.
        /// </summary>
        private void ContentView_SizeChanged(object sender, EventArgs e)
        {
            UpdateSize();
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            OnCanceled();
        }

        public event EventHandler Canceled;
        /// <summary>
        /// Clearing Content drops the image or video player. Canceled is raised only after the
        /// control is hidden.
        /// </summary>
        public void OnCanceled()
        {
            ContentControl.Content = null;
            IsVisible = false;

            if (Canceled != null)
            {
                Canceled(this, new EventArgs());
            }
        }

        private void BlankSpace_Tapped(object sender, EventArgs e)
        {
            OnCanceled();
        }

        public DateTime PublishDate
        {
            get => publishDate;
            set
            {
                // Notifications fire only on an actual change, so setting the same date again does
                // not refresh the label.
                if (value != publishDate)
                {
                    publishDate = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PublishDate"));
                }
            }
        }

    }
}
