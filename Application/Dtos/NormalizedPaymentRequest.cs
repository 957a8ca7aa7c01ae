/*
 * Request that carries an invoice number, a nullable amount paid, revenue code, payment reference,
 * payer UTIN, provider, channel, narration and merchant code, none of them validated by
 * attributes.
 */
namespace Application.Dtos
{
    public class NormalizedPaymentRequest
    {       
        public string InvoiceNo { get; set; }
        public decimal? AmountPaid { get; set; }
        public string RevenueCode { get; set; }        
        public string PaymentRefNumber { get; set; }
        public string PayerUtin { get; set; }
        public string PaymentProvider { get; set; }
        public string PaymentChannel { get; set; }
        public string Narration { get; set; }
        public string MerchantCode { get; set; }
    }
}
