/*
 * Abstract root giving entities an integer Id that subclasses may override.
 */
namespace Domain.Common;

public abstract class BaseEntity
{
    public virtual int Id { get; set; }
}
