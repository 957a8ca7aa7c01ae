/*
 * Marks road-tax records and road-tax transaction detail rows as downloaded to PDMS for each
 * reference in a request, and copies a split payment into the collection reports table. The two
 * update methods loop over request.collectionReportDetails and query rows whose IsDownloadedToPDMS
 * is still false. They flip that flag, save through _context.SaveChangeAsync, and append one
 * status item per outcome to a list that is wrapped into response.Data again after every item. A
 * success sets Succeeded to true only when no earlier status item failed, and any exception
 * replaces the response with the exception text and null Data. The split-payment method runs a
 * chain of lookups, each of which returns early with StatusId -1 on failure, then builds a
 * CollectionReportsDto from the first split row and its parent collection report, passes it to
 * InsertIntoCollectionsTable and then marks the split row as sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Application;
using Application.Commands;
using Application.Dtos;
using Application.Interfaces;
using Domain.Entities;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Each reference in the request gets one entry in the status list: StatusId 1 when it was
        /// flagged, -1 when it was not found or not saved. A failed reference sets Succeeded and
        /// Message, and a later reference's success does not clear them. An empty request returns a
        /// response with no Data.
        /// </summary>
        public async Task<Response<UpdateRoadTaxesDownloadedResponse>> UpdateAllRoadTaxesDownloaded(UpdateAllRoadTaxesDownloadedCommand request, CancellationToken cancellationToken)
        {
            // Message is overwritten by every failure, so after two failures it holds the second
            // one's text, for example "Unable to update record." following an earlier not-found
            // message.
            var response = new Response<UpdateRoadTaxesDownloadedResponse>();
            var updateRoadTaxesDownloadedResponse = new UpdateRoadTaxesDownloadedResponse();
            var updateRoadTaxesDownloadedResponseList = new List<UpdateRoadTaxesDownloadedResponse>();
            var roadTaxes = new RoadTaxesUpdate();
            // Holds one status item per processed reference, in request order; this is the list
            // the caller sees through Data.
            var roadTaxesList = new List<RoadTaxesUpdate>();
            var roadTaxesDetails = new RoadTaxesDetailsUpdate();
            var roadTaxesDetailsList = new List<RoadTaxesDetailsUpdate>();
            var error = string.Empty;

            try
            {
                // Example with references A (found and saved), B (no unflagged row) and C (found
                // and saved): the items are [1, -1, 1], Succeeded is true after A and false after
                // B, and it stays false after C because B's item is -1.
                foreach (var road in request.collectionReportDetails)
                {
                    // A new object per reference is needed because each one is added to the list;
                    // reusing a single instance would make every list entry point at the same
                    // object and show only the last status.
                    roadTaxes = new RoadTaxesUpdate();

                    // Rows already flagged are excluded, so sending the same reference a second
                    // time, after it has been marked, reports it as not found.
                    var rateTaxesRecords = await _context.RoadTaxesRecords.Where(x => x.TransactionRefNo == road.TransactionRefNo && x.IsDownloadedToPDMS == false).ToListAsync(cancellationToken).ConfigureAwait(false);
                    if (!rateTaxesRecords.Any())
                    {
                        response.Succeeded = false;
                        response.Message = $"One or more Transaction Reference No. Not Found.";
                        roadTaxes.StatusMessage = $"Transaction Reference No. Not Found.";
                        roadTaxes.StatusId = -1;
                        roadTaxes.ReferenceNumber = road.TransactionRefNo;
                        roadTaxesList.Add(roadTaxes);

                        // Data is given a new wrapper around the same growing list on every
                        // iteration, so whichever iteration runs last, Data exposes all items
                        // collected so far.
                        updateRoadTaxesDownloadedResponse = new UpdateRoadTaxesDownloadedResponse
                        {
                            roadTaxesUpdate = roadTaxesList,
                        };

                        response.Data = updateRoadTaxesDownloadedResponse;
                    }
                    else
                    {
                        // Only the first matching row is flagged, even when several unflagged rows
                        // share this TransactionRefNo; the rest keep IsDownloadedToPDMS false and
                        // will match again on the next call.
                        var roadTaxesDetail = rateTaxesRecords?.FirstOrDefault();
                        if (roadTaxesDetail != null)
                        {
                            roadTaxesDetail.IsDownloadedToPDMS = true;
                            // A positive saved-row count counts as success; a result of zero takes
                            // the "Unable to update record" branch.
                            if (await _context.SaveChangeAsync() > 0)
                            {
                                // The check runs before the current item is added, so for the
                                // first reference the list is empty and All returns true; once any
                                // earlier item is -1, this success leaves Succeeded and Message at
                                // their failure values.
                                if (roadTaxesList.All(x => x.StatusId == 1))
                                {
                                    response.Succeeded = true;
                                    response.Message = $"Record updated successfully.";
                                }
                                roadTaxes.StatusMessage = $"Record updated successfully.";
                                roadTaxes.StatusId = 1;
                                roadTaxes.ReferenceNumber = road.TransactionRefNo;
                                roadTaxesList.Add(roadTaxes);

                                updateRoadTaxesDownloadedResponse = new UpdateRoadTaxesDownloadedResponse
                                {
                                    roadTaxesUpdate = roadTaxesList,
                                };

                                response.Data = updateRoadTaxesDownloadedResponse;
                            }
                            else
                            {
                                response.Succeeded = false;
                                response.Message = $"Unable to update record.";
                                roadTaxes.StatusMessage = $"Unable to update record";
                                roadTaxes.StatusId = -1;
                                roadTaxes.ReferenceNumber = road.TransactionRefNo;
                                roadTaxesList.Add(roadTaxes);

                                updateRoadTaxesDownloadedResponse = new UpdateRoadTaxesDownloadedResponse
                                {
                                    roadTaxesUpdate = roadTaxesList,
                                };

                                response.Data = updateRoadTaxesDownloadedResponse;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception, including cancellation through the token, discards every
                // collected status item, even though saves for earlier references have already
                // run.
                error = ex.Output();
                response.Succeeded = false;
                response.Message = $"{error}";
                response.Data = null;
                return response;
            }
            return response;
        }

        /// <summary>
        /// Flags every unflagged RoadTaxesTransactionDetail row for each ProductTransactionRefNo
        /// and saves each row separately, adding one status item per row. A reference matching
        /// three rows therefore yields three items with the same ReferenceNumber, while an
        /// unmatched reference yields a single -1 item. Succeeded, Message and Data follow the same
        /// rules as UpdateAllRoadTaxesDownloaded, and an empty request returns a response with no
        /// Data.
        /// </summary>
        public async Task<Response<UpdateRoadTaxesDetailsDownloadedResponse>> UpdateAllRoadTaxesDetailsDownloaded(UpdateAllRoadTaxesDetailsDownloadedCommand request, CancellationToken cancellationToken)
        {
            var response = new Response<UpdateRoadTaxesDetailsDownloadedResponse>();
            var roadTaxesDetails = new RoadTaxesDetailsUpdate();
            var roadTaxesDetailsList = new List<RoadTaxesDetailsUpdate>();
            var updateRoadTaxesDetailsDownloadedResponse = new UpdateRoadTaxesDetailsDownloadedResponse();
            string error;
            try
            {
                foreach (var roadDetails in request.collectionReportDetails)
                {
                    var roadTaxesDetailsRecords = await _context.RoadTaxesTransactionDetail.Where(x => x.TransactionRefNo == roadDetails.ProductTransactionRefNo && x.IsDownloadedToPDMS == false).ToListAsync(cancellationToken).ConfigureAwait(false);
                    // An unmatched reference adds a -1 item and sets Succeeded to false, but the
                    // loop continues with the next reference.
                    if (roadTaxesDetailsRecords.Count == 0)
                    {
                        roadTaxesDetails = new RoadTaxesDetailsUpdate();
                        response.Succeeded = false;
                        response.Message = $"Product Transaction Ref. No. Not Found.";
                        roadTaxesDetails.StatusMessage = $"Product Transaction Ref. No. Not Found.";
                        roadTaxesDetails.StatusId = -1;
                        roadTaxesDetails.ReferenceNumber = roadDetails.ProductTransactionRefNo;
                        roadTaxesDetailsList.Add(roadTaxesDetails);

                        updateRoadTaxesDetailsDownloadedResponse = new UpdateRoadTaxesDetailsDownloadedResponse
                        {
                            roadTaxesDetailsUpdate = roadTaxesDetailsList,
                        };

                        response.Data = updateRoadTaxesDetailsDownloadedResponse;
                    }

                    else if (roadTaxesDetailsRecords.Count != 0)
                    {
                        foreach (var rec in roadTaxesDetailsRecords)
                        {
                            // A fresh status object per row keeps each row's outcome as its own
                            // list entry.
                            roadTaxesDetails = new RoadTaxesDetailsUpdate();
                            rec.IsDownloadedToPDMS = true;

                            // Saving row by row means a row whose save returns zero gets its own
                            // -1 item, while later rows of the same reference are still flagged
                            // and saved.
                            if (await _context.SaveChangeAsync() > 0)
                            {
                                // Example for one reference with rows r1 saved, r2 returning zero
                                // and r3 saved: the items are [1, -1, 1], and r3 does not restore
                                // Succeeded because r2's item already fails the All check.
                                if (roadTaxesDetailsList.All(x => x.StatusId == 1))
                                {
                                    response.Succeeded = true;
                                    response.Message = $"Record updated successfully.";
                                }
                                roadTaxesDetails.StatusMessage = $"Record updated successfully.";
                                roadTaxesDetails.StatusId = 1;
                                roadTaxesDetails.ReferenceNumber = roadDetails.ProductTransactionRefNo;
                                roadTaxesDetailsList.Add(roadTaxesDetails);

                                updateRoadTaxesDetailsDownloadedResponse = new UpdateRoadTaxesDetailsDownloadedResponse
                                {
                                    roadTaxesDetailsUpdate = roadTaxesDetailsList,
                                };

                                response.Data = updateRoadTaxesDetailsDownloadedResponse;
                            }
                            else
                            {
                                response.Succeeded = false;
                                response.Message = $"Unable to update record.";
                                roadTaxesDetails.StatusMessage = $"Unable to update record.";
                                roadTaxesDetails.StatusId = -1;
                                roadTaxesDetails.ReferenceNumber = roadDetails.ProductTransactionRefNo;
                                roadTaxesDetailsList.Add(roadTaxesDetails);

                                updateRoadTaxesDetailsDownloadedResponse = new UpdateRoadTaxesDetailsDownloadedResponse
                                {
                                    roadTaxesDetailsUpdate = roadTaxesDetailsList,
                                };

                                response.Data = updateRoadTaxesDetailsDownloadedResponse;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // As in the other update method, an exception drops the partial status list and
                // returns only the exception text produced by Output.
                error = ex.Output();
                response.Succeeded = false;
                response.Message = $"{error}";
                response.Data = null;
                return response;
            }
            return response;
        }


        /// <summary>
        /// Copies one split payment into CollectionReports as a new row built from the split record
        /// and its parent payment's collection report. Every rejection or failure comes back as a
        /// MessageClass with StatusId -1 rather than as an exception.
        /// </summary>
        public async Task<MessageClass> SendSplittedRecordToCollectionReportTableAsync(SendSplittedRecordCommand request, CancellationToken cancellationToken)
        {
            var result = new MessageClass();
            List<CollectionReport> paymentListCR = new();
            List<CollectionSplittedReport> splittedCollectionReportsList = new();
            CollectionSplittedReportDto collectionSplittedReportDto = new();
            CollectionReportsDto collectionReportsDto = new();
            var error = string.Empty;

            try
            {
               // Every split row with this PaymentRefNumber is loaded, but only the first one
               // supplies data and is later marked as sent.
               var splittedCollectionReports = await _context.CollectionSplittedReport.Where(x => x.PaymentRefNumber == request.PaymentRefNumber).ToListAsync(cancellationToken).ConfigureAwait(false);

                if (splittedCollectionReports.Count == 0)
                {
                    result.StatusId = -1;
                    result.StatusMessage = $"Splitted Payment Reference No. - {request.PaymentRefNumber} - Not Found.";
                    return result;
                }

                // Acts as a duplicate guard: if CollectionReports already holds this
                // PaymentRefNumber, the split was already copied, and returning here keeps a
                // repeated request from inserting a second row.
                var checkIfSplittedRecordExistInCollectionReport = await _context.CollectionReports.Where(x => x.PaymentRefNumber == request.PaymentRefNumber).ToListAsync(cancellationToken).ConfigureAwait(false);

                if (checkIfSplittedRecordExistInCollectionReport.Count != 0)
                {
                    result.StatusId = -1;
                    result.StatusMessage = $"Request previously received for Splitted Payment Reference No. {request.PaymentRefNumber}.";
                    return result;
                }

                // The list has at least one element after the count check above, so this row is
                // used without a null check.
                var splittedCollectionReportfirst = splittedCollectionReports.FirstOrDefault();

                // The parent is found through the split row's ParentPaymentRefNumber, not the
                // requested number; it supplies provider, channel, revenue, agency and branch
                // identifiers.
                var collectionReports = await _context.CollectionReports.Where(x => x.PaymentRefNumber == splittedCollectionReportfirst.ParentPaymentRefNumber).ToListAsync(cancellationToken).ConfigureAwait(false);

                if (collectionReports.Count == 0)
                {
                    result.StatusId = -1;
                    result.StatusMessage = $"Parent Payment Reference No. - {splittedCollectionReportfirst.ParentPaymentRefNumber} - Not Found.";
                    return result;
                }

                var collectionReportfirst = collectionReports.FirstOrDefault();

                if (collectionReportfirst is not null)
                {
                    // The new row keeps the split's own PaymentRefNumber and Amount, with Balance
                    // starting equal to Amount and IsSplitted set to true. Provider, channel,
                    // RevenueId, RevenueName, AgencyId and BranchId are taken from the parent, and
                    // MerchantCode comes from _appSettings.
                    collectionReportsDto = new()
                    {
                        MerchantCode = _appSettings.MerchantCode,
                        ColProviderCode = collectionReportfirst.ColProviderCode,
                        ChannelCode = collectionReportfirst.ChannelCode,
                        PaymentRefNumber = request.PaymentRefNumber,
                        PaymentDate = splittedCollectionReportfirst.CreatedDate,
                        Amount = splittedCollectionReportfirst.Amount,
                        PayerName = splittedCollectionReportfirst.PayerName,
                        PayerID = splittedCollectionReportfirst.PayerID,
                        PayerAddress = splittedCollectionReportfirst.PayerAddress,
                        DepositSlipNumber = splittedCollectionReportfirst.DepositSlipNumber,
                        TelephoneNumber = splittedCollectionReportfirst.TelephoneNumber,
                        PaymentMethodCode = splittedCollectionReportfirst.PaymentMethodCode,
                        PaymentValueStatusCode = splittedCollectionReportfirst.PaymentValueStatusCode,
                        ValueStatus = splittedCollectionReportfirst.ValueStatus,
                        ValueDate = splittedCollectionReportfirst.ValueDate,
                        ReceiptNo = splittedCollectionReportfirst.ReceiptNo,
                        ReceiptDate = splittedCollectionReportfirst.ReceiptDate,
                        IcmaReceipt = splittedCollectionReportfirst.IcmaReceipt,
                        IcmaReceiptDate = splittedCollectionReportfirst.IcmaReceiptDate,
                        RevenueId = collectionReportfirst.RevenueId,
                        RevenueCode = splittedCollectionReportfirst.RevenueCode,
                        RevenueName = collectionReportfirst.RevenueName,
                        AgencyId = collectionReportfirst.AgencyId,
                        AgencyCode = splittedCollectionReportfirst.AgencyCode,
                        AgencyName = splittedCollectionReportfirst.AgencyName,
                        BankCode = splittedCollectionReportfirst.BankCode,
                        BankName = splittedCollectionReportfirst.BankName,
                        BranchId = collectionReportfirst.BranchId,
                        BranchCode = splittedCollectionReportfirst.BranchCode,
                        BranchName = splittedCollectionReportfirst.BranchName,
                        ChequeNumber = splittedCollectionReportfirst.ChequeNumber,
                        ChequeBankCode = splittedCollectionReportfirst.ChequeBankCode,
                        ChequeBankName = splittedCollectionReportfirst.ChequeBankName,
                        PostedBy = splittedCollectionReportfirst.PostedBy,
                        CreatedDate = splittedCollectionReportfirst.CreatedDate,
                        IsReversed = splittedCollectionReportfirst.IsReversed,
                        ReversedDate = splittedCollectionReportfirst.ReversedDate,
                        ReversalId = null,
                        TransactionReference = splittedCollectionReportfirst.TransactionReference,
                        AssessmentNo = splittedCollectionReportfirst.AssessmentNo,
                        ControlNumber = splittedCollectionReportfirst.ControlNumber,
                        PaymentPeriod = splittedCollectionReportfirst.PaymentPeriod,
                        Exception = null,
                        IsModified = false,
                        IsUsed = false,
                        IsSplitted = true,
                        PayerUtin = splittedCollectionReportfirst.PayerUtin,
                        NormalisedBy = splittedCollectionReportfirst.NormalisedBy,
                        NormalisedDate = splittedCollectionReportfirst.NormalisedDate,
                        UserId = null,
                        PlatformCode = splittedCollectionReportfirst.PlatformCode,
                        Balance = splittedCollectionReportfirst.Amount,
                        StateCode = null,
                        IsPaymentPeriodSplitted = false,
                        IsPushedToPlatformOwner = false,
                        FinalUTIN = null,
                        CurrencyCode = "NGN",
                        IsDateExtended = false
                    };

                    // Only IsSuccessful is read from this result; both branches below return a new
                    // MessageClass, so the insert's own StatusMessage is not passed on.
                    result = await InsertIntoCollectionsTable(null, collectionReportsDto, cancellationToken);

                    if (result.IsSuccessful)
                    {
                        // The split row is marked only after a successful insert, so a failed
                        // insert leaves SentToCollectionReport unchanged; a repeat request that
                        // reaches here again would instead stop at the duplicate guard once the
                        // insert has succeeded.
                        splittedCollectionReportfirst.SentToCollectionReport = true;
                        await _context.SaveChangeAsync(cancellationToken);
                        return new MessageClass { StatusId = 1, StatusMessage = $"Record process successfully For :- {request.PaymentRefNumber}" };
                    }
                    else
                    {
                        return new MessageClass { StatusId = -1, StatusMessage = $"Unable to process record successfully For :- {request.PaymentRefNumber}" };
                    }
                }
                else
                {
                    return new MessageClass { StatusId = -1, StatusMessage = $"Payment Balance can't be less than zero For Payment Ref. No. :- {request.PaymentRefNumber}" };
                }

               
            }
            catch (Exception ex)
            {
                // The exception text from Output becomes the StatusMessage, with StatusId -1 as in
                // every other failure path.
                error = ex.Output();
                return new MessageClass { StatusId = -1, StatusMessage = $"{error}" };
            }
        }
    }
}
