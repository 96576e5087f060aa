/*
 * Declares shop details access by id or by login and password, plus Update and Save.
 */
using Vech_API.Models;

namespace Vech_API.Repositories
{
    public interface IShopDetailsRepository
    {
        ShopDetails GetById(int shopId);
        ShopDetails GetByLogin(string loginId, string password);
        void Update(ShopDetails shopDetails);
        void Save();
    }
}
