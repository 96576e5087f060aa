/*
 * Applies customer master rules over an ICustomerRepository. Save and Delete validate, change the
 * loaded entities and commit with the repository's Save, and report the outcome through a message;
 * Delete only marks a row inactive. SaveFromJobCard inserts a customer seen on a job card, or
 * fills gaps in an existing one, without calling the repository's Save itself. Search gives the
 * page size a default of 10.
 */
using System;
using System.Collections.Generic;
using Vech_API.Models;
using Vech_API.Repositories;

namespace Vech_API.Services
{
    public class CustomerService : ICustomerService
    {
        private readonly ICustomerRepository _customerRepository;

        public CustomerService(ICustomerRepository customerRepository)
        {
            _customerRepository = customerRepository;
        }

        public IEnumerable<Customer> GetAll()
        {
            return _customerRepository.GetAllActive();
        }

        public Customer GetById(int customerId)
        {
            return _customerRepository.GetById(customerId);
        }

        public Customer GetByNameAndMobile(string customerName, string mobileNumber)
        {
            return _customerRepository.GetByNameAndMobile(customerName, mobileNumber);
        }

        /// <summary>
        /// A CustomerId of 0 or less means a new customer. Any failed check returns false before
        /// anything is written, with the reason in message.
        /// </summary>
        public bool Save(Customer model, out string message)
        {
            if (model == null)
            {
                message = "Invalid customer selected.";
                return false;
            }

            // Trimming before the checks makes whitespace-only names fail and turns a null address
            // into an empty string.
            Normalize(model);

                        if (string.IsNullOrWhiteSpace(model.CustomerName))
                        {
                                message = "Customer Name is required.";
                                return false;
                        }

                        if (string.IsNullOrWhiteSpace(model.MobileNumber))
                        {
                                message = "Mobile Number is required.";
                                return false;
                        }

            if (model.CustomerId <= 0)
            {
                // A null id excludes no record. The update path passes its own id so a customer is
                // not counted as a duplicate of itself.
                if (_customerRepository.Exists(model.CustomerName, model.MobileNumber, null))
                {
                    message = "Customer already exists.";
                    return false;
                }

                model.InsertedDate = DateTime.Now;
                // RowStatus 1 marks the row active; Delete sets it to 0.
                model.RowStatus = 1;
                _customerRepository.Insert(model);
                message = "Customer saved successfully.";
            }
            else
            {
                var existing = _customerRepository.GetById(model.CustomerId);
                if (existing == null)
                {
                    message = "Invalid customer selected.";
                    return false;
                }

                if (_customerRepository.Exists(model.CustomerName, model.MobileNumber, model.CustomerId))
                {
                    message = "Customer already exists.";
                    return false;
                }

                // Only the editable fields are copied onto the loaded entity, so InsertedDate and
                // RowStatus keep their stored values.
                existing.CustomerName = model.CustomerName;
                existing.MobileNumber = model.MobileNumber;
                existing.Address = model.Address;
                // A null date leaves the stored next service date as it was, so this path cannot
                // clear it.
                if (model.NextServiceDate.HasValue)
                {
                    existing.NextServiceDate = model.NextServiceDate;
                }
                existing.UpdatedDate = DateTime.Now;
                _customerRepository.Update(existing);
                message = "Customer updated successfully.";
            }

            _customerRepository.Save();
            return true;
        }

        public bool Delete(int customerId, out string message)
        {
            var customer = _customerRepository.GetById(customerId);
            if (customer == null)
            {
                message = "Invalid customer selected.";
                return false;
            }

            // Soft delete: the row stays, with RowStatus 0 and a new UpdatedDate.
            customer.RowStatus = 0;
            customer.UpdatedDate = DateTime.Now;
            _customerRepository.Update(customer);
            _customerRepository.Save();

            message = "Customer deleted successfully.";
            return true;
        }

        public void SaveFromJobCard(string customerName, string mobileNumber, string address, DateTime? nextServiceDate = null)
        {
            var customer = new Customer
            {
                CustomerName = customerName,
                MobileNumber = mobileNumber,
                Address = address,
                NextServiceDate = nextServiceDate
            };

            Normalize(customer);

            // A missing name or mobile makes the call do nothing, and it raises no error.
            if (string.IsNullOrWhiteSpace(customer.CustomerName) || string.IsNullOrWhiteSpace(customer.MobileNumber))
            {
                return;
            }

            var existing = _customerRepository.GetByNameAndMobile(customer.CustomerName, customer.MobileNumber);
            if (existing == null)
            {
                customer.InsertedDate = DateTime.Now;
                customer.RowStatus = 1;
                _customerRepository.Insert(customer);
                return;
            }

            bool updated = false;
            // Only a blank stored address is filled. For example, a stored "" with job card "Main
            // Road" gives "Main Road", but this method does not overwrite a stored address.
            if (string.IsNullOrWhiteSpace(existing.Address) && !string.IsNullOrWhiteSpace(customer.Address))
            {
                existing.Address = customer.Address;
                updated = true;
            }

            // A supplied date replaces the stored one, even if it is earlier.
            if (nextServiceDate.HasValue)
            {
                existing.NextServiceDate = nextServiceDate;
                updated = true;
            }

            // Update is called only when a field changed, so a repeat job card with nothing new
            // leaves UpdatedDate alone.
            if (updated)
            {
                existing.UpdatedDate = DateTime.Now;
                _customerRepository.Update(existing);
            }
        }

        public IEnumerable<Customer> Search(string term, int take)
        {
            // A take of 0 or less becomes 10; for example, a take of -5 asks the repository for 10
            // rows.
            return _customerRepository.Search(term, take <= 0 ? 10 : take);
        }

        /// <summary>
        /// Shared by Save and SaveFromJobCard, so lookups and duplicate checks compare trimmed
        /// values.
        /// </summary>
        private static void Normalize(Customer customer)
        {
            customer.CustomerName = (customer.CustomerName ?? string.Empty).Trim();
            customer.MobileNumber = (customer.MobileNumber ?? string.Empty).Trim();
            customer.Address = (customer.Address ?? string.Empty).Trim();
        }
    }
}
