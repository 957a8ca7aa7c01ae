/*
 * Registers the persistence layer with dependency injection: two EF Core contexts, then
 * repositories, services, the webhook dispatcher and utilities. One configuration flag picks the
 * backing store once, at registration time: named in-memory stores, or SQL Server with retry on
 * transient errors. Both contexts are also exposed as IDbContext.
 */
using Application.Interfaces;
using Application.Interfaces.Webhook;
using Application.LogsCleanUp;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Persistence.Extention;
using Infrastructure.Persistence.LogsCleanUp;
using Infrastructure.Persistence.Repositories;
using Infrastructure.Persistence.Webhook;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Infrastructure.Persistence;

public static class ServiceRegistration
{
    public static void AddPersistenceInfrastructure(this IServiceCollection services, IConfiguration configuration)
    {
        // When true, both contexts are kept in memory, where the request transaction is ignored.
        if (configuration.GetValue<bool>("UseInMemoryDatabase"))
        {
            // Each store is identified by its name, so the two distinct names keep the contexts'
            // data apart.
            services.AddDbContext<ApplicationDbContext>(options => options.UseInMemoryDatabase("ApplicationDb"));
            services.AddDbContext<ValmefenRevenueDbContext>(options => options.UseInMemoryDatabase("ValmefenRevenueDb")
                .ConfigureWarnings(w => w.Ignore(InMemoryEventId.TransactionIgnoredWarning)));
        }
        else
        {
            var applicationOptions = configuration.GetConnectionString("DefaultConnection");
            services.AddDbContext<ApplicationDbContext>(options =>
                    options.UseSqlServer(applicationOptions, builder => { builder.EnableRetryOnFailure(); }));

            var configSection = configuration.GetSection("AppSettings");
            // Bound once here, so the timeout captured by the options lambda below does not follow
            // later configuration changes.
            var appSettings = configSection.Get<AppSettings>();
            var valmefenDbOptions = configuration.GetConnectionString("ValmefenRevenueConnection");
            services.AddDbContext<ValmefenRevenueDbContext>(options =>
                    options.UseSqlServer(valmefenDbOptions,
                    builder =>
                    {
                        // With this execution strategy, EF Core requires user-started transactions
                        // to run inside the strategy.
                        builder.EnableRetryOnFailure();
                        // Throws NullReferenceException when the "AppSettings" section is absent,
                        // because Get returns null for a missing section.
                        builder.CommandTimeout(appSettings.MyDatabaseTimeoutSetting);
                    }));
        }
        #region Repositories
        // Open generic registration: IRepository<Foo> resolves to RepositoryAsync<Foo> for any
        // entity type.
        services.AddTransient(typeof(IRepository<>), typeof(RepositoryAsync<>));
        services.AddTransient<IDatabaseService, DatabaseService>();
        services.AddTransient<IPaymentRestrictionValidationService, PaymentRestrictionValidationService>();
        services.AddTransient<IEntityManager, EntityManagerAsync>();
        // Although the dispatcher is transient, AddDbContext registers contexts as scoped, so
        // every dispatcher resolved in one scope shares that scope's ApplicationDbContext.
        services.AddTransient<IWebhookDispatcher, WebhookDispatcher>();
        // Singleton so every transient dispatcher shares one policy instance and one logger.
        services.AddSingleton<ResiliencePolicyHolder>();
        #endregion

        #region Utilities
        services.AddScoped<ICoreUtils, CoreUtils>();
        services.AddScoped<ICleanEventLogs, CleanEventLogs>();
        #endregion

        // Both registrations stay; resolving a single IDbContext yields the last one,
        // ValmefenRevenueDbContext, while IEnumerable<IDbContext> yields both in this order.
        services.AddScoped<IDbContext>(sp => sp.GetRequiredService<ApplicationDbContext>());
        services.AddScoped<IDbContext>(sp => sp.GetRequiredService<ValmefenRevenueDbContext>());
    }
}
