/*
 * Request for a CollectionReportDto list by payment reference, with optional merchant, bank and
 * DateTimeOffset bounds; only the reference carries Required.
 */
using Application.Dtos;
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace Application.Queries
{
    public class GetPaymentDetailsQuery : IRequestWrapper<List<CollectionReportDto>>
    {
        [Required] 
        public string PaymentRefNo { get; set; }

        public string MerchantCode { get; set; }
        public string BankCode { get; set; }
        public DateTimeOffset? FromDate { get; set; }
        public DateTimeOffset? ToDate { get; set; }

    }
}
