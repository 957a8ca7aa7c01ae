/*
 * Serves lookups of active collection banks, bank branches and agency revenues, and applies
 * assessment normalization or credit notes to collection rows. It also routes payment
 * notifications by provider code, records vehicle ownership submissions, and flags collection and
 * vehicle ownership rows as downloaded. Every method works through _context. The lookups return
 * Response wrappers holding a Succeeded flag, a message and a Data list, and they let exceptions
 * propagate. The command methods catch exceptions and report failure through MessageClass,
 * GalriNoResponseStatusEntity or Response instead. The batch methods return one status entry per
 * input item, so a batch can partly succeed.
 */
using Application;
using Application.Commands;
using Application.Dtos;
using Application.Enums;
using Application.Exceptions;
using Application.Interfaces;
using Application.PaymentNotificationResponses;
using Application.Queries;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.Helpers;
using AutoMapper;
using Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Infrastructure.Persistence.Repositories;

public partial class EntityManagerAsync : IEntityManager
{
    /// <summary>
    /// Returns the active collection banks as code-and-name pairs sorted by bank name. The
    /// projection runs inside the query, so only those two columns are read.
    /// </summary>
    public async Task<Response<List<CollectionBankDto>>> GetAllIGRBanksForInterNalUse(
        GetAllIGRBanksForInterUseQuery request, CancellationToken cancellationToken)
    {
        var emptyData = new List<CollectionBankDto>();

        var bc = new Response<List<CollectionBankDto>>();

        // AsNoTracking keeps the context from tracking these rows, since nothing here is saved.
        var collectionBanks = await _context.CollectionBanks.AsNoTracking()
            .Where(song => song.IsActive == true)
            .Select(song => new CollectionBankDto()
            {
                BankCode = song.BankCode,
                BankName = song.BankName,
            })
            .OrderBy(x => x.BankName)
            .ToListAsync(cancellationToken)
            .ConfigureAwait(false);

        // With no active bank, the reply still carries an empty list rather than a null Data, with
        // Succeeded false.
        if (!collectionBanks.Any())
        {
            bc.Succeeded = false;
            bc.Message = "Record not found.";
            bc.Data = emptyData;

            return bc;
        }

        bc.Succeeded = true;
        bc.Message = "Transaction Successful.";
        bc.Data = collectionBanks;

        return bc;
    }

    /// <summary>
    /// Pairs each active external revenue with its external agency for the configured merchant and
    /// returns the pairs sorted by agency name. An agency with two revenues gives two rows. A
    /// revenue whose AgencyId matches none of the loaded agencies is dropped by the join.
    /// </summary>
    public async Task<Response<List<AgenciesRevenueDto>>> GetAllAgenciesRevenueAsync(
        GetAllAgenciesRevenueQuery request, CancellationToken cancellationToken)
    {
        var revenueResult = new List<CollectionRevenue>();
        var agenciesResult = new List<CollectionAgency>();
        var resultsData = new List<AgenciesRevenueDto>();
        var bc = new Response<List<AgenciesRevenueDto>>();


        // Both lists are loaded in full before joining, so the join below runs in memory, not in
        // the database.
        revenueResult = await _context.CollectionRevenues
            .Where(x => x.IsActive == true && x.IsInternal == false)
            .ToListAsync(cancellationToken)
            .ConfigureAwait(false);

        // Only agencies whose MerchantCode equals _appSettings.MerchantCode take part, which
        // limits the output to that merchant.
        agenciesResult = await _context.CollectionAgencys
            .Where(x => x.MerchantCode == _appSettings.MerchantCode && x.IsInternal == false)
            .ToListAsync(cancellationToken)
            .ConfigureAwait(false);

        // This query is deferred. It is evaluated once by Any() and again by ToList() below.
        var results = from o in revenueResult
            join t in agenciesResult
                on o.AgencyId equals t.AgencyId
            select new AgenciesRevenueDto
            {
                AgencyCode = t.AgencyCode,
                AgencyName = t.AgencyName,
                RevenueCode = o.RevenueCode,
                RevenueName = o.RevenueName
            };


        // An empty join, whether from no revenues, no agencies or no matching AgencyId, is
        // reported as not found with an empty list.
        if (!results.Any())
        {
            bc.Succeeded = false;
            bc.Message = "Record not found.";
            bc.Data = resultsData;

            return bc;
        }

        resultsData = results.OrderBy(x => x.AgencyName).ToList();

        bc.Succeeded = true;
        bc.Message = "Transaction Successful.";
        bc.Data = resultsData;

        return bc;
    }

