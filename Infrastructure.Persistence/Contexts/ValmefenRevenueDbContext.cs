using Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace Infrastructure.Persistence.Contexts
{
    /// <summary>
    /// The revenue database that locally printed receipts are copied to.
    /// </summary>
    public class ValmefenRevenueDbContext : TransactionalDbContext
    {
        public ValmefenRevenueDbContext(DbContextOptions<ValmefenRevenueDbContext> options) : base(options)
        {
        }

        public DbSet<TblCollectionReport> tblCollectionReports { get; set; }
    }
}
