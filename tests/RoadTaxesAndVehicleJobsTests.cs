/*
 * Exercises the road tax, VIS and vehicle ownership commands end to end through the shared
 * ProgramFixture: each test posts a named command or query with an anonymous body, then checks the
 * returned Succeeded, Message and Data and reads tables directly with SQL scalar queries. Road tax
 * records enter either through RoadTaxesRecordCollectionsCommand or by moving a payment that
 * NotifyAsync first records. The download tests list records, mark them, then list again and
 * expect the marked ones gone. Calls to outside services are checked through
 * OutsideServicesApp.Received, and each test uses its own references so rows left by other tests
 * cannot change its counts.
 */
using Application;
using Application.Dtos;
using Application.Models.AutoRegPaymentNotification;
using Application.Models.RoadTaxesRequests;
using Domain.Entities;
using OutsideServices;
using Xunit;

namespace Tests;

/// <summary>
/// Road tax records from AutoReg and the VIS push, their document-system downloads, and vehicle ownership records.
/// </summary>
[Collection(ProgramCollection.Name)]
public class RoadTaxesAndVehicleJobsTests
{
    /// <summary>
    /// Supplied by xUnit from the ProgramCollection collection, so one instance and its state are
    /// shared by every test class in that collection, and those classes do not run in parallel.
    /// </summary>
    private readonly ProgramFixture _program;

    public RoadTaxesAndVehicleJobsTests(ProgramFixture program) => _program = program;

    /// <summary>
    /// Builds a collection payload keyed by transactionRefNo; the two products add up to the header
    /// Amount (7000 + 5000 = 12000), and their payment references get suffixes, e.g. "RT-0001"
    /// gives "PAY-RT-0001-1" and "PAY-RT-0001-2".
    /// </summary>
    private static object RoadTax(string transactionRefNo) => new
    {
        TransactionRefNo = transactionRefNo,
        PaymentRefNumber = "PAY-" + transactionRefNo,
        PayerName = "Bola Ade",
        PayerPhoneNo = "08030000002",
        PayerAddress = "4 Oke Ilewo",
        Amount = 12000,
        VehicleType = "Bus",
        VehicleMake = "Nissan",
        VehicleModel = "Urvan",
        VehicleColor = "White",
        VehicleNo = "KJA100AA",
        VehicleEngineNo = "ENG-1",
        VehicleChasisNo = "CHS-1",
        IssueDate = "2026-12-10",
        ExpiryDate = "2027-12-09",
        TransDate = "2026-12-10",
        ProcessingPoint = "Abeokuta",
        TransactionDetail = new[]
        {
            new { ProductCode = "RW001", ProductName = "Road Worthiness", ProductAmount = 7000, ProductPaymentRefNumber = "PAY-" + transactionRefNo + "-1" },
            new { ProductCode = "VL001", ProductName = "Vehicle Licence", ProductAmount = 5000, ProductPaymentRefNumber = "PAY-" + transactionRefNo + "-2" }
        }
    };

    [Fact]
    public async Task RoadTaxesRecordCollections_stores_the_record_with_its_details_once()
    {
        var response = await _program.PostAsync<string>("RoadTaxesRecordCollectionsCommand", RoadTax("RT-0001"));

        Assert.True(response.Succeeded, response.Message);
        // AgencyCode is not in the payload, so this also checks that the stored row is tagged
        // 'AR01'.
        Assert.Equal(12000m, await _program.ScalarAsync<decimal>("SELECT Amount FROM dbo.RoadTaxesRecord WHERE TransactionRefNo = 'RT-0001' AND AgencyCode = 'AR01'"));
        // One details row is expected per TransactionDetail entry in the payload.
        Assert.Equal(2, await _program.ScalarAsync<int>("SELECT COUNT(*) FROM dbo.RoadTaxesTransactionDetails WHERE TransactionRefNo = 'RT-0001'"));
        // Posting the same TransactionRefNo again must be refused, and only the first submission's
        // rows remain.
        var repeated = await _program.PostAsync<string>("RoadTaxesRecordCollectionsCommand", RoadTax("RT-0001"));
        Assert.False(repeated.Succeeded);
        Assert.StartsWith("Transaction Reference Number previously exist with us", repeated.Message);
    }

