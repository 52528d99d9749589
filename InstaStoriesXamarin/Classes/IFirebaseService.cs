/*
 * Contract for logging categorized events and exception stack traces.
 */
namespace InstaStoriesXamarin.Classes
{
    public interface IFirebaseService
    {
        void LogEvent(string category, string action);
        void LogException(string stackTrace);
    }
}
