/*
 * Maps a Collection-schema row that records a payer's payment by reference number: the original
 * amount, the amount used and a balance, tied to a collection platform and a collection report.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("AssessmentNormalization", Schema = "Collection")]
    public class AssessmentNormalization
    {

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public long AssNormalizationID { get; set; }
        [MaxLength(40)]
        public string PayerUtin { get; set; }
        [MaxLength(50)]
        public string PaymentRefNumber { get; set; }
        public decimal? OriginalAmount { get; set; }
        public decimal? AmountUsed { get; set; }
        /// <summary>
        /// The database computes this value. The ORM reads it back after saves and never sends it,
        /// so setting it in code does not change the stored row.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public decimal? Balance { get; set; }
        [MaxLength(10)]
        public string PlatformCode { get; set; }
        [MaxLength]
        public string CreatedBy { get; set; }

        public DateTime? DateCreated { get; set; }

        public virtual CollectionReport CollectionReport { get; set; }
        public virtual CollectionPlatform CollectionPlatform { get; set; }

    }
}