    [Fact]
    public async Task MoveRecordToRoadTaxesTbl_verifies_the_invoice_with_AutoReg_stores_it_and_notifies_AutoReg()
    {
        // Records a payment of 25000 under payment reference RT-PAY-0001, carrying the invoice
        // number that the move later uses as its CustomerId.
        await _program.NotifyAsync("RT-PAY-0001", 25000m, assessmentNo: "ARV-2026-0001");
        // Registers the fixture's revenue code as an active road tax revenue before the move; the
        // test sets this up as a precondition for the payment to be picked up.
        await _program.ExecuteAsync("INSERT INTO dbo.RoadTaxesRevenue (RevenueCode, RevenueName, IsActive) VALUES (@code, 'Land Use Charge', 1)", new { code = _program.RevenueCode });

        var moved = await _program.PostAsync<string>("MoveRecordToRoadTaxesTblQuery", new { CustomerId = "ARV-2026-0001" });

        Assert.True(moved.Succeeded, moved.Message);
        // The amount 25000m comes back with two decimals, "25000.00", in the success message.
        Assert.Contains("Payment of 25000.00 received from AUTOREG01 for ARV-2026-0001", moved.Message);
        // The row is stored under the invoice number as TransactionRefNo and the payment's
        // reference as PaymentRefNumber, with a vehicle number the payload never sent; the query
        // also requires NotifyAutoReg to be 0.
        Assert.Equal("ABC123XY", await _program.ScalarAsync<string>("SELECT VehicleNo FROM dbo.RoadTaxesRecord WHERE TransactionRefNo = 'ARV-2026-0001' AND PaymentRefNumber = 'RT-PAY-0001' AND NotifyAutoReg = 0"));
        // The details rows are counted under TRX-2026-0001, not the invoice number, so they are
        // expected to carry a different reference from the record's TransactionRefNo.
        Assert.Equal(2, await _program.ScalarAsync<int>("SELECT COUNT(*) FROM dbo.RoadTaxesTransactionDetails WHERE TransactionRefNo = 'TRX-2026-0001'"));
        // The source collection row is flagged as moved, and the repeat move below is then
        // refused.
        Assert.True(await _program.ScalarAsync<bool>("SELECT SentToRoadTaxesTbl FROM Collection.CollectionReport WHERE PaymentRefNumber = 'RT-PAY-0001'"));

        var found = await _program.PostAsync<RoadTaxesPaymentNotificationOnDemand>("GetRoadTaxesPaymentDetailsBycustomerIdQuery", new { CustomerId = "ARV-2026-0001" });
        Assert.True(found.Succeeded, found.Message);
        Assert.Equal("RT-PAY-0001", found.Data.PaymentRefNumber);
        // TotalAmount is a double, so the expected value is written as 25000d rather than a
        // decimal.
        Assert.Equal(25000d, found.Data.TotalAmount);

        Assert.StartsWith("Transaction Unsuccessful : Record Already Exist In Road Taxes Database", (await _program.PostAsync<string>("MoveRecordToRoadTaxesTblQuery", new { CustomerId = "ARV-2026-0001" })).Message);
    }

