/*
 * Splits one recorded collection payment, found by its payment reference number, into a parent
 * split record plus one child record per requested share, all inside a transaction opened on
 * _context. The request is checked in a fixed order: the reference exists, its stored amounts add
 * up to AmountPaid, the shares add up to AmountPaid, no split rows exist yet for the reference,
 * and every share is positive. The first matching collection row is the template that both the
 * parent and the children copy, and it is flagged as split. The result is returned as a
 * MessageClass, with StatusId 1 on success and -1 on any rejection or error.
 */
#region

using System.Linq.Expressions;
using Application;
using Application.Commands;
using Application.Dtos;
using Application.Interfaces;
using Application.Models.Collections;
using Application.Models.RoadTaxesRequests;
using Domain.Entities;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using System.Net.Http;

#endregion

namespace Infrastructure.Persistence.Repositories;

public partial class EntityManagerAsync : IEntityManager
{
    /// <summary>
    /// Each rejection fills the message and returns at once. Only the success path reaches the
    /// commit, and only an exception reaches the rollback.
    /// </summary>
    public async Task<MessageClass> SplitCollectionReport(PaymentSplittingCommand request,
        CancellationToken cancellationToken)
    {
        var message = new MessageClass();
        var reportSearchData = new List<CollectionReport>();
        var reportSearchSplittedData = new List<CollectionSplittedReport>();


        // A single variable is reused: it holds the parent's values first, then is replaced for
        // each child before mapping.
        CollectionSplittedReportDto dto = new CollectionSplittedReportDto();

        try
        {
            // The transaction starts before the reads, so the adds and the IsSplitted change made
            // below are persisted together by the commit.
            await _context.BeginTransactionAsync(cancellationToken);

            reportSearchData = await _context.CollectionReports
                .Where(x => x.PaymentRefNumber == request.PaymentRefNumber).ToListAsync(cancellationToken)
                .ConfigureAwait(false);

            if (!reportSearchData.Any())
            {
                message.StatusId = -1;
                message.StatusMessage = $"Payment Reference No. Not Found {request.PaymentRefNumber}";
                return message;
            }

            // There can be several collection rows per reference, so their total is compared. For
            // example, rows of 600 and 400 pass for AmountPaid 1000, but fail for 900.
            if (reportSearchData.Sum(x => x.Amount) != request.AmountPaid)
            {
                message.StatusId = -1;
                message.StatusMessage =
                    $"Payment Amount {reportSearchData.Sum(x => x.Amount)} must be equal to the requested amount {request.AmountPaid} for Payment Reference No. Found {request.PaymentRefNumber}.";
                return message;
            }

            // The shares must add up to the same figure. For example, AmountPaid 1000 passes with
            // shares 700 and 300, and fails with 700 and 200. A null SplitedAmount adds nothing to
            // this sum and is caught by the positivity check below.
            if (request.AmountPaid != request.PaymentSplittedDetail.Sum(x => x.SplitedAmount))
            {
                message.StatusId = -1;
                message.StatusMessage =
                    $"Request Amount {request.AmountPaid} must be equal to the requested amount details {request.PaymentSplittedDetail.Sum(x => x.SplitedAmount)} for Payment Reference No. Found {request.PaymentRefNumber}.";
                return message;
            }

            // Rows already in the split table under this reference mean the payment was split
            // before. The parent row added below carries this same reference, so repeating a
            // request that succeeded is rejected here.
            reportSearchSplittedData = await _context.CollectionSplittedReport
                .Where(x => x.PaymentRefNumber == request.PaymentRefNumber).ToListAsync(cancellationToken)
                .ConfigureAwait(false);

            if (reportSearchSplittedData.Any())
            {
                message.StatusId = -1;
                message.StatusMessage =
                    $"Request previously received for Payment Reference No. {request.PaymentRefNumber}. ";
                return message;
            }

            // Checking positivity after the totals matters: shares of 1200 and -200 sum to 1000
            // and pass both total checks, but the -200 share is rejected here. A single null or
            // non-positive share rejects the whole request.
            var splittingDetail = request.PaymentSplittedDetail.AsQueryable()
                .Where(p => p.SplitedAmount == null || p.SplitedAmount <= 0).ToList().OrderBy(p => p.PayerName);

            if (splittingDetail.Any())
            {
                message.StatusId = -1;
                message.StatusMessage =
                    $"Splitted Amount must be greater than Zero for Payment Reference No. {request.PaymentRefNumber}. ";
                return message;
            }

            // Only the first matching row is used as the template. The parent's Amount below comes
            // from this row alone, not from the total checked earlier.
            var matchedCollectionReport = reportSearchData.FirstOrDefault();

            // A balance of zero or less falls through to the else branch, and nothing is added in
            // that case.
            if (matchedCollectionReport != null && matchedCollectionReport.PaymentBalance > 0)
            {
                // The parent copies the original collection row field by field. PayerID is filled
                // from PayerUtin, and the split audit fields come from the request's approval
                // data.
                dto = new CollectionSplittedReportDto
                {
                    PayerName = matchedCollectionReport.PayerName,
                    Amount = matchedCollectionReport.Amount,
                    PayerUtin = matchedCollectionReport.PayerUtin,
                    PayerID = matchedCollectionReport.PayerUtin,
                    PayerAddress = matchedCollectionReport.PayerAddress,
                    MerchantCode = matchedCollectionReport?.MerchantCode,
                    ColProviderCode = matchedCollectionReport.ColProviderCode,
                    ChannelCode = matchedCollectionReport.ChannelCode,
                    PaymentRefNumber = matchedCollectionReport.PaymentRefNumber,
                    PaymentDate = matchedCollectionReport.PaymentDate,
                    DepositSlipNumber = matchedCollectionReport.DepositSlipNumber,
                    TelephoneNumber = matchedCollectionReport.TelephoneNumber,
                    PaymentMethodCode = matchedCollectionReport.PaymentMethodCode,
                    PaymentValueStatusCode = matchedCollectionReport.PaymentValueStatusCode,
                    ValueStatus = matchedCollectionReport.ValueStatus,
                    ValueDate = matchedCollectionReport.ValueDate,
                    ReceiptNo = matchedCollectionReport.ReceiptNo,
                    ReceiptDate = matchedCollectionReport.ReceiptDate,
                    IcmaReceipt = matchedCollectionReport.IcmaReceipt,
                    IcmaReceiptDate = matchedCollectionReport.IcmaReceiptDate,
                    RevenueCode = matchedCollectionReport.RevenueCode,
                    RevenueName = matchedCollectionReport.RevenueName,
                    AgencyCode = matchedCollectionReport.AgencyCode,
                    AgencyName = matchedCollectionReport.AgencyName,
                    BankCode = matchedCollectionReport.BankCode,
                    BankName = matchedCollectionReport.BankName,
                    BranchCode = matchedCollectionReport.BranchCode,
                    BranchName = matchedCollectionReport.BranchName,
                    ChequeNumber = matchedCollectionReport.ChequeNumber,
                    ChequeBankCode = matchedCollectionReport.ChequeBankCode,
                    ChequeBankName = matchedCollectionReport.ChequeBankName,
                    PostedBy = matchedCollectionReport.PostedBy,
                    CreatedDate = matchedCollectionReport.CreatedDate,
                    IsReversed = matchedCollectionReport.IsReversed,
                    ReversedDate = matchedCollectionReport.ReversedDate,
                    ReversalId = matchedCollectionReport.ReversalId,
                    SplittedOn = request.ApprovedOn,
                    SplittedBy = request.ApprovedBy,
                    AssessmentNo = matchedCollectionReport.AssessmentNo,
                    ControlNumber = matchedCollectionReport.ControlNumber,
                    PaymentPeriod = matchedCollectionReport.PaymentPeriod,
                    PlatformCode = matchedCollectionReport.PlatformCode,
                    CurrencyCode = matchedCollectionReport.CurrencyCode
                };

                // The mapped entity is only tracked at this point; it is written when the
                // transaction commits.
                var parentReportRecord = _mapper.Map<CollectionSplittedReport>(dto);
                _context.CollectionSplittedReport.Add(parentReportRecord);
                // This change is made on a row loaded through _context, so it is saved by the same
                // commit as the new split rows.
                matchedCollectionReport.IsSplitted = true;

                // One child row is created for each requested share, in request order.
                foreach (var bulkData in request.PaymentSplittedDetail)
                {
                    // Each child takes its payer, amount, reference and receipt numbers from its
                    // detail, and everything else from the template row. ParentPaymentRefNumber
                    // links the child back to the original reference. Both receipt dates are set
                    // to the approval date, and AssessmentNo and ControlNumber are not carried
                    // over.
                    dto = new CollectionSplittedReportDto
                    {
                        PayerName = bulkData.PayerName,
                        Amount = bulkData.SplitedAmount ?? 0,
                        PayerUtin = SessionNullChecker.ObjectToString(bulkData.PayerUtin),
                        PayerID = SessionNullChecker.ObjectToString(bulkData.PayerUtin),
                        PayerAddress = SessionNullChecker.ObjectToString(bulkData.PayerAddress),
                        MerchantCode = matchedCollectionReport?.MerchantCode,
                        ColProviderCode = matchedCollectionReport.ColProviderCode,
                        ChannelCode = matchedCollectionReport.ChannelCode,
                        PaymentRefNumber = bulkData.SplitedPaymentRefNumber,
                        ParentPaymentRefNumber = matchedCollectionReport.PaymentRefNumber,
                        PaymentDate = matchedCollectionReport.PaymentDate,
                        DepositSlipNumber = matchedCollectionReport.DepositSlipNumber,
                        TelephoneNumber = matchedCollectionReport.TelephoneNumber,
                        PaymentMethodCode = matchedCollectionReport.PaymentMethodCode,
                        PaymentValueStatusCode = matchedCollectionReport.PaymentValueStatusCode,
                        ValueStatus = matchedCollectionReport.ValueStatus,
                        ValueDate = matchedCollectionReport.ValueDate,
                        ReceiptNo = bulkData.SplittedReceiptNo,
                        ReceiptDate = request.ApprovedOn,
                        IcmaReceipt = bulkData.SplittedIcmaReceipt,
                        IcmaReceiptDate = request.ApprovedOn,
                        RevenueCode = matchedCollectionReport.RevenueCode,
                        RevenueName = matchedCollectionReport.RevenueName,
                        AgencyCode = matchedCollectionReport.AgencyCode,
                        AgencyName = matchedCollectionReport.AgencyName,
                        BankCode = matchedCollectionReport.BankCode,
                        BankName = matchedCollectionReport.BankName,
                        BranchCode = matchedCollectionReport.BranchCode,
                        BranchName = matchedCollectionReport.BranchName,
                        ChequeNumber = matchedCollectionReport.ChequeNumber,
                        ChequeBankCode = matchedCollectionReport.ChequeBankCode,
                        ChequeBankName = matchedCollectionReport.ChequeBankName,
                        PostedBy = matchedCollectionReport.PostedBy,
                        CreatedDate = matchedCollectionReport.CreatedDate,
                        IsReversed = matchedCollectionReport.IsReversed,
                        ReversedDate = matchedCollectionReport.ReversedDate,
                        ReversalId = matchedCollectionReport.ReversalId,
                        SplittedOn = request.ApprovedOn,
                        SplittedBy = request.ApprovedBy,
                        PaymentPeriod = matchedCollectionReport.PaymentPeriod,
                        PlatformCode = matchedCollectionReport.PlatformCode,
                        CurrencyCode = matchedCollectionReport.CurrencyCode
                    };

                    var splittedReportRecord = _mapper.Map<CollectionSplittedReport>(dto);
                    await _context.CollectionSplittedReport.AddAsync(splittedReportRecord, cancellationToken);
                }

                // A positive commit result is treated as success; zero or less produces the
                // failure message below while still returning normally.
                if (await _context.CommitTransactionAsync(cancellationToken) > 0)
                {
                    message.StatusId = 1;
                    message.StatusMessage = $"Record received successfully For :- {request.PaymentRefNumber}";
                    return message;
                }

                message.StatusId = -1;
                message.StatusMessage = $"Unable to process record successfully For :- {request.PaymentRefNumber}";
                return message;
            }
            else
            {
                message.StatusId = -1;
                message.StatusMessage =
                    $"Payment Balance can't be less than zero For Payment Ref. No. :- {request.PaymentRefNumber}";

                return message; //ignore the remaining mapping
            }
        }
        catch (Exception ex)
        {
            // The exception text becomes the status message that is returned to the caller.
            var error = ExceptionExtensions.Output(ex);
            message.StatusId = -1;
            message.StatusMessage = error;

            // Rolling back discards the tracked parent and child rows and the IsSplitted flag, so
            // a failure part way through the loop leaves no partial split.
            await _context.RollbackTransactionAsync(cancellationToken);
        }

        // Only the exception path reaches this line, because every branch inside the try returns
        // directly.
        return message;
    }
}
