/*
 * Contract for opening a file given by its path.
 */
namespace InstaStoriesXamarin.Classes
{
    public interface ILaunchHelper
    {
        void LaunchFile(string filePath);
    }
}
