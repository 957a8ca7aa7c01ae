/*
 * Logs one restriction check for a payment: payer, amount, revenue and provider codes, whether the
 * check succeeded and whether the payment was restricted.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("CollectionRestrictionValidationLog", Schema = "Collection")]
    public class CollectionRestrictionValidationLog
    {
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// The strings in this class carry no [MaxLength], so their column size is left to the
        /// provider's default.
        /// </summary>
        public string PayerId { get; set; }

        [Required]
        public decimal Amount { get; set; }

        [Required]
        public string RevenueCode { get; set; }

        public string PaymentRefNumber { get; set; }

        [Required]
        public string ColProviderCode { get; set; }

        public string PaymentCode { get; set; }





        public bool Success { get; set; }

        /// <summary>
        /// Defaults to the UTC time when the object is constructed, not when it is saved, unless a
        /// caller sets it.
        /// </summary>
        public DateTime ValidationDate { get; set; } = DateTime.UtcNow;

        public DateTime? NotificationDate { get; set; }


        public Boolean? UseForNotification { get; set; }
        public bool IsRestricted { get; set; }
        public int RestrictionType { get; set; }
    }
}
