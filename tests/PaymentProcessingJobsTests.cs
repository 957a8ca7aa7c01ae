using Application;
using Application.Dtos;
using Xunit;

namespace Tests;

/// <summary>
/// The jobs that act on stored payments: splitting, receipts, normalisation, modification and downloads.
/// </summary>
[Collection(ProgramCollection.Name)]
public class PaymentProcessingJobsTests
{
    /// <summary>
    /// This shares the collection's fixture and databases with the other job tests, so references
    /// carry prefixes unique to each test.
    /// </summary>
    private readonly ProgramFixture _program;

    public PaymentProcessingJobsTests(ProgramFixture program) => _program = program;

    /// <summary>
    /// Part n gets the reference "{parent}-n" and the receipt "SR-{parent}-n". For example,
    /// Split("SP-0001", 1000, 600, 400) gives SP-0001-1 for 600 and SP-0001-2 for 400.
    /// </summary>
    private static object Split(string paymentRefNumber, decimal amountPaid, params decimal[] amounts) => new
    {
        PaymentRefNumber = paymentRefNumber,
        AmountPaid = amountPaid,
        ApprovedOn = DateTime.Now,
        ApprovedBy = "supervisor",
        PaymentSplittedDetail = amounts.Select((amount, i) => new
        {
            SplitedPaymentRefNumber = $"{paymentRefNumber}-{i + 1}",
            SplitedAmount = amount,
            PayerName = $"Payer {i + 1}",
            PayerUtin = $"N-{i + 1}",
            PayerAddress = "3 Allen Avenue",
            SplittedReceiptNo = $"SR-{paymentRefNumber}-{i + 1}"
        }).ToArray()
    };

    [Fact]
    public async Task PaymentSplitting_SendSplittedRecord_and_PrintReceiptLocal_carry_a_part_of_a_payment_to_both_databases()
    {
        await _program.NotifyAsync("SP-0001", 1000m);
        // The phone and deposit slip are set only on the parent, so the checks below show they are
        // carried to the part.
        await _program.ExecuteAsync("UPDATE Collection.CollectionReport SET TelephoneNumber = '08035550001', DepositSlipNumber = 'DS-0001' WHERE PaymentRefNumber = 'SP-0001'");

        var split = await _program.PostAsync<string>("PaymentSplittingCommand", Split("SP-0001", 1000m, 600m, 400m));
        Assert.True(split.Succeeded, split.Message);
        // The LIKE pattern also matches the parent's own reference. Three rows are expected for a
        // split into two parts.
        Assert.Equal(3, await _program.ScalarAsync<int>("SELECT COUNT(*) FROM Collection.CollectionSplittedReport WHERE PaymentRefNumber LIKE 'SP-0001%'"));
        Assert.True(await _program.ScalarAsync<bool>("SELECT IsSplitted FROM Collection.CollectionReport WHERE PaymentRefNumber = 'SP-0001'"));

        var sent = await _program.PostAsync<string>("SendSplittedRecordCommand", new { PaymentRefNumber = "SP-0001-1" });
        Assert.True(sent.Succeeded, sent.Message);
        // Sending a part stores it as a payment of its own, with the part's amount and payer and
        // the parent's phone number.
        Assert.Equal(600m, await _program.ScalarAsync<decimal>("SELECT Amount FROM Collection.CollectionReport WHERE PaymentRefNumber = 'SP-0001-1' AND PayerName = 'Payer 1' AND TelephoneNumber = '08035550001'"));

        // A split receipt can only be printed once its parent exists in the second database. The
        // parent row is inserted there with the town that the part's row must take over.
        await _program.ExecuteAsync("INSERT INTO dbo.tblCollectionReport_Valmefen (PaymentRefNumber, Amount, ApplicationID, Status, TownName) VALUES (@ref, 1000, 7, 'Active', 'Abeokuta')", new { @ref = "SP-0001" }, "ValmefenRevenue");
        var printed = await _program.PostAsync<string>("PrintReceiptLocalCommand", new { PaymentRefNumber = "SP-0001-1", IsSplittedReceipt = true });
        Assert.True(printed.Succeeded, printed.Message);
        Assert.Equal("Abeokuta", await _program.ScalarAsync<string>("SELECT TownName FROM dbo.tblCollectionReport_Valmefen WHERE PaymentRefNumber = 'SP-0001-1' AND Amount = 600 AND TelephoneNumber = '08035550001'", database: "ValmefenRevenue"));
    }