    /// <summary>
    /// Returns the active branches of the bank named by request.BankCode, sorted by branch name and
    /// mapped to DTOs. Both the not-found and the success messages echo the bank code.
    /// </summary>
    public async Task<Response<List<CollectionBankBranchDto>>> GetAllIGRBanksBranch(
        GetAllIGRBanksBranchQuery request, CancellationToken cancellationToken)
    {
        var emptyData = new List<CollectionBankBranchDto>();

        var bc = new Response<List<CollectionBankBranchDto>>();

        var banksBranch = await _context.CollectionBankBranchs.AsNoTracking()
            .Where(song => song.IsActive == true && song.BankCode == request.BankCode)
            .OrderBy(x => x.BranchName)
            .ToListAsync(cancellationToken)
            .ConfigureAwait(false);

        if (!banksBranch.Any())
        {
            bc.Succeeded = false;
            bc.Message = "Record not found for Bank Code : " + request.BankCode;
            bc.Data = emptyData;

            return bc;
        }

        // Mapping runs only after the emptiness check, so a not-found reply never reaches the
        // mapper.
        var data = _mapper.Map<List<CollectionBankBranchDto>>(banksBranch);

        bc.Succeeded = true;
        bc.Message = "Transaction Successful for Bank Code : " + request.BankCode;
        bc.Data = data;

        return bc;
    }

    /// <summary>
    /// Handles an assessment normalization or credit note by the request's SourceId. Every outcome,
    /// including a caught exception, comes back as a MessageClass with StatusId 1 for success or -1
    /// for failure.
    /// </summary>
    public async Task<MessageClass> ProcessAssNormOrCreditNote(AssNormOrCreditNoteCommand request,
        CancellationToken cancellationToken)
    {
        var bc = new MessageClass();

        try
        {
            // SourceId 2 applies the proposed amount to an existing collection row; 3 and 4 insert
            // a new row through the same helper. Any other id ends in the default branch with
            // StatusId -1 and an "Unknown Source Id" message.
            switch (request.SourceId)
            {
                case 2:
                    // Source 2 works on existing collection rows with the given payment reference.
                    // Only the first row found is changed.
                    var roadTaxIncompleteNormalizationOrCreditNote = await _context.CollectionReports
                        .Where(x => x.PaymentRefNumber == request.PaymentRefNumber).ToListAsync(cancellationToken)
                        .ConfigureAwait(false);

                    // An unknown payment reference stops here with StatusId -1, and nothing is
                    // saved.
                    if (!roadTaxIncompleteNormalizationOrCreditNote.Any())
                    {
                        bc.StatusId = -1;
                        bc.StatusMessage = "Payment Reference No. Not Found For :- " + request.PaymentRefNumber;
                        break;
                    }

                    //lets get that first entity from our databse query:
                    var firstData = roadTaxIncompleteNormalizationOrCreditNote.FirstOrDefault();
                    if (firstData != null)
                    {
                        // The proposed amount must not exceed the balance. For example, a balance
                        // of 5000 accepts 3000 and adds it to AmountUsed, while 6000 falls through
                        // to the rejection below. An amount equal to the balance is accepted.
                        if (firstData.PaymentBalance >= request.ProposedAmount)
                        {
                            // Only AmountUsed is increased here. The row is also marked used and
                            // pushed, and it takes the request's assessment number.
                            firstData.AmountUsed = firstData.AmountUsed + request.ProposedAmount;
                            firstData.IsPushedToPlatformOwner = true;
                            firstData.AssessmentNo = request.AssessmentNo;
                            firstData.IsUsed = true;

                            // A save that writes no rows is reported as a failure, even though the
                            // changes were made on the tracked entity.
                            if (await _context.SaveChangeAsync() > 0)
                            {
                                bc.StatusId = 1;
                                bc.StatusMessage = "Record updated successfully in collection database For :- " +
                                                   request.PaymentRefNumber;
                            }
                            else
                            {
                                bc.StatusId = -1;
                                bc.StatusMessage = "Unable to update record in collections table successfully For :- " +
                                                   request.PaymentRefNumber;
                            }

                            // This break leaves the switch, so the rejection that follows is
                            // reached only when the balance is smaller than the proposed amount.
                            break;
                        }
                    }

                    bc.StatusId = -1;
                    bc.StatusMessage = "Proposed Amount can't be greater than Payment Balance For Payment Ref. No. :- " +
                                       request.PaymentRefNumber;


                    break;
                case 3:
                    // For sources 3 and 4, the helper's MessageClass replaces bc entirely and
                    // becomes the result.
                    bc = await InsertIntoCollectionsTable(request, null, cancellationToken);

                    break;
                case 4:
                    bc = await InsertIntoCollectionsTable(request, null, cancellationToken);

                    break;
                default:
                    bc.StatusMessage = $"Unknown Source Id :- {request.SourceId}";
                    bc.StatusId = -1;
                    break;
            }
        }
        catch (Exception exception)
        {
            // The caller gets only a generic message. The exception text is written to the log at
            // critical level, tagged with this method's name.
            var message = exception.Output();
            _logger.LogCritical(message + ". Source : ProcessAssNormOrCreditNote");
            bc.StatusId = -1;
            bc.StatusMessage =
                "A critical error occurred while processing the Assessment Normalization Or CreditNote. Please contact the support team.";

            return bc;
        }

        return bc;
    }

