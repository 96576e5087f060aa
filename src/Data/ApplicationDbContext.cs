/*
 * Entity Framework 6 context bound to the "DefaultConnection" connection string, exposing one set
 * per model; the controllers create one per instance and pass it to their repositories.
 */
using Vech_API.Models;
using System.Data.Entity;

namespace Vech_API.Data
{
    public class ApplicationDbContext : DbContext
    {
        public ApplicationDbContext() : base("DefaultConnection")
        {
        }

        public DbSet<Customer> Customers { get; set; }
        public DbSet<Item> Items { get; set; }
        public DbSet<JobCard> JobCards { get; set; }
        public DbSet<JobCardLineItem> JobCardLineItems { get; set; }
        public DbSet<ServiceType> ServiceTypes { get; set; }
        public DbSet<ShopDetails> ShopDetails { get; set; }
        public DbSet<FollowUpDetails> FollowUpDetails { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // Repeats the model's table attribute; in EF6 fluent configuration overrides data
            // annotations, so this name is the one in effect.
            modelBuilder.Entity<FollowUpDetails>()
                .ToTable("followUpDetails");
        }
    }
}
