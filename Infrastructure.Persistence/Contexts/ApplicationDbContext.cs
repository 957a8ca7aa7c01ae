/*
 * Entity Framework Core context for the collections database; it exposes a set for each stored
 * entity and inherits transaction handling from TransactionalDbContext. The SaveChangesAsync
 * overload that takes a user turns every pending insert, update and delete into an Audit row and
 * saves those rows together with the changes in one call. OnModelCreating declares the composite
 * and non-conventional keys. It also declares the relationships between reports, normalisations,
 * modification types, channels, providers and posted-transaction errors.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Application.Dtos;
using Domain.Entities;
using Domain.Entities.Webhook;
using Microsoft.EntityFrameworkCore;

namespace Infrastructure.Persistence.Contexts
{
    /// <summary>
    /// The collections database.
    /// </summary>
    public class ApplicationDbContext : TransactionalDbContext
    {
        /// <summary>
        /// The typed options let this context be registered and configured apart from the revenue
        /// context that shares the same base class.
        /// </summary>
        public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options) : base(options)
        {
        }

        /// <summary>
        /// Filled by the user-taking SaveChangesAsync below, which skips Audit entries so that
        /// audit rows are not themselves audited.
        /// </summary>
        public DbSet<Audit> Audits { get; set; }
        public DbSet<BlacklistedWords> BlacklistedWords { get; set; }
        public DbSet<CollectionAgency> CollectionAgencys { get; set; }
        public DbSet<CollectionBank> CollectionBanks { get; set; }
        public DbSet<CollectionBankBranch> CollectionBankBranchs { get; set; }
        public DbSet<CollectionChannel> CollectionChannels { get; set; }
        public DbSet<CollectionMerchantProviderChannel> CollectionMerchantProviderChannels { get; set; }
        public DbSet<CollectionProvider> CollectionProviders { get; set; }
        public DbSet<CollectionReport> CollectionReports { get; set; }
        public DbSet<CollectionReportModification> CollectionReportModifications { get; set; }
        public DbSet<CollectionReportNormalisation> CollectionReportNormalisations { get; set; }
        public DbSet<CollectionReportRecordRequestLog> collectionReportRecordRequestLogs { get; set; }
        public DbSet<CollectionRestrictionValidationLog> CollectionRestrictionValidationLogs { get; set; }
        public DbSet<CollectionRevenue> CollectionRevenues { get; set; }
        public DbSet<CollectionSerialNumber> CollectionSerialNumbers { get; set; }
        public DbSet<CollectionSplittedReport> CollectionSplittedReport { get; set; }
        public DbSet<FRSCVehicleOwnership> FRSCVehicleOwnership { get; set; }
        public DbSet<LinkedOptionsValue> LinkedOptionsValue { get; set; }
        public DbSet<Merchant> Merchant { get; set; }
        public DbSet<OnlinePaymentDetails> OnlinePaymentDetails { get; set; }
        public DbSet<PaymentMethod> PaymentMethods { get; set; }
        public DbSet<PaymentOnlineRevenueException> PaymentOnlineRevenueExceptions { get; set; }
        public DbSet<PaymentProviderAgencyException> PaymentProviderAgencyExceptions { get; set; }
        public DbSet<PaymentSearch> PaymentSearches { get; set; }
        public DbSet<PaymentSplitting> paymentSplitting { get; set; }
        public DbSet<PaymentTransaction> PaymentTransactions { get; set; }
        public DbSet<PaymentValueStatus> PaymentValueStatus { get; set; }
        public DbSet<PostedTransactionError> PostedTransactionErrors { get; set; }
        public DbSet<ReversedCollection> ReversedCollections { get; set; }
        public DbSet<RoadTaxesRecord> RoadTaxesRecords { get; set; }
        public DbSet<RoadTaxesRevenue> RoadTaxesRevenues { get; set; }
        public DbSet<RoadTaxesTransactionDetails> RoadTaxesTransactionDetail { get; set; }
        public DbSet<TransactionsPulledDetails> TransactionsPulledDetails { get; set; }
        public DbSet<WebhookOutbox> WebhookOutboxes { get; set; }
        public DbSet<WebhookSubscription> WebhookSubscriptions { get; set; }

        /// <summary>
        /// Saves the pending changes with an Audit row for each entity added, changed or deleted,
        /// recorded against the user.
        /// </summary>
        public Task<int> SaveChangesAsync(CancellationToken cancellationToken, string user)
        {
            // Entries are read before saving, so OriginalValue still holds the stored value and
            // IsModified marks the changed columns. For example, changing Amount on one report
            // gives Type "Modified", OldValues and NewValues as JSON of every property, and
            // AffectedColumns ["Amount"]. Added rows get no OldValues and Deleted rows no
            // NewValues, while Unchanged and Detached entries produce no audit. ToList builds
            // every Audit before any is added, so the new audits are never among the enumerated
            // entries.
            var audits = ChangeTracker.Entries()
                .Where(e => e.Entity is not Audit && e.State is EntityState.Added or EntityState.Modified or EntityState.Deleted)
                .Select(e => new Audit
                {
                    UserId = user,
                    Type = e.State.ToString(),
                    TableName = e.Metadata.GetTableName(),
                    DateTime = DateTime.UtcNow,
                    PrimaryKey = JsonSerializer.Serialize(e.Properties.Where(p => p.Metadata.IsPrimaryKey()).ToDictionary(p => p.Metadata.Name, p => p.CurrentValue)),
                    OldValues = e.State == EntityState.Added ? null : JsonSerializer.Serialize(e.Properties.ToDictionary(p => p.Metadata.Name, p => p.OriginalValue)),
                    NewValues = e.State == EntityState.Deleted ? null : JsonSerializer.Serialize(e.Properties.ToDictionary(p => p.Metadata.Name, p => p.CurrentValue)),
                    AffectedColumns = e.State == EntityState.Modified ? JsonSerializer.Serialize(e.Properties.Where(p => p.IsModified).Select(p => p.Metadata.Name)) : null
                })
                .ToList();
            // The audits go through the same SaveChangesAsync call as the changes, so the returned
            // count includes them: modifying two reports typically returns four.
            Audits.AddRange(audits);
            return SaveChangesAsync(cancellationToken);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Each of these entities is keyed by the pair of properties. For example, a provider
            // may have many channels, but each provider and channel pair appears once.
            modelBuilder.Entity<CollectionMerchantProviderChannel>().HasKey(x => new { x.ColProviderCode, x.ChannelCode });
            modelBuilder.Entity<PaymentProviderAgencyException>().HasKey(x => new { x.AgencyCode, x.SecretKey });
            modelBuilder.Entity<TransactionsPulledDetails>().HasKey(x => new { x.PaymentRefNumber, x.PartnerCode });
            // OnlinePaymentDetails is keyed by its payment reference, which EF would not choose by
            // naming convention.
            modelBuilder.Entity<OnlinePaymentDetails>().HasKey(x => x.PaymentReference);

            // CollectionReportNormalisation holds the foreign key PaymentRefNumber, giving each
            // report at most one normalisation; GetCollectionNormSearch loads it with Include and
            // treats a missing one as not normalised.
            modelBuilder.Entity<CollectionReport>().HasOne(x => x.Normalisation).WithOne().HasForeignKey<CollectionReportNormalisation>(x => x.PaymentRefNumber);
            // Many reports may share one modification type through ModificationTypeId.
            modelBuilder.Entity<CollectionReport>().HasOne(x => x.PaymentModificationType).WithMany(x => x.CollectionReports).HasForeignKey(x => x.ModificationTypeId);
            // WithOne() without a navigation leaves the dependents with plain code columns as
            // foreign keys. ChannelCode points to the channel, and below, ColProviderCode points
            // to the provider and ErrorID to the posted-transaction error.
            modelBuilder.Entity<CollectionChannel>().HasMany(x => x.ReversedCollections).WithOne().HasForeignKey(x => x.ChannelCode);
            modelBuilder.Entity<CollectionChannel>().HasMany(x => x.CollectionReportExceptions).WithOne().HasForeignKey(x => x.ChannelCode);
            modelBuilder.Entity<CollectionProvider>().HasMany(x => x.ReversedCollections).WithOne().HasForeignKey(x => x.ColProviderCode);
            modelBuilder.Entity<CollectionProvider>().HasMany(x => x.CollectionReportExceptions).WithOne().HasForeignKey(x => x.ColProviderCode);
            modelBuilder.Entity<PostedTransactionError>().HasMany(x => x.CollectionReportExceptions).WithOne().HasForeignKey(x => x.ErrorID);
        }
    }
}
