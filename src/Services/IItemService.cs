/*
 * Declares item lookups, a limited search, and saves and deletes that return success plus an out
 * message.
 */
using System.Collections.Generic;
using Vech_API.Models;

namespace Vech_API.Services
{
    public interface IItemService
    {
        IEnumerable<Item> GetAll();
        Item GetById(int itemId);
        bool Save(Item model, out string message);
        bool Delete(int itemId, out string message);
        /// <summary>
        /// Takes only a name and a rate from a job card.
        /// </summary>
        void SaveFromJobCard(string itemName, decimal rate);
        IEnumerable<Item> Search(string term, int take);
    }
}
