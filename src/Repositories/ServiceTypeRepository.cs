/*
 * Service type data access over a context supplied by the caller. Reads and the duplicate check
 * only see rows with RowStatus 1. Insert and Update only stage changes in the context; nothing
 * reaches the database until Save, so staging and Save must go through the same context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vech_API.Data;
using Vech_API.Models;

namespace Vech_API.Repositories
{
    public class ServiceTypeRepository : IServiceTypeRepository
    {
        private readonly ApplicationDbContext _context;

        public ServiceTypeRepository(ApplicationDbContext context)
        {
            _context = context;
        }

        public IEnumerable<ServiceType> GetAllActive()
        {
            // ToList runs the query here, so the result can still be used after the context is
            // disposed.
            return _context.ServiceTypes
                .Where(x => x.RowStatus == 1)
                .OrderBy(x => x.ServiceTypeName)
                .ToList();
        }

        public ServiceType GetById(int serviceId)
        {
            // Returns null for inactive rows as well as missing ones.
            return _context.ServiceTypes
                .FirstOrDefault(x => x.ServiceId == serviceId && x.RowStatus == 1);
        }

        public bool Exists(string serviceTypeName, int? excludeServiceId = null)
        {
            // Example: "  Oil Change " becomes "oil change" and null becomes "". Stored names are
            // lowercased but not trimmed, and excludeServiceId lets an update skip its own row.
            string normalizedName = (serviceTypeName ?? string.Empty).Trim().ToLower();

            return _context.ServiceTypes.Any(x =>
                x.RowStatus == 1 &&
                x.ServiceTypeName != null &&
                x.ServiceTypeName.ToLower() == normalizedName &&
                (!excludeServiceId.HasValue || x.ServiceId != excludeServiceId.Value));
        }

        public void Insert(ServiceType serviceType)
        {
            _context.ServiceTypes.Add(serviceType);
        }

        public void Update(ServiceType serviceType)
        {
            // Marks every column modified, so Save rewrites the whole row from this object.
            _context.Entry(serviceType).State = System.Data.Entity.EntityState.Modified;
        }

        public void Save()
        {
            _context.SaveChanges();
        }
    }
}
