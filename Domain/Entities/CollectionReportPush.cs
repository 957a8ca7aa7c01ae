/*
 * Links a payment reference to a merchant and a platform, together with the time the row was
 * created.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("CollectionReportPush", Schema = "Collection")]
    public class CollectionReportPush
    {
        /// <summary>
        /// The three [Key] properties form one composite key, ordered by Column(Order) as
        /// MerchantCode, PlatformCode, PaymentRefNumber, so inserting the same triple twice is
        /// rejected.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [MaxLength(10)]
        [Required]
        public string MerchantCode { get; set; }

        [Key]
        [Column(Order = 2)]
        [MaxLength(10)]
        [Required]
        public string PlatformCode { get; set; }

        [Key]
        [Column(Order = 3)]
        [MaxLength(50)]
        [Required]
        public string PaymentRefNumber { get; set; }

        [Required]
        public DateTime CreatedDate { get; set; }
    }
}
