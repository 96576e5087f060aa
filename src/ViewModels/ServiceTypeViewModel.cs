/*
 * Service type form model with an id, a required name and a service type list. It has no
 * constructor, so the list starts as null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Vech_API.Models;

namespace Vech_API.ViewModels
{
    public class ServiceTypeViewModel
    {
        public int ServiceId { get; set; }

        [Required(ErrorMessage = "Service Type is required.")]
        public string ServiceType { get; set; }

        public IEnumerable<ServiceType> ServiceTypes { get; set; }
    }
}
