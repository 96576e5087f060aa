/*
 * Declares the service type storage that ServiceTypeService is built on: active listing, lookup by
 * id, a name existence check, and Insert, Update and Save.
 */
using System.Collections.Generic;
using Vech_API.Models;

namespace Vech_API.Repositories
{
    public interface IServiceTypeRepository
    {
        IEnumerable<ServiceType> GetAllActive();
        ServiceType GetById(int serviceId);
        bool Exists(string serviceTypeName, int? excludeServiceId = null);
        void Insert(ServiceType serviceType);
        void Update(ServiceType serviceType);
        void Save();
    }
}
