/*
 * Reads collection payment data from a SQL Server database through Dapper for the application
 * layer. The constructor binds the "AppSettings" configuration section once. Every query method
 * passes that object's DefaultConnection name to GetDbconnection, which looks the name up among
 * the configured connection strings. Each query method opens its own connection, runs one
 * parameterized statement and disposes the connection in a finally block, so no connection is
 * shared between calls and the methods can be called in any order. Lookups return a DTO or null,
 * while totals and existence checks return values computed by SQL aggregates.
 */
using System.Data.Common;
using Application.Dtos;
using Application.Interfaces;
using Dapper;
using Infrastructure.Shared.Helpers;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;

namespace Infrastructure.Persistence.Repositories;

public class DatabaseService : IDatabaseService
{
    /// <summary>
    /// Bound once at construction; its DefaultConnection holds the name of a connection string, not
    /// the string itself.
    /// </summary>
    private readonly AppSettings _appSettings;
    private readonly IConfiguration _configuration;

    public DatabaseService(IConfiguration configuration)
    {

        _configuration = configuration;
        // Get<AppSettings> binds the section's keys to the object's properties by name.
        _appSettings = _configuration.GetSection("AppSettings").Get<AppSettings>();     

    }

    /// <summary>
    /// Treats its argument as a connection-string name and reads the actual string from the
    /// ConnectionStrings configuration. Returns null for a null or empty name. The returned
    /// connection is not yet opened and belongs to the caller, who must dispose it.
    /// </summary>
    public DbConnection GetDbconnection(string? connecString)
    {

        if (string.IsNullOrEmpty(connecString))
        {
            return null;
        }

        return new SqlConnection(_configuration.GetConnectionString(connecString));

    }

    /// <summary>
    /// Returns the active provider row matching the code, or null when no active row matches; rows
    /// whose IsActive is not 1 are ignored.
    /// </summary>
    public async Task<CollectionProviderDto?> GetPaymentProvider(string colProviderCode)
    {
        var connection = GetDbconnection(_appSettings.DefaultConnection);
        try
        {
            await connection.OpenAsync();
            var param = new { ColProviderCode = colProviderCode };
            // QueryFirstOrDefaultAsync maps columns to DTO properties by name and takes the first
            // row if several match.
            var result = await connection.QueryFirstOrDefaultAsync<CollectionProviderDto>(
                @"
                SELECT ColProviderCode, ProviderName, RestrictionRequired, RevenueRestrictionRequired, IndividualRestriction, IndividualMonthlyRestrictionAmount, GlobalRestrictionAmount, OneTimeTransactionLimitAmount, PayerIdAssessmentValidationRequired
                FROM Collection.CollectionProvider
                WHERE ColProviderCode = @ColProviderCode AND IsActive = 1",
                param).ConfigureAwait(true);
            return result;
        }
        finally
        {
            // Disposing in finally releases the connection even when opening it or running the
            // query throws.
            if (connection != null)
            {
                await connection.DisposeAsync();
            }
        }
    }

