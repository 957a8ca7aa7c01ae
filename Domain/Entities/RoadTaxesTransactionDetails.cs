/*
 * Maps the dbo.RoadTaxesTransactionDetails table for Entity Framework. Each row has a
 * database-generated long key, plus a required transaction reference, product name, product code,
 * amount and creation time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("RoadTaxesTransactionDetails", Schema = "dbo")]
    public class RoadTaxesTransactionDetails
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public long Id { get; set; }
        [MaxLength(100)]
        [Required]
        public string TransactionRefNo { get; set; }
        [MaxLength(100)]
        [Required]
        public string ProductName { get; set; }
        [MaxLength(100)]
        [Required]
        public string ProductCode { get; set; }
        [Required]
        public decimal Amount { get; set; }
        /// <summary>
        /// ProductPaymentRefNumber is the only string here that is optional, and it has no length
        /// cap.
        /// </summary>
        public string ProductPaymentRefNumber { get; set; }
        [Required]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Defaults to false, so a new row counts as not yet downloaded to PDMS until code sets it.
        /// </summary>
        public bool IsDownloadedToPDMS { get; set; }
    }
}
