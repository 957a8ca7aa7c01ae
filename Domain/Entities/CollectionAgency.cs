/*
 * Maps the Collection.CollectionAgency table: the agency's codes and name, its status flags, and
 * the account its collections are credited to.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// Collecting agency (MDA) that revenues belong to.
    /// </summary>
    [Table("CollectionAgency", Schema = "Collection")]
    public class CollectionAgency
    {
        /// <summary>
        /// This is an identity column, so the database assigns the value on insert, and a new
        /// entity is added with AgencyId left at 0.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public int AgencyId { get; set; }

        [Required]
        [MaxLength(50)]
        public string AgencyCode { get; set; }

        [Required]
        [MaxLength(500)]
        public string AgencyName { get; set; }

        [MaxLength(50)]
        public string ShortName { get; set; }

        /// <summary>
        /// Holds at most 10 characters, the same limit as MerchantCode on
        /// CollectionReportException.
        /// </summary>
        [MaxLength(10)]
        public string MerchantCode { get; set; }

        [Required]
        public bool IsActive { get; set; }

        [Required]
        public bool IsBIR { get; set; }

        [Required]
        public bool IsInternal { get; set; }

        /// <summary>
        /// The four credit account fields are optional, unlike the three required bool flags before
        /// them.
        /// </summary>
        [MaxLength(500)]
        public string CreditAccountName { get; set; }

        [MaxLength(50)]
        public string CreditAccountNumber { get; set; }

        [MaxLength(500)]
        public string CreditBankName { get; set; }

        [MaxLength(500)]
        public string CreditBankBranchName { get; set; }

        [MaxLength(100)]
        public string CreatedBy { get; set; }

        [Required]
        public DateTime CreatedDate { get; set; }
    }
}
