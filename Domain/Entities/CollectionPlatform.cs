/*
 * Maps a collection platform keyed by its code, holding its name, provider, type, service endpoint
 * and access details. It also collects the assessment normalizations, merchant links, denormalised
 * report rows and reversed collections that point to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("CollectionPlatform", Schema = "Collection")]
    public class CollectionPlatform
    {
        /// <summary>
        /// Sets each of the four child collections to an empty set, so navigation code can add to
        /// them before the platform is saved.
        /// </summary>
        public CollectionPlatform()
        {
            AssessmentNormalizations = new HashSet<AssessmentNormalization>();
            CollectionMerchantPlatforms = new HashSet<CollectionMerchantPlatform>();
            CollectionReportDenormalisations = new HashSet<CollectionReportDenormalisation>();
            ReversedCollections = new HashSet<ReversedCollection>();
        }

        [Key]
        [Required]
        [MaxLength(10)]
        public string PlatformCode { get; set; }
        [Required]
        [MaxLength(500)]
        public string PlatformName { get; set; }
        [Required]
        public bool IsActive { get; set; }
        [Required]
        [MaxLength(500)]
        public string CreatedBy { get; set; }
        [Required]
        public DateTime CreatedDate { get; set; }
        [Required]
        [MaxLength(500)]
        public string ProviderName { get; set; }

        /// <summary>
        /// Optional, and holds only the id; no navigation property for a platform type is declared
        /// here.
        /// </summary>
        public int? PlatformTypeId { get; set; }

        [MaxLength(500)]
        public string ServiceUrl { get; set; }

        /// <summary>
        /// Nullable, so a platform can be stored without a start date.
        /// </summary>
        public DateTime? StartDate { get; set; }

        [MaxLength(100)]
        public string Username { get; set; }

        [MaxLength(500)]
        public string Password { get; set; }

        [MaxLength(40)]
        public string IpAddress { get; set; }


        public virtual ICollection<AssessmentNormalization> AssessmentNormalizations { get; set; }
        public virtual ICollection<CollectionMerchantPlatform> CollectionMerchantPlatforms { get; set; }
        public virtual ICollection<CollectionReportDenormalisation> CollectionReportDenormalisations { get; set; }
        public virtual ICollection<ReversedCollection> ReversedCollections { get; set; }
    }
}
