/*
 * Declares lookup of the active shop or by login, with Insert, Update and Save.
 */
using Vech_API.Models;

namespace Vech_API.Repositories
{
    public interface IShopRepository
    {
        ShopDetails GetActiveShop();
        ShopDetails GetByLogin(string loginId, string password);
        void Insert(ShopDetails shop);
        void Update(ShopDetails shop);
        void Save();
    }
}
