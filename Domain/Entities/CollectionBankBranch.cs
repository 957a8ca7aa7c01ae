/*
 * Maps bank branches in the Collection schema, each with an identity key, bank and branch codes, a
 * name, audit fields and an active flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("CollectionBankBranch", Schema = "Collection")]
    public class CollectionBankBranch
    {

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public int BranchId { get; set; }



        [Required]
        [MaxLength(50)]
        public string BankCode { get; set; }

        [Required]
        [MaxLength(50)]
        public string BranchCode { get; set; }

        [Required]
        [MaxLength(500)]
        public string BranchName { get; set; }

        [Required]
        [MaxLength(100)]
        public string CreatedBy { get; set; }

        [Required]
        public DateTime CreatedDate { get; set; }

        [Required]
        public bool IsActive { get; set; }

        /// <summary>
        /// Nullable, unlike IsActive, so a branch can be stored with no internal status set.
        /// </summary>
        public bool? IsInternal { get; set; }
    }
}
