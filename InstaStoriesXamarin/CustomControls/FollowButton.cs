/*
 * The follow button of a profile. Its text and whether it can be tapped follow the account's state:
 * loading, already followed, blocked, requested or a request being sent. A tap raises Click.
 */
using System;
using Xamarin.Forms;

namespace InstaStoriesXamarin.CustomControls
{
    public class FollowButton : Button
    {
        /// <summary>
        /// All five flags are made by the Create helper below, so a change to any of them
        /// recomputes both Text and IsEnabled through UpdateState.
        /// </summary>
        public static readonly BindableProperty IsLoadingProperty = Create(nameof(IsLoading));
        public static readonly BindableProperty FollowedByViewerProperty = Create(nameof(FollowedByViewer));
        public static readonly BindableProperty IsBlockedViewerProperty = Create(nameof(IsBlockedViewer));
        public static readonly BindableProperty HasRequestedFollowProperty = Create(nameof(HasRequestedFollow));
        public static readonly BindableProperty IsSendingFollowRequestProperty = Create(nameof(IsSendingFollowRequest));

        /// <summary>
        /// Click re-raises the base Clicked event with this button as sender and the same event
        /// arguments.
        /// </summary>
        public event EventHandler Click;

        public FollowButton()
        {
            Clicked += (sender, e) => Click?.Invoke(this, e);
            // Needed because every flag starts at false and a default value fires no
            // propertyChanged, so without this call the text would not start as "Follow".
            UpdateState();
        }

        public bool IsLoading { get => (bool)GetValue(IsLoadingProperty); set => SetValue(IsLoadingProperty, value); }
        public bool FollowedByViewer { get => (bool)GetValue(FollowedByViewerProperty); set => SetValue(FollowedByViewerProperty, value); }
        public bool IsBlockedViewer { get => (bool)GetValue(IsBlockedViewerProperty); set => SetValue(IsBlockedViewerProperty, value); }
        public bool HasRequestedFollow { get => (bool)GetValue(HasRequestedFollowProperty); set => SetValue(HasRequestedFollowProperty, value); }
        public bool IsSendingFollowRequest { get => (bool)GetValue(IsSendingFollowRequestProperty); set => SetValue(IsSendingFollowRequestProperty, value); }

        private static BindableProperty Create(string name) =>
            BindableProperty.Create(name, typeof(bool), typeof(FollowButton), false,
                propertyChanged: (bindable, oldValue, newValue) => ((FollowButton)bindable).UpdateState());

        private void UpdateState()
        {
            // The order of the tests sets the priority: blocked wins over followed, followed over
            // requested, requested over sending. For example, FollowedByViewer and
            // IsSendingFollowRequest both true shows "Following".
            Text = IsBlockedViewer ? "Unavailable"
                : FollowedByViewer ? "Following"
                : HasRequestedFollow ? "Requested"
                : IsSendingFollowRequest ? "Sending.."
                : "Follow";
            // The button can be tapped only while every flag is false. IsLoading changes no text,
            // so while it is true the button still reads "Follow" but cannot be tapped.
            IsEnabled = !(IsLoading || IsBlockedViewer || FollowedByViewer || HasRequestedFollow || IsSendingFollowRequest);
        }
    }
}