    /// <summary>
    /// Routes a single payment notification by its provider code. When CollectionReportDetails is
    /// null, none of the branches run, and the default MessageClass is returned unchanged.
    /// </summary>
    public async Task<MessageClass> PaymentNotificationAsync(PaymentNotificationCommand request,
        CancellationToken cancellationToken)
    {
        var bc = new MessageClass();

        try
        {
            // The else below belongs to the inner TryParse, not to this null check, so a null
            // detail object produces no error message.
            if (request.CollectionReportDetails != null)
                if (Enum.TryParse(request.CollectionReportDetails.ProviderCode, out ColProviderCode codeResult))
                    switch (codeResult)
                    {
                        // An FRSC notification is accepted but does nothing here, and the
                        // untouched default MessageClass is returned.
                        case ColProviderCode.FRSC:
                            break;
                        case ColProviderCode.DMV:
                            bc = await ProcessPaymentNotification(request.CollectionReportDetails, null,
                                cancellationToken);
                            break;

                        // This branch is reached by a string that parses to a ColProviderCode with
                        // no case above, such as a number outside the named values.
                        default:
                            bc.StatusMessage = $"Unknown Source Id :- {codeResult}";
                            bc.StatusId = -1;
                            break;
                    }
                else
                {
                    // This branch handles a provider code that does not parse to a
                    // ColProviderCode.
                    bc.StatusMessage = $"Invalid Collection Provider code - {codeResult}";
                    bc.StatusId = -1;
                }
        }
        catch (Exception exception)
        {
            var message = exception.Output();
            _logger.LogError(message + ". Source : PaymentNotificationAsync");
            bc.StatusId = -1;
            bc.StatusMessage =
                "A critical error occurred while processing the payment notification. Please contact the support team.";

            return bc;
        }

        return bc;
    }

