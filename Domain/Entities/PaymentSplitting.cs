/*
 * Maps a row of Collection.PaymentSplitting recording an amount paid against a payment reference
 * of up to 50 characters, with who approved it and when.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// A request to split a payment across other collection reports.
    /// </summary>
    [Table("PaymentSplitting", Schema = "Collection")]
    public class PaymentSplitting
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long PaymentSplittingId { get; set; }
        [MaxLength(50)]
        public string PaymentRefNumber { get; set; }
        /// <summary>
        /// AmountPaid and ApprovedOn are nullable, while PaymentDate must hold a value.
        /// </summary>
        public decimal? AmountPaid { get; set; }
        public DateTime PaymentDate { get; set; }
        [MaxLength(250)]
        public string ApprovedBy { get; set; }
        public DateTime? ApprovedOn { get; set; }
    }
}
