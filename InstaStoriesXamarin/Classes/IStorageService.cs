/*
 * Contract to save a picture stream under a file name and reopen it by name.
 */
using System.IO;
using System.Threading.Tasks;

namespace InstaStoriesXamarin.Classes
{
    public interface IStorageService
    {
        Task<bool> SavePictureAsync(Stream stream, string fileName);
        bool OpenPicture(string fileName);
    }
}
