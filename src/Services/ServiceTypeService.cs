/*
 * Creates, edits, lists and soft-deletes service types through the repository. Create and Update
 * first run ValidateServiceType, which trims the name in place. They then reject a name the
 * repository reports as existing, and Update leaves its own row out of that check. Delete never
 * removes the row; it sets RowStatus to 0.
 */
using System;
using System.Collections.Generic;
using Vech_API.Models;
using Vech_API.Repositories;

namespace Vech_API.Services
{
    public class ServiceTypeService : IServiceTypeService
    {
        private readonly IServiceTypeRepository _serviceTypeRepository;

        public ServiceTypeService(IServiceTypeRepository serviceTypeRepository)
        {
            _serviceTypeRepository = serviceTypeRepository;
        }

        public IEnumerable<ServiceType> GetAll()
        {
            return _serviceTypeRepository.GetAllActive();
        }

        public ServiceType GetById(int serviceId)
        {
            return _serviceTypeRepository.GetById(serviceId);
        }

        /// <summary>
        /// The passed instance itself is reset and inserted: its id is cleared, InsertedDate
        /// becomes now and RowStatus becomes 1. The same object is then returned as
        /// createdServiceType.
        /// </summary>
        public bool Create(ServiceType model, out ServiceType createdServiceType, out string message)
        {
            createdServiceType = null;

            if (!ValidateServiceType(model, out message))
            {
                return false;
            }

            if (_serviceTypeRepository.Exists(model.ServiceTypeName))
            {
                message = "Service Type already exists.";
                return false;
            }

            model.ServiceId = 0;
            model.InsertedDate = DateTime.Now;
            model.UpdatedDate = null;
            model.RowStatus = 1;

            _serviceTypeRepository.Insert(model);
            _serviceTypeRepository.Save();

            createdServiceType = model;
            message = "Service Type created successfully.";
            return true;
        }

        /// <summary>
        /// Checks run in this order: id, name, existence of the row, then duplicates. Only the
        /// name, update time and RowStatus change, and a deleted row becomes active again.
        /// </summary>
        public bool Update(int serviceId, ServiceType model, out string message)
        {
            if (serviceId <= 0)
            {
                message = "Invalid Service Type selected.";
                return false;
            }

            if (!ValidateServiceType(model, out message))
            {
                return false;
            }

            ServiceType existingServiceType = _serviceTypeRepository.GetById(serviceId);
            if (existingServiceType == null)
            {
                message = "Service Type not found.";
                return false;
            }

            // Passing serviceId excludes this row from the check, so saving it under its current
            // name is not reported as a duplicate.
            if (_serviceTypeRepository.Exists(model.ServiceTypeName, serviceId))
            {
                message = "Service Type already exists.";
                return false;
            }

            existingServiceType.ServiceTypeName = model.ServiceTypeName;
            existingServiceType.UpdatedDate = DateTime.Now;
            existingServiceType.RowStatus = 1;

            _serviceTypeRepository.Update(existingServiceType);
            _serviceTypeRepository.Save();

            message = "Service Type updated successfully.";
            return true;
        }

        /// <summary>
        /// Marks the row inactive and stamps the time instead of removing it.
        /// </summary>
        public bool Delete(int serviceId, out string message)
        {
            if (serviceId <= 0)
            {
                message = "Invalid Service Type selected.";
                return false;
            }

            ServiceType serviceType = _serviceTypeRepository.GetById(serviceId);
            if (serviceType == null)
            {
                message = "Service Type not found.";
                return false;
            }

            serviceType.RowStatus = 0;
            serviceType.UpdatedDate = DateTime.Now;

            _serviceTypeRepository.Update(serviceType);
            _serviceTypeRepository.Save();

            message = "Service Type deleted successfully.";
            return true;
        }

        /// <summary>
        /// Mutates the model: a null name becomes empty, and the name is trimmed before the blank
        /// check. So "  " fails, and " Oil " is stored as "Oil".
        /// </summary>
        private bool ValidateServiceType(ServiceType model, out string message)
        {
            if (model == null)
            {
                message = "Invalid Service Type details.";
                return false;
            }

            model.ServiceTypeName = (model.ServiceTypeName ?? string.Empty).Trim();

            if (string.IsNullOrWhiteSpace(model.ServiceTypeName))
            {
                message = "Service Type is required.";
                return false;
            }

            message = string.Empty;
            return true;
        }
    }
}
