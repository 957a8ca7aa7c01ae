/*
 * Maps the Collection.PlatformType lookup table for Entity Framework: an int key and a required
 * name of up to 500 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("PlatformType", Schema = "Collection")]
    public class PlatformType
    {
        [Key]
        [Required]
        public int PlatformTypeId { get; set; }
        [Required]
        [MaxLength(500)]
        public string PlatformTypeName { get; set; }

    }
}
