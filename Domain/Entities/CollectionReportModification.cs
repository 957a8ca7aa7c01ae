/*
 * Maps one row of Collection.CollectionReportModification, a payment record with many of the same
 * columns as CollectionReport. Its key is the database-generated PaymentId, and PaymentRefNumber
 * is optional. This class therefore allows several rows per reference, and rows with no reference
 * at all.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("CollectionReportModification", Schema = "Collection")]
    public class CollectionReportModification
    {
        /// <summary>
        /// Both [Key] and Identity apply to PaymentId across the blank line. In CollectionReport,
        /// by contrast, PaymentId is generated but is not the key.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]

        [Required]
        public long PaymentId { get; set; }

        [Required]
        [MaxLength(10)]
        public string MerchantCode { get; set; }

        [Required]
        [MaxLength(50)]
        public string ColProviderCode { get; set; }


        [Required]
        [MaxLength(50)]
        public string ChannelCode { get; set; }


        [MaxLength(50)]
        public string PaymentRefNumber { get; set; }


        [Required]
        public DateTime PaymentDate { get; set; }


        [Required]
        public decimal Amount { get; set; }


        [MaxLength]
        public string PayerName { get; set; }


        /// <summary>
        /// Several limits here are tighter than CollectionReport's. PayerID is capped at 100 here
        /// but has no fixed cap there, and DepositSlipNumber below is capped at 50 here against 150
        /// there. A value that fits a CollectionReport row may therefore be too long here.
        /// </summary>
        [MaxLength(100)]
        public string PayerID { get; set; }


        [MaxLength]
        public string PayerAddress { get; set; }

        [MaxLength(50)]
        public string DepositSlipNumber { get; set; }


        [MaxLength]
        public string TelephoneNumber { get; set; }


        [MaxLength(40)]
        public string PaymentMethodCode { get; set; }


        [MaxLength(40)]
        public string PaymentValueStatusCode { get; set; }

        [MaxLength(40)]
        public string ValueStatus { get; set; }

        public DateTime? ValueDate { get; set; }

        [MaxLength(100)]
        public string ReceiptNo { get; set; }

        [MaxLength(100)]
        public string IcmaReceipt { get; set; }

        public DateTime? IcmaReceiptDate { get; set; }


        [Required]
        public long RevenueId { get; set; }

        [Required]
        [MaxLength(50)]
        public string RevenueCode { get; set; }

        /// <summary>
        /// RevenueName, AgencyName, BankName and BranchName are capped at 500 here but are
        /// unbounded in CollectionReport.
        /// </summary>
        [Required]
        [MaxLength(500)]
        public string RevenueName { get; set; }


        [Required]
        public int AgencyId { get; set; }

        [Required]
        [MaxLength(50)]
        public string AgencyCode { get; set; }

        [Required]
        [MaxLength(500)]
        public string AgencyName { get; set; }

        [MaxLength(50)]
        public string BankCode { get; set; }

        [MaxLength(500)]
        public string BankName { get; set; }

        public int? BranchId { get; set; }

        [MaxLength(50)]
        public string BranchCode { get; set; }


        [MaxLength(500)]
        public string BranchName { get; set; }

        [MaxLength(50)]
        public string ChequeNumber { get; set; }

        [MaxLength(50)]
        public string ChequeBankCode { get; set; }


        [MaxLength(500)]
        public string ChequeBankName { get; set; }


        [MaxLength]
        public string PostedBy { get; set; }


        /// <summary>
        /// If left unset, this Required DateTime holds DateTime.MinValue, which the attribute does
        /// not reject.
        /// </summary>
        [Required]
        public DateTime CreatedDate { get; set; }


        [Required]
        public bool IsReversed { get; set; }

        public DateTime? ReversedDate { get; set; }

        [MaxLength(50)]
        public string TransactionReference { get; set; }


    }
}