    /// <summary>
    /// Handles two independent inputs. The first is a single notification in request, and the
    /// second is a batch in input. When both are given, the batch block runs second and its status
    /// and message overwrite those from request.
    /// </summary>
    public async Task<GalriNoResponseStatusEntity<Application.Models.Collections.CollectionReportOutput>>
        ExternalPaymentNotificationAsync(PaymentNotificationCommand? request = null, ExternalPaymentNotificationCommand input = null,
            CancellationToken cancellationToken = default)
    {
        var bc = new GalriNoResponseStatusEntity<Application.Models.Collections.CollectionReportOutput>();

        try
        {
            // msg carries the outcome of the request block and is reused by the batch block.
            var msg = new MessageClass();
            if (request != null && request.CollectionReportDetails != null)
                if (Enum.TryParse(request.CollectionReportDetails.ProviderCode, out ColProviderCode codeResult))
                    switch (codeResult)
                    {
                        // Only DMV is processed on the request path. FRSC here lands in the
                        // default branch as an unknown source.
                        case ColProviderCode.DMV:
                            msg = await ProcessPaymentNotification(request.CollectionReportDetails, null,
                                cancellationToken);
                            bc.Status = msg.IsSuccessful;
                            bc.StatusMessage = msg.StatusMessage;
                            break;

                        default:
                            msg.StatusMessage = $"Unknown Source Id :- {codeResult}";
                            msg.StatusId = -1;
                            bc.Status = msg.IsSuccessful;
                            bc.StatusMessage = msg.StatusMessage;
                            break;
                    }
                else
                {
                    msg.StatusMessage = $"Invalid Collection Provider code - {codeResult}";
                    msg.StatusId = -1;
                    bc.Status = msg.IsSuccessful;
                    bc.StatusMessage = msg.StatusMessage;
                }

            // The input block keys on the batch's ColProviderCode to choose the provider.
            if (input != null && input.CollectionReportInputDetails != null)
                if (Enum.TryParse(input.CollectionReportInputDetails.ColProviderCode, out ColProviderCode codeResult))
                    switch (codeResult)
                    {
                        case ColProviderCode.DMV:
                            // Each report is processed in turn and gets its own entry. Status and
                            // message follow the first report that failed, or else the last report.
                            // An empty list leaves them at the MessageClass defaults.
                            MessageClass failed = null;
                            // The output echoes the batch's merchant code and collects one entry
                            // per processed report.
                            bc.ResponseObject = new Application.Models.Collections.CollectionReportOutput { MerchantCode = input.CollectionReportInputDetails.MerchantCode };
                            foreach (var collectionReport in input.CollectionReportInputDetails.CollectionReports)
                            {
                                msg = await ProcessPaymentNotification(collectionReport, null,
                                    cancellationToken);
                                failed ??= msg.IsSuccessful ? null : msg;
                                // Each entry pairs a report's payment reference with its own
                                // message, in input order, so callers can see which reports failed
                                // even when the overall status is set from another report.
                                bc.ResponseObject.CollectionReports.Add(new Application.Models.Collections.CollectionReportResponse { PaymentRefNumber = collectionReport.PaymentRefNumber, StatusMessage = msg.StatusMessage });
                            }
                            msg = failed ?? msg;

                            bc.Status = msg.IsSuccessful;
                            bc.StatusMessage = msg.StatusMessage;
                            break;

                        case ColProviderCode.FRSC:
                            // An FRSC batch is handed over whole, and the returned object replaces
                            // bc, discarding anything the request block set.
                            bc = await ProcessExternalPaymentNotification(input.CollectionReportInputDetails, cancellationToken);
                            break;

                        default:
                            // A parsed code without a case here fails with Status false and no
                            // response object.
                            bc.StatusMessage = $"Unknown Source Id :- {codeResult}";
                            bc.Status = false;
                            break;
                    }
                else
                {
                    bc.StatusMessage = $"Invalid Collection Provider code - {codeResult}";
                    bc.Status = false;
                }
        }
        catch (Exception exception)
        {
            // The details are logged at error level, and the caller sees only the generic failure
            // message.
            var message = exception.Output();
            _logger.LogError(message + ". Source : ExternalPaymentNotificationAsync");
            bc.Status = false;
            bc.StatusMessage =
                "A critical error occurred while processing the payment notification. Please contact the support team.";

            return bc;
        }

        return bc;
    }

