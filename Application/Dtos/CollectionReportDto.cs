/*
 * Flat record of one collection payment for reporting. It holds payment, payer, revenue, agency,
 * bank, branch, channel, receipt and platform details. Most dates and amounts are nullable, so a
 * missing value stays null instead of defaulting to zero or the minimum date. PayerId is read-only
 * and mirrors PayerUtin.
 */
using System;

namespace Application.Dtos
{
    public class CollectionReportDto
    {
        public string PaymentRefNumber { get; set; }

        public DateTime? PaymentDate { get; set; }

        public decimal? Amount { get; set; }

        public string PayerAddress { get; set; }

        public string RevenueName { get; set; }

        public string RevenueCode { get; set; }

        public string AgencyName { get; set; }

        public int? AgencyId { get; set; }

        public string AgencyCode { get; set; }

        public string BankName { get; set; }

        public string ChannelCode { get; set; }

        public string ReceiptNo { get; set; }

        public string PayerName { get; set; }

        public string PayerUtin { get; set; }

        /// <summary>
        /// Has no storage of its own; it returns PayerUtin, so setting PayerUtin changes PayerId
        /// too.
        /// </summary>
        public string PayerId
        {
            get
            {
                return PayerUtin;
            }

        }
        public string BranchName { get; set; }

        public string PaymentMethodName { get; set; }

        public string PostedBy { get; set; }

        public decimal? AmountUsed { get; set; }
        /// <summary>
        /// A preformatted date string, set separately and not derived from PaymentDate.
        /// </summary>
        public string PaymentDateFormatted { get; set; }

        public string TelephoneNumber { get; set; }

        public string DepositSlipNumber { get; set; }
        public string CollectionReportId { get; set; }
        public string MerchantCode { get; set; }
        public string ColProviderCode { get; set; }
        public string BankCode { get; set; }
        public string BranchCode { get; set; }
        public string AssessmentNo { get; set; }
        public string ControlNumber { get; set; }
        public string CurrencyCode { get; set; }
        public string IcmaReceipt { get; set; }
        public DateTime? IcmaReceiptDate { get; set; }
        public string PaymentPeriod { get; set; }
        public string PayerIdentificationId { get; set; }
        public string ChequeNumber { get; set; }
        public string PaymentMethodCode { get; set; }
        public string PaymentValueStatusCode { get; set; }
        public string PlatformCode { get; set; }
        public DateTime? ReceiptDate { get; set; }
        public string TransactionReference { get; set; }
        /// <summary>
        /// Flags whether this record has been pushed to the platform owner.
        /// </summary>
        public bool IsPushedToPlatformOwner { get; set; }
        public string Status { get; set; }


    }
}
