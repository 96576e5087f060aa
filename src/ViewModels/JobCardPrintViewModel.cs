/*
 * Data for job card prints: both models carry the shop details and the job card, and only the full
 * print adds the line items.
 */
using System.Collections.Generic;
using Vech_API.Models;

namespace Vech_API.ViewModels
{
    public class JobCardPrintViewModel
    {
        public ShopDetails ShopDetails { get; set; }
        public JobCard JobCard { get; set; }
        public IEnumerable<JobCardLineItem> LineItems { get; set; }
    }

    public class JobCardVehiclePrintViewModel
    {
        public ShopDetails ShopDetails { get; set; }
        public JobCard JobCard { get; set; }
    }
}
