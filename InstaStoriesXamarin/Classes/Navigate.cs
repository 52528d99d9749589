/*
 * Pushes a page, or makes it the sole page on the stack.
 */
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace InstaStoriesXamarin.Classes
{
    public class Navigate
    {
        public static async Task ToAsync(VisualElement current, Page page, bool clearOthers = false)
        {
            if (clearOthers)
            {
                // Inserting before the current root and then popping to root removes every other
                // page, leaving the new page alone on the stack.
                current.Navigation.InsertPageBefore(page, current.Navigation.NavigationStack.First());
                await current.Navigation.PopToRootAsync();
            }
            else
                await current.Navigation.PushAsync(page);
        }
    }
}
