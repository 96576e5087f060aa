/*
 * Service type row in the ServiceTypes table, keyed by ServiceId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Vech_API.Models
{
    [Table("ServiceTypes")]
    public class ServiceType
    {
        [Key]
        public int ServiceId { get; set; }

        /// <summary>
        /// The column is named ServiceType, but C# forbids a member named like its class, so the
        /// property takes another name and is mapped here.
        /// </summary>
        [Column("ServiceType")]
        public string ServiceTypeName { get; set; }
        public DateTime? InsertedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public int RowStatus { get; set; }

        }
}
