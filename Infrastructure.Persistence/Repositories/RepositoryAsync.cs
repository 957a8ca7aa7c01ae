/*
 * Provides generic EF Core data access for any entity class through the injected
 * ApplicationDbContext. AddAsync, UpdateAsync and DeleteAsync save changes immediately. Update and
 * Delete only change tracking state, so the caller must save the context later for those changes
 * to persist.
 */
using System.Data;
using Application.Interfaces;
using Infrastructure.Persistence.Contexts;
using Microsoft.EntityFrameworkCore;

namespace Infrastructure.Persistence.Repositories;

public class RepositoryAsync<TEntity> : IRepository<TEntity> where TEntity : class
{
    private readonly ApplicationDbContext _dbContext;

    public RepositoryAsync(ApplicationDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public virtual async Task<TEntity> GetByIdAsync(int id, CancellationToken cancellationToken)
    {
        // FindAsync checks entities already tracked by the context before querying, and yields
        // null when no row matches.
        return await _dbContext.Set<TEntity>().FindAsync(new object[] { id }, cancellationToken);
    }
    public virtual async Task<TEntity> GetByIdAsync(long id, CancellationToken cancellationToken)
    {
        return await _dbContext.Set<TEntity>().FindAsync(new object[] { id }, cancellationToken);
    }

    /// <summary>
    /// pageNumber is 1-based, so page 3 with size 20 skips 40 rows and takes the next 20. No
    /// ordering is applied, so page contents follow whatever order the database returns.
    /// </summary>
    public async Task<IReadOnlyList<TEntity>> GetPagedReponseAsync(int pageNumber, int pageSize, CancellationToken cancellationToken)
    {
        return await _dbContext
            .Set<TEntity>()
            .Skip((pageNumber - 1) * pageSize)
            .Take(pageSize)
            .AsNoTracking()
            .ToListAsync();
    }

    public async Task<TEntity> AddAsync(TEntity entity, CancellationToken cancellationToken)
    {
        await _dbContext.Set<TEntity>().AddAsync(entity, cancellationToken);
        await _dbContext.SaveChangesAsync();
        return entity;
    }

    public async Task UpdateAsync(TEntity entity, CancellationToken cancellationToken)
    {
        // Marking the whole entity Modified writes every mapped column, not just the ones that
        // changed.
        _dbContext.Entry(entity).State = EntityState.Modified;
        await _dbContext.SaveChangesAsync();
    }
    public async Task DeleteAsync(TEntity entity, CancellationToken cancellationToken)
    {
        _dbContext.Set<TEntity>().Remove(entity);
        await _dbContext.SaveChangesAsync();
    }
    /// <summary>
    /// Nothing is saved here. The change is written only when the context is next saved.
    /// </summary>
    public void Update(TEntity entity, CancellationToken cancellationToken)
    {
        _dbContext.Entry(entity).State = EntityState.Modified;
    }
    public void Delete(TEntity entity, CancellationToken cancellationToken)
    {
        _dbContext.Set<TEntity>().Remove(entity);
    }
    public async Task<IReadOnlyList<TEntity>> GetAllAsync(CancellationToken cancellationToken)
    {
        return await _dbContext.Set<TEntity>().ToListAsync();
    }
}
