/*
 * Maps the Collection.PaymentValueStatus lookup table for Entity Framework: a code key and a name,
 * neither with a declared length limit.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("PaymentValueStatus", Schema = "Collection")]
    public class PaymentValueStatus
    {
        [Key]
        public string PaymentValueStatusCode { get; set; }
        public string PaymentValueStatusName { get; set; }
    }
}
