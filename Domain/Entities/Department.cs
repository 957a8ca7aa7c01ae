/*
 * Maps the Collection.Department table for Entity Framework: an identity key, a name of up to 100
 * characters, a deletion flag and optional creation and agency fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Domain.Entities
{
    [Table("Department", Schema = "Collection")]
    public class Department
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public int DepartmentID { get; set; }
        [MaxLength(100)]
        public string DepartmentName { get; set; }
        /// <summary>
        /// IsDeleted defaults to false, so a new department is not marked deleted unless code sets
        /// it.
        /// </summary>
        [Required]
        public bool IsDeleted { get; set; }
        [MaxLength(100)]
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }

        public int? AgencyID { get; set; }
        public bool? IsBranchEnabled { get; set; }
    }
}
