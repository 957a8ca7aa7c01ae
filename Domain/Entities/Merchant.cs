/*
 * Maps the Collection.Merchant table for Entity Framework. Rows are keyed by a merchant code of up
 * to 10 characters, with a required name, creator, creation date and active flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("Merchant", Schema = "Collection")]
    public class Merchant
    {
        /// <summary>
        /// MerchantId is filled by the database but is not the key, so lookups by key go through
        /// MerchantCode.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public int MerchantId { get; set; }

        [Key]
        [Required]
        [MaxLength(10)]
        public string MerchantCode { get; set; }

        [Required]
        [MaxLength(500)]
        public string MerchantName { get; set; }

        /// <summary>
        /// MaxLength with no number maps to the largest length the provider allows, so the logo
        /// text has no cap.
        /// </summary>
        [MaxLength]
        public string MerchantLogo { get; set; }

        [MaxLength(500)]
        public string PhoneNumber { get; set; }

        [MaxLength(500)]
        public string EmailAddress { get; set; }

        [Required]
        [MaxLength(100)]
        public string CreatedBy { get; set; }

        [Required]
        public DateTime CreatedDate { get; set; }

        [Required]
        public bool IsActive { get; set; }
    }
}
