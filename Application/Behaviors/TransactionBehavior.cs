using System.Threading;
using System.Threading.Tasks;
using Application.Interfaces;
using MediatR;

namespace Application.Behaviors
{
    /// <summary>
    /// Runs the handler inside one database transaction that is committed when it returns. A
    /// transaction already open is used as it is.
    /// </summary>
    public class TransactionBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse> where TRequest : notnull
    {
        private readonly IDbContext _dbContext;

        public TransactionBehavior(IDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
        {
            if (_dbContext.HasActiveTransaction)
                return await next();

            return await _dbContext.ExecuteInTransactionAsync(() => next(), cancellationToken);
        }
    }
}
