/*
 * Drives the payment commands and queries by name through the fixture's PostAsync and checks both
 * the Response wrapper (Succeeded, Message, Data) and the Collection tables. Stored payments come
 * from NotifyAsync or from batch notifications built with the fixture's Payment dictionaries,
 * which tests change field by field to set up each case. The database is shared by the whole
 * collection, so each test uses its own payment-reference prefix. The restriction test changes
 * revenue and provider limits and puts them back in a finally block. One test polls the database
 * because the log row it waits for is written after the response has returned.
 */
using Application;
using Application.Dtos;
using Application.Models;
using Application.Models.Collections;
using Xunit;

namespace Tests;

/// <summary>
/// The jobs banks, providers and outside parties call: payment notifications and their restriction
/// checks, verification and payment look-ups.
/// </summary>
[Collection(ProgramCollection.Name)]
public class PaymentJobsTests
{
    private readonly ProgramFixture _program;

    /// <summary>
    /// xUnit injects the collection's shared fixture, so the seeded reference data and stored
    /// payments carry over from one test to the next.
    /// </summary>
    public PaymentJobsTests(ProgramFixture program) => _program = program;

    [Fact]
    public async Task PaymentNotification_stores_the_payment()
    {
        await _program.NotifyAsync("PN-0001", 1500m);

        // The stored receipt number is "RCT-" followed by the payment reference.
        Assert.Equal(1500m, await _program.ScalarAsync<decimal>("SELECT Amount FROM Collection.CollectionReport WHERE PaymentRefNumber = 'PN-0001' AND ReceiptNo = 'RCT-PN-0001'"));
    }

    [Fact]
    public async Task PaymentNotification_refuses_an_unhandled_provider_code_and_a_disabled_revenue()
    {
        await _program.SeedPaymentReferenceDataAsync();
        // Creates a revenue under agency PAY01, then switches it off directly in the database so
        // that a payment can target a revenue that is inactive.
        var disabled = await _program.PostAsync<RevenueResponseDto>("CreateRevenueCommand", new { AgencyCode = "PAY01", RevenueName = "Closed Levy", Mode = "Traditional", IsExternalParty = true });
        await _program.ExecuteAsync("UPDATE Collection.CollectionRevenue SET IsActive = 0 WHERE RevenueCode = @code", new { code = disabled.Data.RevenueCode });
        var onDisabledRevenue = _program.Payment("PN-0005", 100m);
        onDisabledRevenue["RevenueCode"] = disabled.Data.RevenueCode;

        // Provider code "7" is refused outright.
        Assert.False((await _program.PostAsync<string>("PaymentNotificationCommand", new { CollectionReportDetails = _program.Payment("PN-0004", 100m, providerCode: "7") })).Succeeded);
        var refused = await _program.PostAsync<string>("PaymentNotificationCommand", new { CollectionReportDetails = onDisabledRevenue });
        Assert.Equal((false, "Payment Item/Revenue has been disabled"), (refused.Succeeded, refused.Message));
        // Neither refused payment is stored.
        Assert.Equal(0, await _program.ScalarAsync<int>("SELECT COUNT(*) FROM Collection.CollectionReport WHERE PaymentRefNumber IN ('PN-0004', 'PN-0005')"));
    }

    [Fact]
    public async Task A_repeated_notification_updates_the_payer_but_not_the_amount_and_a_reused_receipt_is_numbered_on()
    {
        await _program.NotifyAsync("PN-0002", 1600m);

        // A second notification for PN-0002 with a different amount and payer name.
        var repeated = _program.Payment("PN-0002", 9999m);
        repeated["PayerName"] = "Adewale J. Johnson";
        Assert.Equal("Operation Successful", (await _program.PostAsync<string>("PaymentNotificationCommand", new { CollectionReportDetails = repeated })).Message);
        // The stored amount stays at the first 1600, while the payer name takes the new value.
        Assert.Equal(1600m, await _program.ScalarAsync<decimal>("SELECT Amount FROM Collection.CollectionReport WHERE PaymentRefNumber = 'PN-0002' AND PayerName = 'Adewale J. Johnson'"));

        var reusedReceipt = _program.Payment("PN-0003", 1700m);
        // The receipt number is already used by PN-0002, so it is stored with a "_1" suffix.
        reusedReceipt["ReceiptNo"] = "RCT-PN-0002";
        await _program.PostAsync<string>("PaymentNotificationCommand", new { CollectionReportDetails = reusedReceipt });
        Assert.Equal("RCT-PN-0002_1", await _program.ScalarAsync<string>("SELECT ReceiptNo FROM Collection.CollectionReport WHERE PaymentRefNumber = 'PN-0003'"));
    }

