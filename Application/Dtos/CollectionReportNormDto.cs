/*
 * Carries the result of a normalisation request: a success flag with its message, the payment
 * reference, and the report that was found.
 */
namespace Application.Dtos
{
    public class CollectionReportNormDto
    {
        public string StatusMessage { get; set; }
        public bool Status { get; set; }
        public string PaymentReference { get; set; }
        public CollectionSearchResponseDto CollectionReport { get; set; }

    }
}
