/*
 * Runs the program's recurring background work, the webhook outbox dispatcher and the log
 * clean-up, against the shared test database and checks the rows it leaves behind. Each test seeds
 * Webhooks.Subscription, Webhooks.OutboxMessages or log tables with raw SQL, resolves the service
 * in a fresh scope through Run, then reads the table back. Outbox rows carry their own id in the
 * payload, which lets a test find its delivery among the calls that OutsideServicesApp records.
 * Each webhook test uses its own event type, so the per-event dispatcher runs only touch that
 * test's rows.
 */
using Application.Interfaces.Webhook;
using Application.LogsCleanUp;
using Domain.Entities.Webhook;
using Infrastructure.Shared.Helpers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using OutsideServices;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests;

/// <summary>
/// The parts the start's recurring Hangfire jobs run: the webhook outbox dispatcher and the log clean-up,
/// resolved from the program's own container.
/// </summary>
[Collection(ProgramCollection.Name)]
public class BackgroundJobsTests
{
    private readonly ProgramFixture _program;

    /// <summary>
    /// xUnit hands in the one fixture shared by the whole collection, so the database and the
    /// recorded outside calls persist between tests.
    /// </summary>
    public BackgroundJobsTests(ProgramFixture program) => _program = program;

    /// <summary>
    /// Resolves the service inside a new DI scope so that scoped registrations work, and disposes
    /// the scope after the job's task has finished.
    /// </summary>
    private async Task Run<TService>(Func<TService, Task> job)
    {
        using var scope = _program.Factory.Services.CreateScope();
        await job(scope.ServiceProvider.GetRequiredService<TService>());
    }

    /// <summary>
    /// The clean-up methods take a connection string as an argument, so the tests pass in the
    /// program's own configured one.
    /// </summary>
    private string DefaultConnection => _program.Factory.Services.GetRequiredService<IOptions<AppSettings>>().Value.DefaultConnection;

    /// <summary>
    /// Inserts an active subscription whose EndPointName is 'payments'. The first test expects
    /// deliveries to reach destinationUrl plus "/payments".
    /// </summary>
    private async Task<Guid> Subscribe(string eventType, string destinationUrl)
    {
        var id = Guid.NewGuid();
        await _program.ExecuteAsync("INSERT INTO Webhooks.Subscription (Id, EventType, DestinationUrl, EndPointName, ClientName, IsActive, CreatedAt) VALUES (@id, @eventType, @destinationUrl, 'payments', 'Ledger', 1, @now)",
            new { id, eventType, destinationUrl, now = DateTime.UtcNow });
        return id;
    }

    /// <summary>
    /// Inserts one outbox row with an empty DestinationUrl. Its payload holds the row's own id as
    /// paymentRefNumber, so deliveries and later reads can be matched to it. The enums are cast to
    /// int because the columns hold their numeric values.
    /// </summary>
    private async Task<Guid> Outbox(Guid subscriptionId, string eventType, OutboxStatus status = OutboxStatus.Pending, OutboxAction action = OutboxAction.New, int retryCount = 0, DateTime? nextAttemptTime = null)
    {
        var id = Guid.NewGuid();
        await _program.ExecuteAsync(@"INSERT INTO Webhooks.OutboxMessages (Id, DestinationUrl, Payload, RetryCount, Status, Action, NextAttemptTime, CreatedAt, EventType, WebhookSubscriptionId)
            VALUES (@id, '', @payload, @retryCount, @status, @action, @nextAttemptTime, @now, @eventType, @subscriptionId)",
            new { id, payload = $"{{\"paymentRefNumber\":\"{id}\"}}", retryCount, status = (int)status, action = (int)action, nextAttemptTime, now = DateTime.UtcNow, eventType, subscriptionId });
        return id;
    }

    private Task<int> StatusOf(Guid id) => _program.ScalarAsync<int>("SELECT Status FROM Webhooks.OutboxMessages WHERE Id = @id", new { id });

    private Task<string> PayloadOf(Guid id) => _program.ScalarAsync<string>("SELECT Payload FROM Webhooks.OutboxMessages WHERE Id = @id", new { id });