    [Fact]
    public async Task ExternalPaymentNotification_stores_each_report_of_a_batch_for_each_provider()
    {
        await _program.SeedPaymentReferenceDataAsync();

        var dmv = await _program.PostAsync<CollectionReportOutput>("ExternalPaymentNotificationCommand", new
        {
            CollectionReportInputDetails = new { MerchantCode = "OGSS", ColProviderCode = "DMV", CollectionReportCount = 1, CollectionReports = new[] { _program.Payment("EXT-DMV-1", 700m) } }
        });
        Assert.True(dmv.Succeeded, dmv.Message);

        var newBranch = _program.Payment("EXT-FRSC-2", 900m, "FRSC");
        // A branch code that the seed data does not set up.
        newBranch["BranchCode"] = "P001-77";
        var frsc = await _program.PostAsync<CollectionReportOutput>("ExternalPaymentNotificationCommand", new
        {
            CollectionReportInputDetails = new
            {
                MerchantCode = "OGSS", ColProviderCode = "FRSC", CollectionReportCount = 2,
                CollectionReports = new[] { _program.Payment("EXT-FRSC-1", 800m, "FRSC"), newBranch }
            }
        });
        Assert.True(frsc.Succeeded, frsc.Message);
        // The report is still joined to a CollectionBankBranch row that has the new branch code.
        Assert.Equal(1, await _program.ScalarAsync<int>("SELECT COUNT(*) FROM Collection.CollectionReport r JOIN Collection.CollectionBankBranch b ON b.BranchId = r.BranchId WHERE r.PaymentRefNumber = 'EXT-FRSC-2' AND b.BranchCode = 'P001-77'"));
        Assert.All(frsc.Data.CollectionReports, r => Assert.Equal("00", r.StatusCode));
        // One row for DMV and two for FRSC, all stored.
        Assert.Equal(3, await _program.ScalarAsync<int>("SELECT COUNT(*) FROM Collection.CollectionReport WHERE PaymentRefNumber IN ('EXT-DMV-1', 'EXT-FRSC-1', 'EXT-FRSC-2')"));
    }

