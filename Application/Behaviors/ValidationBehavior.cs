/*
 * Checks each request before the rest of the pipeline runs. Every FluentValidation validator
 * registered for TRequest runs concurrently against one shared ValidationContext. Their failures
 * are merged, and any failure throws the application's ValidationException without calling next.
 * With no validators registered, the request goes straight to next.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using ValidationException = Application.Exceptions.ValidationException;
using MediatR;

namespace Application.Behaviors
{
    /// <summary>
    /// Runs the request's FluentValidation validators before its handler and stops the request
    /// with a ValidationException when any of them fails.
    /// </summary>
    public class ValidationBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse> where TRequest : notnull
    {
        private readonly IEnumerable<IValidator<TRequest>> _validators;

        public ValidationBehavior(IEnumerable<IValidator<TRequest>> validators)
        {
            _validators = validators;
        }

        public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
        {
            if (_validators.Any())
            {
                var context = new ValidationContext<TRequest>(request);
                var results = await Task.WhenAll(_validators.Select(v => v.ValidateAsync(context, cancellationToken)));
                // All results are flattened: two validators reporting 1 and 2 failures give a list
                // of 3, and null entries are dropped.
                var failures = results.SelectMany(r => r.Errors).Where(f => f != null).ToList();
                if (failures.Count != 0)
                    throw new ValidationException(failures);
            }
            return await next();
        }
    }
}
