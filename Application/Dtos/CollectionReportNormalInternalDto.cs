/*
 * Bundles a collection report entity and its normalisation entity with the resolved provider,
 * channel and payment method names and a normalised flag, for use inside the application layer.
 */
using Domain.Entities;
using Microsoft.AspNetCore.Http;

namespace Application.Dtos
{
    public class CollectionReportNormalInternalDto
    {
        public string ProviderName { get; set; }
        public string ChannelName { get; set; }
        public string PaymentMethodName { get; set; }
        public bool IsNormalised { get; set; }
        public CollectionReport CollectionReport { get; set; }
        public CollectionReportNormalisation CollectionReportNormalisation { get; set; }
    }
}