    [Fact]
    public async Task ProcessOutboxDispatched_delivers_a_pending_notification_to_its_subscriber()
    {
        var subscription = await Subscribe("payment.received", _program.OutsideUrl + "/webhooks");
        var message = await Outbox(subscription, "payment.received");

        // Drains the outbox for every event type, not just one.
        await Run<IWebhookDispatcher>(d => d.ProcessOutboxDispatchedAsync(CancellationToken.None));

        Assert.Equal((int)OutboxStatus.Processed, await StatusOf(message));
        // The reply from the outside service is stored on the row together with its 200 status
        // code and Success set to 1.
        Assert.Equal("{\"received\":\"payments\"}", await _program.ScalarAsync<string>("SELECT ResponseJson FROM Webhooks.OutboxMessages WHERE Id = @message AND ResponseStatusCode = 200 AND Success = 1", new { message }));
        var delivered = Assert.Single(OutsideServicesApp.Received, c => c.Service == "webhook" && c.Path == "/webhooks/payments" && c.Body.Contains(message.ToString()));
        // The payload is sent as a JSON string inside a "Payload" property and is not embedded as
        // an object.
        Assert.Equal($"{{\"paymentRefNumber\":\"{message}\"}}", (string)JsonNode.Parse(delivered.Body)!["Payload"]);
        // Delivery leaves the stored payload unchanged.
        Assert.Equal($"{{\"paymentRefNumber\":\"{message}\"}}", await PayloadOf(message));
    }

    [Fact]
    public async Task ImmediateDispatched_picks_pending_due_and_resent_notifications_of_its_event_only()
    {
        var subscription = await Subscribe("payment.rules", _program.OutsideUrl + "/webhooks");
        var pending = await Outbox(subscription, "payment.rules");
        // Already failed and due a minute ago, so it counts as a retry that can be picked up.
        var due = await Outbox(subscription, "payment.rules", OutboxStatus.Failed, nextAttemptTime: DateTime.UtcNow.AddMinutes(-1));
        var notYetDue = await Outbox(subscription, "payment.rules", OutboxStatus.Failed, nextAttemptTime: DateTime.UtcNow.AddHours(1));
        // Already processed but marked for resend, so it is sent again.
        var resend = await Outbox(subscription, "payment.rules", OutboxStatus.Processed, OutboxAction.Resend);
        var otherEvent = await Outbox(subscription, "payment.other");

        await Run<IWebhookDispatcher>(d => d.ImmediateDispatchedAsync("payment.rules", (object)null, CancellationToken.None));
        // The second run checks that the resend goes out only once: the Single check below would
        // fail if the run picked it up again.
        await Run<IWebhookDispatcher>(d => d.ImmediateDispatchedAsync("payment.rules", (object)null, CancellationToken.None));

        Assert.Equal((int)OutboxStatus.Processed, await StatusOf(pending));
        Assert.Equal((int)OutboxStatus.Processed, await StatusOf(due));
        // Its next attempt is an hour away, so both runs leave it alone.
        Assert.Equal((int)OutboxStatus.Failed, await StatusOf(notYetDue));
        Assert.Single(OutsideServicesApp.Received, c => c.Service == "webhook" && c.Body.Contains(resend.ToString()));
        // Belongs to another event type, so dispatching "payment.rules" never touches it.
        Assert.Equal((int)OutboxStatus.Pending, await StatusOf(otherEvent));
    }

