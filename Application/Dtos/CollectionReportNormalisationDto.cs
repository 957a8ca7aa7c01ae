/*
 * Normalisation request for one payment. The reference, payer UTIN, payer name and NormalisedBy
 * are required, so none of them may be null, empty or whitespace. The date, platform code, user id
 * and final UTIN are optional.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Application.Dtos
{
    public class CollectionReportNormalisationDto
    {
        [Required]
        public string PaymentRefNumber { get; set; }
        [Required]
        public string PayerUtin { get; set; }
        [Required]
        public string PayerName { get; set; }
        [Required]
        public string NormalisedBy { get; set; }
        public DateTime? NormalisedDate { get; set; }
        public string PlatformCode { get; set; }
        public int? UserId { get; set; }
        public string FinalUTIN { get; set; }
    }
}
