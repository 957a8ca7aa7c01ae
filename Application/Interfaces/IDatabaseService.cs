/*
 * Declares the database reads that the payment restriction checks rely on: provider and revenue
 * look-ups, monthly amount totals, and existence checks by payment code.
 */
using System;
using System.Threading.Tasks;
using Application.Dtos;

namespace Application.Interfaces
{
    /// <summary>
    /// Direct database reads used by the payment restriction checks.
    /// </summary>
    public interface IDatabaseService
    {
        Task<CollectionProviderDto?> GetPaymentProvider(string colProviderCode);
        Task<CollectionRevenueDetailsDto?> GetRevenue(string revenueCode);
        /// <summary>
        /// The caller supplies the date range, so the caller decides which bounds count as the
        /// month.
        /// </summary>
        Task<decimal> GetPayerMonthlyTotal(string payerId, string colProviderCode, DateTime startDate, DateTime endDate);
        Task<decimal> GetProviderMonthlyTotal(string colProviderCode, DateTime startDate, DateTime endDate);
        Task<CollectionReportDto?> PaymentContainAssessmentNo(string paymentCode);
        Task<bool> IsPaymentExistAsync(string paymentRefNumber);
    }
}
