/*
 * Request for a CollectionReportDto list by tax agent UTIN, tax year and payer type, all of them
 * optional strings.
 */
using Application.Dtos;
using Application.Wrappers;
using System.Collections.Generic;

namespace Application.Queries
{
    public class GetTotalPaymentQuery : IRequestWrapper<List<CollectionReportDto>>
    {
        public string TaxAgentUtin { get; set; }
        public string TaxYear { get; set; }
        public string PayerType { get; set; }
    }
}
