/*
 * Maps a collection channel keyed by its code, with a name, an optional active flag, and the
 * report exceptions and reversed collections recorded against it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("CollectionChannel", Schema = "Collection")]
    public class CollectionChannel
    {
        /// <summary>
        /// Starts both collections empty, so callers can add to them on a new channel without null
        /// checks.
        /// </summary>
        public CollectionChannel()
        {
            CollectionReportExceptions = new HashSet<CollectionReportException>();
            ReversedCollections = new HashSet<ReversedCollection>();
        }


        [Key]
        [Required]
        [MaxLength(50)]
        public string ChannelCode { get; set; }

        [Required]
        [MaxLength]
        public string ChannelName { get; set; }

        public bool? IsActive { get; set; }

        public virtual ICollection<CollectionReportException> CollectionReportExceptions { get; set; }
        public virtual ICollection<ReversedCollection> ReversedCollections { get; set; }
    }
}
