/*
 * Declares service type lookups plus create, update and delete, each returning success with an out
 * message.
 */
using System.Collections.Generic;
using Vech_API.Models;

namespace Vech_API.Services
{
    public interface IServiceTypeService
    {
        IEnumerable<ServiceType> GetAll();
        ServiceType GetById(int serviceId);
        /// <summary>
        /// Also returns the created record through an out parameter.
        /// </summary>
        bool Create(ServiceType model, out ServiceType createdServiceType, out string message);
        bool Update(int serviceId, ServiceType model, out string message);
        bool Delete(int serviceId, out string message);
    }
}
