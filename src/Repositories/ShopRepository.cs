/*
 * Shop data access for fetching the active shop, signing in, and staging inserts and updates that
 * Save commits through the shared context.
 */
using System.Linq;
using Vech_API.Data;
using Vech_API.Models;
using Vech_API.Services;

namespace Vech_API.Repositories
{
    public class ShopRepository : IShopRepository
    {
        private readonly ApplicationDbContext _context;

        public ShopRepository(ApplicationDbContext context)
        {
            _context = context;
        }

        public ShopDetails GetActiveShop()
        {
            // No ordering is applied, so with several active rows this query does not fix which
            // one comes back.
            return _context.ShopDetails
                .FirstOrDefault(x => x.RowStatus == 1);
        }

        public ShopDetails GetByLogin(string loginId, string password)
        {
            // Only the login id and active status go to SQL; the password is checked in memory
            // with PasswordHasher.Verify, returning the first match or null.
            return _context.ShopDetails
                .Where(x =>
                    x.LoginId == loginId &&
                    x.RowStatus == 1)
                .AsEnumerable()
                .FirstOrDefault(x => PasswordHasher.Verify(password, x.Password));
        }

        public void Insert(ShopDetails shop)
        {
            _context.ShopDetails.Add(shop);
        }

        public void Update(ShopDetails shop)
        {
            // Marks every column modified, so Save rewrites the whole row from this object.
            _context.Entry(shop).State = System.Data.Entity.EntityState.Modified;
        }

        public void Save()
        {
            _context.SaveChanges();
        }
    }
}
