/*
 * Product options AdFree and UnlimitedDownload, declared as an enumeration.
 */
using System.Runtime.CompilerServices;

namespace InstaStoriesXamarin.ViewModels
{
    public enum Products
    {
        AdFree,
        UnlimitedDownload
    }
}
