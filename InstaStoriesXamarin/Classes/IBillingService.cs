/*
 * Contract for the store's in-app products: whether one is owned, and buying one.
 */
using System.Threading.Tasks;

namespace InstaStoriesXamarin.Classes
{
    public interface IBillingService
    {
        bool IsPurchased(string productId);
        Task<bool> PurchaseAsync(string productId);
    }
}
