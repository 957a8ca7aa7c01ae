/*
 * Logs one information entry naming the request type before calling next. It logs a second entry
 * after next returns, with the milliseconds counted by a stopwatch started just before the call.
 * It wraps every request it is registered for and returns the response unchanged.
 */
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Application.Behaviors
{
    /// <summary>
    /// Logs each request as it enters and leaves the pipeline, with the time it took.
    /// </summary>
    public class LoggingBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse> where TRequest : notnull
    {
        private readonly ILogger<LoggingBehavior<TRequest, TResponse>> _logger;

        public LoggingBehavior(ILogger<LoggingBehavior<TRequest, TResponse>> logger)
        {
            _logger = logger;
        }

        public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
        {
            // Type.Name gives the short type name with no namespace, so two request types with the
            // same name in different namespaces log identically.
            var requestName = typeof(TRequest).Name;
            _logger.LogInformation("Handling {RequestName}", requestName);
            var stopwatch = Stopwatch.StartNew();
            // An exception from next propagates before the completion entry is written, so a
            // failed request leaves only the "Handling" entry.
            var response = await next();
            _logger.LogInformation("Handled {RequestName} in {ElapsedMilliseconds} ms", requestName, stopwatch.ElapsedMilliseconds);
            return response;
        }
    }
}
