/*
 * Maps the General-schema list of blacklisted words, one word per row under an integer key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("BlacklistedWords", Schema = "General")]
    public class BlacklistedWords
    {
        [Key]
        public int BlackId { get; set; }
        public string BlackWord { get; set; }
    }
}
