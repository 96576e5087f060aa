/*
 * Item form model with a required name, a default rate allowed from 0 to 999999999, and an item
 * list that starts empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Vech_API.Models;

namespace Vech_API.ViewModels
{
    public class ItemViewModel
    {
        public ItemViewModel()
        {
            Items = new List<Item>();
        }

        public int ItemId { get; set; }

        [Required(ErrorMessage = "Item Name is required.")]
        public string ItemName { get; set; }

        [Range(0, 999999999, ErrorMessage = "Default Rate should be 0 or greater.")]
        public decimal DefaultRate { get; set; }

        public IEnumerable<Item> Items { get; set; }
    }
}
