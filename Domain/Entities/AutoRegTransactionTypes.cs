/*
 * Maps transaction types per provider, keyed by ProviderCode and TransactionTypeCode together, so
 * the same type code can appear under different providers.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("AutoRegTransactionTypes", Schema = "Collection")]
    public class AutoRegTransactionTypes
    {
        [Key]
        [Required]
        [MaxLength(5)]
        [Column(Order = 1)]
        public string ProviderCode { get; set; }
        [Key]
        [Required]
        [MaxLength(40)]
        [Column(Order = 2)]
        public string TransactionTypeCode { get; set; }
        [Required]
        [MaxLength(100)]
        public string TransactionTypeName { get; set; }
    }
}