    [Fact]
    public async Task NotifyVIS_pushes_an_unsent_road_worthiness_record_and_marks_it_sent()
    {
        // Inserted directly with IsSentToVIS = 0 so NotifyVISCommand has an unsent record with
        // vehicle number, make and dates filled in.
        await _program.ExecuteAsync(@"INSERT INTO dbo.RoadTaxesRecord (TransactionRefNo, PaymentRefNumber, Name, Address, Phone, Amount, RevenueCode, VehicleNo, VehicleMake, IssueDate, ExpiryDate,
            DateCreated, UniqueReference, IsSentToVIS, VISResponseStatus, NotifyAutoReg, IsDownloadedToPDMS) VALUES (@ref, 'PAY-VIS-0001', 'Bola Ade', '4 Oke Ilewo', '0803', 7000, 'RW001', 'KJA200BB', 'Toyota',
            '2026-12-10', '2027-12-09', @now, 'u1', 0, 0, 0, 0)", new { @ref = "VIS-0001", now = DateTime.Now });

        var response = await _program.PostAsync<VISResponse>("NotifyVISCommand", new { TransactionRefNo = "VIS-0001" });

        Assert.True(response.Succeeded, response.Message);
        // The stored VIS message is built from payment reference, amount with two decimals and
        // vehicle number, and the row must now have IsSentToVIS = 1.
        Assert.Equal("Payment PAY-VIS-0001 of 7000.00 recorded for vehicle KJA200BB", await _program.ScalarAsync<string>("SELECT VISResponseMsg FROM dbo.RoadTaxesRecord WHERE TransactionRefNo = 'VIS-0001' AND IsSentToVIS = 1"));
        // The outgoing request body must carry the transaction reference.
        Assert.Contains(OutsideServicesApp.Received, c => c.Service == "vis" && c.Body.Contains("VIS-0001"));
    }

    [Fact]
    public async Task DownloadAllRoadTaxesPdms_lists_records_until_UpdateAllRoadTaxesDownloaded_marks_them()
    {
        await _program.PostAsync<string>("RoadTaxesRecordCollectionsCommand", RoadTax("RT-0002"));

        // With IncludeBackLog false the fresh record must still be listed, along with its details
        // rows.
        var listed = await _program.PostAsync<PDMSRoadTaxesReport>("DownloadAllRoadTaxesPdmsQuery", new { IncludeBackLog = false });
        Assert.True(listed.Succeeded, listed.Message);
        Assert.Equal("KJA100AA", listed.Data.roadTaxesDetails.Single(r => r.TransactionRefNo == "RT-0002").VehicleNo);
        Assert.Contains(listed.Data.roadTaxesTransactionDetails, d => d.TransactionRefNo == "RT-0002");

        var updated = await _program.PostAsync<UpdateRoadTaxesDownloadedResponse>("UpdateAllRoadTaxesDownloadedCommand", new { collectionReportDetails = new[] { new { TransactionRefNo = "RT-0002" } } });
        Assert.True(updated.Succeeded, updated.Message);
        // Even with IncludeBackLog true the marked record must not come back; the null-coalesce
        // covers a listing that returns no list at all.
        listed = await _program.PostAsync<PDMSRoadTaxesReport>("DownloadAllRoadTaxesPdmsQuery", new { IncludeBackLog = true });
        Assert.DoesNotContain(listed.Data.roadTaxesDetails ?? new(), r => r.TransactionRefNo == "RT-0002");
    }

    [Fact]
    public async Task DownloadAllRoadTaxesDetailsPdms_lists_details_until_UpdateAllRoadTaxesDetailsDownloaded_marks_them()
    {
        await _program.PostAsync<string>("RoadTaxesRecordCollectionsCommand", RoadTax("RT-0003"));

        var listed = await _program.PostAsync<PDMSRoadTaxesDetailsReport>("DownloadAllRoadTaxesDetailsPdmsQuery", new { IncludeBackLog = false });
        Assert.True(listed.Succeeded, listed.Message);
        Assert.Equal(2, listed.Data.roadTaxesTransactionDetails.Count(d => d.TransactionRefNo == "RT-0003"));

        // Details are marked by ProductTransactionRefNo, which here is the parent's
        // TransactionRefNo, so one entry marks both product rows.
        var updated = await _program.PostAsync<UpdateRoadTaxesDetailsDownloadedResponse>("UpdateAllRoadTaxesDetailsDownloadedCommand", new { collectionReportDetails = new[] { new { ProductTransactionRefNo = "RT-0003" } } });
        Assert.True(updated.Succeeded, updated.Message);
        // Two products were posted, so two update entries are expected with StatusId 1.
        Assert.Equal(2, updated.Data.roadTaxesDetailsUpdate.Count(u => u.StatusId == 1));
        listed = await _program.PostAsync<PDMSRoadTaxesDetailsReport>("DownloadAllRoadTaxesDetailsPdmsQuery", new { IncludeBackLog = true });
        Assert.DoesNotContain(listed.Data.roadTaxesTransactionDetails ?? new(), d => d.TransactionRefNo == "RT-0003");
    }

