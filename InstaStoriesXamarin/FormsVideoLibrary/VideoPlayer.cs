/*
 * A video view. The platform renderer plays Source and reports back through
 * IVideoPlayerController; every status change raises UpdateStatus. Play asks the renderer to play
 * (PlayRequested) and marks the player as playing.
 */
using System;
using Xamarin.Forms;

namespace FormsVideoLibrary
{
    public class VideoPlayer : View, IVideoPlayerController
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer), null);

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoPlayer), true);

        public static readonly BindableProperty AreTransportControlsEnabledProperty =
            BindableProperty.Create(nameof(AreTransportControlsEnabled), typeof(bool), typeof(VideoPlayer), true);

        /// <summary>
        /// Backs both Status properties; only the IVideoPlayerController setter changes it, so the
        /// public Status is read-only to other code.
        /// </summary>
        private VideoStatus status;

        public event EventHandler UpdateStatus;

        public event EventHandler PlayRequested;

        public VideoSource Source { get => (VideoSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public bool AutoPlay { get => (bool)GetValue(AutoPlayProperty); set => SetValue(AutoPlayProperty, value); }
        public bool AreTransportControlsEnabled { get => (bool)GetValue(AreTransportControlsEnabledProperty); set => SetValue(AreTransportControlsEnabledProperty, value); }
        public VideoStatus Status => status;
        public TimeSpan Duration { get; private set; }

        /// <summary>
        /// The renderer writes the status through this interface. An equal value is ignored, so
        /// UpdateStatus fires once per real change.
        /// </summary>
        VideoStatus IVideoPlayerController.Status
        {
            get => status;
            set
            {
                if (status != value)
                {
                    status = value;
                    UpdateStatus?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Duration has a private setter, so the renderer can set it only through this interface.
        /// </summary>
        TimeSpan IVideoPlayerController.Duration { get => Duration; set => Duration = value; }

        public void Play()
        {
            // PlayRequested goes out first so a listening renderer can start playback. Status then
            // becomes Playing, which raises UpdateStatus unless it already was Playing. Status
            // changes even when no handler is attached to PlayRequested.
            PlayRequested?.Invoke(this, EventArgs.Empty);
            ((IVideoPlayerController)this).Status = VideoStatus.Playing;
        }
    }
}
