using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// A named option value within a domain, such as the signature printed on online receipts.
    /// </summary>
    [Table("LinkedOptionsValue", Schema = "General")]
    public class LinkedOptionsValue
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        [MaxLength(100)]
        public string Domain { get; set; }
        [MaxLength(100)]
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
