/*
 * Turns an uncaught request exception into an error log entry. When the response type is a closed
 * Response<T>, it also turns the exception into a handled reply. That reply is built from the
 * exception message, gets validation errors copied onto Errors for a ValidationException, and is
 * passed to state.SetHandled so MediatR returns it instead of rethrowing. For any other response
 * type it only logs, and the exception continues upward.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Application.Exceptions;
using MediatR.Pipeline;
using Microsoft.Extensions.Logging;

namespace Application.Behaviors.MediatrExceptionHandler
{
    /// <summary>
    /// Logs an exception that a request's handler did not catch and answers the request with a
    /// failed Response carrying the exception's message.
    /// </summary>
    public class GlobalRequestExceptionHandler<TRequest, TResponse, TException> : IRequestExceptionHandler<TRequest, TResponse, TException>
        where TRequest : notnull
        where TException : Exception
    {
        private readonly ILogger<GlobalRequestExceptionHandler<TRequest, TResponse, TException>> _logger;

        public GlobalRequestExceptionHandler(ILogger<GlobalRequestExceptionHandler<TRequest, TResponse, TException>> logger)
        {
            _logger = logger;
        }

        public Task Handle(TRequest request, TException exception, RequestExceptionHandlerState<TResponse> state, CancellationToken cancellationToken)
        {
            _logger.LogError(exception, "An error occurred while handling {RequestName}", typeof(TRequest).Name);

            // Only closed types built from Response<> qualify; for example Response<string>
            // passes, while string or a List type skips to the log-only path.
            if (typeof(TResponse).IsGenericType && typeof(TResponse).GetGenericTypeDefinition() == typeof(Response<>))
            {
                // TResponse must have a public constructor taking one string, or Activator throws
                // MissingMethodException.
                var response = (TResponse)Activator.CreateInstance(typeof(TResponse), exception.Message);
                if (exception is ValidationException validationException)
                    typeof(TResponse).GetProperty(nameof(Response<object>.Errors)).SetValue(response, validationException.Errors);
                state.SetHandled(response);
            }
            return Task.CompletedTask;
        }
    }
}
