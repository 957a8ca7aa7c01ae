/*
 * Adds a payment reference and its transaction detail list to CustomerVerification's fields, as a
 * request typed IRequestWrapper<string>.
 */
using System.Collections.Generic;
using Application.Models.RoadTaxesRequests;
using Application.Wrappers;

namespace Application.Commands
{
    public class RoadTaxesRecordCollectionsCommand : CustomerVerification, IRequestWrapper<string>
    {
        public string PaymentRefNumber { get; set; }
        public List<TransactionDetail> TransactionDetail { get; set; }
    }
}
