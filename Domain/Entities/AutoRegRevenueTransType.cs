/*
 * Maps a Collection-schema row that links a provider and transaction type code to a revenue code
 * and an agency code, under an identity key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("AutoRegRevenueTransType", Schema = "Collection")]
    public class AutoRegRevenueTransType
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TransactionRevenueId { get; set; }

        /// <summary>
        /// Limited to five characters, the same limit ProviderCode has in the other AutoReg tables.
        /// </summary>
        [MaxLength(5)]
        public string ProviderCode { get; set; }

        [MaxLength(40)]
        public string TransactionTypeCode { get; set; }

        [MaxLength(40)]
        public string RevenueCode { get; set; }

        [MaxLength(40)]
        public string AgencyCode { get; set; }
    }
}
