/*
 * Declares item storage keyed on the item name alone: active listing, lookups, an existence check
 * with an optional id, a bounded search, and Insert, Update and Save.
 */
using System.Collections.Generic;
using Vech_API.Models;

namespace Vech_API.Repositories
{
    public interface IItemRepository
    {
        IEnumerable<Item> GetAllActive();
        Item GetById(int itemId);
        Item GetByName(string itemName);
        bool Exists(string itemName, int? excludeItemId = null);
        IEnumerable<Item> Search(string term, int take);
        void Insert(Item item);
        void Update(Item item);
        void Save();
    }
}
