/*
 * Maps the Collection.PaymentMethod lookup table for Entity Framework: a code of up to 40
 * characters as the key and a required name of up to 500.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("PaymentMethod", Schema = "Collection")]
    public class PaymentMethod
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [MaxLength(40)]
        public string PaymentMethodCode { get; set; }

        [Required]
        [MaxLength(500)]
        public string PaymentMethodName { get; set; }
    }
}