    /// <summary>
    /// Marks collection rows as downloaded for each payment reference in the request and returns
    /// one status entry per reference. An empty request returns with Data null.
    /// </summary>
    public async Task<Response<CollectionReportUpdateResponse>> UpdateAllPaymentsDownloaded(
        DownloadAllPaymentsUpdateCommand request, CancellationToken cancellationToken)
    {
        var bc = new Response<CollectionReportUpdateResponse>();
        var collectionUpdateList = new List<CollectionReportUpdate>();
        var collectionResult = new CollectionReportUpdateResponse();

        try
        {
            // A failed item sets Succeeded and Message, and a later item's success does not clear
            // them. The per-item outcome is carried in the CollectionReportUpdate list.
            foreach (var item in request.collectionReportUpdateDetails)
            {
                var collectionUpdate = new CollectionReportUpdate();

                // Only rows not yet downloaded are matched. If a reference is repeated in the same
                // request, the second occurrence finds nothing and is reported as not found.
                var collectionReports = await _context.CollectionReports
                    .Where(x => x.PaymentRefNumber == item.PaymentRefNumber && x.IsDownloadedToPDMS == false)
                    .ToListAsync(cancellationToken)
                    .ConfigureAwait(false);

                if (!collectionReports.Any())
                {
                    bc.Succeeded = false;
                    bc.Message = "One or more Payment Reference No. Not Found.";
                    collectionUpdate.StatusMessage = "Payment Reference No. Not Found " + item.PaymentRefNumber;
                    collectionUpdate.StatusId = -1;
                    collectionUpdate.ReferenceNumber = item.PaymentRefNumber;
                    collectionUpdateList.Add(collectionUpdate);
                    // Data is rebuilt around the same growing list after each item, so it always
                    // reflects every item handled so far.
                    collectionResult = new CollectionReportUpdateResponse { CollectionReportUpdate = collectionUpdateList };
                    bc.Data = collectionResult;
                    continue;
                }

                var firstData = collectionReports.FirstOrDefault();
                if (firstData != null && !firstData.IsDownloadedToPDMS)
                {
                    firstData.IsDownloadedToPDMS = true;
                    // Each item is saved on its own. Items saved before a later failure or
                    // exception stay saved.
                    var result = await _context.SaveChangeAsync(cancellationToken);

                    if (result > 0)
                    {
                        // This check runs before the current entry is added. For example, if X is
                        // not found and then Y is saved, X's StatusId -1 keeps Succeeded false.
                        // With an empty list, All is true, so a successful first item sets
                        // Succeeded.
                        if (collectionUpdateList.All(x => x.StatusId == 1))
                        {
                            bc.Succeeded = true;
                            bc.Message = "Record updated successfully.";
                        }
                        collectionUpdate.StatusMessage = "Record updated successfully.";
                        collectionUpdate.StatusId = 1;
                        collectionUpdate.ReferenceNumber = item.PaymentRefNumber;
                    }
                    else
                    {
                        bc.Succeeded = false;
                        bc.Message = "Unable to update record.";
                        collectionUpdate.StatusMessage = "Unable to update record. " + item.PaymentRefNumber;
                        collectionUpdate.StatusId = -1;
                        collectionUpdate.ReferenceNumber = item.PaymentRefNumber;
                    }

                    collectionUpdateList.Add(collectionUpdate);
                    collectionResult = new CollectionReportUpdateResponse { CollectionReportUpdate = collectionUpdateList };
                    bc.Data = collectionResult;
                }
            }
        }
        catch (Exception exception)
        {
            // The exception text goes straight into Message. Data keeps the entries recorded
            // before the exception.
            var message = exception.Output();
            bc.Succeeded = false;
            bc.Message = message;

            return bc;
        }

        return bc;
    }

    /// <summary>
    /// Validates each ownership submission, stages the accepted ones, and saves them all in one
    /// call at the end. Data holds one entry per submitted item, in input order.
    /// </summary>
    public async Task<Response<List<CreateVehicleOwnershipResponse>>> CreateVehicleProofOfOwnership(
        CreateVehicleOwnershipCommand request, CancellationToken cancellationToken)
    {
        var response = new Response<List<CreateVehicleOwnershipResponse>>
        {
            Data = []
        };

        try
        {
            foreach (var item in request.Request)
            {
                // The reply entry echoes the item's reference and plate number whatever the
                // outcome.
                var issue = new CreateVehicleOwnershipResponse()
                {
                    Reference = item.Reference, PlateNumber = item.PlateNumber
                };


                // The duplicate check comes before field validation, so an existing reference, or
                // one accepted earlier in this request, is reported as a duplicate even when its
                // fields are also incomplete.
                if (await _context.FRSCVehicleOwnership.AnyAsync(v => v.Reference == item.Reference, cancellationToken)
                        .ConfigureAwait(false) || response.Data.Any(d => d.Status && d.Reference == item.Reference))
                {
                    issue.StatusMessage = "Record already exists.";
                    issue.Status = false;
                    response.Data.Add(issue);
                }
                else if (string.IsNullOrEmpty(item.CustomerName) || string.IsNullOrEmpty(item.PlateNumber) ||
                         item.Amount <= 0)
                {
                    issue.StatusMessage = "Mandatory fields are missing.";
                    issue.Status = false;
                    response.Data.Add(issue);
                }
                else
                {
                    // Accepted items are copied into the request DTO, and AutoMapper turns that
                    // into the stored entity.
                    var reqData = new VehicleOwnershipRequestDto
                    {
                        CustomerName = item.CustomerName,
                        CustomerPhoneNumber = item.CustomerPhoneNumber,
                        Amount = item.Amount,
                        Reference = item.Reference,
                        ServiceName = item.ServiceName,
                        PlateNumber = item.PlateNumber,
                        VehicleMake = item.VehicleMake,
                        VehicleModel = item.VehicleModel,
                        VehicleCategory = item.VehicleCategory,
                        VehicleType = item.VehicleType,
                        ServiceDate = item.ServiceDate,
                        CustomerAddress = item.CustomerAddress,
                        Center = item.Center
                    };

                    var res = _mapper.Map<FRSCVehicleOwnership>(reqData);
                    // AddAsync only stages the entity. Nothing is written until the single save
                    // below.
                    await _context.FRSCVehicleOwnership.AddAsync(res, cancellationToken).ConfigureAwait(false);

                    issue.StatusMessage = "Record received successfully.";
                    issue.Status = true;
                    response.Data.Add(issue);
                }
            }

            var result = 0;
            // When no item was accepted, the save is skipped, result stays 0, and the call reports
            // failure. This also happens for an empty request.
            if (response.Data.Any(x => x.Status))
            {
                result = await _context.SaveChangesAsync(cancellationToken: cancellationToken, user: null)
                    .ConfigureAwait(false);
            }

            // Succeeded reflects only whether the save wrote rows. Rejected items in a partly
            // accepted batch are visible only through their own entries.
            response.Succeeded = result > 0;
            response.Message =
                result > 0 ? "Records received successfully." : "Failed to process all records.";
        }
        catch (Exception ex)
        {
            // If the save throws, entries already marked "Record received successfully." stay in
            // Data, but Succeeded is false and Message holds the exception text.
            var message = ex.Output();
            response.Succeeded = false;

            response.Message = message;
        }

        return response;
    }

