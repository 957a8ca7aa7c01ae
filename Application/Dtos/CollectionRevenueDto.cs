/*
 * Minimal revenue reference holding only the code and name, with no validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Application.Dtos
{
    public class CollectionRevenueDto
    {
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
    }
}
