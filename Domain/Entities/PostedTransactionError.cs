/*
 * Maps the Collection.PostedTransactionError table for Entity Framework. Each row records an
 * exception message with an optional posting flag, date and merchant code, and links to a
 * collection of CollectionReportException rows.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;

namespace Domain.Entities
{
    [Table("PostedTransactionError", Schema = "Collection")]
    public class PostedTransactionError
    {
        /// <summary>
        /// The constructor starts the collection empty so that code can add items to a new error
        /// without a null check.
        /// </summary>
        public PostedTransactionError()
        {
            CollectionReportExceptions = new HashSet<CollectionReportException>();
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public long ErrorID { get; set; }
        public string ExceptionMessage { get; set; }
        public bool? PostDetails { get; set; }
        public DateTime? PostedDate { get; set; }
        public string MerchantCode { get; set; }

        /// <summary>
        /// Making this virtual lets Entity Framework substitute a proxy that loads the related rows
        /// on first access when lazy loading is enabled.
        /// </summary>
        public virtual ICollection<CollectionReportException> CollectionReportExceptions { get; set; }
    }
}