    /// <summary>
    /// Marks vehicle ownership records as downloaded for each reference, saving per item. The
    /// overall result is decided once at the end: Succeeded is true only when every entry has
    /// StatusId 1.
    /// </summary>
    public async Task<Response<CollectionReportUpdateResponse>> UpdateAllFRSCVehicleOwnershipDownloaded(
        DownloadAllFRSCVehicleOwnershipUpdateCommand request, CancellationToken cancellationToken)
    {
        var response = new Response<CollectionReportUpdateResponse>();
        var collectionUpdateList = new List<CollectionReportUpdate>();

        try
        {
            foreach (var item in request.UpdateDetails)
            {
                // Only records not yet downloaded are matched, so a reference repeated in the
                // request is reported as not found the second time.
                var collectionReports = await _context.FRSCVehicleOwnership
                    .Where(x => x.Reference == item.Reference && !x.IsDownloadedToPDMS)
                    .ToListAsync(cancellationToken)
                    .ConfigureAwait(false);

                if (!collectionReports.Any())
                {
                    AddCollectionUpdate(collectionUpdateList, item.Reference,-1,"Payment Reference No. Not Found " + item.Reference);
                   continue;
                }

                var firstData = collectionReports.FirstOrDefault();
                if (firstData != null)
                {
                    firstData.IsDownloadedToPDMS = true;
                    // A save that writes no rows records StatusId -1 for that reference but does
                    // not stop the loop.
                    var result = await _context.SaveChangesAsync(cancellationToken, user: null);

                    if (result > 0)
                    {
                        AddCollectionUpdate(collectionUpdateList, item.Reference,1, "Record updated successfully.");
                    }
                    else
                    {
                        AddCollectionUpdate(collectionUpdateList, item.Reference,-1,"Unable to update record. " + item.Reference);
                    }
                }
            }

            // For an empty request, All over the empty list is true, so the reply reports success
            // with an empty update list.
            response.Succeeded = collectionUpdateList.All(u => u.StatusId == 1);
            response.Message = response.Succeeded
                ? "All records updated successfully."
                : "Some records failed to update.";
            response.Data = new CollectionReportUpdateResponse { CollectionReportUpdate = collectionUpdateList };
        }
        catch (Exception ex)
        {
            // On an exception, Data stays unset even though items saved earlier remain flagged as
            // downloaded.
            response.Succeeded = false;
            response.Message = ex.Output();
        }

        return response;
    }

    /// <summary>
    /// Appends one status entry to the caller's list, which collects the per-reference results
    /// returned by the vehicle ownership download update.
    /// </summary>
    private void AddCollectionUpdate(
        List<CollectionReportUpdate> collectionUpdateList,
        string referenceNumber,
        int statusId,
        string statusMessage)
    {
        collectionUpdateList.Add(new CollectionReportUpdate
        {
            ReferenceNumber = referenceNumber,
            StatusId = statusId,
            StatusMessage = statusMessage
        });
    }
}
