/*
 * What a user of the platform stand-in sees and does: the visible texts of the current page,
 * typing into a named box, clicking a button, link or toolbar item by its text, tapping an item of
 * the page's list, and going back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FormsVideoLibrary;
using Xamarin.Forms;

namespace StorySaverHost
{
    public static class Screen
    {
        /// <summary>One line per visible label, box, button, image and video of the current page.</summary>
        public static List<string> Texts() => Visible(Host.CurrentPage).Select(Describe).Where(text => text != null).ToList();

        public static void Type(string name, string text) => Host.CurrentPage.FindByName<InputView>(name).Text = text;

        /// <summary>Clicks the n-th (from 1) visible button, tappable label or toolbar item with this text.</summary>
        public static void Click(string text, int n = 1)
        {
            var toolbarItem = Host.CurrentPage.ToolbarItems.FirstOrDefault(item => item.Text == text);
            if (toolbarItem != null)
            {
                ((IMenuItemController)toolbarItem).Activate();
                return;
            }

            var view = Visible(Host.CurrentPage).OfType<View>()
                .Where(v => (v is Button button && button.Text == text && button.IsEnabled) ||
                            (v is Label label && label.Text == text && label.GestureRecognizers.Any()))
                .ElementAt(n - 1);
            if (view is Button clicked)
                clicked.SendClicked();
            else
                Tap(view);
        }

        /// <summary>Taps the item at this index (from 0) of the current page's list.</summary>
        public static void Tap(int index)
        {
            var list = Visible(Host.CurrentPage).OfType<ListView>().First();
            if (list.GetType().Name == "FlowListView")
                Tap(Items(list).ElementAt(index));
            else
                list.NotifyRowTapped(index, null);
        }

        public static void Back() => Host.Navigation.PopAsync();

        private static void Tap(View view)
        {
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped(view);
        }

        /// <summary>The item views of a list: one per cell, or one per column of a flow list row.</summary>
        private static IEnumerable<View> Items(ListView list) =>
            list.TemplatedItems.OfType<ViewCell>().SelectMany(cell =>
                cell.View is Grid row && list.GetType().Name == "FlowListView" ? (IEnumerable<View>)row.Children : new[] { cell.View });

        private static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;

            yield return element;
            IEnumerable<Element> children = element is ListView list
                ? new[] { list.HeaderElement }.Concat(Items(list)).Concat(new[] { list.FooterElement })
                : element.LogicalChildren;
            foreach (var child in children.Where(child => child != null))
                foreach (var descendant in Visible(child))
                    yield return descendant;
        }

        private static string Describe(Element element) => element switch
        {
            Label label when !string.IsNullOrEmpty(label.Text) => label.Text,
            InputView box => "[" + box.StyleId + "] " + box.Text,
            Button button => "<" + button.Text + (button.IsEnabled ? "" : " (disabled)") + ">",
            Image image => "image " + Source(image.Source),
            VideoPlayer video => "video " + (video.Source as UriVideoSource)?.Uri + " " + video.Status,
            _ => null
        };

        private static string Source(ImageSource source) => source switch
        {
            UriImageSource uri => uri.Uri.ToString(),
            FileImageSource file => file.File,
            _ => null
        };
    }
}