    [Fact]
    public async Task ExternalPaymentNotification_refuses_a_wrong_count_an_unknown_merchant_and_a_repeated_reference_in_a_batch()
    {
        await _program.SeedPaymentReferenceDataAsync();
        // Sends an FRSC batch with the given merchant and declared count. The count can differ
        // from the number of reports to exercise the count check.
        Task<Response<CollectionReportOutput>> Send(string merchant, int count, params Dictionary<string, object>[] reports) =>
            _program.PostAsync<CollectionReportOutput>("ExternalPaymentNotificationCommand", new
            {
                CollectionReportInputDetails = new { MerchantCode = merchant, ColProviderCode = "FRSC", CollectionReportCount = count, CollectionReports = reports }
            });

        // Declares two reports but sends one.
        var wrongCount = await Send("OGSS", 2, _program.Payment("EXT-BAD-1", 10m, "FRSC"));
        // The call still returns a received-but-review message and sets Succeeded to false, and
        // the status details for each report are in Data.
        Assert.Equal((false, "Transaction received successfully. Kindly review status details."), (wrongCount.Succeeded, wrongCount.Message));
        var countEntry = Assert.Single(wrongCount.Data.CollectionReports);
        // The single entry reports the count mismatch with code 16.
        Assert.Equal(("EXT-BAD-1", "16", "Inconsistent payment record(s) count"), (countEntry.PaymentRefNumber, countEntry.StatusCode, countEntry.StatusMessage));
        var unknownMerchant = await Send("NOPE", 1, _program.Payment("EXT-BAD-2", 10m, "FRSC"));
        // An unknown merchant gets code 13 on its entry.
        var merchantEntry = Assert.Single(unknownMerchant.Data.CollectionReports);
        Assert.Equal(("EXT-BAD-2", "13", "Invalid merchant"), (merchantEntry.PaymentRefNumber, merchantEntry.StatusCode, merchantEntry.StatusMessage));
        var repeated = await Send("OGSS", 2, _program.Payment("EXT-DUP-1", 10m, "FRSC"), _program.Payment("EXT-DUP-1", 10m, "FRSC"));
        // When the same reference appears twice in one batch, one entry names the repeated
        // reference.
        Assert.Contains(repeated.Data.CollectionReports, r => r.StatusMessage == "Duplicate Payment Reference Detected:: EXT-DUP-1");
        var unconfigured = _program.Payment("EXT-DUP-2", 10m, "FRSC");
        unconfigured["RevenueCode"] = "UNSET";
        await Send("OGSS", 2, unconfigured, unconfigured);
        // Two copies of a report with an unknown revenue code are expected to leave four exception
        // rows for that reference.
        Assert.Equal(4, await _program.ScalarAsync<int>("SELECT COUNT(*) FROM Collection.CollectionReportException WHERE PaymentRefNumber = 'EXT-DUP-2'"));
        var badChannel = _program.Payment("EXT-BAD-3", 10m);
        badChannel["ChannelCode"] = "NOPE";
        // A DMV batch in which only the first report has an unknown channel code.
        var dmv = await _program.PostAsync<CollectionReportOutput>("ExternalPaymentNotificationCommand", new
        {
            CollectionReportInputDetails = new { MerchantCode = "OGSS", ColProviderCode = "DMV", CollectionReportCount = 2, CollectionReports = new[] { badChannel, _program.Payment("EXT-DMV-2", 10m) } }
        });
        Assert.False(dmv.Succeeded);
        // One bad report makes the whole call fail, yet the good report still gets its own success
        // entry. The entries follow the order of the reports.
        Assert.Equal(new[] { "Unknown Provider/Channel details", "Operation Successful" }, dmv.Data.CollectionReports.Select(r => r.StatusMessage));
        // None of the refused or duplicated references are stored. EXT-DMV-2 is left out of this
        // count.
        Assert.Equal(0, await _program.ScalarAsync<int>("SELECT COUNT(*) FROM Collection.CollectionReport WHERE PaymentRefNumber LIKE 'EXT-BAD-%' OR PaymentRefNumber = 'EXT-DUP-1'"));
    }

