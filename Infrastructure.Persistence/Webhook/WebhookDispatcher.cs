/*
 * Delivers queued webhook outbox rows to subscriber endpoints and records each outcome on the row.
 * Active subscriptions are read oldest first. For each one, the due outbox rows with its id and
 * event type are fetched oldest first, up to BatchSize, and posted one at a time. A send marks the
 * row Processing and saves, then posts a JSON envelope through the shared retry policy. It then
 * saves the row as Processed with response details, or hands it to HandleRetryAsync for a
 * scheduled retry or a final failure.
 */
using System.Text;
using System.Text.Json;
using Application.Interfaces.Webhook;
using Domain.Entities.Webhook;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Polly.Retry;

namespace Infrastructure.Persistence.Webhook;

public class WebhookDispatcher : IWebhookDispatcher
{
    private readonly ApplicationDbContext _context;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<WebhookDispatcher> _logger;
    /// <summary>
    /// Shared policy from ResiliencePolicyHolder; it retries within one send, apart from the
    /// outbox-level retries that HandleRetryAsync schedules.
    /// </summary>
    private readonly AsyncRetryPolicy<HttpResponseMessage> _resiliencePolicy;
    private readonly AppSettings _appSettings;

    public WebhookDispatcher(
        ApplicationDbContext context,
        IHttpClientFactory httpClientFactory,
        ILogger<WebhookDispatcher> logger,
        ResiliencePolicyHolder policies,
        IOptions<AppSettings> appSettings)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _resiliencePolicy = policies?.WebhookPolicy ?? throw new ArgumentNullException(nameof(policies));
        _appSettings = appSettings?.Value ?? throw new ArgumentNullException(nameof(appSettings));
    }

    public async Task ProcessOutboxDispatchedAsync(CancellationToken cancellationToken)
    {
        // A null event type selects every active subscription, since GetWebhookSubscriptionsAsync
        // filters only on a non-empty one.
        var subscriptions = await GetWebhookSubscriptionsAsync(null, cancellationToken);
        if (!subscriptions.Any())
        {
            _logger.LogInformation($"No active webhook subscription found occurred at {DateTime.UtcNow}");
            return;
        }

        foreach (var subscription in subscriptions)
        {
            // Joins the base address and the endpoint name with one slash, so base "api" and
            // endpoint "orders" give "api/orders".
            var destinationUrl = $"{subscription.DestinationUrl}/{subscription.EndPointName}";
            // Rows are fetched per active subscription, so a row whose subscription is inactive is
            // not sent here.
            var messages = await GetPendingNotificationAsync(subscription.Id.ToString(), subscription.EventType, cancellationToken);
            if (!messages.Any())
            {
                _logger.LogInformation($"No pending notification found for {subscription.ClientName} with event type {subscription.EventType} occurred at {DateTime.UtcNow}");
                continue;
            }

            _logger.LogInformation("Processing {Count} webhook notifications", messages.Count);
            foreach (var message in messages)
            {
                // The fetched rows are tracked, so this address is stored by the Processing save
                // that starts each send.
                message.DestinationUrl = destinationUrl;
                await ProcessSingleMessageAsync(message, cancellationToken);
            }
        }
    }

    public async Task ImmediateDispatchedAsync<T>(string eventType, T payLoad, CancellationToken cancellationToken)
    {
        var subscriptions = await GetWebhookSubscriptionsAsync(eventType, cancellationToken);
        if (!subscriptions.Any())
        {
            _logger.LogInformation($"No active webhook subscription found occurred at {DateTime.UtcNow}");
            return;
        }

        // Subscriptions come back oldest first, so only the oldest active subscription for the
        // event type is served by this call.
        var subscription = subscriptions.First();

        var destinationUrl = $"{subscription.DestinationUrl}/{subscription.EndPointName}";
        var messages = await GetPendingNotificationAsync(subscription.Id.ToString(), subscription.EventType, cancellationToken);
        if (!messages.Any())
        {
            _logger.LogInformation($"No pending notification found for {subscription.ClientName} with event type {subscription.EventType} occurred at {DateTime.UtcNow}");
            return;
        }

        _logger.LogInformation("Processing {Count} webhook notifications", messages.Count);
        foreach (var message in messages)
        {
            message.DestinationUrl = destinationUrl;
            await ProcessSingleMessageAsync(message, cancellationToken);
        }
    }

    /// <summary>
    /// Returns at most BatchSize due rows for one subscription and event type, oldest CreatedAt
    /// first; a BatchSize of zero returns none. The subscription id is compared as text. A Failed
    /// row with a null NextAttemptTime does not match the Failed branch.
    /// </summary>
    private async Task<List<WebhookOutbox>> GetPendingNotificationAsync(string webhookSubscriptionId, string eventType, CancellationToken cancellationToken)
    {
        // Pending rows wait for their NextAttemptTime, if they have one. Rows flagged Resend are
        // picked up whatever their Status, including Processed or Failed with a future
        // NextAttemptTime.
        return await _context.WebhookOutboxes
            .Where(o => ((o.Status == OutboxStatus.Pending && (o.NextAttemptTime == null || o.NextAttemptTime <= DateTime.UtcNow)) || o.Action == OutboxAction.Resend ||
                   (o.Status == OutboxStatus.Failed && o.NextAttemptTime <= DateTime.UtcNow)) &&
                   o.WebhookSubscriptionId.ToString() == webhookSubscriptionId && o.EventType == eventType)
            .OrderBy(o => o.CreatedAt)
            .Take(_appSettings.BatchSize)
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Both null and the empty default mean no event filter. Results are not tracked, so changes
    /// made to them would not be saved by SaveChangesAsync.
    /// </summary>
    private async Task<List<WebhookSubscription>> GetWebhookSubscriptionsAsync(string eventType = "", CancellationToken cancellationToken = default)
    {
        if (!string.IsNullOrEmpty(eventType))
        {
            return await _context.WebhookSubscriptions.AsNoTracking()
                .Where(o => o.IsActive && o.EventType == eventType)
                .OrderBy(o => o.CreatedAt)
                .ToListAsync(cancellationToken);
        }

        return await _context.WebhookSubscriptions.AsNoTracking()
            .Where(o => o.IsActive)
            .OrderBy(o => o.CreatedAt)
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Sends one outbox row and saves it as Processed on success, or as Pending with a next attempt
    /// time or Failed otherwise. Any exception in the try block counts as a failed attempt,
    /// including a failed save after a delivered POST.
    /// </summary>
    private async Task ProcessSingleMessageAsync(WebhookOutbox message, CancellationToken cancellationToken)
    {
        try
        {
            // The row is saved as Processing before the POST. Its response code and body are
            // cleared because no response is passed.
            await UpdateDeliveryAttemptsAsync(message, null, OutboxStatus.Processing, null, cancellationToken);
            using var httpClient = _httpClientFactory.CreateClient("webhooks");

            // The envelope carries the outbox id, the stored payload text, the send time in UTC
            // with milliseconds, and the event type.
            var webhookpayload = new WebhookPayload<string>
            {
                Id = message.Id.ToString(),
                Payload = message.Payload,
                Timestamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                EventType = message.EventType
            };

            var jsonPayload = JsonSerializer.Serialize(webhookpayload);

            // The lambda builds new content on each call, so each of the policy's up to four
            // attempts posts a fresh body. Cancellation and other exceptions that are not
            // HttpRequestException are not retried by the policy.
            var response = await _resiliencePolicy.ExecuteAsync(async () =>
                await httpClient.PostAsync(
                    message.DestinationUrl,
                    new StringContent(jsonPayload, Encoding.UTF8, "application/json"),
                    cancellationToken));

            // When every attempt returns a non-success status, the policy hands back the last
            // response instead of throwing. This line turns that response into an
            // HttpRequestException for the catch block.
            response.EnsureSuccessStatusCode();
            // The stored Payload is kept as it is, and a delivered resend is not sent again.
            if (message.Action == OutboxAction.Resend)
                message.Action = OutboxAction.New;
            await UpdateDeliveryAttemptsAsync(message, null, OutboxStatus.Processed, response, cancellationToken);

            _logger.LogInformation("Successfully sent webhook to {Url}", message.DestinationUrl);
        }
        catch (Exception ex)
        {
            var webhookpayload = new WebhookPayload<string>
            {
                Id = message.Id.ToString(),
                Payload = message.Payload,
                Timestamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                EventType = message.EventType
            };

            var jsonPayload = JsonSerializer.Serialize(webhookpayload);

            _logger.LogError(ex, "Webhook failed for {Url}", message.DestinationUrl);
            // The failure is saved even when the send was cancelled, so the row leaves Processing.
            await HandleRetryAsync(message, jsonPayload, ex, CancellationToken.None);
        }
    }

    /// <summary>
    /// Sets the status and, when given, the response details, then saves. A non-null jsonPayload
    /// replaces Payload with its serialized form; the callers here pass null, so the stored payload
    /// stays. The reason phrase goes into ErrorMessage. A body that parses as JSON is kept as it
    /// is, while text such as OK is stored as {"response":"OK"}. An empty body leaves ResponseJson
    /// as it was, which after the Processing save is null. Without a response, code and body are
    /// cleared, but ErrorMessage and Success keep their values.
    /// </summary>
    private async Task UpdateDeliveryAttemptsAsync(
        WebhookOutbox message,
        object jsonPayload,
        OutboxStatus status,
        HttpResponseMessage responseMessage = null,
        CancellationToken cancellationToken = default)
    {
        message.Status = status;
        if (jsonPayload != null)
            message.Payload = JsonSerializer.Serialize(jsonPayload);

        if (responseMessage != null)
        {
            message.ResponseStatusCode = (int)responseMessage.StatusCode;
            message.ErrorMessage = responseMessage.ReasonPhrase;
            message.Success = responseMessage.IsSuccessStatusCode;

            var responseContent = await responseMessage.Content.ReadAsStringAsync(cancellationToken);
            if (!string.IsNullOrEmpty(responseContent))
            {
                if (IsValidJson(responseContent))
                {
                    message.ResponseJson = responseContent;
                }
                else
                {
                    // Wrap non-JSON response in a JSON object
                    message.ResponseJson = JsonSerializer.Serialize(new { response = responseContent });
                    _logger.LogDebug("Converted non-JSON response to JSON for webhook: {Url}", message.DestinationUrl);
                }
            }
        }
        else
        {
            message.ResponseStatusCode = null;
            message.ResponseJson = null;
        }

        await _context.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// Same steps as UpdateDeliveryAttemptsAsync, except that Payload is always overwritten, so a
    /// null jsonPayload stores the text null.
    /// </summary>
    private async Task LogUpdateDeliveryAttemptsDetailsAsync(
       WebhookOutbox message,
       object jsonPayload,
       OutboxStatus status,
       HttpResponseMessage responseMessage = null,
       CancellationToken cancellationToken = default)
    {
        message.Status = status;
        message.Payload = JsonSerializer.Serialize(jsonPayload);

        if (responseMessage != null)
        {
            message.ResponseStatusCode = (int)responseMessage.StatusCode;
            message.ErrorMessage = responseMessage.ReasonPhrase;
            message.Success = responseMessage.IsSuccessStatusCode;

            var responseContent = await responseMessage.Content.ReadAsStringAsync(cancellationToken);
            if (!string.IsNullOrEmpty(responseContent))
            {
                if (IsValidJson(responseContent))
                {
                    message.ResponseJson = responseContent;
                }
                else
                {
                    // Wrap non-JSON response in a JSON object
                    message.ResponseJson = JsonSerializer.Serialize(new { response = responseContent });
                    _logger.LogDebug("Converted non-JSON response to JSON for webhook: {Url}", message.DestinationUrl);
                }
            }
        }
        else
        {
            message.ResponseStatusCode = null;
            message.ResponseJson = null;
        }

        await _context.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// Counts a failed attempt and chooses between another try and giving up. With
    /// WebHookMaxRetryAttempts of 5, failures 1 to 4 leave the row Pending for 5 s, 15 s, 1 min and
    /// 5 min, and the fifth failure marks it Failed. A limit of 1 or less fails the row on its
    /// first error.
    /// </summary>
    private async Task HandleRetryAsync(
        WebhookOutbox message,
        object jsonPayload,
        Exception ex,
        CancellationToken cancellationToken)
    {
        message.RetryCount++;
        message.ErrorMessage = ex.Message;
        // Clears response details left by an earlier attempt so they don't sit beside this error.
        message.ResponseStatusCode = null;
        message.ResponseJson = null;

        if (message.RetryCount >= _appSettings.WebHookMaxRetryAttempts)
        {
            // With no next attempt time the row is not picked up again.
            message.Status = OutboxStatus.Failed;
            message.NextAttemptTime = null;
            message.Success = false;
            _logger.LogError("Webhook permanently failed after {Retries} attempts: {Url}", message.RetryCount, message.DestinationUrl);
        }
        else
        {
            // The fetch query skips this row until NextAttemptTime has passed.
            message.NextAttemptTime = DateTime.UtcNow + CalculateDelay(message.RetryCount);
            message.Status = OutboxStatus.Pending;
            _logger.LogWarning("Webhook scheduled for retry {RetryCount} at {NextAttempt}: {Url}", message.RetryCount, message.NextAttemptTime, message.DestinationUrl);
        }

        // Saved with the token the caller gives; ProcessSingleMessageAsync passes none, so this
        // save is not cancelled.
        await _context.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// The status is set from responseMessage: Processed only for a success response, and Pending
    /// for a failure or no response. Unlike UpdateDeliveryAttemptsAsync, it leaves ErrorMessage and
    /// Success untouched. It stores the body the same way.
    /// </summary>
    private async Task UpdateMessageStatusAsync(WebhookOutbox message, OutboxStatus status, HttpResponseMessage responseMessage = null, CancellationToken cancellationToken = default)
    {
        message.Status = responseMessage != null && responseMessage.IsSuccessStatusCode
                ? OutboxStatus.Processed
                : OutboxStatus.Pending;

        if (responseMessage != null)
        {
            message.ResponseStatusCode = (int)responseMessage.StatusCode;
            var responseContent = await responseMessage.Content.ReadAsStringAsync(cancellationToken);
            if (!string.IsNullOrEmpty(responseContent))
            {
                if (IsValidJson(responseContent))
                {
                    message.ResponseJson = responseContent;
                }
                else
                {
                    // Wrap non-JSON response in a JSON object
                    message.ResponseJson = JsonSerializer.Serialize(new { response = responseContent });
                    _logger.LogDebug("Converted non-JSON response to JSON for webhook: {Url}", message.DestinationUrl);
                }
            }
        }
        else
        {
            message.ResponseStatusCode = null;
            message.ResponseJson = null;
        }

        await _context.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// Checks only that the text parses as one JSON document. Null, empty or malformed text returns
    /// false, and the parsed document is disposed at once.
    /// </summary>
    private bool IsValidJson(string content)
    {
        if (string.IsNullOrEmpty(content))
            return false;

        try
        {
            using var document = JsonDocument.Parse(content);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Maps the outbox retry count to a wait: 1 gives 5 s, 2 gives 15 s, 3 gives 1 min, and 4 or
    /// any other value gives 5 min. Waits stop growing after the fourth failure.
    /// </summary>
    private static TimeSpan CalculateDelay(int retryCount) =>
        retryCount switch
        {
            1 => TimeSpan.FromSeconds(5),
            2 => TimeSpan.FromSeconds(15),
            3 => TimeSpan.FromMinutes(1),
            4 => TimeSpan.FromMinutes(5),
            _ => TimeSpan.FromMinutes(5)
        };
}
