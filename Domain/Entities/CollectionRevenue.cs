/*
 * Maps the Collection.CollectionRevenue table, with one revenue head per row tied to its agency by
 * AgencyId, along with the flags that say which validation its payments need.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// Revenue head of an agency, with the validation rules that apply to its payments.
    /// </summary>
    [Table("CollectionRevenue", Schema = "Collection")]
    public class CollectionRevenue
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public long RevenueId { get; set; }

        [Required]
        [MaxLength(50)]
        public string RevenueCode { get; set; }

        [Required]
        [MaxLength(500)]
        public string RevenueName { get; set; }

        /// <summary>
        /// An int, matching CollectionAgency.AgencyId.
        /// </summary>
        [Required]
        public int AgencyId { get; set; }

        [Required]
        public bool IsActive { get; set; }

        [Required]
        public bool IsBIR { get; set; }

        [Required]
        public bool IsInternal { get; set; }

        [Required]
        public bool IsForPaymentCode { get; set; }

        /// <summary>
        /// These three flags are separate columns, so more than one can be true at once.
        /// </summary>
        [Required]
        public bool BillValidationRequired { get; set; }

        [Required]
        public bool PayerValidationRequired { get; set; }

        [Required]
        public bool ValidationIsOptional { get; set; }

        /// <summary>
        /// Nullable, unlike the flags, so a revenue may carry no amount at all.
        /// </summary>
        public decimal? MinimunAmount { get; set; }

        [MaxLength(100)]
        public string CreatedBy { get; set; }

        [Required]
        public DateTime CreatedDate { get; set; }
    }
}