    [Fact]
    public async Task PaymentNotificationRestriction_applies_the_providers_and_revenues_rules()
    {
        await _program.SeedPaymentReferenceDataAsync();
        // Sets a minimum of 100 and requires payer validation on the seeded revenue. The finally
        // block restores both so that other tests see the usual settings.
        await _program.ExecuteAsync("UPDATE Collection.CollectionRevenue SET MinimunAmount = 100, PayerValidationRequired = 1 WHERE RevenueCode = @code", new { code = _program.RevenueCode });
        // The validation count is always the number of requests, so the count check passes and
        // each row is judged on its own rules.
        Task<Response<CollectionReportOutput>> Validate(params object[] requests) => _program.PostAsync<CollectionReportOutput>("PaymentNotificationRestrictionCommand", new
        {
            CollectionValidationRequest = new { merchantCode = "OGSS", colProviderCode = "RSTR", collectionReportValidationCount = requests.Length, CollectionReportValidationRequests = requests }
        });
        try
        {
            // One request should pass. Each of the others breaks one rule: an amount under the
            // minimum, a large amount, or an empty payer id while payer validation is on.
            var response = await Validate(
                new { PaymentRefNumber = "RS-OK", Amount = 500m, RevenueCode = _program.RevenueCode, PayerId = "UTIN-9" },
                new { PaymentRefNumber = "RS-MIN", Amount = 50m, RevenueCode = _program.RevenueCode, PayerId = "UTIN-9" },
                new { PaymentRefNumber = "RS-MAX", Amount = 6000m, RevenueCode = _program.RevenueCode, PayerId = "UTIN-9" },
                new { PaymentRefNumber = "RS-PAYER", Amount = 500m, RevenueCode = _program.RevenueCode, PayerId = "" });

            // Keyed by reference so that each outcome is checked whatever the order of the
            // entries.
            var status = response.Data.CollectionReports.ToDictionary(r => r.PaymentRefNumber, r => r.StatusCode);
            Assert.Equal("00", status["RS-OK"]);
            Assert.Equal("28", status["RS-MIN"]);
            Assert.Equal("26", status["RS-MAX"]);
            Assert.Equal("08", status["RS-PAYER"]);
            // Any refused row makes the whole response fail.
            Assert.False(response.Succeeded);
            // Every request is written to the validation log, refused or not.
            Assert.Equal(4, await _program.ScalarAsync<int>("SELECT COUNT(*) FROM Collection.CollectionRestrictionValidationLog WHERE PaymentRefNumber LIKE 'RS-%'"));

            await _program.ExecuteAsync("UPDATE Collection.CollectionRevenue SET PayerValidationRequired = 0 WHERE RevenueCode = @code", new { code = _program.RevenueCode });
            await _program.ExecuteAsync("UPDATE Collection.CollectionProvider SET GlobalRestrictionAmount = 1000000 WHERE ColProviderCode = 'RSTR'");
            // With payer validation off and a global limit of 1,000,000, the same 6000 amount and
            // an amount one over the limit each hit a different rule.
            var limits = await Validate(new { PaymentRefNumber = "RG-ONCE", Amount = 6000m, RevenueCode = _program.RevenueCode, PayerId = "" },
                new { PaymentRefNumber = "RG-GLOBAL", Amount = 1000001m, RevenueCode = _program.RevenueCode, PayerId = "" });
            // The codes come back in request order.
            Assert.Equal(new[] { "27", "25" }, limits.Data.CollectionReports.Select(r => r.StatusCode));
        }
        finally
        {
            // Puts back the settings this test changed, NULL minimum and no payer validation, even
            // when an assertion fails.
            await _program.ExecuteAsync("UPDATE Collection.CollectionRevenue SET MinimunAmount = NULL, PayerValidationRequired = 0 WHERE RevenueCode = @code", new { code = _program.RevenueCode });
            await _program.ExecuteAsync("UPDATE Collection.CollectionProvider SET GlobalRestrictionAmount = 0 WHERE ColProviderCode = 'RSTR'");
        }
    }

    [Fact]
    public async Task A_restricted_providers_stored_payment_is_logged_for_notification_by_the_background_job()
    {
        await _program.SeedPaymentReferenceDataAsync();

        var response = await _program.PostAsync<CollectionReportOutput>("ExternalPaymentNotificationCommand", new
        {
            CollectionReportInputDetails = new { MerchantCode = "OGSS", ColProviderCode = "DMV", CollectionReportCount = 1, CollectionReports = new[] { _program.Payment("RS-PAID", 300m, "RSTR", payerUtin: "UTIN-RS") } }
        });
        Assert.True(response.Succeeded, response.Message);

        var logged = 0;
        // The log row is written in the background, so the test polls up to 50 times at 200 ms,
        // about 10 seconds, and stops as soon as the row appears.
        for (var attempt = 0; attempt < 50 && logged == 0; attempt++)
        {
            await Task.Delay(200);
            logged = await _program.ScalarAsync<int>("SELECT COUNT(*) FROM Collection.CollectionRestrictionValidationLog WHERE PaymentRefNumber = 'RS-PAID' AND UseForNotification = 0 AND Amount = 300");
        }
        // Exactly one log row with UseForNotification 0 and the paid amount.
        Assert.Equal(1, logged);
    }

