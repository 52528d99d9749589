/*
 * Product options AdFree and UnlimitedDownload, declared as an enumeration.
 */
namespace InstaStoriesXamarin.ViewModels
{
    public enum Products
    {
        AdFree,
        UnlimitedDownload
    }
}
