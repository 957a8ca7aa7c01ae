/*
 * Flat, logic-free mirror of one revenue-database collection row. Every field is a string or a
 * nullable value type, so any column may be absent. The row mixes display names with codes for
 * revenue, agency, bank, branch, cheque bank and town. It also holds status strings for several
 * downloads and uploads, approval and usage audit fields, and three long ids.
 */
using System;

namespace Application.Dtos
{
    /// <summary>
    /// A payment before it is stored as a TblCollectionReport row of the revenue database.
    /// </summary>
    public class TblCollectionReportDto
    {
        /// <summary>
        /// Provider, Channel and PaymentMethod sit beside ProviderCode, ChannelCode and
        /// PaymentMethodCode further down; both sets are free text and are not kept in step here.
        /// </summary>
        public string Provider { get; set; }
        public string Channel { get; set; }
        public string PaymentRefNumber { get; set; }
        public string DepositSlipNumber { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string PayerID { get; set; }
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public string TelephoneNumber { get; set; }
        /// <summary>
        /// Nullable decimal: arithmetic with a null amount yields null, not zero, so for example
        /// null plus 5 gives null.
        /// </summary>
        public decimal? Amount { get; set; }
        public string PaymentMethod { get; set; }
        public string ChequeNumber { get; set; }
        public DateTime? ChequeValueDate { get; set; }
        public string ChequeBankCodeListID { get; set; }
        public string ChequeBankCodeName { get; set; }
        public string ChequeStatus { get; set; }
        public DateTime? DateChequeReturned { get; set; }
        public string TownListID { get; set; }
        public string TownName { get; set; }
        public string ReceiptNo { get; set; }
        public DateTime? ReceiptDate { get; set; }
        public string PostedBy { get; set; }
        public string Status { get; set; }
        public string StationCode { get; set; }
        public DateTime? EReceiptsDate { get; set; }
        public string EReceipts { get; set; }
        public string ICMAeReceipts { get; set; }
        /// <summary>
        /// Text form of the amount; nothing here derives it from Amount, so the two can disagree.
        /// </summary>
        public string AmountWords { get; set; }
        public string ReceiptDownloadStatus { get; set; }
        public string GeneratedBy { get; set; }
        public string PrintedBy { get; set; }
        public DateTime? PrintedDate { get; set; }
        public string ControlNumber { get; set; }
        public string CentralDownload { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateUpdated { get; set; }
        public int? ApplicationID { get; set; }
        public string AssessmentNumber { get; set; }
        public DateTime? DateNormalised { get; set; }
        public string NormalisedBy { get; set; }
        public string RoadTaxTransferStatus { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string BankCode { get; set; }
        public string BankName { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string UpdateMessage { get; set; }
        public string ReversalID { get; set; }
        /// <summary>
        /// isBulk and isBreakDown are strings, not booleans, so no true/false form is enforced.
        /// </summary>
        public string isBulk { get; set; }
        public string isBreakDown { get; set; }
        public string MappingConditionDescription { get; set; }
        public string ConsultantsDownloadStatus { get; set; }
        /// <summary>
        /// Approval is a string, filled separately from DateApproved and ApprovedBy.
        /// </summary>
        public string Approval { get; set; }
        public DateTime? DateApproved { get; set; }
        public string ApprovedBy { get; set; }
        public DateTime? DateUsed { get; set; }
        public string UsedBy { get; set; }
        public string UploadStatus { get; set; }
        public string HomeOwnersStatus { get; set; }
        /// <summary>
        /// Unlike the string status fields, this is a nullable bool with three states: true, false
        /// and null.
        /// </summary>
        public bool? OGVASUploadStatus { get; set; }
        public string Memo { get; set; }
        public string TaxSmartDownloadStatus { get; set; }
        public string CMUDownloadStatus { get; set; }
        public string DebitTranID { get; set; }
        public string CurrencyCode { get; set; }
        public string MerchantCode { get; set; }
        public string ProviderCode { get; set; }
        public string ChannelCode { get; set; }
        public string PaymentMethodCode { get; set; }
        public string PaymentValueStatusCode { get; set; }
        public string ValueStatus { get; set; }
        /// <summary>
        /// These ids are nullable longs alongside the code and name fields; nothing here checks
        /// that they match.
        /// </summary>
        public long? RevenueId { get; set; }
        public long? AgencyId { get; set; }
        public long? BranchId { get; set; }
    }
}
