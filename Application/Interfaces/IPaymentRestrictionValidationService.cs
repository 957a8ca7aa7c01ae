/*
 * Declares the check that runs payment records against the provider and revenue restriction rules
 * and answers with a list of ResponseStatusEntity<CollectionReport>.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Application.Models.Collections;
using Application.PaymentNotificationResponses;
using Domain.Entities;

namespace Application.Interfaces
{
    /// <summary>
    /// Checks payments against the provider's and revenue's restriction rules.
    /// </summary>
    public interface IPaymentRestrictionValidationService
    {
        /// <summary>
        /// The validation request defaults to null, so callers holding only the records and the
        /// provider code can omit it.
        /// </summary>
        Task<List<ResponseStatusEntity<CollectionReport>>> ValidatePaymentRestriction(List<CollectionReportsRequest> collectionReports, string colProviderCode, CollectionValidationRequest? paymentRestrictionValidationRequests = null);
    }
}
