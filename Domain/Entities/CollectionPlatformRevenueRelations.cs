/*
 * Maps which revenues a merchant may collect on a given platform, keyed by merchant code, platform
 * code and revenue id together, with an active flag and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("CollectionPlatformRevenueRelations", Schema = "Collection")]
    public class CollectionPlatformRevenueRelations
    {

        [Key]
        [Required]
        [MaxLength(10)]
        [Column(Order = 1)]
        public string MerchantCode { get; set; }

        [Key]
        [Required]
        [MaxLength(10)]
        [Column(Order = 2)]
        public string PlatformCode { get; set; }

        [Key]
        [Required]
        [Column(Order = 3)]
        public long RevenueId { get; set; }
        [Required]
        public bool IsActive { get; set; }
        [Required]
        [MaxLength(100)]
        public string CreatedBy { get; set; }
        [Required]
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Navigations to the merchant-platform pairing and to the revenue; the merchant and
        /// platform codes here match those on CollectionMerchantPlatform.
        /// </summary>
        public virtual CollectionMerchantPlatform CollectionMerchantPlatform { get; set; }
        public virtual CollectionRevenue CollectionRevenue { get; set; }
    }
}
