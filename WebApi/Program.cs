/*
 * Sets up the web API: it registers the application and persistence layers, the settings, Dapper
 * and the JSON HTTP client, then exposes each MediatR request type as a POST endpoint and
 * schedules the background Hangfire jobs before running.
 */
using System.Text.Json.Serialization;
using Application;
using Application.Interfaces.Webhook;
using Application.LogsCleanUp;
using Application.Wrappers;
using Hangfire;
using Infrastructure.Persistence;
using Infrastructure.Shared.ApiNegotiator;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using MediatR;

var builder = WebApplication.CreateBuilder(args);
var appSettingsSection = builder.Configuration.GetSection("AppSettings");

builder.Services.AddApplicationLayer();
builder.Services.AddPersistenceInfrastructure(builder.Configuration);
builder.Services.Configure<AppSettings>(appSettingsSection);
builder.Services.AddTransient<IDapper, DapperService>();
builder.Services.AddTransient<IGenericHttpClientHandlerService, GenericHttpClientHandlerService>();
// Supplies the IHttpClientFactory that GenericHttpClientHandlerService takes in its constructor.
builder.Services.AddHttpClient();
// In-memory storage keeps job state only for the life of the process.
builder.Services.AddHangfire(config => config.UseInMemoryStorage());
builder.Services.AddHangfireServer();
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.Converters.Add(new JsonStringEnumConverter()));

var app = builder.Build();

// Every request type of the Application assembly is posted to /api/{its type name}.
var requestTypes = typeof(ServiceExtensions).Assembly.GetTypes()
    .Where(t => !t.IsAbstract && t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IRequestWrapper<>)));
foreach (var requestType in requestTypes)
{
    // Each iteration captures its own requestType, so a type named CreateInvoice gets
    // /api/CreateInvoice and its body is read as that type.
    app.MapPost($"/api/{requestType.Name}", async (HttpContext context, IMediator mediator) =>
    {
        var request = await context.Request.ReadFromJsonAsync(requestType, context.RequestAborted);
        return Results.Json(await mediator.Send(request, context.RequestAborted));
    });
}

// Read once at start-up and stored with each daily job, so a changed connection string takes
// effect only after a restart.
var defaultConnection = appSettingsSection.Get<AppSettings>().DefaultConnection;
var recurringJobs = app.Services.GetRequiredService<IRecurringJobManager>();
recurringJobs.AddOrUpdate<IWebhookDispatcher>("webhook-outbox-dispatch", d => d.ProcessOutboxDispatchedAsync(CancellationToken.None), Cron.Minutely());
recurringJobs.AddOrUpdate<ICleanEventLogs>("delete-previous-logs", c => c.DeletePreviousLogsAsync(defaultConnection), Cron.Daily());
recurringJobs.AddOrUpdate<ICleanEventLogs>("delete-restriction-validation-logs", c => c.DeleteCollectionRestrictionValidationLogsAsync(defaultConnection), Cron.Daily());

app.Run();
