/*
 * Maps an agency branch row in the Collection schema, with an identity key, a deleted flag, audit
 * fields and optional links to a department and a state.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("AgencyBranch", Schema = "Collection")]
    public class AgencyBranch
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public int AgencyBranchID { get; set; }


        [MaxLength(100)]
        public string AgencyBranchName { get; set; }
        [Required]
        public bool IsDeleted { get; set; }

        [MaxLength(100)]
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// Both ids are nullable, so a branch can exist without a department or state, and the
        /// matching navigation properties then stay null.
        /// </summary>
        public int? DepartmentID { get; set; }
        public int? StateID { get; set; }

        public virtual Department Department { get; set; }
        public virtual State State { get; set; }

    }
}
