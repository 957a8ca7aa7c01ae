/*
 * Batch request for payment-restriction validation: a merchant code, a declared count and a list
 * of validation entries, each property bound to a fixed JSON name.
 */
namespace Application.Models.Collections
{
    using Application.Dtos;
    using System.Text.Json.Serialization;

    public class CollectionValidationRequest
    {
        public CollectionValidationRequest()
        {
            // Starts empty so the list can be used at once; a payload sending null still replaces
            // it.
            CollectionReportValidationRequests = new List<PaymentRestrictionValidationRequest>(); // Initialize the list
        }

        [JsonPropertyName("merchantCode")]
        public string MerchantCode { get; set; }

        [JsonPropertyName("collectionReportValidationCount")]
        public int CollectionReportValidationCount { get; set; }

        /// <summary>
        /// Unlike its camel-case neighbours this key keeps a leading capital, so a case-sensitive
        /// serializer matches only that exact spelling.
        /// </summary>
        [JsonPropertyName("CollectionReportValidationRequests")]
        public List<PaymentRestrictionValidationRequest> CollectionReportValidationRequests { get; set; }

        [JsonPropertyName("clientIpAddress")]
        public string ClientIpAddress { get; set; }

        [JsonPropertyName("colProviderCode")]
        public string ColProviderCode { get; set; }
    }
}
