using System;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Interfaces
{
    /// <summary>
    /// A database context of the program, as the request pipeline sees it.
    /// </summary>
    public interface IDbContext
    {
        bool HasActiveTransaction { get; }
        Task<TResult> ExecuteInTransactionAsync<TResult>(Func<Task<TResult>> operation, CancellationToken cancellationToken);
    }
}