    [Fact]
    public async Task Verification_jobs_find_a_stored_payment_by_its_reference()
    {
        // Stores a payment with a payer UTIN so the detail queries have one to return.
        await _program.NotifyAsync("VF-0001", 2500m, payerUtin: "UTIN-VF");

        var verify = await _program.PostAsync<List<PaymentDetails>>("VerifyPaymentQuery", new { PaymentRefNo = "VF-0001" });
        Assert.Equal(2500m, Assert.Single(verify.Data).Amount);
        var details = await _program.PostAsync<PaymentDetails>("VerifyPaymentDetailsQuery", new { PaymentReferenceNo = "VF-0001" });
        Assert.Equal("UTIN-VF", details.Data.PayerUtin);
        var forAssessment = await _program.PostAsync<PaymentDetails>("VerifyPaymentDetailsForAssessmentPurposeQuery", new { PaymentReferenceNo = "VF-0001" });
        Assert.Equal("Pay Bank", forAssessment.Data.BankName);
        var receipts = await _program.PostAsync<VerifyReceiptsDetailsResponse>("VerifyReceiptsDetailsQuery", new
        {
            ReceiptsDetailsRequest = new[] { new { PaymentRefNumber = "VF-0001", PaymentAmount = 2500m }, new { PaymentRefNumber = "VF-0001", PaymentAmount = 100m }, new { PaymentRefNumber = "NOPE", PaymentAmount = 1m } }
        });
        // Three receipts are sent. Only the one whose reference and amount both match counts as
        // valid: the 100 amount and the unknown reference are left out, giving 1 valid receipt for
        // 2500.
        Assert.Equal((3, 1, 2500m), (receipts.Data.TotalReceiptSentCount, receipts.Data.TotalValidReceiptCount, receipts.Data.TotalValidAmount));
        Assert.False((await _program.PostAsync<PaymentDetails>("VerifyPaymentDetailsQuery", new { PaymentReferenceNo = "NOPE" })).Succeeded);
    }

    [Fact]
    public async Task Payment_lookups_find_stored_payments_by_reference_payer_bank_and_period()
    {
        await _program.NotifyAsync("LK-0001", 3100m, payerUtin: "UTIN-LK");

        var byReference = await _program.PostAsync<List<CollectionReportDto>>("GetPaymentDetailsQuery", new { PaymentRefNo = "LK-0001", MerchantCode = "OGSS" });
        Assert.Equal(3100m, Assert.Single(byReference.Data).Amount);
        // A bank code that does not match makes the look-up fail even though the reference exists.
        Assert.False((await _program.PostAsync<List<CollectionReportDto>>("GetPaymentDetailsQuery", new { PaymentRefNo = "LK-0001", BankCode = "000" })).Succeeded);
        // A start date of tomorrow leaves the payment out of range, so the call fails.
        Assert.False((await _program.PostAsync<List<CollectionReportDto>>("GetPaymentDetailsQuery", new { PaymentRefNo = "LK-0001", FromDate = DateTimeOffset.Now.AddDays(1) })).Succeeded);
        var byPayer = await _program.PostAsync<CollectionReportTaxSmartResponseDto>("GetPaymentDetailsByPayerIdQuery", new { PayerUtin = "UTIN-LK", MerchantCode = "OGSS", UserName = "u", Password = "p" });
        var payerRecord = Assert.Single(byPayer.Data.CollectionReportDetails);
        Assert.Equal(("LK-0001", "RCT-LK-0001", "Adewale Johnson"), (payerRecord.PaymentRefNumber, payerRecord.ReceiptNo, payerRecord.PayerName));
        // Totals by tax agent UTIN with payer type "AG". The payment's payer UTIN is set to that
        // value.
        var total = await _program.PostAsync<List<CollectionReportDto>>("GetTotalPaymentQuery", new { TaxAgentUtin = "UTIN-LK", PayerType = "AG" });
        Assert.Equal(3100m, Assert.Single(total.Data).Amount);
        // Pulls by bank code within one day either side of now.
        var pulled = await _program.PostAsync<List<PullResponseDto>>("GetPullCollectionReportQuery", new { BankCode = "P001", StartDate = DateTime.Now.AddDays(-1), EndDate = DateTime.Now.AddDays(1) });
        Assert.Contains(pulled.Data, p => p.Amount == 3100m);
        // This query takes its dates as sortable "s" format strings rather than as date values.
        var external = await _program.PostAsync<PaymentsPulledDto>("GetPaymentsForExternalPartyQuery", new { StartDate = DateTime.Now.AddDays(-1).ToString("s"), EndDate = DateTime.Now.AddDays(1).ToString("s"), PartnerCode = "P1" });
        Assert.Contains(external.Data.CollectionReportDetails, p => p.PaymentRefNumber == "LK-0001" && p.PayerUtin == "UTIN-LK");
        Assert.False((await _program.PostAsync<List<CollectionReportDto>>("GetPaymentDetailsQuery", new { PaymentRefNo = "NOPE" })).Succeeded);
    }