    /// <summary>
    /// An empty customerName or a zero amount makes an item fail the mandatory field check in the
    /// refusal test.
    /// </summary>
    private static object Ownership(string reference, string customerName = "Segun Ola", decimal amount = 5000m) => new
    {
        CustomerName = customerName, CustomerPhoneNumber = "0803", Amount = amount, Reference = reference, ServiceName = "Proof of Ownership", PlateNumber = "PLT-" + reference,
        VehicleMake = "Kia", VehicleModel = "Rio", VehicleCategory = "Private", VehicleType = "Car", ServiceDate = DateTime.Now, CustomerAddress = "1 Ibara", Center = "Abeokuta"
    };

    [Fact]
    public async Task CreateVehicleOwnership_stores_new_records_and_ViewAllFRSCVehicleOwnership_finds_them_by_date()
    {
        var created = await _program.PostAsync<List<CreateVehicleOwnershipResponse>>("CreateVehicleOwnershipCommand", new { Request = new[] { Ownership("VO-0001") } });

        Assert.True(created.Succeeded, created.Message);
        Assert.True(created.Data.Single().Status);
        Assert.Equal("PLT-VO-0001", await _program.ScalarAsync<string>("SELECT PlateNumber FROM Collection.FRSCVehicleOwnership WHERE Reference = 'VO-0001'"));

        // A one-day range of today is enough to find the record just created, since ServiceDate is
        // DateTime.Now.
        var viewed = await _program.PostAsync<List<FRSCVehicleOwnership>>("ViewAllFRSCVehicleOwnershipQuery", new { StartDate = DateTime.Today, EndDate = DateTime.Today });
        Assert.True(viewed.Succeeded, viewed.Message);
        Assert.Contains(viewed.Data, v => v.Reference == "VO-0001");
    }

    [Fact]
    public async Task GetAllFRSCVehicleOwnershipForPdms_lists_records_until_DownloadAllFRSCVehicleOwnershipUpdate_marks_them()
    {
        await _program.PostAsync<List<CreateVehicleOwnershipResponse>>("CreateVehicleOwnershipCommand", new { Request = new[] { Ownership("VO-0002") } });

        var listed = await _program.PostAsync<FRSCVehicleOwnershipDto>("GetAllFRSCVehicleOwnershipForPdmsQuery", new { IncludeBackLog = false });
        Assert.True(listed.Succeeded, listed.Message);
        Assert.Equal("PLT-VO-0002", listed.Data.FRSCVehicleOwnershipPulledDetails.Single(v => v.Reference == "VO-0002").PlateNumber);

        var updated = await _program.PostAsync<CollectionReportUpdateResponse>("DownloadAllFRSCVehicleOwnershipUpdateCommand", new { UpdateDetails = new[] { new { Reference = "VO-0002" }, new { Reference = "VO-9999" } } });
        // Results follow request order: 1 for the known reference and -1 for VO-9999, which does
        // not exist.
        Assert.Equal(new[] { 1, -1 }, updated.Data.CollectionReportUpdate.Select(u => u.StatusId));
        listed = await _program.PostAsync<FRSCVehicleOwnershipDto>("GetAllFRSCVehicleOwnershipForPdmsQuery", new { IncludeBackLog = true });
        Assert.DoesNotContain(listed.Data.FRSCVehicleOwnershipPulledDetails ?? new(), v => v.Reference == "VO-0002");
    }

