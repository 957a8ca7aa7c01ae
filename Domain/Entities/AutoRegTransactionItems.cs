/*
 * Maps the items a provider defines for auto-registration transactions, each with a name, a data
 * type and a flag saying whether it is required.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("AutoRegTransactionItems", Schema = "Collection")]
    public class AutoRegTransactionItems
    {

        /// <summary>
        /// Required but not part of the key. Rows are identified by ProviderCode and
        /// TransactionItemCode together, in column order 1 and 2.
        /// </summary>
        [Required]
        public long TransactionItemId { get; set; }
        [Key]
        [Required]
        [MaxLength(5)]
        [Column(Order = 1)]
        public string ProviderCode { get; set; }
        [Key]
        [Required]
        [MaxLength(10)]
        [Column(Order = 2)]
        public string TransactionItemCode { get; set; }
        [Required]
        [MaxLength(100)]
        public string TransactionItemName { get; set; }
        [Required]
        public bool IsTransactionItemRequired { get; set; }
        [MaxLength(100)]
        public string TransactionItemDataType { get; set; }
    }
}
