/*
 * Maps a row of Collection.State: a named state with a database-generated integer key, a required
 * IsDeleted flag and an optional creator and creation date.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("State", Schema = "Collection")]
    public class State
    {
        [Required]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int StateID { get; set; }

        [MaxLength(100)]
        public string StateName { get; set; }

        [Required]
        public bool IsDeleted { get; set; }


        [MaxLength(100)]
        public string CreatedBy { get; set; }

        public Nullable<DateTime> CreatedDate { get; set; }
    }
}