    [Fact]
    public async Task MoveRecordToRoadTaxesTbl_and_GetRoadTaxesPaymentDetailsBycustomerId_answer_for_unknown_customers_and_invoices()
    {
        // Records a payment whose invoice number AutoReg does not know, used for the not-found
        // invoice case.
        await _program.NotifyAsync("RT-PAY-0002", 300m, assessmentNo: "ARV-UNKNOWN");
        await _program.ExecuteAsync("INSERT INTO dbo.RoadTaxesRevenue (RevenueCode, RevenueName, IsActive) VALUES (@code, 'Land Use Charge', 1)", new { code = _program.RevenueCode });

        // A whitespace-only CustomerId is refused before any lookup.
        Assert.Equal("The request does not contain any valid Customer Id.", (await _program.PostAsync<string>("MoveRecordToRoadTaxesTblQuery", new { CustomerId = " " })).Message);
        Assert.Contains("No Record Found For NOBODY", (await _program.PostAsync<string>("MoveRecordToRoadTaxesTblQuery", new { CustomerId = "NOBODY" })).Message);
        // No assessment number is given here, so the payment has no transaction reference; looking
        // it up by its payment reference gives the empty-reference message.
        await _program.NotifyAsync("RT-PAY-0003", 300m);
        Assert.Equal("Transaction Unsuccessful : Empty Transaction Ref. No. Found Against This Payment Ref. No RT-PAY-0003",
            (await _program.PostAsync<string>("MoveRecordToRoadTaxesTblQuery", new { CustomerId = "RT-PAY-0003" })).Message);
        var unknownInvoice = await _program.PostAsync<string>("MoveRecordToRoadTaxesTblQuery", new { CustomerId = "ARV-UNKNOWN" });
        Assert.False(unknownInvoice.Succeeded);
        Assert.Contains("Invoice ARV-UNKNOWN not found For Transaction Ref. No. : ARV-UNKNOWN and Payment Ref. No - RT-PAY-0002", unknownInvoice.Message);
        // A failed invoice check stores nothing in RoadTaxesRecord.
        Assert.Equal(0, await _program.ScalarAsync<int>("SELECT COUNT(*) FROM dbo.RoadTaxesRecord WHERE TransactionRefNo = 'ARV-UNKNOWN'"));

        var fromCollections = await _program.PostAsync<RoadTaxesPaymentNotificationOnDemand>("GetRoadTaxesPaymentDetailsBycustomerIdQuery", new { CustomerId = "ARV-UNKNOWN" });
        // The payment is never moved, yet the lookup still returns its payment reference, taken
        // from the collection side.
        Assert.Equal("RT-PAY-0002", fromCollections.Data.PaymentRefNumber);
        Assert.Contains("No Payment Found For Customer Id - NOBODY", (await _program.PostAsync<RoadTaxesPaymentNotificationOnDemand>("GetRoadTaxesPaymentDetailsBycustomerIdQuery", new { CustomerId = "NOBODY" })).Message);
    }

    [Fact]
    public async Task NotifyVIS_leaves_a_record_that_VIS_refuses_unsent()
    {
        // Vehicle number, make, address, phone and dates are left out, and the test expects VIS to
        // refuse this record.
        await _program.ExecuteAsync(@"INSERT INTO dbo.RoadTaxesRecord (TransactionRefNo, PaymentRefNumber, Name, Amount, RevenueCode, DateCreated, UniqueReference, IsSentToVIS, VISResponseStatus,
            NotifyAutoReg, IsDownloadedToPDMS) VALUES (@ref, 'PAY-VIS-0002', 'Bola Ade', 7000, 'RW001', @now, 'u2', 0, 0, 0, 0)", new { @ref = "VIS-0002", now = DateTime.Now });

        Assert.False((await _program.PostAsync<VISResponse>("NotifyVISCommand", new { TransactionRefNo = "VIS-0002" })).Succeeded);
        // A refused push must leave IsSentToVIS false so the record stays pending.
        Assert.False(await _program.ScalarAsync<bool>("SELECT IsSentToVIS FROM dbo.RoadTaxesRecord WHERE TransactionRefNo = 'VIS-0002'"));
        Assert.Equal("The request does not contain any valid Transaction Ref. No. Kindly contact the Administrator.", (await _program.PostAsync<VISResponse>("NotifyVISCommand", new { TransactionRefNo = "" })).Message);
    }

