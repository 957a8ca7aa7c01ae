/*
 * Maps the Collection.PaymentOnlineRevenueException table for Entity Framework: one row per
 * revenue code, keyed by that code, with an active flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("PaymentOnlineRevenueException", Schema = "Collection")]
    public class PaymentOnlineRevenueException
    {
        /// <summary>
        /// The identity id is generated but is not the key, so a given revenue code can be stored
        /// only once.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long PaymentOnlineRevenueExceptionId { get; set; }
        
        [Key]
        [Required]
        [MaxLength(50)]
        public string RevenueCode { get; set; }

        [Required]
        public bool IsActive { get; set; }
    }
}
