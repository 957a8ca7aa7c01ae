/*
 * Maps the dbo.RoadTaxesRevenue table for Entity Framework: a database-generated long key, a
 * required revenue code and name, and an optional creator, date and active flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("RoadTaxesRevenue", Schema = "dbo")]
    public class RoadTaxesRevenue
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public long RoadTaxesRevenueId { get; set; }
        [MaxLength(50)]
        [Required]
        public string RevenueCode { get; set; }
        [MaxLength(500)]
        [Required]
        public string RevenueName { get; set; }
        [MaxLength(100)]
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        /// <summary>
        /// IsActive is nullable, so reading code has to decide how to treat null apart from true
        /// and false.
        /// </summary>
        public bool? IsActive { get; set; }
    }
}
