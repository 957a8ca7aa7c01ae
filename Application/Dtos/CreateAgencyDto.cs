/*
 * Input for creating an agency. The name is required and limited to 500 characters. The code and
 * short name are optional, and the short name is limited to 50. It also carries a creation mode
 * and an optional external-party flag.
 */
using Application.Enums;
using System.ComponentModel.DataAnnotations;

namespace Application.Dtos
{
    public class CreateAgencyDto
    {
        public string AgencyCode { get; set; }
        [Required]
        [MaxLength(500)]
        public string AgencyName { get; set; }
        [Required]
        public AgencyRevenueCreationModeEnum Mode { get; set; }
        [MaxLength(50)]
        public string ShortName { get; set; }
        public bool? IsExternalParty { get; set; }
    }
}
