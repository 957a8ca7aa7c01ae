namespace Application.Interfaces
{
    /// <summary>
    /// Generic repository over one entity set.
    /// </summary>
    public interface IRepository<TEntity> where TEntity : class
    {
    }
}
