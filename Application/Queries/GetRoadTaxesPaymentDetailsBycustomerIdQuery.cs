/*
 * Request for a RoadTaxesPaymentNotificationOnDemand, keyed by a customer id marked mandatory with
 * the Required attribute.
 */
using Application.Models.AutoRegPaymentNotification;
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;

namespace Application.Queries
{
    public class GetRoadTaxesPaymentDetailsBycustomerIdQuery : IRequestWrapper<RoadTaxesPaymentNotificationOnDemand>
    {
        [Required]
        public string CustomerId { get; set; }
    }
}