    [Fact]
    public async Task GetPaymentsAutomatic_lists_platform_payments_that_wait_for_their_assessment()
    {
        await _program.NotifyAsync("AU-0001", 1200m);
        // Sets the platform code directly, because the notification does not set it.
        await _program.ExecuteAsync("UPDATE Collection.CollectionReport SET PlatformCode = 'PLT01' WHERE PaymentRefNumber = 'AU-0001'");

        var pending = await _program.PostAsync<List<GetPaymentAutomaticForCMBSDto>>("GetPaymentsAutomaticQuery", new { PlatformCode = "PLT01", MerchantCode = "OGSS" });

        Assert.Equal(1200m, Assert.Single(pending.Data).Amount);
    }

    [Fact]
    public async Task Collection_searches_find_payments_by_payer_and_reference()
    {
        // Two payments share the payer name: CS-0001 has no payer UTIN and CS-0002 has one.
        await _program.NotifyAsync("CS-0001", 4100m);
        await _program.NotifyAsync("CS-0002", 4200m, payerUtin: "UTIN-CS");

        var search = await _program.PostAsync<List<CollectionSearchResponseDto>>("GetCollectionSearchQuery", new
        {
            StartDate = DateTime.Now.AddDays(-1), EndDate = DateTime.Now.AddDays(1), PayerName = "Adewale", RevenueCodes = new[] { _program.RevenueCode }
        });
        Assert.True(search.Succeeded, search.Message);
        // CS-0001 is found by part of the payer name and is not normalised.
        Assert.Contains(search.Data, r => r.collectionReport.PaymentRefNumber == "CS-0001" && !r.IsNormalised);
        // The name is given with its words reversed, and the results come back in the order of the
        // references.
        var norm = await _program.PostAsync<List<CollectionReportNormDto>>("GetCollectionSearchNormQuery", new { PayerName = "Johnson Adewale", PaymentReferences = new[] { "CS-0001", "NOPE", "CS-0002" } });
        Assert.Equal(("Payment found", "Payment not found"), (norm.Data[0].StatusMessage, norm.Data[1].StatusMessage));
        // CS-0002, stored with a payer UTIN, is expected to report that it is already normalised.
        Assert.StartsWith("Payment already normalised", norm.Data[2].StatusMessage);
        var unknown = await _program.PostAsync<List<CollectionSearchResponseDto>>("GetCollectionSearchQuery", new
        {
            StartDate = DateTime.Now.AddDays(-1), EndDate = DateTime.Now.AddDays(1), PayerName = "Adewale", RevenueCodes = new[] { "NOPE" }
        });
        // An unknown revenue code fails the search with a null Data.
        Assert.Equal((false, "Invalid Revenue/Agency Code(s)", null), (unknown.Succeeded, unknown.Message, unknown.Data));
    }

