/*
 * Handles three collection-payment operations on this entity manager. The first pushes normalized
 * assessment payments to the platform owner one at a time, and marks each payment as pushed only
 * when its push succeeds. The second applies a single pre-approved change (revenue, payer or both)
 * to a collection report row. It stores a snapshot of the row's earlier values in
 * CollectionReportModifications, and the changed row and the snapshot are written in one
 * SaveChangesAsync call. The third uses Dapper to read a bank's collection rows for a date range
 * from the default connection.
 */
using Application;
using Application.Commands;
using Application.Dtos;
using Application.Interfaces;
using Application.Models;
using Application.PaymentNotificationResponses;
using Application.Queries;
using Application.Queries.Collection;
using AutoMapper;
using Dapper;
using Domain.Entities;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Processes each transaction in list order, one at a time. A failed item is logged and
        /// skipped, and the loop goes on to the rest. The returned MessageClass carries only the
        /// most recent failure. If every item succeeds, it comes back exactly as constructed.
        /// </summary>
        public async Task<MessageClass>TriggerAssessmentUpdateCallAsync(List<NormalizedPaymentRequest> assessmentTransactions)
        {
            var bc = new MessageClass();

            foreach (var normalizedPaymentItem in assessmentTransactions)
            {
                // The update step depends on this awaited result, so an item is never marked as
                // pushed before the owner has accepted it.
                var response = await TriggerAssessmentPaymentNormalizationToPlatFormOwner(normalizedPaymentItem);
                if (response is null)
                {
                    bc.StatusId = -1;
                    bc.StatusMessage = $"Service return this error - {response}";
                    _logger.LogError(JsonConvert.SerializeObject(bc));
                    continue;
                }
                else if (response is not null && !response.Succeeded)
                {

                    bc.StatusId = -1;
                    bc.StatusMessage = $"Service return this message - "  + response.Message;
                    _logger.LogError(JsonConvert.SerializeObject(bc));
                    continue;
                }
                // This runs only when the push reported success, so items that failed are left
                // unmarked.
                var updateRes = await UpdatePushedPaymentAssessmentDetailsToPlatFormOwner(normalizedPaymentItem.PaymentRefNumber);
                _logger.LogInformation("PushedPaymentAssessmentNormalization Records : {@response}", updateRes); 

            }
            // With items A, B and C where only B fails, the returned status is B's -1 and B's
            // message. A and C were still marked as pushed.
            return bc;
        }


        /// <summary>
        /// The target row must exist, have IsModificationAllowed equal to true, and carry a
        /// ModificationTypeId of 1, 2 or 3. Every rejection returns before SaveChangesAsync runs,
        /// so nothing is written. Any exception is turned into a failed Response carrying the
        /// exception message.
        /// </summary>
        public async Task<Response<string>> ModifyPaymentDetailsAsync(ModifyPaymentRequestDto payload, CancellationToken cancellationToken)
        {
            try
            {
                // Validate PaymentRefNumber
                if (string.IsNullOrWhiteSpace(payload.PaymentRefNumber))
                    return new Response<string> { Succeeded = false, Message = "Payment reference number is required" };

                // Fetch collection record
                var collection = await _context.CollectionReports
                    .FirstOrDefaultAsync(x => x.PaymentRefNumber == payload.PaymentRefNumber);

                // FirstOrDefaultAsync has no ordering, so if several rows share a reference
                // number, any one of them may be the row that gets modified.
                if (collection == null)
                    return new Response<string> { Succeeded = false, Message = "Collection record not found" };

                // Validate if modification is allowed
                if (collection.IsModificationAllowed != true)
                    return new Response<string> { Succeeded = false, Message = "Modification is not allowed for this payment" };

                // Create backup
                var backup = new CollectionReportModification
                {
                    MerchantCode = collection.MerchantCode,
                    ColProviderCode = collection.ColProviderCode,
                    ChannelCode = collection.ChannelCode,
                    PaymentRefNumber = collection.PaymentRefNumber,
                    PaymentDate = collection.PaymentDate,
                    Amount = collection.Amount,
                    PayerName = collection.PayerName,
                    PayerID = collection.PayerID,
                    PayerAddress = collection.PayerAddress,
                    DepositSlipNumber = collection.DepositSlipNumber,
                    TelephoneNumber = collection.TelephoneNumber,
                    PaymentMethodCode = collection.PaymentMethodCode,
                    PaymentValueStatusCode = collection.PaymentValueStatusCode,
                    ValueStatus = collection.ValueStatus,
                    ValueDate = collection.ValueDate,
                    ReceiptNo = collection.ReceiptNo,
                    IcmaReceipt = collection.IcmaReceipt,
                    IcmaReceiptDate = collection.IcmaReceiptDate,
                    RevenueId = collection.RevenueId,
                    RevenueCode = collection.RevenueCode,
                    RevenueName = collection.RevenueName,
                    AgencyId = collection.AgencyId,
                    AgencyCode = collection.AgencyCode,
                    AgencyName = collection.AgencyName,
                    BankCode = collection.BankCode,
                    BankName = collection.BankName,
                    BranchId = collection.BranchId,
                    BranchCode = collection.BranchCode,
                    BranchName = collection.BranchName,
                    ChequeNumber = collection.ChequeNumber,
                    ChequeBankCode = collection.ChequeBankCode,
                    ChequeBankName = collection.ChequeBankName,
                    PostedBy = collection.PostedBy,
                    CreatedDate = collection.CreatedDate,
                    IsReversed = collection.IsReversed,
                    ReversedDate = collection.ReversedDate,
                    TransactionReference = collection.TransactionReference

                };

                // Apply modification based on type
                switch (collection.ModificationTypeId)
                {
                    // Type 1 changes only the revenue. The agency fields are not taken from the
                    // payload; they are copied from the agency that the chosen revenue points to.
                    case 1: // Revenue only
                        if (string.IsNullOrWhiteSpace(payload.RevenueCode))
                            return new Response<string> { Succeeded = false, Message = "Revenue code is required" };

                        var revenue = await _context.CollectionRevenues
                                .FirstOrDefaultAsync(x => x.RevenueCode == payload.RevenueCode);

                        if (revenue == null)
                            return new Response<string> { Succeeded = false, Message = "Invalid revenue code" };

                        // For example, if revenue code R1 belongs to agency 7, the row gets R1's
                        // name and id, AgencyId 7, and then agency 7's code and name from the
                        // lookup below.
                        collection.RevenueCode = revenue.RevenueCode;
                        collection.RevenueName = revenue.RevenueName;
                        collection.RevenueId = revenue.RevenueId;
                        collection.AgencyId = revenue.AgencyId;
                        var agency = await _context.CollectionAgencys
                            .FirstOrDefaultAsync(x => x.AgencyId == revenue.AgencyId);
                        collection.AgencyCode = agency.AgencyCode;
                        collection.AgencyName = agency.AgencyName;

                        break;
                    // Type 2 overwrites only the payer name. Revenue and agency values stay as
                    // they were.
                    case 2: // Payer only
                        if (string.IsNullOrWhiteSpace(payload.PayerName))
                            return new Response<string> { Succeeded = false, Message = "Payer name is required" };

                        collection.PayerName = payload.PayerName;
                        break;
                    // Both fields are checked before the revenue lookup. A request missing either
                    // one is rejected without touching the tracked row.
                    case 3: // Both Payer & Revenue
                        if (string.IsNullOrWhiteSpace(payload.PayerName) || string.IsNullOrEmpty(payload.PayerName))
                            return new Response<string> { Succeeded = false, Message = "Payer name is required" };
                        if (string.IsNullOrWhiteSpace(payload.RevenueCode) || string.IsNullOrEmpty(payload.RevenueCode))
                            return new Response<string> { Succeeded = false, Message = "Revenue code is required" };

                        var bothRevenue = await _context.CollectionRevenues
                            .FirstOrDefaultAsync(x => x.RevenueCode == payload.RevenueCode);

                        if (bothRevenue == null)
                            return new Response<string> { Succeeded = false, Message = "Invalid revenue code" };

                        // From here on, this case applies the payer change and the same
                        // revenue-then-agency copy that type 1 uses.
                        collection.PayerName = payload.PayerName;
                        collection.RevenueCode = bothRevenue.RevenueCode;
                        collection.RevenueName = bothRevenue.RevenueName;
                        collection.RevenueId = bothRevenue.RevenueId;
                        collection.AgencyId = bothRevenue.AgencyId;

                        var bothAgency = await _context.CollectionAgencys
                            .FirstOrDefaultAsync(x => x.AgencyId == bothRevenue.AgencyId);
                        collection.AgencyCode = bothAgency.AgencyCode;
                        collection.AgencyName = bothAgency.AgencyName;

                        break;

                    // This branch also catches a null ModificationTypeId, so an approval without a
                    // type is rejected.
                    default:
                        return new Response<string> { Succeeded = false, Message = "Invalid modification type" };
                }

                // Close modification window
                collection.IsModificationAllowed = false;
                // Clearing the type and the approval details, together with the flag above, makes
                // the next call fail the IsModificationAllowed check until a new approval is
                // recorded.
                collection.ModificationTypeId = null;
                collection.ModificationApprovedBy = null;
                collection.ModificationApprovedAt = null;
                collection.ModificationSupportDocument = null;

                // Save backup
                await _context.CollectionReportModifications.AddAsync(backup);

                // Save changes
                await _context.SaveChangesAsync();

                // The snapshot insert and the row update were committed together by the single
                // SaveChangesAsync above.
                return new Response<string> { Succeeded = true, Message = "Collection report modified successfully" };
            }
            catch (Exception ex)
            {
                // If the failure happened before SaveChangesAsync completed, neither the snapshot
                // nor the change has been stored.
                return new Response<string> { Succeeded = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// Both date bounds are inclusive. The values are passed as Dapper parameters rather than
        /// being placed into the SQL text. cancellationToken is accepted but not passed to the
        /// query.
        /// </summary>
        public async Task<Response<List<PullResponseDto>>> PullCollectionReportAsync(CollectionPullRequestDto request, CancellationToken cancellationToken)
        {
            var response = new Response<List<PullResponseDto>>();
            var param = new DynamicParameters();
            param.Add("BankCode", request.BankCode);
            param.Add("StartDate", request.StartDate);
            param.Add("EndDate", request.EndDate);

            // Only PayerName, Amount and PaymentDate are selected, and Dapper maps them onto
            // PullResponseDto by column name.
            var results = await _dapper.GetAllAsync<PullResponseDto>(@"
                SELECT PayerName, Amount, PaymentDate   FROM [Collection].[CollectionReport] 
                WHERE (BankCode = @BankCode  AND PaymentDate >= @StartDate 
                      AND PaymentDate <= @EndDate)", param, CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);
            // Only a null result counts as a failure. An empty list is returned as a successful
            // pull with no records.
            if (results != null)
            {
                response.Succeeded = true;
                response.Message = "Record Successfully Pulled.";
                response.Data = results;
            }
            else
            {
                response.Succeeded = false;
                response.Message = "Transaction Unsuccessful.";
            }
            return response;
        }

    }
}