    [Fact]
    public async Task ProcessPaymentNormalisation_moves_payments_to_the_payer_named()
    {
        await _program.NotifyAsync("NM-0001", 300m);

        // The command's own result is a Response<string>, so the post answers with a nested
        // response.
        var response = await _program.PostAsync<Response<string>>("ProcessPaymentNormalisationCommand", new
        {
            Request = new { MerchantCode = "OGSS", PaymentItemCount = 1, CollectionNormaliseItems = new[] { new { PaymentRefNumber = "NM-0001", PayerUtin = "N-777", PayerName = "Kemi Bello", NormalisedBy = "officer" } } }
        });

        Assert.True(response.Succeeded, response.Message);
        // The payer is replaced on the payment, and the normalisation keeps the new UTIN.
        Assert.Equal("N-777", await _program.ScalarAsync<string>("SELECT PayerID FROM Collection.CollectionReport WHERE PaymentRefNumber = 'NM-0001' AND NormalisedBy = 'officer'"));
        Assert.Equal("N-777", await _program.ScalarAsync<string>("SELECT PayerUtin FROM Collection.CollectionReportNormalisation WHERE PaymentRefNumber = 'NM-0001'"));
    }

    /// <summary>
    /// In these tests, source 2 charges an existing payment, 3 records a new one, and 4 and 7 are
    /// refused.
    /// </summary>
    private object CreditNote(int sourceId, string paymentRefNumber, decimal proposedAmount, string bankCode = "P001") => new
    {
        SourceId = sourceId,
        PaymentRefNumber = paymentRefNumber,
        ProposedAmount = proposedAmount,
        AssessmentNo = "ASN-" + paymentRefNumber,
        PlatFormName = "PORTAL",
        PayerName = "Tunde Ola",
        PayerAddress = "5 Ring Road",
        PaymentChannel = "BANK",
        PaymentMethodCode = "01",
        AgencyCode = "PAY01",
        AgencyName = "Payments Agency",
        RevenueCode = _program.RevenueCode,
        RevenueName = "Land Use Charge",
        BankCode = bankCode,
        BankName = "Pay Bank",
        BranchCode = "P001-01",
        BranchName = "Pay Bank Head Office",
        ApprovedBy = "approver",
        PaymentPeriod = "2026"
    };

    [Fact]
    public async Task AssNormOrCreditNote_charges_a_payment_balance_or_records_a_credit_note()
    {
        await _program.NotifyAsync("CN-0001", 500m);

        // Charging 200 against a payment of 500 leaves a balance of 500 - 200 = 300.
        var charged = await _program.PostAsync<string>("AssNormOrCreditNoteCommand", CreditNote(2, "CN-0001", 200m));
        Assert.True(charged.Succeeded, charged.Message);
        Assert.Equal(300m, await _program.ScalarAsync<decimal>("SELECT PaymentBalance FROM Collection.CollectionReport WHERE PaymentRefNumber = 'CN-0001' AND AssessmentNo = 'ASN-CN-0001'"));

        // CN-0002 does not exist yet, so source 3 creates it as an ICMA payment of 750 and answers
        // with its reference.
        var credited = await _program.PostAsync<string>("AssNormOrCreditNoteCommand", CreditNote(3, "CN-0002", 750m));
        Assert.True(credited.Succeeded, credited.Message);
        Assert.Equal("CN-0002", credited.Data);
        Assert.Equal("ICMA", await _program.ScalarAsync<string>("SELECT ColProviderCode FROM Collection.CollectionReport WHERE PaymentRefNumber = 'CN-0002' AND Amount = 750"));
    }

