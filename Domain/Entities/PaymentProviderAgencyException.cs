/*
 * Maps the Collection.PaymentProviderAgencyException table for Entity Framework, keyed by the pair
 * of agency code and secret key, with an active flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("PaymentProviderAgencyException", Schema = "Collection")]
    public class PaymentProviderAgencyException
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public long PaymentProviderAgencyExceptionId { get; set; }

        /// <summary>
        /// Column Order 1 and 2 fix the order of the two parts of the composite key, so one agency
        /// may have several rows as long as each pair differs.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [MaxLength(50)]
        public string AgencyCode { get; set; }

        [Key]
        [Column(Order = 2)]
        [Required]
        [MaxLength(50)]
        public string SecretKey { get; set; }

        [Required]
        public bool IsActive { get; set; }
    }
}
