/*
 * Part of the entity manager that serves collection payments. It holds a paged listing, a
 * restriction check that logs its outcome but stores no payment, and helpers for notification,
 * duplicate checks, normalisation, pushing to platform owners, receipt verification and
 * normalisation search. Entity Framework through _context handles the tracked and untracked reads
 * and the writes, while _dapper runs raw SQL on the configured default connection for the platform
 * lookup and the payment query. The paged listing turns any exception into a failed response, and
 * the restriction check returns at the first failed merchant, count or provider check.
 */
using System.Data;
using Application;
using Application.Dtos;
using Application.Enums;
using Application.Interfaces;
using Application.Models;
using Application.Models.Collections;
using Application.PaymentNotificationResponses;
using Application.Queries;
using Dapper;
using Domain.Entities;
using Infrastructure.Persistence.Extention;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// One page of the merchant's non-reversed payments, sorted by the requested field and
        /// direction (PayerName ascending when no field is given); TotalCount is the count of all
        /// of them.
        /// </summary>
        public async Task<Response<PDMSCollectionReportDto>> GetAllPaymentsWithPaginationAsync(GetAllPaymentsWithPaginationQuery request, CancellationToken cancellationToken)
        {
            var response = new Response<PDMSCollectionReportDto>();
            try
            {
                // Untracked query filtered by the configured merchant rather than anything in the
                // request, with reversed payments left out; it is composed here and executed
                // later. IcmaReceipt is filled from ReceiptNo and ChannelOfPayment from
                // ChannelCode.
                var payments = _context.CollectionReports.AsNoTracking()
                    .Where(x => x.MerchantCode == _appSettings.MerchantCode && x.IsReversed == false)
                    .Select(x => new CollectionReportDetails
                    {
                        PaymentRefNumber = x.PaymentRefNumber,
                        PaymentDate = x.PaymentDate,
                        Amount = x.Amount,
                        PayerName = x.PayerName,
                        PayerUtin = x.PayerUtin,
                        PayerAddress = x.PayerAddress,
                        RevenueCode = x.RevenueCode,
                        RevenueName = x.RevenueName,
                        AgencyCode = x.AgencyCode,
                        AgencyName = x.AgencyName,
                        BankName = x.BankName,
                        BranchName = x.BranchName,
                        ChannelOfPayment = x.ChannelCode,
                        IcmaReceipt = x.ReceiptNo,
                        PostedBy = x.PostedBy,
                        CreatedDate = x.CreatedDate
                    });

                // A blank Orderby hands the query to OrderWithSortExpression.ApplySort; a named
                // field is sorted with OrderByDynamic in the requested Direction.
                var sorted = string.IsNullOrWhiteSpace(request.Orderby)
                    ? OrderWithSortExpression.ApplySort(payments, request.Orderby)
                    : payments.OrderByDynamic(request.Orderby, request.Direction);
                var page = sorted.Pagings(request.PageSize, request.PageNumber);

                // Success depends on the rows of this page alone, so an empty page, such as a
                // PageNumber past the last page, gives "Record not found" with Succeeded false.
                response.Succeeded = page.Count > 0;
                response.Message = page.Count > 0 ? "Record found" : "Record not found";
                response.Data = new PDMSCollectionReportDto
                {
                    TotalCount = page.TotalCount,
                    collectionReportDetails = page.ToList()
                };
            }
            catch (Exception ex)
            {
                // Any failure, including one in sorting or paging, is logged with the method name
                // and returned as a failed response carrying ex.Output() as its message; Data is
                // left unset.
                _logger.LogError(ex, "Exception occurred while processing {methodName}", nameof(GetAllPaymentsWithPaginationAsync));
                response.Succeeded = false;
                response.Message = ex.Output();
            }
            return response;
        }

        /// <summary>
        /// Checks each payment of the request against the provider's and revenue's restriction
        /// rules without storing any payment, after the same merchant, count and provider checks
        /// as a notification. Each check is logged in CollectionRestrictionValidationLogs.
        /// </summary>
        public async Task<GalriNoResponseStatusEntity<CollectionReportOutput>> ValidatePaymentNotificationRestriction(CollectionValidationRequest request, CancellationToken cancellationToken)
        {
            // ResponseObject starts with the request's merchant code and is set to null on each
            // early failure below.
            var response = new GalriNoResponseStatusEntity<CollectionReportOutput>
            {
                ResponseObject = new CollectionReportOutput { MerchantCode = request.MerchantCode }
            };

            if (!await IsMerchantValidAsync(request.MerchantCode))
            {
                var errorDetails = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.INVALID_MERCHANT);
                response.StatusCode = errorDetails.StatusCode;
                response.StatusMessage = errorDetails.StatusDescription;
                response.ResponseObject = null;
                return response;
            }

            // The declared count must match the entries sent: a count of 3 with two entries fails
            // here with PAYMENT_COUNT_ERROR's status code but its own message.
            if (request.CollectionReportValidationCount != request.CollectionReportValidationRequests.Count)
            {
                var errorDetails = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.PAYMENT_COUNT_ERROR);
                response.StatusCode = errorDetails.StatusCode;
                response.StatusMessage = "Inconsistent payment record(s) count";
                response.ResponseObject = null;
                return response;
            }

            // The provider is looked up by ColProviderCode, and any failed Status is reported as
            // PROVIDER_NOT_FOUND.
            var validateProvider = await ValidateAndActivateProvider(request.ColProviderCode);
            if (!validateProvider.Status)
            {
                var errorDetails = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.PROVIDER_NOT_FOUND);
                response.StatusCode = errorDetails.StatusCode;
                response.StatusMessage = errorDetails.StatusDescription;
                response.ResponseObject = null;
                return response;
            }

            // Results are matched back to the request entries by PaymentRefNumber below.
            var results = await _iPaymentRestrictionValidationService.ValidatePaymentRestriction(null, request.ColProviderCode, request);

            // A log row is written for every request entry. Success is true only when some result
            // with the same reference passed, so an entry with no matching result is logged as
            // failed.
            _context.CollectionRestrictionValidationLogs.AddRange(request.CollectionReportValidationRequests.Select(x => new CollectionRestrictionValidationLog
            {
                PayerId = x.PayerId,
                Amount = x.Amount,
                RevenueCode = x.RevenueCode,
                PaymentRefNumber = x.PaymentRefNumber,
                ColProviderCode = request.ColProviderCode,
                PaymentCode = x.PaymentCode,
                Success = results.Any(r => r.PaymentRefNumber == x.PaymentRefNumber && r.Status)
            }));
            // The logs are saved before the response is built, so they are stored even when
            // payments fail the check.
            await _context.SaveChangeAsync(cancellationToken);

            response.ResponseObject.CollectionReports.AddRange(results.Select(x => new CollectionReportResponse
            {
                PaymentRefNumber = x.PaymentRefNumber,
                StatusCode = x.StatusCode,
                StatusMessage = x.StatusMessage
            }));
            // Overall success needs every result to pass; with no results, All returns true and
            // the response reports NoError.
            response.Status = results.All(x => x.Status);
            var status = CollectionErrorCodes.GetErrorCode(response.Status ? ErrorCodeEnum.NoError : ErrorCodeEnum.InvalidDataEntry);
            response.StatusCode = status.StatusCode;
            response.StatusMessage = status.StatusDescription;
            return response;
        }
        /// <summary>
        /// Runs one reported payment through the notification pipeline as a batch of one for the
        /// configured merchant, or for the batch it came in when that is given.
        /// </summary>
        private async Task<MessageClass> ProcessPaymentNotification(CollectionReportsRequest collectionReport, CollectionReportInput input, CancellationToken cancellationToken)
        {
            // A null input falls back to the configured merchant code. The count is 1 to agree
            // with the single report, and the report's assessment number and amount are carried
            // onto the batch.
            var notification = await ProcessExternalPaymentNotification(new CollectionReportInput
            {
                MerchantCode = input?.MerchantCode ?? _appSettings.MerchantCode,
                ColProviderCode = collectionReport.ProviderCode,
                CollectionReportCount = 1,
                CollectionReports = new List<CollectionReportsRequest> { collectionReport },
                AssessmentNo = collectionReport.AssessmentNo,
                AmountPaid = collectionReport.AmountPaid
            }, cancellationToken);

            // The first report's own message is preferred; when ResponseObject is null or holds no
            // report, the batch message is used instead. StatusId is 1 for a successful
            // notification and -1 otherwise, and the reference is echoed back.
            var reportStatus = notification.ResponseObject?.CollectionReports.FirstOrDefault();
            return new MessageClass
            {
                StatusId = notification.Status ? 1 : -1,
                StatusMessage = reportStatus?.StatusMessage ?? notification.StatusMessage,
                RecordResponseObject = collectionReport.PaymentRefNumber
            };
        }

        /// <summary>
        /// Checks one report and maps it to the CollectionReport entity to be stored, without
        /// saving it.
        /// </summary>
        private Task<ResponseStatusEntity<CollectionReport>> InsertUpdateCollectionReportAsync(CollectionReportsRequest collectionReport, CancellationToken cancellationToken) =>
            ValidateCollectionReportAsync(_mapper.Map<CollectionReportsDto>(collectionReport));

        /// <summary>
        /// A receipt number or payment reference that is already stored is restricted.
        /// </summary>
        private Task<ResponseStatusEntity> ValidateRestrictedReceiptAndPaymentRef(CollectionReportsDto report)
        {
            // Because || stops at the first true, IsPaymentExist is consulted only when no
            // matching receipt is found.
            var restricted = _context.IsReceiptExist(report.ReceiptNo, report.PaymentRefNumber, report.MerchantCode) || _context.IsPaymentExist(report.PaymentRefNumber);
            // The checks run synchronously and are wrapped with Task.FromResult; a conflict sets
            // Status false and StatusCode to the number of ResponseCodeEnum.Conflict as text.
            return Task.FromResult(new ResponseStatusEntity
            {
                Status = !restricted,
                StatusCode = ((int)(restricted ? ResponseCodeEnum.Conflict : ResponseCodeEnum.Success)).ToString(),
                StatusMessage = restricted ? $"Receipt No. {report.ReceiptNo} or Payment Ref. No. {report.PaymentRefNumber} already exists" : "Successful",
                PaymentRefNumber = report.PaymentRefNumber
            });
        }

        private static string GenerateHash(string value) => HashValuesExtention.CreateSHA512(value);

        /// <summary>
        /// Links a payment to the payer given in the normalisation request.
        /// </summary>
        private async Task ProcessNormalizedPayment(CollectionReportNormalisationDto request, CancellationToken cancellationToken)
        {
            // The request becomes a one-item list for ProcessPaymentNormalisation.
            await ProcessPaymentNormalisation(new List<CollectionReportNormalisation>
            {
                new CollectionReportNormalisation
                {
                    // A missing NormalisedDate defaults to the server's local time, unlike the UTC
                    // time that audit rows record.
                    PaymentRefNumber = request.PaymentRefNumber,
                    PayerUtin = request.PayerUtin,
                    PayerName = request.PayerName,
                    NormalisedBy = request.NormalisedBy,
                    NormalisedDate = request.NormalisedDate ?? DateTime.Now,
                    PlatformCode = request.PlatformCode,
                    UserId = request.UserId,
                    FinalUTIN = request.FinalUTIN
                }
            });
        }

        /// <summary>
        /// Sends a payment made against an invoice to the service of the platform that owns the
        /// payment (Collection.CollectionPlatform.ServiceUrl).
        /// </summary>
        private async Task<Response<NormalizedPaymentResponse>> TriggerAssessmentPaymentNormalizationToPlatFormOwner(NormalizedPaymentRequest request)
        {
            // The reference is passed as a parameter rather than spliced into the SQL text.
            var parameters = new DynamicParameters();
            parameters.Add("PaymentRefNumber", request.PaymentRefNumber);
            // The join takes the platform code stored on the payment and returns that platform's
            // service URL only if the platform is active.
            var serviceUrl = await _dapper.GetAsync<string>(@"SELECT p.ServiceUrl FROM [Collection].[CollectionPlatform] p
                INNER JOIN [Collection].[CollectionReport] c ON c.PlatformCode = p.PlatformCode
                WHERE c.PaymentRefNumber = @PaymentRefNumber AND p.IsActive = 1", parameters, CommandType.Text, _appSettings.DefaultConnection);
            // With no URL, or a blank one, a failed response is returned and no HTTP call is made.
            if (string.IsNullOrWhiteSpace(serviceUrl))
                return Response<NormalizedPaymentResponse>.Fail($"No platform owner found for Payment Ref. No. {request.PaymentRefNumber}");

            // The request is posted as the body, and the reply is read as a Response of
            // NormalizedPaymentResponse and returned to the caller.
            return await _genericHttpClientHandlerService.PostAsync<NormalizedPaymentRequest, Response<NormalizedPaymentResponse>>(serviceUrl, request);
        }

        /// <summary>
        /// Marks the payment as pushed to its platform owner; returns the number of rows saved.
        /// </summary>
        private async Task<int> UpdatePushedPaymentAssessmentDetailsToPlatFormOwner(string paymentRefNumber)
        {
            // This query is tracked, unlike the read-only ones here, so the flag change below is
            // detected on save; an unknown reference returns 0 without saving.
            var payment = await _context.CollectionReports.FirstOrDefaultAsync(x => x.PaymentRefNumber == paymentRefNumber);
            if (payment == null)
                return 0;
            payment.IsPushedToPlatformOwner = true;
            // SaveChangeAsync saves every pending change on the context, so the count may include
            // other changes tracked in the same scope.
            return await _context.SaveChangeAsync();
        }

        /// <summary>
        /// queryParam is any object whose properties become Dapper parameters; it needs a
        /// PaymentRefNumber property for the query to bind.
        /// </summary>
        private async Task<Response<List<PaymentDetails>>> QueryPaymentByRefNumberAsync(object queryParam)
        {
            // Reversed payments are excluded, and several rows come back if several non-reversed
            // rows share the reference.
            var payments = await _dapper.GetAllAsync<PaymentDetails>(@"SELECT PayerName, PayerAddress, Amount, PaymentDate, PaymentRefNumber, ReceiptNo,
                       BankName, BankCode, BranchName, BranchCode, ChannelCode, AgencyCode, AgencyName, AgencyId,
                       RevenueCode, RevenueName, PaymentPeriod, AssessmentNo, NormalisedBy, NormalisedDate, PayerUtin, PayerID
                FROM [Collection].[CollectionReport]
                WHERE PaymentRefNumber = @PaymentRefNumber AND IsReversed = 0", new DynamicParameters(queryParam), CommandType.Text, _appSettings.DefaultConnection);

            // An empty list is still returned as data, with a false flag and "Record not found.".
            return payments.Count == 0
                ? new Response<List<PaymentDetails>>(payments, false, "Record not found.")
                : new Response<List<PaymentDetails>>(payments, true, "Transaction Successful.");
        }

        /// <summary>
        /// Checks each receipt against the stored, non-reversed payment of its reference: it is
        /// valid when the amounts are equal.
        /// </summary>
        private async Task<Response<VerifyReceiptsDetailsResponse>> GetVerifyReceiptsDetailsAsyncOp(VerifyReceiptsDetailsQuery request, CancellationToken cancellationToken)
        {
            // A null list is treated as empty, which still returns success with every total at
            // zero.
            var receipts = request.ReceiptsDetailsRequest ?? new List<ReceiptsDetailsRequest>();
            var references = receipts.Select(x => x.PaymentRefNumber).ToList();
            // One query fetches all referenced payments at once, translated into an IN over the
            // references.
            var payments = await _context.CollectionReports.AsNoTracking()
                .Where(x => references.Contains(x.PaymentRefNumber) && x.IsReversed == false)
                .ToListAsync(cancellationToken);

            var details = receipts.Select(receipt =>
            {
                // When several stored rows share a reference, the first one returned is used.
                var payment = payments.FirstOrDefault(x => x.PaymentRefNumber == receipt.PaymentRefNumber);
                // A missing payment yields an entry with the receipt's own amount and IsValid left
                // false, so it adds nothing to the valid totals.
                if (payment == null)
                    return new ReceiptsDetails { PaymentRefNumber = receipt.PaymentRefNumber, Amount = receipt.PaymentAmount, Message = "Payment not found" };

                // Validity is an exact decimal comparison: 4500.00 against a stored 5000.00 fails
                // with a message naming both amounts, while 5000.00 against 5000.00 passes.
                var isValid = payment.Amount == receipt.PaymentAmount;
                return new ReceiptsDetails
                {
                    PayerName = payment.PayerName,
                    PayerAddress = payment.PayerAddress,
                    Amount = payment.Amount,
                    PaymentDate = payment.PaymentDate,
                    PaymentRefNumber = payment.PaymentRefNumber,
                    ReceiptNo = payment.ReceiptNo,
                    BankName = payment.BankName,
                    BranchName = payment.BranchName,
                    ChannelCode = payment.ChannelCode,
                    AgencyCode = payment.AgencyCode,
                    AgencyName = payment.AgencyName,
                    RevenueCode = payment.RevenueCode,
                    RevenueName = payment.RevenueName,
                    IsValid = isValid,
                    Message = isValid ? "Valid receipt" : $"Amount {receipt.PaymentAmount} does not match the amount paid {payment.Amount}"
                };
            }).ToList();

            // Totals follow the entries as sent, so a valid reference listed twice counts twice in
            // TotalValidReceiptCount and TotalValidAmount; the amount summed is the stored one.
            return new Response<VerifyReceiptsDetailsResponse>(new VerifyReceiptsDetailsResponse
            {
                TotalReceiptSentCount = receipts.Count,
                TotalValidReceiptCount = details.Count(x => x.IsValid),
                TotalValidAmount = details.Where(x => x.IsValid).Sum(x => x.Amount),
                receiptsDetails = details
            }, true, "Transaction Successful.");
        }

        /// <summary>
        /// The payments of the given references, with their payer and whether and by whom each
        /// was normalised.
        /// </summary>
        private async Task<List<CollectionSearchResponseDto>> GetCollectionNormSearch(List<string> paymentReferences)
        {
            // References are trimmed so that padding in the input does not prevent a match.
            var references = paymentReferences.Select(x => x.Trim()).ToList();
            // Normalisation is loaded through the one-to-one link set in ApplicationDbContext.
            // Reversed payments are not filtered out here, and references with no stored payment
            // are simply absent from the result.
            var payments = await _context.CollectionReports.AsNoTracking()
                .Include(x => x.Normalisation)
                .Where(x => references.Contains(x.PaymentRefNumber))
                .ToListAsync();

            // PaymentRefNumber and PaymentReference carry the same value, the whole entity is
            // returned in collectionReport, and NormalisedTo is the payer UTIN on the
            // normalisation record.
            return payments.Select(x => new CollectionSearchResponseDto
            {
                PaymentRefNumber = x.PaymentRefNumber,
                PaymentReference = x.PaymentRefNumber,
                PayerName = x.PayerName,
                PayerId = x.PayerID,
                Amount = x.Amount,
                PaymentDate = x.PaymentDate,
                ReceiptNo = x.ReceiptNo,
                BankCode = x.BankCode,
                BranchCode = x.BranchCode,
                IsNormalised = x.Normalisation != null,
                CollectionNormalisation = x.Normalisation == null ? null : new CollectionReportNormOutputDto
                {
                    DateNormalised = x.Normalisation.NormalisedDate,
                    NormalisedBy = x.Normalisation.NormalisedBy,
                    NormalisedTo = x.Normalisation.PayerUtin
                },
                collectionReport = x
            }).ToList();
        }
    }
}
