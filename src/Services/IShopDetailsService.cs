/*
 * Declares shop lookup by id, login validation by login id and password, and updates.
 */
using Vech_API.Models;

namespace Vech_API.Services
{
    public interface IShopDetailsService
    {
        ShopDetails GetById(int shopId);
        ShopDetails ValidateLogin(string loginId, string password);
        bool Update(int shopId, ShopDetails model, out string message);
    }
}