    /// <summary>
    /// Returns the revenue row for the code, or null if none exists; unlike the provider lookup,
    /// this query does not filter on an active flag.
    /// </summary>
    public async Task<CollectionRevenueDetailsDto?> GetRevenue(string revenueCode)
    {
        var connection = GetDbconnection(_appSettings.DefaultConnection);
        try
        {
            await connection.OpenAsync();
            var param = new { RevenueCode = revenueCode };
            var result = await connection.QueryFirstOrDefaultAsync<CollectionRevenueDetailsDto>(
                @"
                SELECT RevenueCode, RevenueName, MinimunAmount, ValidationIsOptional, BillValidationRequired, PayerValidationRequired FROM Collection.CollectionRevenue WHERE RevenueCode = @RevenueCode", param).ConfigureAwait(true);
            return result;
        }
        finally
        {
            if (connection != null)
            {
                await connection.DisposeAsync();
            }
        }
    }

    /// <summary>
    /// Sums payments by one payer through one provider in a half-open window, from startDate
    /// inclusive to endDate exclusive. For a month, pass 1 March and 1 April: a payment at 31 March
    /// 23:59 is counted and one at 1 April 00:00 is not.
    /// </summary>
    public async Task<decimal> GetPayerMonthlyTotal(string payerId, string colProviderCode, DateTime startDate, DateTime endDate)
    {
        var connection = GetDbconnection(_appSettings.DefaultConnection);
        try
        {
            await connection.OpenAsync();
            var param = new {
                PayerID = payerId,
                ColProviderCode = colProviderCode,
                StartDate = startDate,
                EndDate = endDate
            };
            // COALESCE turns the null SUM produced by zero matching rows into 0, so a payer with
            // no payments yields 0.
            var result = await connection.ExecuteScalarAsync<decimal>(
                @"
                SELECT COALESCE(SUM(Amount), 0)
                FROM Collection.CollectionReport
                WHERE PayerID = @PayerId
                AND ColProviderCode = @ColProviderCode
                AND PaymentDate >= @StartDate
                AND PaymentDate < @EndDate", param).ConfigureAwait(true);
            return result;
        }
        finally
        {
            if (connection != null)
            {
                await connection.DisposeAsync();
            }
        }
    }

    /// <summary>
    /// Uses the same half-open date window as GetPayerMonthlyTotal, but totals the payments of
    /// every payer for the provider.
    /// </summary>
    public async Task<decimal> GetProviderMonthlyTotal(string colProviderCode, DateTime startDate, DateTime endDate)
    {
        var connection = GetDbconnection(_appSettings.DefaultConnection);
        try
        {
            await connection.OpenAsync();
            var param = new {
                ColProviderCode = colProviderCode,
                StartDate = startDate,
                EndDate = endDate
            };
            var result = await connection.ExecuteScalarAsync<decimal>(
                @"
                SELECT COALESCE(SUM(Amount), 0)
                FROM Collection.CollectionReport
                WHERE ColProviderCode = @ColProviderCode
                AND PaymentDate >= @StartDate
                AND PaymentDate < @EndDate", param).ConfigureAwait(true);
            return result;
        }
        finally
        {
            if (connection != null)
            {
                await connection.DisposeAsync();
            }
        }
    }

    /// <summary>
    /// The paymentCode value is matched against the AssessmentNo column; returns the first matching
    /// report row or null.
    /// </summary>
    public async Task<CollectionReportDto?> PaymentContainAssessmentNo(string paymentCode)
    {
        var connection = GetDbconnection(_appSettings.DefaultConnection);
        try
        {
            await connection.OpenAsync();
            var param = new { AssessmentNo = paymentCode };
            var result = await connection.QueryFirstOrDefaultAsync<CollectionReportDto>(
                @"
                SELECT Amount, PaymentRefNumber, PaymentDate, Amount, PayerAddress, RevenueName, RevenueCode, AgencyName, AgencyCode, BankName, PayerName, PayerUtin, BranchName, PostedBy, ChannelCode, ReceiptNo FROM Collection.CollectionReport WHERE AssessmentNo = @AssessmentNo", param).ConfigureAwait(true);
            return result;
        }
        finally
        {
            if (connection != null)
            {
                await connection.DisposeAsync();
            }
        }
    }

    /// <summary>
    /// Returns true when at least one report row has this reference, so a reference stored more
    /// than once also returns true.
    /// </summary>
    public async Task<bool> IsPaymentExistAsync(string paymentRefNumber)
    {
        var connection = GetDbconnection(_appSettings.DefaultConnection);
        try
        {
            await connection.OpenAsync();
            var param = new { PaymentRefNumber = paymentRefNumber };

            // QuerySingleAsync expects exactly one row, which COUNT always returns, even when
            // nothing matches.
            var atmPresent = await connection.QuerySingleAsync<int>(@"
                    SELECT COUNT(1) FROM Collection.CollectionReport WHERE PaymentRefNumber = @PaymentRefNumber", param);
            
            return atmPresent > 0;
        }
        finally
        {
            if (connection != null)
            {
                await connection.DisposeAsync();
            }
        }
    }
}
