using System;
using System.Threading;
using System.Threading.Tasks;
using Application.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace Infrastructure.Persistence.Contexts
{
    /// <summary>
    /// The save and transaction members both contexts share. A transaction is begun at most once
    /// at a time; work that runs inside it goes through the context's execution strategy, so the
    /// retrying strategy the contexts are configured with accepts it.
    /// </summary>
    public abstract class TransactionalDbContext : DbContext, IDbContext
    {
        private IDbContextTransaction _currentTransaction;

        protected TransactionalDbContext(DbContextOptions options) : base(options)
        {
        }

        public bool HasActiveTransaction => _currentTransaction != null;

        public Task<int> SaveChangeAsync() => SaveChangesAsync();

        public Task<int> SaveChangeAsync(CancellationToken cancellationToken) => SaveChangesAsync(cancellationToken);

        public async Task BeginTransactionAsync(CancellationToken cancellationToken)
        {
            _currentTransaction ??= await Database.BeginTransactionAsync(cancellationToken);
        }

        /// <summary>
        /// Saves the pending changes and commits them; returns the number of rows written.
        /// </summary>
        public async Task<int> CommitTransactionAsync(CancellationToken cancellationToken)
        {
            var count = await SaveChangesAsync(cancellationToken);
            await _currentTransaction.CommitAsync(cancellationToken);
            await DisposeTransactionAsync();
            return count;
        }

        public async Task RollbackTransactionAsync(CancellationToken cancellationToken)
        {
            if (_currentTransaction == null)
                return;
            await _currentTransaction.RollbackAsync(cancellationToken);
            await DisposeTransactionAsync();
        }

        public Task<TResult> ExecuteInTransactionAsync<TResult>(Func<Task<TResult>> operation, CancellationToken cancellationToken) =>
            Database.CreateExecutionStrategy().ExecuteAsync(async () =>
            {
                await BeginTransactionAsync(cancellationToken);
                try
                {
                    var result = await operation();
                    await _currentTransaction.CommitAsync(cancellationToken);
                    await DisposeTransactionAsync();
                    return result;
                }
                catch
                {
                    await RollbackTransactionAsync(cancellationToken);
                    throw;
                }
            });

        private async Task DisposeTransactionAsync()
        {
            await _currentTransaction.DisposeAsync();
            _currentTransaction = null;
        }
    }
}
