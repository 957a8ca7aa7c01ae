// Stand-in for the outside HTTP services the program calls (see README): the barcode/QR service,
// VIS, AutoReg and webhook destinations. It serves only the paths and members the program uses,
// works from what it is sent, and keeps what it received in Received.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using QRCoder;

namespace OutsideServices;

public sealed record ReceivedCall(string Service, string Path, string Body);

public static class OutsideServicesApp
{
    public static ConcurrentQueue<ReceivedCall> Received { get; } = new();

    private static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var app = builder.Build();
        var visBearer = app.Configuration["VisBearer"] ?? "vis-bearer-secret";
        var invoices = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "invoices.json")))!.AsArray();
        JsonNode Invoice(string assessmentNo) => invoices.FirstOrDefault(i => string.Equals((string)i!["assessmentNo"], assessmentNo, StringComparison.OrdinalIgnoreCase));

        app.MapPost("/api/v1/QrCoder/encode-string", async (HttpRequest request) =>
        {
            var body = await Read(request, "barcode");
            var raw = (string)body?["rawString"];
            if (string.IsNullOrEmpty(raw))
                return Results.BadRequest(new { succeeded = false, message = "rawString is required", errors = new[] { "rawString is required" }, data = (object)null });
            using var generator = new QRCodeGenerator();
            var png = new PngByteQRCode(generator.CreateQrCode(raw, QRCodeGenerator.ECCLevel.Q)).GetGraphic(10);
            var base64 = Convert.ToBase64String(png);
            return Results.Ok(new { succeeded = true, message = "QR code generated", errors = Array.Empty<string>(), data = new { qrImageUrl = "data:image/png;base64," + base64, base64QrImage = base64 } });
        });

        app.MapPost("/api/vis/payment-update", async (HttpRequest request) =>
        {
            var expected = "Bearer " + Convert.ToHexStringLower(SHA512.HashData(Encoding.UTF8.GetBytes(visBearer)));
            if (request.Headers.Authorization.ToString() != expected)
                return Results.Json(new { status = false, message = "Invalid bearer token" }, statusCode: 401);
            var body = await Read(request, "vis");
            var missing = new[] { "referenceNumber", "registration_Number", "paymentReference", "paymentAmount" }.Where(f => string.IsNullOrWhiteSpace((string)body?[f])).ToList();
            return missing.Count > 0
                ? Results.Ok(new { status = false, message = "Missing " + string.Join(", ", missing) })
                : Results.Ok(new { status = true, message = $"Payment {body!["paymentReference"]} of {body["paymentAmount"]} recorded for vehicle {body["registration_Number"]}" });
        });

        app.MapPost("/api/vis/validate-invoice-no", async (HttpRequest request) =>
        {
            var body = await Read(request, "vis");
            var invoice = Invoice((string)body?["invoiceNo"]);
            return invoice == null
                ? Results.Ok(new { succeeded = false, message = $"Invoice {body?["invoiceNo"]} not found", statusCode = 404, data = (object)null })
                : Results.Ok(new { succeeded = true, message = "Invoice found", statusCode = 200, data = new { amountPaid = (decimal)invoice["amount"] } });
        });

        app.MapGet("/api/autoreg/invoice/{assessmentNo}/{stateCode}", (string assessmentNo, string stateCode) =>
        {
            Received.Enqueue(new ReceivedCall("autoreg", $"/api/autoreg/invoice/{assessmentNo}/{stateCode}", ""));
            var invoice = Invoice(assessmentNo);
            if (invoice == null)
                return Results.NotFound(new { status = false, statusMessage = $"Invoice {assessmentNo} not found" });
            var verification = invoice.DeepClone().AsObject();
            verification.Remove("assessmentNo");
            verification["status"] = true;
            verification["statusMessage"] = "Invoice found";
            verification["transactionDetailsCount"] = verification["transactionDetails"]!.AsArray().Count;
            return Results.Ok(new JsonObject { ["customerVerification"] = verification });
        });

        app.MapPost("/api/autoreg/payment-notification/{merchantCode}", async (string merchantCode, HttpRequest request) =>
        {
            var body = await Read(request, "autoreg");
            var assessmentNo = (string)body?["customer_id"];
            var total = (string)body?["total"];
            var hash = Convert.ToHexStringLower(SHA512.HashData(Encoding.UTF8.GetBytes(assessmentNo + (string)body?["passKey"] + total)));
            var invoice = Invoice(assessmentNo);
            if (invoice == null)
                return Results.Ok(new { statusCode = "0", message = $"Invoice {assessmentNo} not found" });
            if (hash != (string)body!["hash"])
                return Results.Ok(new { statusCode = "0", message = "Hash does not match" });
            return Results.Ok(new { statusCode = "1", message = $"Payment of {total} received from {merchantCode} for {assessmentNo}" });
        });

        app.MapPost("/webhooks/{endpointName}", async (string endpointName, HttpRequest request) =>
        {
            await Read(request, "webhook");
            return Results.Ok(new { received = endpointName });
        });

        return app;
    }

    private static async Task<JsonNode> Read(HttpRequest request, string service)
    {
        var text = await new StreamReader(request.Body).ReadToEndAsync();
        Received.Enqueue(new ReceivedCall(service, request.Path, text));
        try
        {
            return JsonNode.Parse(text, new JsonNodeOptions { PropertyNameCaseInsensitive = true });
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
