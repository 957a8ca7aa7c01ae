/*
 * Records one denormalisation of a payment: the payer UTIN and name it held, who removed them and
 * when, and optional request and approval details. The key is the database-generated
 * DenormalisationID, not PaymentRefNumber, so this class itself does not limit a payment to one
 * such row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// There is no [Table] attribute, so the table name and schema come from the context's
    /// conventions, not from this class.
    /// </summary>
    public class CollectionReportDenormalisation
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public long DenormalisationID { get; set; }


        [Required]
        [MaxLength(50)]
        public string PaymentRefNumber { get; set; }


        [Required]
        [MaxLength(100)]
        public string PayerUtin { get; set; }


        [MaxLength(500)]
        public string PayerName { get; set; }

        [Required]
        [MaxLength(500)]
        public string DenormalisedBy { get; set; }


        [Required]
        public DateTime DenormalisedDate { get; set; }


        public int? UserId { get; set; }

        [MaxLength(10)]
        public string PlatformCode { get; set; }


        [MaxLength(500)]
        public string RequestedBy { get; set; }

        public DateTime? RequestedDate { get; set; }

        public string Reason { get; set; }

        [MaxLength(500)]
        public string ApprovedBy { get; set; }

        public DateTime? ApprovedDate { get; set; }


        [MaxLength(10)]
        public string MerchantCode { get; set; }

        public CollectionReportDenormalisation()
        {

        }
    }
}
