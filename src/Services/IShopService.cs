/*
 * Declares getting and saving shop details without a shop id, plus login validation by login id
 * and password.
 */
using Vech_API.Models;

namespace Vech_API.Services
{
    public interface IShopService
    {
        ShopDetails GetShopDetails();
        bool SaveShopDetails(ShopDetails model, out string message);
        ShopDetails ValidateLogin(string loginId, string password);
    }
}
