/*
 * Extends the integer-keyed base entity with creator and modifier names and timestamps; ModifiedOn
 * is nullable.
 */
using System;

namespace Domain.Common;

public class AuditableEntity : BaseEntity
{
    public string CreatedBy { get; set; }
    public DateTime CreatedOn { get; set; }
    public string ModifiedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
}
