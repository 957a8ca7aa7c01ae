/*
 * Log entry for one payment-restriction check, holding the payer, amount, revenue, reference,
 * provider, payment code and whether the check succeeded.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Application.Dtos
{
    public class CollectionRestrictionValidationLogDto
    {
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
        /// Stamped in UTC when the object is constructed, not when it is saved.
        /// </summary>
        public DateTime ValidationDate { get; set; } = DateTime.UtcNow;
        public DateTime? NotificationDate { get; set; }
        /// <summary>
        /// Nullable, but starts as false, so it is null only if a caller sets it to null.
        /// </summary>
        public bool? UseForNotification { get; set; } = false;
    }
}
