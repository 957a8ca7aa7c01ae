/*
 * Maps one payment collection record onto a table in the dbo schema using data-annotation
 * attributes, with a database-generated long key. Each property is one column. Text columns are
 * either unbounded or capped at a stated length. Dates, amounts and flags are nullable, so a row
 * may leave them empty. The record holds payer, cheque, receipt, approval and download-status
 * data, plus revenue, agency, bank and branch codes and names.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// The explicit table name and schema replace the name that would be derived from the class, so
    /// renaming the class leaves the mapping unchanged.
    /// </summary>
    [Table("tblCollectionReport_Valmefen", Schema = "dbo")]
    public class TblCollectionReport
    {
        /// <summary>
        /// PaymentId is the primary key and the database assigns it on insert. The class does not
        /// derive from BaseEntity, so its key is this long rather than an int Id.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long PaymentId { get; set; }

        /// <summary>
        /// A bare MaxLength means the largest length the provider allows, such as nvarchar(max) on
        /// SQL Server. This holds for every bare MaxLength in this class.
        /// </summary>
        [MaxLength]
        public string Provider { get; set; }

        [MaxLength]
        public string Channel { get; set; }

        /// <summary>
        /// Capped at 50 characters, so longer reference numbers do not fit the column.
        /// </summary>
        [MaxLength(50)]
        public string PaymentRefNumber { get; set; }

        [MaxLength]
        public string DepositSlipNumber { get; set; }
        /// <summary>
        /// Nullable&lt;DateTime&gt; is the same as DateTime?, so a row may have no payment date.
        /// </summary>
        public Nullable<DateTime> PaymentDate { get; set; }

        [MaxLength(300)]
        public string PayerID { get; set; }

        [MaxLength]
        public string PayerName { get; set; }

        [MaxLength]
        public string PayerAddress { get; set; }

        [MaxLength]
        public string TelephoneNumber { get; set; }
        /// <summary>
        /// There is no precision attribute here, so the decimal column's scale is not set by this
        /// class.
        /// </summary>
        public Nullable<decimal> Amount { get; set; }

        [MaxLength]
        public string PaymentMethod { get; set; }

        [MaxLength]
        public string ChequeNumber { get; set; }
        public Nullable<DateTime> ChequeValueDate { get; set; }

        [MaxLength]
        public string ChequeBankCodeListID { get; set; }

        [MaxLength]
        public string ChequeBankCodeName { get; set; }

        [MaxLength]
        public string ChequeStatus { get; set; }
        public Nullable<DateTime> DateChequeReturned { get; set; }

        [MaxLength]
        public string TownListID { get; set; }

        [MaxLength]
        public string TownName { get; set; }

        [MaxLength]
        public string ReceiptNo { get; set; }
        public Nullable<DateTime> ReceiptDate { get; set; }

        [MaxLength]
        public string PostedBy { get; set; }

        [MaxLength]
        public string Status { get; set; }

        [MaxLength]
        public string StationCode { get; set; }
        public Nullable<DateTime> EReceiptsDate { get; set; }

        [MaxLength]
        public string EReceipts { get; set; }

        /// <summary>
        /// Capped at 50 characters, while EReceipts above is unbounded.
        /// </summary>
        [MaxLength(50)]
        public string ICMAeReceipts { get; set; }

        [MaxLength]
        public string AmountWords { get; set; }

        [MaxLength]
        public string ReceiptDownloadStatus { get; set; }

        [MaxLength]
        public string GeneratedBy { get; set; }

        [MaxLength]
        public string PrintedBy { get; set; }
        public Nullable<DateTime> PrintedDate { get; set; }

        [MaxLength]
        public string ControlNumber { get; set; }

        [MaxLength]
        public string CentralDownload { get; set; }
        /// <summary>
        /// These timestamps are plain nullable columns; this class does not use the audit fields of
        /// AuditableEntity.
        /// </summary>
        public Nullable<DateTime> DateCreated { get; set; }
        public Nullable<DateTime> DateUpdated { get; set; }
        public Nullable<int> ApplicationID { get; set; }

        [MaxLength]
        public string AssessmentNumber { get; set; }
        public Nullable<DateTime> DateNormalised { get; set; }

        [MaxLength(50)]
        public string NormalisedBy { get; set; }

        [MaxLength(50)]
        public string RoadTaxTransferStatus { get; set; }

        [MaxLength(300)]
        public string RevenueCode { get; set; }

        [MaxLength]
        public string RevenueName { get; set; }

        [MaxLength(300)]
        public string AgencyCode { get; set; }

        [MaxLength]
        public string AgencyName { get; set; }

        [MaxLength(300)]
        public string BankCode { get; set; }

        [MaxLength]
        public string BankName { get; set; }

        [MaxLength(300)]
        public string BranchCode { get; set; }

        [MaxLength]
        public string BranchName { get; set; }

        [MaxLength]
        public string UpdateMessage { get; set; }

        [MaxLength]
        public string ReversalID { get; set; }

        /// <summary>
        /// IsBulk and IsBreakDown are stored as text of up to 50 characters rather than bool, so
        /// callers must compare string values.
        /// </summary>
        [MaxLength(50)]
        public string IsBulk { get; set; }

        [MaxLength(50)]
        public string IsBreakDown { get; set; }

        [MaxLength]
        public string MappingConditionDescription { get; set; }

        [MaxLength(50)]
        public string ConsultantsDownloadStatus { get; set; }

        [MaxLength]
        public string Approval { get; set; }
        public Nullable<DateTime> DateApproved { get; set; }

        [MaxLength]
        public string ApprovedBy { get; set; }
        public Nullable<DateTime> DateUsed { get; set; }

        [MaxLength]
        public string UsedBy { get; set; }

        [MaxLength]
        public string UploadStatus { get; set; }

        [MaxLength(50)]
        public string HomeOwnersStatus { get; set; }
        /// <summary>
        /// A nullable bool, unlike the string download statuses, giving three states: true, false
        /// or not set.
        /// </summary>
        public bool? OGVASUploadStatus { get; set; }

        [MaxLength]
        public string Memo { get; set; }

        [MaxLength]
        public string TaxSmartDownloadStatus { get; set; }

        [MaxLength(50)]
        public string CMUDownloadStatus { get; set; }

        [MaxLength(100)]
        public string DebitTranID { get; set; }

        /// <summary>
        /// At most 5 characters.
        /// </summary>
        [MaxLength(5)]
        public string CurrencyCode { get; set; }

        /// <summary>
        /// At most 10 characters.
        /// </summary>
        [MaxLength(10)]
        public string MerchantCode { get; set; }
        public bool? IsMigrated { get; set; }

        /// <summary>
        /// This code column and the three that follow are each capped at 20 characters, unlike the
        /// unbounded descriptive columns.
        /// </summary>
        [MaxLength(20)]
        public string ProviderCode { get; set; }

        [MaxLength(20)]
        public string ChannelCode { get; set; }

        [MaxLength(20)]
        public string PaymentMethodCode { get; set; }

        [MaxLength(20)]
        public string PaymentValueStatusCode { get; set; }

        [MaxLength(20)]
        public string ValueStatus { get; set; }
        /// <summary>
        /// RevenueId, AgencyId and BranchId are nullable long columns with no navigation or
        /// foreign-key attributes. They sit beside the code and name strings for the same entities.
        /// </summary>
        public long? RevenueId { get; set; }
        public long? AgencyId { get; set; }
        public long? BranchId { get; set; }
    }
}
