/*
 * Result of splitting one payment. It holds the original reference, amount and revenue code, plus
 * a list of split parts, each with its own reference, amount, payer details and receipt numbers.
 */
using System.Collections.Generic;

namespace Application.Dtos
{
    public class PaymentSplittingResponse
    {
        public string PaymentRefNumber { get; set; }
        public decimal? AmountPaid { get; set; }
        public string RevenueCode { get; set; }        
        /// <summary>
        /// Starts null, and no rule here makes the split amounts add up to AmountPaid.
        /// </summary>
        public List<PaymentSplittedDetails> PaymentSplittedDetail { get; set; }
    }
    public class PaymentSplittedDetails
    {
        public string SplitedPaymentRefNumber { get; set; }
        public decimal? SplitedAmount { get; set; }
        public string PayerName { get; set; }
        public string PayerUtin { get; set; }
        public string PayerAddress { get; set; }
        public string SplittedReceiptNo { get; set; }
        public string SplittedIcmaReceipt { get; set; }
    }
}
