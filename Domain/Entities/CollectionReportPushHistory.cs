/*
 * Stores the same merchant, platform and payment reference as CollectionReportPush, together with
 * a creation time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("CollectionReportPushHistory", Schema = "Collection")]
    public class CollectionReportPushHistory
    {
        /// <summary>
        /// This identity key replaces the composite key of CollectionReportPush, so the same triple
        /// can be inserted any number of times, with one row per insert.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public long CollectionReportPushHistoryId { get; set; }



        [Required]
        [MaxLength(10)]
        public string MerchantCode { get; set; }

        [Required]
        [MaxLength(10)]
        public string PlatformCode { get; set; }

        [Required]
        [MaxLength(50)]
        public string PaymentRefNumber { get; set; }

        [Required]
        public DateTime CreatedDate { get; set; }
    }
}
