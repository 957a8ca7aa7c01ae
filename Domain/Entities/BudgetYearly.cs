/*
 * Maps yearly budget amounts per revenue code. RevenueCode alone is the key, so each code holds
 * only one row whatever its Year.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("BudgetYearly", Schema = "Collection")]
    public class BudgetYearly
    {
        [Key]
        [MaxLength(50)]
        public string RevenueCode { get; set; }
        [MaxLength]
        public string RevenueName { get; set; }
        public decimal? Amount { get; set; }
        public int? Year { get; set; }
    }
}
