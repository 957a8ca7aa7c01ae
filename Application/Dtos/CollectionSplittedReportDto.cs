/*
 * Flat, logic-free record of one payment or split part. It spans merchant, provider and channel
 * codes, payer details, value status, receipts, revenue and agency, bank and cheque details,
 * reversal and split audit fields, assessment, period, platform and currency.
 */
using System;

namespace Application.Dtos
{
    /// <summary>
    /// A payment or one of its split parts before it is stored as a CollectionSplittedReport.
    /// </summary>
    public class CollectionSplittedReportDto
    {
        public string MerchantCode { get; set; }
        public string ColProviderCode { get; set; }
        public string ChannelCode { get; set; }
        public string PaymentRefNumber { get; set; }
        /// <summary>
        /// Links a split part to the reference of the payment it was split from.
        /// </summary>
        public string ParentPaymentRefNumber { get; set; }
        /// <summary>
        /// PaymentDate and CreatedDate are non-nullable and hold DateTime.MinValue when unset;
        /// every other date here is nullable.
        /// </summary>
        public DateTime PaymentDate { get; set; }
        public decimal Amount { get; set; }
        public string PayerName { get; set; }
        public string PayerID { get; set; }
        public string PayerUtin { get; set; }
        public string PayerAddress { get; set; }
        public string DepositSlipNumber { get; set; }
        public string TelephoneNumber { get; set; }
        public string PaymentMethodCode { get; set; }
        public string PaymentValueStatusCode { get; set; }
        public string ValueStatus { get; set; }
        public DateTime? ValueDate { get; set; }
        public string ReceiptNo { get; set; }
        public DateTime? ReceiptDate { get; set; }
        public string IcmaReceipt { get; set; }
        public DateTime? IcmaReceiptDate { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string BankCode { get; set; }
        public string BankName { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string ChequeNumber { get; set; }
        public string ChequeBankCode { get; set; }
        public string ChequeBankName { get; set; }
        public string PostedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// A plain flag; nothing here keeps ReversedDate or ReversalId in step with it.
        /// </summary>
        public bool IsReversed { get; set; }
        public DateTime? ReversedDate { get; set; }
        public string ReversalId { get; set; }
        /// <summary>
        /// SplittedOn and SplittedBy are optional and set independently of each other.
        /// </summary>
        public DateTime? SplittedOn { get; set; }
        public string SplittedBy { get; set; }
        public string AssessmentNo { get; set; }
        public string ControlNumber { get; set; }
        public string PaymentPeriod { get; set; }
        public string PlatformCode { get; set; }
        public string CurrencyCode { get; set; }
    }
}
