/*
 * Joins a merchant to a collection platform, with an active flag, audit fields and a hash salt. It
 * also gathers the revenue relations, report pushes and push history tied to that pairing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// Has no [Table] attribute, so its table name and schema come from mapping configuration or
    /// conventions rather than from this class.
    /// </summary>
    public class CollectionMerchantPlatform
    {
        /// <summary>
        /// Starts the three collections empty, so a new instance can take children before it is
        /// saved.
        /// </summary>
        public CollectionMerchantPlatform()
        {
            CollectionPlatformRevenueRelations = new HashSet<CollectionPlatformRevenueRelations>();
            CollectionReportPushes = new HashSet<CollectionReportPush>();
            CollectionReportPushHistories = new HashSet<CollectionReportPushHistory>();
        }



        /// <summary>
        /// Carries a column order but no [Key]; only PlatformCode is marked as the key.
        /// </summary>
        [Required]
        [MaxLength(10)]
        [Column(Order = 1)]
        public string MerchantCode { get; set; }

        [Key]
        [Required]
        [MaxLength(10)]
        [Column(Order = 2)]
        public string PlatformCode { get; set; }


        [Required]
        public bool IsActive { get; set; }

        [Required]
        [MaxLength(100)]
        public string CreatedBy { get; set; }

        [Required]
        public DateTime CreatedDate { get; set; }

        [MaxLength(500)]
        public string HashSalt { get; set; }

        public virtual Merchant Merchant { get; set; }
        public virtual CollectionPlatform CollectionPlatform { get; set; }
        public virtual ICollection<CollectionPlatformRevenueRelations> CollectionPlatformRevenueRelations { get; set; }

        public virtual ICollection<CollectionReportPush> CollectionReportPushes { get; set; }
        public virtual ICollection<CollectionReportPushHistory> CollectionReportPushHistories { get; set; }
    }
}
