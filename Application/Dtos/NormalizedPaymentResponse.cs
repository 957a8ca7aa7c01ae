/*
 * Response describing a payer, the amount paid and the assessment and platform it belongs to, with
 * a list of detail entries.
 */
using System.Collections.Generic;

namespace Application.Dtos
{
    public class NormalizedPaymentResponse
    {
        public string PayerName { get; set; }
        public string PayerId { get; set; }
        public string Telephone { get; set; }
        public string Address { get; set; }
        public decimal? AmountPaid { get; set; }
        public string PaymentCode { get; set; }
        public string AssessmentRefNo { get; set; }
        public string RevenueCode { get; set; }
        public string PlatFormCode { get; set; }
        public string AssessedYear { get; set; }
        public string AssessedPeriod { get; set; }
        /// <summary>
        /// Starts null, so code that iterates it must check for null or assign a list first.
        /// </summary>
        public List<NormalizedPaymentDetailsResponse> normalizedPaymentDetailsResponse { get; set; }

    }
}
