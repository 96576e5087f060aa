/*
 * Manages the shop record that GetActiveShop returns: reads it, creates or updates it from a
 * submitted model, and checks login credentials. SaveShopDetails trims and validates the model. It
 * then inserts the model as a new row when there is no active shop, or copies the fields onto the
 * existing one, and calls Save once at the end. Unlike ShopDetailsService, nothing here is keyed
 * by a shop id.
 */
using System;
using Vech_API.Models;
using Vech_API.Repositories;

namespace Vech_API.Services
{
    public class ShopService : IShopService
    {
        private readonly IShopRepository _shopRepository;

        public ShopService(IShopRepository shopRepository)
        {
            _shopRepository = shopRepository;
        }

        public ShopDetails GetShopDetails()
        {
            return _shopRepository.GetActiveShop();
        }

        public bool SaveShopDetails(ShopDetails model, out string message)
        {
            if (model == null)
            {
                message = "Invalid shop details.";
                return false;
            }

            // All text fields are trimmed, with null turned into empty. ShopName, LoginId and
            // Password are then required, in that order.
            model.ShopName = (model.ShopName ?? string.Empty).Trim();
            model.MobileNumber = (model.MobileNumber ?? string.Empty).Trim();
            model.Address = (model.Address ?? string.Empty).Trim();
            model.GSTNo = (model.GSTNo ?? string.Empty).Trim();
            model.UPIId = (model.UPIId ?? string.Empty).Trim();
            model.LoginId = (model.LoginId ?? string.Empty).Trim();
            model.Password = (model.Password ?? string.Empty).Trim();

            if (string.IsNullOrWhiteSpace(model.ShopName))
            {
                message = "Shop Name is required.";
                return false;
            }

            if (string.IsNullOrWhiteSpace(model.LoginId))
            {
                message = "LoginId is required.";
                return false;
            }

            if (string.IsNullOrWhiteSpace(model.Password))
            {
                message = "Password is required.";
                return false;
            }

            // The password is hashed when there is no shop yet, or when it differs from the stored
            // value. Sending back the stored hash keeps it as it is.
            var existing = _shopRepository.GetActiveShop();
            if (existing == null || model.Password != existing.Password)
                model.Password = PasswordHasher.Hash(model.Password);

            // With no active shop, the model itself is inserted with RowStatus 1 and InsertedDate
            // set. Otherwise the existing record is edited in place and the model is never
            // attached.
            if (existing == null)
            {
                model.RowStatus = 1;
                model.InsertedDate = DateTime.Now;
                _shopRepository.Insert(model);
                message = "Shop details saved successfully.";
            }
            else
            {
                existing.ShopName = model.ShopName;
                existing.MobileNumber = model.MobileNumber;
                existing.Address = model.Address;
                existing.GSTNo = model.GSTNo;
                existing.UPIId = model.UPIId;
                existing.LoginId = model.LoginId;
                existing.Password = model.Password;
                existing.UpdatedDate = DateTime.Now;
                existing.RowStatus = 1;
                _shopRepository.Update(existing);
                message = "Shop details updated successfully.";
            }

            // One Save covers both the insert branch and the update branch.
            _shopRepository.Save();
            return true;
        }
        public ShopDetails ValidateLogin(string loginId, string password)
        {
            loginId = (loginId ?? string.Empty).Trim();
            password = (password ?? string.Empty).Trim();

            if (string.IsNullOrWhiteSpace(loginId) || string.IsNullOrWhiteSpace(password))
                return null;

            // Looks up with the trimmed plain password; how it is matched against the stored value
            // is left to GetByLogin.
            return _shopRepository.GetByLogin(loginId, password);
        }
    }
}
