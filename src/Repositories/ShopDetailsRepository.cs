/*
 * Shop data access over a caller-supplied context; reads see only rows with RowStatus 1, and
 * Update only stages a full-row change that Save commits.
 */
using System.Linq;
using Vech_API.Data;
using Vech_API.Models;
using Vech_API.Services;

namespace Vech_API.Repositories
{
    public class ShopDetailsRepository : IShopDetailsRepository
    {
        private readonly ApplicationDbContext _context;

        public ShopDetailsRepository(ApplicationDbContext context)
        {
            _context = context;
        }

        public ShopDetails GetById(int shopId)
        {
            return _context.ShopDetails
                .FirstOrDefault(x => x.ShopId == shopId && x.RowStatus == 1);
        }

        public ShopDetails GetByLogin(string loginId, string password)
        {
            // LoginId and RowStatus are filtered in SQL; AsEnumerable moves the rest into memory
            // so PasswordHasher.Verify, which EF cannot translate, runs on each candidate. Returns
            // the first row that verifies, or null if none.
            return _context.ShopDetails
                .Where(x =>
                    x.LoginId == loginId &&
                    x.RowStatus == 1)
                .AsEnumerable()
                .FirstOrDefault(x => PasswordHasher.Verify(password, x.Password));
        }

        public void Update(ShopDetails shopDetails)
        {
            _context.Entry(shopDetails).State = System.Data.Entity.EntityState.Modified;
        }

        public void Save()
        {
            _context.SaveChanges();
        }
    }
}