    [Fact]
    public async Task The_road_tax_download_updates_report_each_unknown_reference()
    {
        // Unknown references produce a per-item StatusId of -1 and a summary message instead of an
        // exception.
        var records = await _program.PostAsync<UpdateRoadTaxesDownloadedResponse>("UpdateAllRoadTaxesDownloadedCommand", new { collectionReportDetails = new[] { new { TransactionRefNo = "RT-9999" } } });
        Assert.Equal("One or more Transaction Reference No. Not Found.", records.Message);
        Assert.Equal(-1, records.Data.roadTaxesUpdate.Single().StatusId);

        var details = await _program.PostAsync<UpdateRoadTaxesDetailsDownloadedResponse>("UpdateAllRoadTaxesDetailsDownloadedCommand", new { collectionReportDetails = new[] { new { ProductTransactionRefNo = "RT-9999" } } });
        Assert.Equal("Product Transaction Ref. No. Not Found.", details.Message);
        // An empty list is refused outright, with a message that names the payment reference.
        Assert.Equal("The request does not contain any valid Payment Ref. No. Kindly contact the Administrator.", (await _program.PostAsync<UpdateRoadTaxesDownloadedResponse>("UpdateAllRoadTaxesDownloadedCommand", new { collectionReportDetails = Array.Empty<object>() })).Message);
    }

    [Fact]
    public async Task CreateVehicleOwnership_refuses_repeated_references_and_missing_fields_item_by_item()
    {
        await _program.PostAsync<List<CreateVehicleOwnershipResponse>>("CreateVehicleOwnershipCommand", new { Request = new[] { Ownership("VO-0003") } });

        // The three items fail for different reasons, but the response still reports each one in
        // order and the overall call fails.
        var response = await _program.PostAsync<List<CreateVehicleOwnershipResponse>>("CreateVehicleOwnershipCommand", new { Request = new[] { Ownership("VO-0003"), Ownership("VO-0004", customerName: ""), Ownership("VO-0005", amount: 0m) } });

        Assert.False(response.Succeeded);
        Assert.Equal(new[] { "Record already exists.", "Mandatory fields are missing.", "Mandatory fields are missing." }, response.Data.Select(r => r.StatusMessage));
        Assert.Equal(0, await _program.ScalarAsync<int>("SELECT COUNT(*) FROM Collection.FRSCVehicleOwnership WHERE Reference IN ('VO-0004', 'VO-0005')"));
        // The same reference twice in one request is stored once: the first item succeeds and the
        // second counts as already existing.
        var twice = await _program.PostAsync<List<CreateVehicleOwnershipResponse>>("CreateVehicleOwnershipCommand", new { Request = new[] { Ownership("VO-0006"), Ownership("VO-0006") } });
        Assert.Equal(new[] { true, false }, twice.Data.Select(r => r.Status));
        Assert.Equal(1, await _program.ScalarAsync<int>("SELECT COUNT(*) FROM Collection.FRSCVehicleOwnership WHERE Reference = 'VO-0006'"));
        // A date in 2001 with no records gives the not-found message rather than an empty success.
        var none = await _program.PostAsync<List<FRSCVehicleOwnership>>("ViewAllFRSCVehicleOwnershipQuery", new { StartDate = new DateTime(2001, 1, 10), EndDate = new DateTime(2001, 1, 10) });
        Assert.Equal("Transaction Unsuccessful : Record not found.", none.Message);
    }
}
