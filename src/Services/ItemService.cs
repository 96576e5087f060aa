/*
 * Applies item master rules over an IItemRepository. Save checks for a trimmed name, a rate that
 * is not negative and a unique name, then inserts or updates and commits. Delete marks the row
 * inactive. SaveFromJobCard adds an unknown item, or fills a zero master rate from a job card,
 * without calling the repository's Save. Search gives the page size a default of 10.
 */
using System;
using System.Collections.Generic;
using Vech_API.Models;
using Vech_API.Repositories;

namespace Vech_API.Services
{
    public class ItemService : IItemService
    {
        private readonly IItemRepository _itemRepository;

        public ItemService(IItemRepository itemRepository)
        {
            _itemRepository = itemRepository;
        }

        public IEnumerable<Item> GetAll()
        {
            return _itemRepository.GetAllActive();
        }

        public Item GetById(int itemId)
        {
            return _itemRepository.GetById(itemId);
        }

        /// <summary>
        /// An ItemId of 0 or less means a new item; every failure returns false before any write.
        /// </summary>
        public bool Save(Item model, out string message)
        {
            if (model == null)
            {
                message = "Invalid item selected.";
                return false;
            }

            Normalize(model);

            if (string.IsNullOrWhiteSpace(model.ItemName))
            {
                message = "Item Name is required.";
                return false;
            }

            if (model.DefaultRate < 0)
            {
                message = "Default Rate should be 0 or greater.";
                return false;
            }

            if (model.ItemId <= 0)
            {
                // Uniqueness is by name alone. The update path passes its own id so the item is
                // not matched against itself.
                if (_itemRepository.Exists(model.ItemName, null))
                {
                    message = "Item already exists.";
                    return false;
                }

                model.InsertedDate = DateTime.Now;
                model.RowStatus = 1;
                _itemRepository.Insert(model);
                message = "Item saved successfully.";
            }
            else
            {
                var existing = _itemRepository.GetById(model.ItemId);
                if (existing == null)
                {
                    message = "Invalid item selected.";
                    return false;
                }

                if (_itemRepository.Exists(model.ItemName, model.ItemId))
                {
                    message = "Item already exists.";
                    return false;
                }

                // InsertedDate and RowStatus keep their stored values. The rate is always
                // overwritten, so 0 is a valid edit.
                existing.ItemName = model.ItemName;
                existing.DefaultRate = model.DefaultRate;
                existing.UpdatedDate = DateTime.Now;
                _itemRepository.Update(existing);
                message = "Item updated successfully.";
            }

            // A single commit covers both paths.
            _itemRepository.Save();
            return true;
        }

        public bool Delete(int itemId, out string message)
        {
            var item = _itemRepository.GetById(itemId);
            if (item == null)
            {
                message = "Invalid item selected.";
                return false;
            }

            // Soft delete: RowStatus 0 keeps the row but marks it inactive.
            item.RowStatus = 0;
            item.UpdatedDate = DateTime.Now;
            _itemRepository.Update(item);
            _itemRepository.Save();

            message = "Item deleted successfully.";
            return true;
        }

        /// <summary>
        /// A negative rate is clamped to 0. For example, -25 becomes 0, and a later job card with a
        /// positive rate can then replace it.
        /// </summary>
        public void SaveFromJobCard(string itemName, decimal rate)
        {
            var item = new Item
            {
                ItemName = itemName,
                DefaultRate = rate < 0 ? 0 : rate
            };

            Normalize(item);

            if (string.IsNullOrWhiteSpace(item.ItemName))
            {
                // A blank name is ignored silently.
                return;
            }

            // The lookup uses the trimmed name.
            var existing = _itemRepository.GetByName(item.ItemName);
            if (existing == null)
            {
                item.InsertedDate = DateTime.Now;
                item.RowStatus = 1;
                _itemRepository.Insert(item);
                return;
            }

            // If master item has zero rate and job card has a value, update master
            if (existing.DefaultRate <= 0 && item.DefaultRate > 0)
            {
                // A positive master rate is never replaced here, so later job cards with a
                // different rate leave it unchanged.
                existing.DefaultRate = item.DefaultRate;
                existing.UpdatedDate = DateTime.Now;
                _itemRepository.Update(existing);
            }
        }

        public IEnumerable<Item> Search(string term, int take)
        {
            // A take of 0 or less becomes 10.
            return _itemRepository.Search(term, take <= 0 ? 10 : take);
        }

        private static void Normalize(Item item)
        {
            item.ItemName = (item.ItemName ?? string.Empty).Trim();
        }
    }
}