    [Fact]
    public async Task Collection_search_by_agency_code_returns_that_agencys_payments_and_each_filter_narrows_them()
    {
        await _program.SeedPaymentReferenceDataAsync();
        // Adds a POS channel, maps it to merchant OGSS and provider DMV, and adds payment method
        // "02". This gives the filters below something to match.
        await _program.ExecuteAsync("INSERT INTO Collection.CollectionChannel (ChannelCode, ChannelName, IsActive) VALUES ('POS', 'Point of Sale', 1)");
        await _program.ExecuteAsync("INSERT INTO Collection.CollectionMerchantProviderChannel (MerchantCode, ColProviderCode, ChannelCode, IsActive, IsIcmaReceiptProvided, CreatedBy, CreatedDate) VALUES ('OGSS', 'DMV', 'POS', 1, 0, 'test', @now)", new { now = DateTime.Now });
        await _program.ExecuteAsync("INSERT INTO Collection.PaymentMethod (PaymentMethodCode, PaymentMethodName) VALUES ('02', 'Card')");
        // Creates the agency and two revenues under it. With two revenues, at least one revenue id
        // differs from the agency id.
        await _program.PostAsync<string>("CreateAgencyCommand", new { AgencyName = "Search Agency", AgencyCode = "SRCH01", Mode = "AutoGenerated", IsExternalParty = true });
        foreach (var name in new[] { "Search Levy", "Search Fee" })
            await _program.PostAsync<RevenueResponseDto>("CreateRevenueCommand", new { AgencyCode = "SRCH01", RevenueName = name, Mode = "Traditional", IsExternalParty = true });
        // A revenue whose id is not the agency's, so an agency id read as a revenue id misses it.
        var revenueCode = await _program.ScalarAsync<string>(@"SELECT MIN(r.RevenueCode) FROM Collection.CollectionRevenue r JOIN Collection.CollectionAgency g ON g.AgencyId = r.AgencyId
            WHERE g.AgencyCode = 'SRCH01' AND r.RevenueId <> g.AgencyId");
        // Builds a payment on that revenue and agency, with one extra field overridden by the
        // tuple assignment.
        Dictionary<string, object> Payment(string reference, string field, string value)
        {
            var payment = _program.Payment(reference, 300m);
            (payment["RevenueCode"], payment["AgencyCode"], payment[field]) = (revenueCode, "SRCH01", value);
            return payment;
        }
        // Four reports that each differ from the defaults in one field: channel, provider or
        // payment method. SRC-1 keeps the default channel value.
        await _program.PostAsync<CollectionReportOutput>("ExternalPaymentNotificationCommand", new
        {
            CollectionReportInputDetails = new
            {
                MerchantCode = "OGSS", ColProviderCode = "DMV", CollectionReportCount = 4,
                CollectionReports = new[] { Payment("SRC-1", "ChannelCode", "BANK"), Payment("SRC-2", "ProviderCode", "FRSC"), Payment("SRC-3", "ChannelCode", "POS"), Payment("SRC-4", "PaymentMethodCode", "02") }
            }
        });

        // Searches by agency code passed in RevenueCodes and returns the matched references
        // sorted, so the order of results does not matter.
        async Task<string[]> Search(string[] channels = null, string[] providers = null, string[] paymentMethods = null) =>
            (await _program.PostAsync<List<CollectionSearchResponseDto>>("GetCollectionSearchQuery", new
            {
                StartDate = DateTime.Now.AddDays(-1), EndDate = DateTime.Now.AddDays(1), PayerName = "", RevenueCodes = new[] { "SRCH01" },
                Channels = channels, Providers = providers, PaymentMethods = paymentMethods
            })).Data.Select(r => r.collectionReport.PaymentRefNumber).Order().ToArray();
        // With no filters, all four payments come back for the agency.
        Assert.Equal(new[] { "SRC-1", "SRC-2", "SRC-3", "SRC-4" }, await Search());
        // Each filter then narrows the result to the single payment carrying that field's
        // override.
        Assert.Equal(new[] { "SRC-3" }, await Search(channels: new[] { "POS" }));
        Assert.Equal(new[] { "SRC-2" }, await Search(providers: new[] { "FRSC" }));
        Assert.Equal(new[] { "SRC-4" }, await Search(paymentMethods: new[] { "02" }));
    }

    [Fact]
    public async Task GenerateOnlineReceipt_builds_the_receipt_of_a_stored_payment()
    {
        await _program.NotifyAsync("OR-0001", 5100m);

        var receipt = await _program.PostAsync<OnlinePaymentDetails>("GenerateOnlineReceiptQuery", new { PaymentRefNo = "OR-0001" });

        Assert.True(receipt.Succeeded, receipt.Message);
        // The receipt carries the amount, agency PAY01 and a barcode path built from the payment
        // reference.
        Assert.Equal((5100m, "PAY01", "receipts/barcodes/OR-0001.png"), (receipt.Data.Amount, receipt.Data.AgencyCode, receipt.Data.BarcodeUrl));
        // Building the receipt calls the barcode service with the reference.
        Assert.Contains(OutsideServices.OutsideServicesApp.Received, c => c.Service == "barcode" && c.Body.Contains("OR-0001"));
        // An unknown reference returns a fixed error message.
        Assert.Equal("Request Unsuccessful! Provide valid Payment Ref. No.!", (await _program.PostAsync<OnlinePaymentDetails>("GenerateOnlineReceiptQuery", new { PaymentRefNo = "NOPE" })).Message);
    }
}