    [Fact]
    public async Task A_failed_delivery_is_retried_later_until_the_last_attempt_marks_it_failed()
    {
        // A destination that is not an absolute URL makes every delivery attempt fail.
        var subscription = await Subscribe("payment.unreachable", "not-an-absolute-url");
        var first = await Outbox(subscription, "payment.unreachable");
        // Starts at two retries, so one more failure is its last attempt.
        var last = await Outbox(subscription, "payment.unreachable", retryCount: 2, nextAttemptTime: DateTime.UtcNow.AddMinutes(-1));

        // The second run finds the first row not yet due and the last row finished.
        await Run<IWebhookDispatcher>(d => d.ImmediateDispatchedAsync("payment.unreachable", (object)null, CancellationToken.None));
        await Run<IWebhookDispatcher>(d => d.ImmediateDispatchedAsync("payment.unreachable", (object)null, CancellationToken.None));
        await _program.ExecuteAsync("UPDATE Webhooks.Subscription SET IsActive = 0 WHERE Id = @subscription", new { subscription });

        // After one failure the row goes back to Pending with RetryCount 1 and an error message,
        // and it is not marked failed.
        Assert.Equal((int)OutboxStatus.Pending, await StatusOf(first));
        Assert.Equal(1, await _program.ScalarAsync<int>("SELECT RetryCount FROM Webhooks.OutboxMessages WHERE Id = @first AND ErrorMessage IS NOT NULL", new { first }));
        var nextAttempt = await _program.ScalarAsync<DateTime>("SELECT NextAttemptTime FROM Webhooks.OutboxMessages WHERE Id = @first", new { first });
        // The next attempt is expected between 1 and 6 seconds after the runs finish.
        Assert.InRange(nextAttempt, DateTime.UtcNow.AddSeconds(1), DateTime.UtcNow.AddSeconds(6));
        Assert.Equal($"{{\"paymentRefNumber\":\"{first}\"}}", await PayloadOf(first));
        Assert.Equal((int)OutboxStatus.Failed, await StatusOf(last));
        // The third failure raises RetryCount from 2 to 3 and ends the row as Failed with Success
        // 0.
        Assert.Equal(3, await _program.ScalarAsync<int>("SELECT RetryCount FROM Webhooks.OutboxMessages WHERE Id = @last AND Success = 0", new { last }));
    }

    [Fact]
    public async Task DeletePreviousLogs_removes_service_logs_older_than_25_days()
    {
        // Local time is used here because the cut-off is tested at 25 days. The rows sit at 26
        // days, which should be removed, and 24 days, which should be kept.
        await _program.ExecuteAsync("INSERT INTO Logs.PaymentCollectionsService (Message, Level, TimeStamp) VALUES ('old entry', 'Information', @old), ('recent entry', 'Information', @recent)",
            new { old = DateTime.Now.AddDays(-26), recent = DateTime.Now.AddDays(-24) });

        await Run<ICleanEventLogs>(c => c.DeletePreviousLogsAsync(DefaultConnection));

        // The LIKE filter limits the check to these two test rows, leaving out whatever else the
        // program has logged.
        Assert.Equal(new[] { "recent entry" }, (await QueryAsync("SELECT Message FROM Logs.PaymentCollectionsService WHERE Message LIKE '% entry'")));
    }

    [Fact]
    public async Task DeleteCollectionRestrictionValidationLogs_keeps_recent_logs_and_logs_used_for_notification()
    {
        // Inserts a validation log dated daysAgo days back. By default it has no
        // UseForNotification flag and no NotificationDate.
        async Task Log(string paymentRefNumber, int daysAgo, bool? useForNotification = null, DateTime? notificationDate = null) =>
            await _program.ExecuteAsync(@"INSERT INTO Collection.CollectionRestrictionValidationLog (PaymentRefNumber, Amount, RevenueCode, ColProviderCode, Success, ValidationDate, NotificationDate, UseForNotification, IsRestricted, RestrictionType)
                VALUES (@paymentRefNumber, 10, 'R1', 'DMV', 1, @validationDate, @notificationDate, @useForNotification, 0, 0)", new { paymentRefNumber, validationDate = DateTime.Now.AddDays(-daysAgo), notificationDate, useForNotification });
        await Log("CL-OLD", 26);
        await Log("CL-OLD-USED", 26, useForNotification: true);
        await Log("CL-OLD-NOTIFIED", 26, notificationDate: DateTime.Now.AddDays(-26));
        await Log("CL-RECENT", 24);

        await Run<ICleanEventLogs>(c => c.DeleteCollectionRestrictionValidationLogsAsync(DefaultConnection));

        // Only CL-OLD goes. An old row survives if UseForNotification is set or if it has a
        // NotificationDate, and rows under 25 days old are kept whatever their flags.
        Assert.Equal(new[] { "CL-OLD-NOTIFIED", "CL-OLD-USED", "CL-RECENT" }, await QueryAsync("SELECT PaymentRefNumber FROM Collection.CollectionRestrictionValidationLog WHERE PaymentRefNumber LIKE 'CL-%' ORDER BY PaymentRefNumber"));
    }

    /// <summary>
    /// Opens the fixture's connection, which is disposed at the end of the method, and uses Dapper
    /// to map the single selected column to strings.
    /// </summary>
    private async Task<string[]> QueryAsync(string sql)
    {
        await using var db = _program.Db();
        return (await Dapper.SqlMapper.QueryAsync<string>(db, sql)).ToArray();
    }
}
