/*
 * Input for creating a revenue under an agency. The name, at most 500 characters, and the agency
 * code are required. The code, the mode text and the external-party flag are not.
 */
using System.ComponentModel.DataAnnotations;

namespace Application.Dtos
{
    public class CreateRevenueDto
    {
        public string RevenueCode { get; set; }
        [Required]
        [MaxLength(500)]
        public string RevenueName { get; set; }
        [Required]
        public string AgencyCode { get; set; }
        public string Mode { get; set; }
        public bool IsExternalParty { get; set; }
    }
}
