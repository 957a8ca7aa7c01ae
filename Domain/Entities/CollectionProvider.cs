/*
 * Maps a collection provider keyed by its code, with flags and amounts that set transaction
 * restrictions, plus the report exceptions and reversed collections recorded against it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("CollectionProvider", Schema = "Collection")]
    public class CollectionProvider
    {
        /// <summary>
        /// Starts both child collections empty, so additions need no null check.
        /// </summary>
        public CollectionProvider()
        {
            CollectionReportExceptions = new HashSet<CollectionReportException>();
            ReversedCollections = new HashSet<ReversedCollection>();
        }


        [Key]
        [Required]
        [MaxLength(50)]
        public string ColProviderCode { get; set; }

        [Required]
        [MaxLength]
        public string ProviderName { get; set; }

        public bool? IsActive { get; set; }

        /// <summary>
        /// These flags and amounts are not nullable, so a new instance holds false and zero until
        /// they are set.
        /// </summary>
        public bool RestrictionRequired { get; set; }

        public bool RevenueRestrictionRequired { get; set; }

        public bool IndividualRestriction { get; set; }

        public decimal IndividualMonthlyRestrictionAmount { get; set; }

        public decimal GlobalRestrictionAmount { get; set; }

        public decimal OneTimeTransactionLimitAmount { get; set; }

        public bool PayerIdAssessmentValidationRequired { get; set; }

        public virtual ICollection<CollectionReportException> CollectionReportExceptions { get; set; }
        public virtual ICollection<ReversedCollection> ReversedCollections { get; set; }
    }
}