    [Fact]
    public async Task ModifyPayment_applies_an_approved_payer_change_once()
    {
        await _program.NotifyAsync("MP-0001", 400m);
        // The approval is a flag plus a type, set directly in the table.
        await _program.ExecuteAsync("UPDATE Collection.CollectionReport SET IsModificationAllowed = 1, ModificationTypeId = 2 WHERE PaymentRefNumber = @ref", new { @ref = "MP-0001" });

        var response = await _program.PostAsync<string>("ModifyPaymentCommand", new { PaymentRefNumber = "MP-0001", PayerName = "Ngozi Eze" });

        Assert.True(response.Succeeded, response.Message);
        // The flag is cleared after the change, so an approval is used only once.
        Assert.Equal("Ngozi Eze", await _program.ScalarAsync<string>("SELECT PayerName FROM Collection.CollectionReport WHERE PaymentRefNumber = 'MP-0001' AND IsModificationAllowed = 0"));
        // The payer name from before the change is kept in the modification table.
        Assert.Equal("Adewale Johnson", await _program.ScalarAsync<string>("SELECT PayerName FROM Collection.CollectionReportModification WHERE PaymentRefNumber = 'MP-0001'"));
    }

    [Fact]
    public async Task ModifyPaymentDetails_corrects_the_payer_and_revenue_of_an_unassessed_payment()
    {
        // No assessment number is given, so the payment is still unassessed and its details may
        // change.
        await _program.NotifyAsync("MD-0001", 450m);

        var response = await _program.PostAsync<string>("ModifyPaymentDetailsCommand", new
        {
            PaymentRefNumber = "MD-0001", PayerName = "Chidi Obi", PayerAddress = "9 Lake Street", AgencyCode = "PAY01", AgencyName = "Payments Agency",
            RevenueCode = _program.RevenueCode, RevenueName = "Land Use Charge", PaymentPeriod = "2026-Q4"
        });

        Assert.True(response.Succeeded, response.Message);
        Assert.Equal("Chidi Obi", await _program.ScalarAsync<string>("SELECT PayerName FROM Collection.CollectionReport WHERE PaymentRefNumber = 'MD-0001' AND PaymentPeriod = '2026-Q4' AND IsModified = 1"));
        Assert.Equal("Adewale Johnson", await _program.ScalarAsync<string>("SELECT PayerName FROM Collection.CollectionReportModification WHERE PaymentRefNumber = 'MD-0001'"));
    }

    [Fact]
    public async Task UpdateCollectionAutomatic_sets_the_assessment_through_the_stored_procedure()
    {
        await _program.NotifyAsync("UA-0001", 650m);

        // This command goes through the stored procedure, so the check reads the table rather than
        // the response.
        var response = await _program.PostAsync<string>("UpdateCollectionAutomaticCommand", new { PaymentRefNumber = "UA-0001", AssessmentNo = "ASN-UA-1", PayerUtin = "N-451" });

        Assert.True(response.Succeeded, response.Message);
        Assert.Equal("N-451", await _program.ScalarAsync<string>("SELECT PayerUtin FROM Collection.CollectionReport WHERE PaymentRefNumber = 'UA-0001' AND AssessmentNo = 'ASN-UA-1'"));
    }

    [Fact]
    public async Task GetAllPaymentsPendingPayersLedgerPush_lists_a_payment_until_PushedToPayersLedgerStatus_marks_it()
    {
        // A newer backlog of 100 payments without a payer does not hide the payment that has one.
        await _program.ExecuteAsync(@"INSERT INTO Collection.CollectionReport (PaymentRefNumber, MerchantCode, ColProviderCode, ChannelCode, PaymentDate, Amount, RevenueId, RevenueCode, RevenueName, AgencyId,
            AgencyCode, AgencyName, CreatedDate, IsReversed, IsPaymentPeriodSplitted, IsPushedToPlatformOwner, CurrencyCode, IsPushedToPayersLedger, IsReconciliationDownloadable, IsDownloadedToPDMS, SentToRoadTaxesTbl)
            VALUES (@ref, 'OGSS', 'DMV', 'BANK', @created, 10, 0, 'R0', 'No Payer', 0, 'A0', 'No Payer', @created, 0, 0, 0, 'NGN', 0, 0, 0, 0)",
            Enumerable.Range(1, 100).Select(n => new { @ref = $"PL-NOPAYER-{n}", created = DateTime.Now.AddDays(1) }));
        // This payment is older than the backlog and is the only one of them with a payer.
        await _program.NotifyAsync("PL-0001", 820m, payerUtin: "N-820");

