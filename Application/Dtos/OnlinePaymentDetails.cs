/*
 * Flat record behind an online receipt. It holds payer identity and tax numbers, agency and
 * revenue, channel and collection bank, receipt numbers, an amount with optional balances, a
 * cheque cashier, beneficiary account fields, a barcode URL and a signature string, with no logic.
 */
using System;

namespace Application.Dtos
{
    /// <summary>
    /// Payment details printed on an online receipt.
    /// </summary>
    public class OnlinePaymentDetails
    {
        public string PaymentReference { get; set; }
        /// <summary>
        /// A plain flag; nothing here ties it to Amount or the balances.
        /// </summary>
        public bool PaymentCompleted { get; set; }
        public string PayerName { get; set; }
        public string PayerID { get; set; }
        public string PayerAddress { get; set; }
        public string PayerAssessmentNo { get; set; }
        public string PayerTin { get; set; }
        public string LinkedTin { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string PaymentPeriod { get; set; }
        public string ChannelCode { get; set; }
        public string CollectionChannel { get; set; }
        public string CollectionBank { get; set; }
        public string CollectionBranch { get; set; }
        public string ReceiptNo { get; set; }
        public string IcmaReceipt { get; set; }
        /// <summary>
        /// Non-nullable, so an unset date holds DateTime.MinValue.
        /// </summary>
        public DateTime PaymentDate { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Both balances are nullable decimals, so a missing balance is null rather than zero.
        /// </summary>
        public decimal? RevenueBalance { get; set; }
        public decimal? PaymentBalance { get; set; }
        public string ChequeCashier { get; set; }
        public string WelretroBeneficiaryAccountNumber { get; set; }
        public string WelretroBeneficiaryAccountName { get; set; }
        public string WelretroBeneficiaryBank { get; set; }
        public string WelretroBeneficiaryBranch { get; set; }
        public string BarcodeUrl { get; set; }
        public string Signature { get; set; }
    }
}
