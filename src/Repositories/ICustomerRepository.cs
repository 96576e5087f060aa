/*
 * Declares customer storage: active listing, lookup by id or by name and mobile, an existence
 * check with an optional id defaulting to null, a bounded search, and Insert, Update and Save as
 * separate calls.
 */
using System.Collections.Generic;
using Vech_API.Models;

namespace Vech_API.Repositories
{
    public interface ICustomerRepository
    {
        IEnumerable<Customer> GetAllActive();
        Customer GetById(int customerId);
        Customer GetByNameAndMobile(string customerName, string mobileNumber);
        bool Exists(string customerName, string mobileNumber, int? excludeCustomerId = null);
        IEnumerable<Customer> Search(string term, int take);
        void Insert(Customer customer);
        void Update(Customer customer);
        void Save();
    }
}
