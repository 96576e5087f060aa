/*
 * Declares customer lookups, a limited search, and saves and deletes that return success plus a
 * message through an out parameter.
 */
using System;
using System.Collections.Generic;
using Vech_API.Models;

namespace Vech_API.Services
{
    public interface ICustomerService
    {
        IEnumerable<Customer> GetAll();
        Customer GetById(int customerId);
        bool Save(Customer model, out string message);
        bool Delete(int customerId, out string message);
        /// <summary>
        /// Takes loose job card fields instead of a Customer; the next service date may be omitted.
        /// </summary>
        void SaveFromJobCard(string customerName, string mobileNumber, string address, DateTime? nextServiceDate = null);
        Customer GetByNameAndMobile(string customerName, string mobileNumber);
        IEnumerable<Customer> Search(string term, int take);
    }
}
