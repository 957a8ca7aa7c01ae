/*
 * Holds one normalisation per payment. The row is keyed by PaymentRefNumber, the same key
 * CollectionReport uses, so a payment has at most one. It stores the payer UTIN, the payer name,
 * the final UTIN and who normalised the payment.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("CollectionReportNormalisation", Schema = "Collection")]
    public class CollectionReportNormalisation
    {
        [Key]
        [MaxLength(50)]
        public string PaymentRefNumber { get; set; }


        [MaxLength(100)]
        public string PayerUtin { get; set; }


        [MaxLength(500)]
        public string PayerName { get; set; }


        [MaxLength(500)]
        public string NormalisedBy { get; set; }

        /// <summary>
        /// This date is non-nullable, so an unset value is saved as DateTime.MinValue.
        /// </summary>
        public DateTime NormalisedDate { get; set; }


        [MaxLength(10)]
        public string PlatformCode { get; set; }

        public int? UserId { get; set; }

        [MaxLength(40)]
        public string FinalUTIN { get; set; }
    }
}
