/*
 * Reads and writes customer rows through the injected Entity Framework context, and every query
 * here only sees rows with RowStatus 1. Lookups trim their input and compare names in lower case.
 * Insert and Update only stage changes on the context, so callers must call Save afterwards to
 * write them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vech_API.Data;
using Vech_API.Models;

namespace Vech_API.Repositories
{
    public class CustomerRepository : ICustomerRepository
    {
        /// <summary>
        /// Insert and Update calls stay pending on this context until Save runs.
        /// </summary>
        private readonly ApplicationDbContext _context;

        public CustomerRepository(ApplicationDbContext context)
        {
            _context = context;
        }
        public IEnumerable<Customer> GetAllActive()
        {
            return _context.Customers
                .Where(x => x.RowStatus == 1)
                .OrderBy(x => x.CustomerName)
                .ToList();
        }
        public Customer GetById(int customerId)
        {
            return _context.Customers
                .FirstOrDefault(x => x.CustomerId == customerId && x.RowStatus == 1);
        }
        public Customer GetByNameAndMobile(string customerName, string mobileNumber)
        {
            // Null input becomes empty and the name is lowered, so an argument " ABC " matches a
            // stored "abc". A stored name that has its own spaces does not match, because only the
            // argument is trimmed.
            string normalizedName = (customerName ?? string.Empty).Trim().ToLower();
            string normalizedMobile = (mobileNumber ?? string.Empty).Trim();

            // A stored null mobile is compared as empty, so a null or blank mobile argument finds
            // customers saved without one.
            return _context.Customers
                .FirstOrDefault(x => x.RowStatus == 1
                    && x.CustomerName.ToLower() == normalizedName
                    && (x.MobileNumber ?? string.Empty) == normalizedMobile);
        }
        /// <summary>
        /// Duplicate check that uses the same matching rules as GetByNameAndMobile. Pass
        /// excludeCustomerId when editing, so the record being edited is not counted as its own
        /// duplicate.
        /// </summary>
        public bool Exists(string customerName, string mobileNumber, int? excludeCustomerId = null)
        {
            string normalizedName = (customerName ?? string.Empty).Trim().ToLower();
            string normalizedMobile = (mobileNumber ?? string.Empty).Trim();

            return _context.Customers.Any(x => x.RowStatus == 1
                && x.CustomerName.ToLower() == normalizedName
                && (x.MobileNumber ?? string.Empty) == normalizedMobile
                && (!excludeCustomerId.HasValue || x.CustomerId != excludeCustomerId.Value));
        }
        public IEnumerable<Customer> Search(string term, int take)
        {
            string normalizedTerm = (term ?? string.Empty).Trim().ToLower();
            // A blank term returns an empty list instead of every customer.
            if (string.IsNullOrWhiteSpace(normalizedTerm))
            {
                return new List<Customer>();
            }

            // The term is matched as a substring of the lowered name or of the mobile number, so a
            // term made of digits can hit either one.
            return _context.Customers
                .Where(x => x.RowStatus == 1
                    && (x.CustomerName.ToLower().Contains(normalizedTerm)
                        || (x.MobileNumber ?? string.Empty).Contains(normalizedTerm)))
                .OrderBy(x => x.CustomerName)
                .Take(take)
                .ToList();
        }
        public void Insert(Customer customer)
        {
            _context.Customers.Add(customer);
        }
        public void Update(Customer customer)
        {
            // Marks the whole entity Modified, so Save writes every mapped column, not only the
            // ones that changed.
            _context.Entry(customer).State = System.Data.Entity.EntityState.Modified;
        }
        public void Save()
        {
            _context.SaveChanges();
        }
    }
}
