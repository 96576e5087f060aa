/*
 * Reads and writes item rows through the Entity Framework context, and only rows with RowStatus 1
 * count as active. For lookups, duplicate checks and search, names are trimmed and compared in
 * lower case. Insert and Update only stage changes until Save is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vech_API.Data;
using Vech_API.Models;

namespace Vech_API.Repositories
{
    public class ItemRepository : IItemRepository
    {
        private readonly ApplicationDbContext _context;

        public ItemRepository(ApplicationDbContext context)
        {
            _context = context;
        }

        public IEnumerable<Item> GetAllActive()
        {
            return _context.Items
                .Where(x => x.RowStatus == 1)
                .OrderBy(x => x.ItemName)
                .ToList();
        }

        public Item GetById(int itemId)
        {
            return _context.Items
                .FirstOrDefault(x => x.ItemId == itemId && x.RowStatus == 1);
        }

        public Item GetByName(string itemName)
        {
            // Only the argument is trimmed, so a stored name with leading or trailing spaces will
            // not match.
            string normalizedName = (itemName ?? string.Empty).Trim().ToLower();

            return _context.Items
                .FirstOrDefault(x => x.RowStatus == 1 && x.ItemName.ToLower() == normalizedName);
        }

        /// <summary>
        /// Pass excludeItemId when renaming an existing item, so it is not reported as a duplicate
        /// of itself.
        /// </summary>
        public bool Exists(string itemName, int? excludeItemId = null)
        {
            string normalizedName = (itemName ?? string.Empty).Trim().ToLower();

            return _context.Items.Any(x => x.RowStatus == 1
                && x.ItemName.ToLower() == normalizedName
                && (!excludeItemId.HasValue || x.ItemId != excludeItemId.Value));
        }

        public IEnumerable<Item> Search(string term, int take)
        {
            string normalizedTerm = (term ?? string.Empty).Trim().ToLower();
            // A blank term returns an empty list rather than all items.
            if (string.IsNullOrWhiteSpace(normalizedTerm))
            {
                return new List<Item>();
            }

            // Substring match on the lowered name, sorted by name, with at most take rows
            // returned.
            return _context.Items
                .Where(x => x.RowStatus == 1
                    && x.ItemName.ToLower().Contains(normalizedTerm))
                .OrderBy(x => x.ItemName)
                .Take(take)
                .ToList();
        }

        public void Insert(Item item)
        {
            _context.Items.Add(item);
        }

        public void Update(Item item)
        {
            // Marks every column as modified; nothing is written until Save runs.
            _context.Entry(item).State = System.Data.Entity.EntityState.Modified;
        }

        public void Save()
        {
            _context.SaveChanges();
        }
    }
}
