/*
 * Reads, authenticates and edits a shop's details by shop id. Inputs are trimmed and checked
 * before the repository is called. Invalid ids or blank credentials return null or false without
 * any query. Update sets its message out parameter on every path, copies the trimmed fields onto
 * the stored record and saves straight away.
 */
using System;
using Vech_API.Models;
using Vech_API.Repositories;

namespace Vech_API.Services
{
    public class ShopDetailsService : IShopDetailsService
    {
        private readonly IShopDetailsRepository _shopDetailsRepository;
        public ShopDetailsService(IShopDetailsRepository shopDetailsRepository)
        {
            _shopDetailsRepository = shopDetailsRepository;
        }
        public ShopDetails GetById(int shopId)
        {
            // An id of zero or less gives null without calling the repository.
            if (shopId <= 0)
                return null;
            return _shopDetailsRepository.GetById(shopId);
        }
        public ShopDetails ValidateLogin(string loginId, string password)
        {
            // Null becomes empty and both values are trimmed, so spaces around typed credentials
            // are ignored. Blank values return null before any lookup.
            loginId = (loginId ?? string.Empty).Trim();
            password = (password ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(loginId) || string.IsNullOrWhiteSpace(password))
                return null;
            // The trimmed plain password is passed to GetByLogin, which decides how it is compared
            // with the stored value.
            return _shopDetailsRepository.GetByLogin(loginId, password);
        }
        public bool Update(int shopId, ShopDetails model, out string message)
        {
            if (shopId <= 0)
            {
                message = "Invalid shop id.";
                return false;
            }
            if (model == null)
            {
                message = "Invalid shop details.";
                return false;
            }
            // The stored record is loaded before the model is checked, so an unknown id fails with
            // "Shop details not found." even when the model is also incomplete.
            var existing = _shopDetailsRepository.GetById(shopId);
            if (existing == null)
            {
                message = "Shop details not found.";
                return false;
            }
            // Every text field is trimmed and nulls become empty strings. ShopName, LoginId and
            // Password must then be non-blank, checked in that order, and the first failure sets
            // the message.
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
            existing.ShopName = model.ShopName;
            existing.MobileNumber = model.MobileNumber;
            existing.Address = model.Address;
            existing.GSTNo = model.GSTNo;
            existing.UPIId = model.UPIId;
            existing.LoginId = model.LoginId;
            // The password is hashed only when it differs from the stored value. A client that
            // sends the stored hash back unchanged keeps it, while any other value is hashed as a
            // new password.
            if (model.Password != existing.Password)
                existing.Password = PasswordHasher.Hash(model.Password);
            existing.UpdatedDate = DateTime.Now;
            // The record is left active whatever its earlier RowStatus was.
            existing.RowStatus = 1;
            _shopDetailsRepository.Update(existing);
            // Save follows Update at once, so the change is written within this call.
            _shopDetailsRepository.Save();
            message = "Shop details updated successfully.";
            return true;
        }

    }
}
