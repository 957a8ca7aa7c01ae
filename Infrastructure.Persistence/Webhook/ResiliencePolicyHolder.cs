/*
 * Builds one Polly retry policy per instance for outgoing webhook POSTs. It treats a thrown
 * HttpRequestException or any non-success status code as a failure. Before each retry it logs a
 * warning, but only when a logger was supplied.
 */
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Retry;

namespace Infrastructure.Persistence.Webhook;

public class ResiliencePolicyHolder(ILogger<ResiliencePolicyHolder> logger = null)
{
    private readonly ILogger<ResiliencePolicyHolder> _logger = logger;
    public AsyncRetryPolicy<HttpResponseMessage> WebhookPolicy { get; } = Policy
        .Handle<HttpRequestException>()
        .OrResult<HttpResponseMessage>(r => !r.IsSuccessStatusCode)
        .WaitAndRetryAsync(
            3,
            retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)),
            async (outcome, timeSpan, retryCount, context) =>
            {
                var errorMessage = outcome.Exception != null
                    ? $"Exception: {outcome.Exception.Message}"
                    : $"StatusCode: {outcome.Result?.StatusCode}";

                logger?.LogWarning(
                    "Retry {RetryCount} after {Delay}ms due to {ErrorMessage}",
                    retryCount,
                    timeSpan.TotalMilliseconds,
                    errorMessage);

                await Task.CompletedTask;
            });
}