        var pending = await _program.PostAsync<List<CollectionReportDto>>("GetAllPaymentsPendingPayersLedgerPushQuery", new { });
        Assert.True(pending.Succeeded, pending.Message);
        Assert.Equal(820m, pending.Data.Single(p => p.PaymentRefNumber == "PL-0001").Amount);

        var pushed = await _program.PostAsync<string>("PushedToPayersLedgerStatusCommand", new { PaymentRefNumber = "PL-0001" });
        Assert.True(pushed.Succeeded, pushed.Message);
        pending = await _program.PostAsync<List<CollectionReportDto>>("GetAllPaymentsPendingPayersLedgerPushQuery", new { });
        Assert.DoesNotContain(pending.Data ?? new(), p => p.PaymentRefNumber == "PL-0001");
        // The backlog rows are OGSS payments with no payer name, so they are removed to keep them
        // out of other tests that page through OGSS payments.
        await _program.ExecuteAsync("DELETE FROM Collection.CollectionReport WHERE PaymentRefNumber LIKE 'PL-NOPAYER-%'");
    }

    [Fact]
    public async Task GetAllPaymentsForPdms_lists_a_payment_until_DownloadAllPaymentsUpdate_marks_it()
    {
        await _program.NotifyAsync("PD-0001", 910m);

        // The first listing leaves the backlog out. The second, after the download, includes it,
        // so the payment must be gone even from the backlog.
        var listed = await _program.PostAsync<PDMSCollectionReportDto>("GetAllPaymentsForPdmsQuery", new { IncludeBackLog = false });
        Assert.True(listed.Succeeded, listed.Message);
        Assert.Equal(910m, listed.Data.collectionReportDetails.Single(p => p.PaymentRefNumber == "PD-0001").Amount);

        var downloaded = await _program.PostAsync<CollectionReportUpdateResponse>("DownloadAllPaymentsUpdateCommand", new { collectionReportUpdateDetails = new[] { new { PaymentRefNumber = "PD-0001" } } });
        Assert.True(downloaded.Succeeded, downloaded.Message);
        // StatusId 1 is what a successfully marked payment answers.
        Assert.Equal(1, downloaded.Data.CollectionReportUpdate.Single().StatusId);
        listed = await _program.PostAsync<PDMSCollectionReportDto>("GetAllPaymentsForPdmsQuery", new { IncludeBackLog = true });
        Assert.DoesNotContain(listed.Data.collectionReportDetails ?? new(), p => p.PaymentRefNumber == "PD-0001");
    }

    [Fact]
    public async Task GetAllPaymentsWithPagination_pages_the_payments_in_the_order_asked()
    {
        // 0.5 and 99999 are meant to sit at either end of the amounts, so the test depends on no
        // other stored payment being smaller or larger.
        await _program.NotifyAsync("PG-0001", 0.5m);
        await _program.NotifyAsync("PG-0002", 99999m);
        // The database is shared, so TotalCount is compared with every OGSS payment that is not
        // reversed, not with the page size.
        var total = await _program.ScalarAsync<long>("SELECT COUNT(*) FROM Collection.CollectionReport WHERE MerchantCode = 'OGSS' AND IsReversed = 0");

        var cheapest = await _program.PostAsync<PDMSCollectionReportDto>("GetAllPaymentsWithPaginationQuery", new { PageNumber = 1, PageSize = 2, Orderby = "Amount", Direction = "asc" });
        Assert.True(cheapest.Succeeded, cheapest.Message);
        Assert.Equal(total, cheapest.Data.TotalCount);
        Assert.Equal(2, cheapest.Data.collectionReportDetails.Count);
        Assert.Equal("PG-0001", cheapest.Data.collectionReportDetails[0].PaymentRefNumber);

        var dearest = await _program.PostAsync<PDMSCollectionReportDto>("GetAllPaymentsWithPaginationQuery", new { PageNumber = 1, PageSize = 1, Orderby = "Amount", Direction = "desc" });
        Assert.Equal("PG-0002", dearest.Data.collectionReportDetails.Single().PaymentRefNumber);
    }

    [Fact]
    public async Task PaymentSplitting_refuses_wrong_totals_a_part_of_zero_an_unknown_payment_and_a_second_request()
    {
        await _program.NotifyAsync("SP-0002", 1000m);

        // The amount paid must equal the stored amount, and the message shows the stored amount as
        // 1000.00.
        Assert.Contains("Payment Amount 1000.00 must be equal to the requested amount 900", (await _program.PostAsync<string>("PaymentSplittingCommand", Split("SP-0002", 900m, 900m))).Message);
        // The parts add up to 300 + 400 = 700, which is not the 1000 paid.
        Assert.Contains("must be equal to the requested amount details 700", (await _program.PostAsync<string>("PaymentSplittingCommand", Split("SP-0002", 1000m, 300m, 400m))).Message);
        // A part of zero is refused even though the parts still add up to 1000.
        Assert.Contains("Splitted Amount must be greater than Zero", (await _program.PostAsync<string>("PaymentSplittingCommand", Split("SP-0002", 1000m, 1000m, 0m))).Message);
        Assert.Contains("Payment Reference No. Not Found SP-9999", (await _program.PostAsync<string>("PaymentSplittingCommand", Split("SP-9999", 1000m, 1000m))).Message);
        // None of the refused requests leaves a part behind.
        Assert.Equal(0, await _program.ScalarAsync<int>("SELECT COUNT(*) FROM Collection.CollectionSplittedReport WHERE PaymentRefNumber LIKE 'SP-0002%'"));

        Assert.True((await _program.PostAsync<string>("PaymentSplittingCommand", Split("SP-0002", 1000m, 500m, 500m))).Succeeded);
        // The same split sent a second time is refused as already received.
        Assert.Contains("Request previously received", (await _program.PostAsync<string>("PaymentSplittingCommand", Split("SP-0002", 1000m, 500m, 500m))).Message);
    }

    [Fact]
    public async Task SendSplittedRecord_and_PrintReceiptLocal_refuse_what_is_missing_or_already_sent()
    {
        await _program.NotifyAsync("SP-0003", 800m);
        // A split into one part gives the single part SP-0003-1.
        await _program.PostAsync<string>("PaymentSplittingCommand", Split("SP-0003", 800m, 800m));

        // Only parts that exist can be sent; SP-0003-9 does not.
        Assert.Contains("SP-0003-9 - Not Found.", (await _program.PostAsync<string>("SendSplittedRecordCommand", new { PaymentRefNumber = "SP-0003-9" })).Message);
        Assert.True((await _program.PostAsync<string>("SendSplittedRecordCommand", new { PaymentRefNumber = "SP-0003-1" })).Succeeded);
        Assert.Contains("Request previously received", (await _program.PostAsync<string>("SendSplittedRecordCommand", new { PaymentRefNumber = "SP-0003-1" })).Message);

        var printed = await _program.PostAsync<string>("PrintReceiptLocalCommand", new { PaymentRefNumber = "SP-0003-1", IsSplittedReceipt = true });
        // The parent was never put into the destination database in this test, so the split
        // receipt is refused.
        Assert.Contains("Parent Payment record not found in destination database for SP-0003", printed.Message);
        Assert.False(printed.Succeeded);
        // A reference made only of whitespace counts as no reference.
        Assert.Equal("The request does not contain any valid Payment Ref. Number. Kindly contact the Administrator.", (await _program.PostAsync<string>("PrintReceiptLocalCommand", new { PaymentRefNumber = " " })).Message);
    }

    [Fact]
    public async Task PrintReceiptLocal_refreshes_an_unsplit_payment_already_in_the_destination_database()
    {
        await _program.NotifyAsync("PR-0001", 350m);
        // An unsplit payment is refused until its row exists in the destination database.
        Assert.Contains("not found in destination database", (await _program.PostAsync<string>("PrintReceiptLocalCommand", new { PaymentRefNumber = "PR-0001" })).Message);

        // The row starts with an old payer name and CentralDownload 'Done'.
        await _program.ExecuteAsync("INSERT INTO dbo.tblCollectionReport_Valmefen (PaymentRefNumber, Amount, PayerName, CentralDownload) VALUES (@ref, 350, 'Old Name', 'Done')", new { @ref = "PR-0001" }, "ValmefenRevenue");
        var printed = await _program.PostAsync<string>("PrintReceiptLocalCommand", new { PaymentRefNumber = "PR-0001", IsSplittedReceipt = false });

        Assert.True(printed.Succeeded, printed.Message);
        // Printing refreshes the payer name and sets CentralDownload back to 'Pending'.
        Assert.Equal("Adewale Johnson", await _program.ScalarAsync<string>("SELECT PayerName FROM dbo.tblCollectionReport_Valmefen WHERE PaymentRefNumber = 'PR-0001' AND CentralDownload = 'Pending'", database: "ValmefenRevenue"));
    }

    [Fact]
    public async Task ProcessPaymentNormalisation_refuses_a_wrong_count_another_merchant_and_a_payment_normalised_before()
    {
        await _program.NotifyAsync("NM-0002", 300m);
        // There is always exactly one item, so only the declared count and the merchant vary.
        Task<Response<Response<string>>> Normalise(string merchant, int count) => _program.PostAsync<Response<string>>("ProcessPaymentNormalisationCommand", new
        {
            Request = new { MerchantCode = merchant, PaymentItemCount = count, CollectionNormaliseItems = new[] { new { PaymentRefNumber = "NM-0002", PayerUtin = "N-778", PayerName = "Kemi Bello", NormalisedBy = "officer" } } }
        });

        // A declared count of 2 for one item is refused before anything is normalised.
        Assert.Equal("Inconsistent normalisation record(s) count", (await Normalise("OGSS", 2)).Message);
        Assert.Equal("Invalid Merchant Code detected LAGS", (await Normalise("LAGS", 1)).Message);
        Assert.True((await Normalise("OGSS", 1)).Succeeded);
        var again = await Normalise("OGSS", 1);
        Assert.False(again.Succeeded);
        // The second request is refused, and the message names the UTIN and the officer from the
        // first one.
        Assert.StartsWith("NM-0002 already normalised to N-778 by officer", again.Message);
    }

    [Fact]
    public async Task AssNormOrCreditNote_refuses_more_than_the_balance_unknown_codes_and_a_used_reference()
    {
        await _program.NotifyAsync("CN-0003", 500m);

        // 500.01 is over the balance of 500 by 0.01.
        Assert.Contains("Proposed Amount can't be greater than Payment Balance", (await _program.PostAsync<string>("AssNormOrCreditNoteCommand", CreditNote(2, "CN-0003", 500.01m))).Message);
        Assert.Contains("Payment Reference No. Not Found For :- CN-9999", (await _program.PostAsync<string>("AssNormOrCreditNoteCommand", CreditNote(2, "CN-9999", 1m))).Message);
        // Source 4 with a reference that already exists is refused as a duplicate.
        Assert.Contains("Duplicated Payment Ref. No. Detected. : CN-0003", (await _program.PostAsync<string>("AssNormOrCreditNoteCommand", CreditNote(4, "CN-0003", 10m))).Message);
        Assert.Contains("Unknown Bank Code Detected for Bank Code : X999", (await _program.PostAsync<string>("AssNormOrCreditNoteCommand", CreditNote(3, "CN-0004", 10m, "X999"))).Message);
        // An unknown source id answers this exact message instead of adding to it.
        Assert.Equal("Transaction Unsuccessful : Unknown Source Id :- 7", (await _program.PostAsync<string>("AssNormOrCreditNoteCommand", CreditNote(7, "CN-0005", 10m))).Message);
        // Refused credit notes leave no payment rows.
        Assert.Equal(0, await _program.ScalarAsync<int>("SELECT COUNT(*) FROM Collection.CollectionReport WHERE PaymentRefNumber IN ('CN-0004', 'CN-0005')"));
    }

    [Fact]
    public async Task ModifyPayment_needs_an_approval_of_a_known_type_and_moves_a_revenue_with_its_agency()
    {
        await _program.NotifyAsync("MP-0002", 400m);
        Task<Response<string>> Modify(object request) => _program.PostAsync<string>("ModifyPaymentCommand", request);

        // A freshly stored payment has no approval, so any change is refused.
        Assert.Equal("Modification is not allowed for this payment", (await Modify(new { PaymentRefNumber = "MP-0002", PayerName = "X" })).Message);
        Assert.Equal("Collection record not found", (await Modify(new { PaymentRefNumber = "MP-9999", PayerName = "X" })).Message);
        // Type 9 is not a known modification type.
        await _program.ExecuteAsync("UPDATE Collection.CollectionReport SET IsModificationAllowed = 1, ModificationTypeId = 9 WHERE PaymentRefNumber = 'MP-0002'");
        Assert.Equal("Invalid modification type", (await Modify(new { PaymentRefNumber = "MP-0002", PayerName = "X" })).Message);

        // The payment's agency and revenue are set to 'OLD' so the change can show the agency
        // following the new revenue.
        await _program.ExecuteAsync("UPDATE Collection.CollectionReport SET ModificationTypeId = 1, AgencyCode = 'OLD', RevenueCode = 'OLD' WHERE PaymentRefNumber = 'MP-0002'");
        Assert.Equal("Invalid revenue code", (await Modify(new { PaymentRefNumber = "MP-0002", RevenueCode = "NOPE" })).Message);
        Assert.True((await Modify(new { PaymentRefNumber = "MP-0002", RevenueCode = _program.RevenueCode })).Succeeded);
        // After the change the agency comes from the new revenue, and the type is cleared to NULL.
        Assert.Equal("PAY01", await _program.ScalarAsync<string>("SELECT AgencyCode FROM Collection.CollectionReport WHERE PaymentRefNumber = 'MP-0002' AND RevenueCode = @code AND ModificationTypeId IS NULL", new { code = _program.RevenueCode }));
        // The approval was used up by the change above.
        Assert.Equal("Modification is not allowed for this payment", (await Modify(new { PaymentRefNumber = "MP-0002", PayerName = "X" })).Message);
    }

    [Fact]
    public async Task ModifyPaymentDetails_leaves_assessed_payments_and_unknown_revenues_alone()
    {
        // Once an assessment number is stored, the payment counts as assessed and its details are
        // locked.
        await _program.NotifyAsync("MD-0002", 450m, assessmentNo: "ASN-MD-2");
        object Details(string paymentRefNumber, string revenueCode) => new { PaymentRefNumber = paymentRefNumber, PayerName = "Chidi Obi", RevenueCode = revenueCode, AgencyCode = "PAY01" };

        Assert.Equal("Transaction Unsuccessful.", (await _program.PostAsync<string>("ModifyPaymentDetailsCommand", Details("MD-0002", _program.RevenueCode))).Message);
        Assert.Equal("Transaction Unsuccessful. - Unknown Revenue Details NOPE", (await _program.PostAsync<string>("ModifyPaymentDetailsCommand", Details("MD-0002", "NOPE"))).Message);
        Assert.Equal("Transaction Unsuccessful. This Payment Ref. No. MD-9999 Not Found.", (await _program.PostAsync<string>("ModifyPaymentDetailsCommand", Details("MD-9999", _program.RevenueCode))).Message);
        // None of the refused requests changed the payer.
        Assert.Equal("Adewale Johnson", await _program.ScalarAsync<string>("SELECT PayerName FROM Collection.CollectionReport WHERE PaymentRefNumber = 'MD-0002'"));
    }

    [Fact]
    public async Task UpdateCollectionAutomatic_answers_the_procedure_message_for_an_unknown_payment()
    {
        // The message is the one the stored procedure gives for a reference it cannot find.
        var response = await _program.PostAsync<string>("UpdateCollectionAutomaticCommand", new { PaymentRefNumber = "UA-9999", AssessmentNo = "ASN", PayerUtin = "N-1" });

        Assert.False(response.Succeeded);
        Assert.Equal("Payment Ref. No. UA-9999 not found.", response.Message);
    }

    [Fact]
    public async Task GetAllPaymentsWithPagination_sorts_by_payer_name_when_no_order_is_given()
    {
        await _program.NotifyAsync("PG-0003", 20m);
        // The "AAAA" prefix puts this payer ahead of the other names in the shared database when
        // sorted by payer name.
        await _program.ExecuteAsync("UPDATE Collection.CollectionReport SET PayerName = 'AAAA First Payer' WHERE PaymentRefNumber = 'PG-0003'");

        // With no Orderby or Direction given, the query sorts by payer name in ascending order.
        var page = await _program.PostAsync<PDMSCollectionReportDto>("GetAllPaymentsWithPaginationQuery", new { PageNumber = 1, PageSize = 1 });

        Assert.Equal("PG-0003", page.Data.collectionReportDetails.Single().PaymentRefNumber);
    }
}
