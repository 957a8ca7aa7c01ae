/*
 * Validates incoming collection (payment) report batches, records posting errors, stores new
 * payment rows and starts follow-up processing for payments that were accepted. A single report
 * passes through ValidateCollectionReportAsync, which runs field checks and then
 * ReValidateCollectionReport. It then either handles a reversal through CheckReversalAsync or
 * builds an unsaved CollectionReport entity in ProcessCollectionReport.
 * InsertUpdateCollectionReport creates any missing bank branches, then saves the new payments.
 * TriggerOtherCollectionNotificationProcessingAsync runs after a batch response exists and uses
 * its per-payment status codes. All members share the class's database context, logger, mapper and
 * app settings, and several methods call SaveChanges themselves, so their writes are committed one
 * at a time.
 */
using Application;
using Application.Dtos;
using Application.Enums;
using Application.Interfaces;
using Application.Models.Collections;
using Application.PaymentNotificationResponses;
using AutoMapper;
using Domain.Common;
using Domain.Entities;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Infrastructure.Persistence.Repositories;
public partial class EntityManagerAsync : IEntityManager
{
    /// <summary>
    /// Builds a failure response for a batch. A null input returns an empty entity with no
    /// ResponseObject. Otherwise the response echoes the merchant code and takes its status code
    /// and message from InsertCollectionReportErrorsValidation.
    /// </summary>
    public GalriNoResponseStatusEntity<CollectionReportOutput> ProcessTransactionError(CollectionReportInput colReport)
    {
        var output = new GalriNoResponseStatusEntity<CollectionReportOutput>();
        if (colReport != null)
        {
            output = new()
            {
                ResponseObject = new CollectionReportOutput
                {
                    MerchantCode = colReport.MerchantCode
                }
            };
            // For a non-null batch, this call saves a PostedTransactionError row only when the
            // declared record count differs from the list size. Otherwise it writes nothing.
            var validationStatus = InsertCollectionReportErrorsValidation(colReport);
            var errorCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.InvalidRequestFormat);
            // The status code looked up for InvalidRequestFormat is overwritten here, so the
            // output always carries the validation's status code.
            errorCode.StatusCode = validationStatus.StatusCode;
            output.StatusCode = errorCode.StatusCode;
            output.StatusMessage = validationStatus.StatusMessage;
        }
        return output;


    }
    /// <summary>
    /// For each request with a non-blank reference, deletes the restriction log stored under the
    /// trimmed reference. If a CollectionReport with that reference exists, it rebuilds the log
    /// from the report's own values. Requests with blank references are skipped. When no report
    /// matches, the log is only deleted and StatusId is left unchanged.
    /// </summary>
    public async Task<MessageClass> CollectionRestrictionValidationReconciliationAsync(List<CollectionRestrictionValidationLogDto> requests, CancellationToken cancellationToken = default)
    {
        var response = new MessageClass();
        try
        {
            foreach (var item in requests)
            {
                if (!string.IsNullOrWhiteSpace(item.PaymentRefNumber))
                {
                    var trimmedRef = item.PaymentRefNumber.Trim();
                    var existingRecord = await _context.CollectionRestrictionValidationLogs
                        .FirstOrDefaultAsync(x => x.PaymentRefNumber == trimmedRef, cancellationToken);

                    if (existingRecord != null)
                    {
                        _context.CollectionRestrictionValidationLogs.Remove(existingRecord);

                        // The delete is committed on its own before the new log is added. If a
                        // later insert fails, the earlier deletion stays in the database.
                        await _context.SaveChangesAsync(cancellationToken);
                    }

                    var existingCollectionReport = await _context.CollectionReports
                        .FirstOrDefaultAsync(x => x.PaymentRefNumber == trimmedRef, cancellationToken);

                    if (existingCollectionReport != null)
                    {
                        // The rebuilt log takes its values from the stored report rather than from
                        // the request. It is marked unsuccessful and not usable for notification.
                        var restrictionLogRequest = new CollectionRestrictionValidationLogDto
                        {
                            PayerId = existingCollectionReport.PayerUtin,
                            Amount = existingCollectionReport.Amount,
                            RevenueCode = existingCollectionReport.RevenueCode,
                            PaymentRefNumber = existingCollectionReport.PaymentRefNumber,
                            ColProviderCode = existingCollectionReport.ColProviderCode,
                            PaymentCode = existingCollectionReport.AssessmentNo,
                            Success = false,
                            UseForNotification = false,
                            NotificationDate = existingCollectionReport.PaymentDate
                        };
                        var request = _mapper.Map<CollectionRestrictionValidationLog>(restrictionLogRequest);
                        await _context.CollectionRestrictionValidationLogs.AddAsync(request, cancellationToken);
                        var result = await _context.SaveChangesAsync(cancellationToken);
                        // Only the last rebuilt item decides StatusId. For example, a save that
                        // writes 1 row gives 0, and a save that writes 0 rows gives 1.
                        response.StatusId = result <= 0 ? 1 : 0;
                    }

                }
            }
        }
        catch (Exception ex)
        {
            // An exception stops the loop at the failing item. Items committed before it keep
            // their changes. A null request list also lands here.
            response.StatusId = 1;
            response.StatusMessage = "An error occurred while processing the collection restriction validation reconciliation.";
            _logger.LogError("Error in CollectionRestrictionValidationReconciliationAsync: {requests}. {error}",  requests, ex.Output());

        }
        return response;
    }
    /// <summary>
    /// Runs two passes over the batch response. Each pass joins the input reports with the response
    /// entries on PaymentRefNumber. The value returned is false on every path.
    /// </summary>
    public async Task<bool> TriggerOtherCollectionNotificationProcessingAsync(CollectionReportInput input, GalriNoResponseStatusEntity<CollectionReportOutput> response, CancellationToken cancellationToken = default)
    {
        if (response.ResponseObject != null)
        {
            // Only entries accepted with status "00" and flagged as fresh payments qualify for
            // normalisation.
            var matchingResponses = response.ResponseObject.CollectionReports
                  .Where(x => x.StatusCode == "00" && x.IsFreshPayment);

            // The join yields one pair per matching reference, so a reference repeated in either
            // list produces repeated DTOs. Only inputs with a payer UTIN are kept. For example,
            // provider P1 and channel C2 give NormalisedBy "P1 via C2".
            var collectionNormalisations = input.CollectionReports
                .Join(matchingResponses,
                          a => a.PaymentRefNumber,
                          b => b.PaymentRefNumber,
                          (a, b) => new { a, b })
                      .Where(a => a.a.PayerUtin.IsNotNullOrWhiteSpace())
                      .Select(a => new CollectionReportNormalisationDto
                      {
                          PaymentRefNumber = a.a.PaymentRefNumber,
                          PayerUtin = a.a.PayerUtin,
                          PayerName = a.a.PayerName,
                          NormalisedBy = $"{a.a.ProviderCode} via {a.a.ChannelCode}",
                          NormalisedDate = DateTime.Now
                      }).ToList();

            if (collectionNormalisations.Count > 0)
            {
                foreach (var item in collectionNormalisations)
                {
                    var exists = await _context.CollectionReports
                        .AnyAsync(x => x.PaymentRefNumber.Equals(item.PaymentRefNumber.Trim()), cancellationToken);

                    if (exists)
                    {
                        await ProcessNormalizedPayment(item, cancellationToken);
                    }

                }
            }
        }

        // Normalize Jobs
        if (response.ResponseObject != null)
        {
            // This pass accepts every "00" entry, including ones that are not fresh payments, but
            // it needs an AssessmentNo on the input.
            var _matchingResponses = response.ResponseObject.CollectionReports
                .Where(x => x.StatusCode == "00");

            var normalisingJobs = input.CollectionReports
                .Join(_matchingResponses,
                          a => a.PaymentRefNumber,
                          b => b.PaymentRefNumber,
                          (a, b) => new { a, b })
                      .Where(a => a.a.AssessmentNo.IsNotNullOrWhiteSpace())
                      .Select(a => new NormalizedPaymentRequest
                      {
                          MerchantCode = input.MerchantCode,
                          InvoiceNo = a.a.AssessmentNo,
                          AmountPaid = a.a.AmountPaid,
                          PaymentRefNumber = a.a.PaymentRefNumber,
                          Narration = a.a.PaymentPeriod ?? "",
                          PaymentChannel = a.a.ChannelCode,
                          PaymentProvider = a.a.ProviderCode
                      }).ToList();

            if (normalisingJobs.Count > 0)
            {
                // All the assessment-update requests are sent together in a single call, and its
                // result is not checked.
                await TriggerAssessmentUpdateCallAsync(normalisingJobs);
            }
        }
        return false;
    }

    /// <summary>
    /// Stores a batch of collection reports. Records with a null BranchId first get a newly created
    /// bank branch. Records with PaymentId 0 are added as new rows. Records with a non-zero
    /// PaymentId are not added, so they are saved only if the context already tracks them.
    /// </summary>
    public ResponseStatusEntity InsertUpdateCollectionReport(List<CollectionReport> colReports)
    {
        var response = new ResponseStatusEntity();
        ErrorCode status;

        try
        {
            // AmountUsed is reset to zero on every incoming record before anything else, including
            // records that already have a PaymentId.
            colReports?.ForEach(c => c.AmountUsed = 0.0M);

            // Basic input validation
            if (colReports == null || colReports.Count == 0)
            {
                // For an empty or null list, the status code comes from OperationFailed but
                // ErrorCodeEnum is set to InvalidParameter.
                status = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.OperationFailed);
                response.ErrorCodeEnum = ErrorCodeEnum.InvalidParameter;
                response.StatusMessage = "Record to be inserted/updated cannot be null or empty";
                response.StatusCode = status.StatusCode;
                return response;
            }

            // Branch resolution for records without BranchId
            var branches = colReports
                .Where(x => x.BranchId == null)
                .Select(x => new { x.BranchCode, x.BankCode })
                .Distinct()
                .ToList();

            if (branches.Count != 0)
            {
                var branchsTosave = new List<CollectionBankBranch>();
                foreach (var branch in branches)
                {
                    // The name and creator of each new branch come from the first record with that
                    // bank and branch code pair. Later records with the same pair share that
                    // branch.
                    var _report = colReports.First(w => w.BranchCode == branch.BranchCode && w.BankCode == branch.BankCode);
                    if (!branchsTosave.Any(b => b.BankCode == branch.BankCode && b.BranchCode == branch.BranchCode))
                    {
                        branchsTosave.Add(new()
                        {
                            BankCode = branch.BankCode,
                            BranchCode = branch.BranchCode,
                            BranchName = _report.BranchName,
                            CreatedBy = _report.ColProviderCode,
                            CreatedDate = DateTime.Now,
                            IsActive = true
                        });
                    }
                }
                _logger.LogInformation("New Branch {@branch}", branchsTosave);
                // These branches are committed in their own SaveChanges. If the later save of
                // payments fails, the new branches remain stored.
                _context.CollectionBankBranchs.AddRange(branchsTosave);
                // The new branches are saved first, so that each one has its database key.
                _context.SaveChanges();
                foreach (var item in colReports.Where(x => x.BranchId == null))
                {
                    if (item.BranchId == null)
                    {
                        foreach (var _branch in branchsTosave)
                        {
                            if (_branch.BranchCode == item.BranchCode && _branch.BankCode == item.BankCode)
                            {
                                item.BranchCode = _branch.BranchCode;
                                // BranchId is read from the branch entity just saved, whose key
                                // was filled in by that save.
                                item.BranchId = _branch.BranchId;
                                item.BankCode = _branch.BankCode;
                                break;
                            }
                        }
                    }
                }

            }

            // Insert new payments
            var newPayments = colReports.Where(x => x.PaymentId == 0).ToList();
            if (newPayments.Count != 0)
            {
                _context.CollectionReports.AddRange(newPayments);
            }

            // A single SaveChanges writes the new payments together, so a failure here leaves none
            // stored and is reported through the catch below.
            _context.SaveChanges();

            status = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.OperationSuccessful);
            response.Status = true;
            response.ErrorCodeEnum = ErrorCodeEnum.OperationSuccessful;
            response.StatusMessage = status.StatusDescription;
            response.StatusCode = status.StatusCode;

        }
        catch (Exception ex)
        {
            status = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.OperationFailed);
            response.ErrorCodeEnum = ErrorCodeEnum.OperationFailed;
            // The inner exception's message is preferred when there is one. The result reads
            // "<status description> :: <message>".
            response.StatusMessage = status.StatusDescription + " :: " + (ex.InnerException?.Message ?? ex.Message);
            response.StatusCode = status.StatusCode;
            _logger.LogCritical(ex, "InsertUpdateCollectionReport {@colReports}", colReports);
        }
        // The final response is logged on both the success and the failure path.
        _logger.LogInformation("GetCollection Response {@response}", response);
        return response;
    }

    /// <summary>
    /// Checks a batch's envelope before its records. A null batch, or a mismatch between
    /// CollectionReportCount and the list size, each saves a PostedTransactionError row and returns
    /// early. A matching count saves nothing and returns Status true with the InvalidRequestFormat
    /// code and description.
    /// </summary>
    public ResponseStatusEntity InsertCollectionReportErrorsValidation(CollectionReportInput colReports)
    {
        var response = new ResponseStatusEntity();
        try
        {
            var collection = new PostedTransactionError();
            if (colReports == null)
            {

                collection = new PostedTransactionError
                {
                    ExceptionMessage = "No parameter found!",
                    PostDetails = false,
                    PostedDate = DateTime.Now,
                    MerchantCode = null
                };
                // The null-input path reports the OperationFailed status code with ErrorCodeEnum
                // InvalidParameter. MerchantCode is stored as null because no batch exists to take
                // it from.
                var resp = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.OperationFailed);
                response.ErrorCodeEnum = ErrorCodeEnum.InvalidParameter;
                response.StatusMessage = "No parameter found!";
                response.StatusCode = resp.StatusCode;
                if (collection != null)
                {
                    _context.PostedTransactionErrors.Add(collection);
                }
                _context.SaveChanges();
                return response;
            }
            // For example, CollectionReportCount 3 with 2 records is rejected here. A null
            // CollectionReports list throws at .Count and is reported through the catch as
            // OperationFailed.
            if (colReports != null && colReports.CollectionReportCount != colReports.CollectionReports.Count)
            {
                collection = new PostedTransactionError
                {
                    ExceptionMessage = "Record Count inconsistent with Number of Records",
                    PostDetails = false,
                    PostedDate = DateTime.Now,
                    MerchantCode = colReports.MerchantCode
                };

                var resp = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.InvalidRequestFormat);

                // ErrorCodeEnum is not set on the count-mismatch path, and Status stays unset.
                response.StatusCode = resp.StatusCode;
                response.StatusMessage = "Record Count inconsistent with Number of Records";
                if (collection != null)
                {
                    _context.PostedTransactionErrors.Add(collection);
                }
                _context.SaveChanges();
                return response;
            }
            var status = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.InvalidRequestFormat);
            response.Status = true;
            response.ErrorCodeEnum = ErrorCodeEnum.InvalidRequestFormat;
            response.StatusMessage = status.StatusDescription;
            response.StatusCode = status.StatusCode;
        }
        catch (Exception ex)
        {

            var status = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.OperationFailed);
            response.ErrorCodeEnum = ErrorCodeEnum.OperationFailed;
            response.StatusMessage = status.StatusDescription;
            response.StatusCode = status.StatusCode;
            _logger.LogCritical(ex, "InsertUpdateCollectionReport {@colReports}", colReports);
        }

        return response;
    }

    #region Private Methods

    /// <summary>
    /// Validates one report in a fixed order: field-level errors, then ReValidateCollectionReport,
    /// then either reversal handling or mapping to an entity. Each failure returns at once with
    /// that step's status, so later steps never run. For example, two field errors produce the
    /// message "A AND B".
    /// </summary>
    private async Task<ResponseStatusEntity<CollectionReport>> ValidateCollectionReportAsync(CollectionReportsDto colReport)
    {
        ResponseStatusEntity<CollectionReport> response = new()
        {
            PaymentRefNumber = colReport.PaymentRefNumber
        };

        var validationErrors = colReport.ToValidationErrorInfo();

        if (validationErrors.Any())
        {
            var resp = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.InvalidRequestFormat);
            response.ErrorCodeEnum = ErrorCodeEnum.InvalidRequestFormat;
            response.StatusCode = resp.StatusCode;
            response.StatusMessage = validationErrors.JoinAsString(" AND ");
            return response;
        }

        var revalidate = ReValidateCollectionReport(colReport);
        if (!revalidate.Status)
        {
            response.StatusMessage = revalidate.StatusMessage;
            response.StatusCode = revalidate.StatusCode;
            response.ErrorCodeEnum = revalidate.ErrorCodeEnum;
            return response;
        }

        if (colReport.IsReversed == true)
        {
            // The reversal is recorded before the check and updated afterwards. On failure the
            // update carries the check's message; on success it carries null.
            ProcessReversedTransaction(colReport, _appSettings.MerchantCode, null);
            var reversalResult = await CheckReversalAsync(_appSettings.MerchantCode, colReport);

            if (!reversalResult.Status)
            {
                UpdateReversedTransaction(colReport, _appSettings.MerchantCode, reversalResult.StatusMessage);
                response.StatusMessage = reversalResult.StatusMessage;
                response.StatusCode = reversalResult.StatusCode;
                response.ErrorCodeEnum = reversalResult.ErrorCodeEnum;
                return response;
            }

            UpdateReversedTransaction(colReport, _appSettings.MerchantCode, null);
            // A reversal that passes returns without a ResponseObject, so no CollectionReport
            // entity is produced for it.
            return response;
        }

        // Mapping uses the DTO returned by the revalidation, not the one passed in.
        colReport = revalidate.ResponseObject;

        // Process collection report (new or existing)
        response = ProcessCollectionReport(colReport);
        return response;
    }

    /// <summary>
    /// Loads the stored payment with this reference, or starts a new entity stamped with the
    /// configured merchant code and the current time. It then maps the DTO onto the entity, passing
    /// whether the payment is new and whether an ICMA receipt is needed. Nothing is saved here; the
    /// entity is returned for the caller to store.
    /// </summary>
    private ResponseStatusEntity<CollectionReport> ProcessCollectionReport(CollectionReportsDto colReport)
    {
        ResponseStatusEntity<CollectionReport> response = new()
        {
            PaymentRefNumber = colReport.PaymentRefNumber
        };

        var collection = _context.PaymentExist(colReport.PaymentRefNumber);
        var isNewPayment = collection == null;

        if (isNewPayment)
        {
            collection = new CollectionReport
            {
                MerchantCode = _appSettings.MerchantCode,
                CreatedDate = DateTime.Now
            };
        }

        // Get ICMA receipt requirement
        var requiresICMA = _context.IsIcmaReceiptRequired(colReport.ColProviderCode, colReport.ChannelCode, _appSettings.MerchantCode);

        // Map data
        collection.ToCollectionReport(colReport, isNewPayment, requiresICMA);

        response.ResponseObject = collection;
        response.Status = true;

        return response;
    }

    /// <summary>
    /// Checks whether a reversal can be applied. A failing merchant validation is returned as it
    /// is. Otherwise the original payment named by ReversalID must exist, and its assessment must
    /// not yet be confirmed.
    /// </summary>
    private async Task<ResponseStatusEntity> CheckReversalAsync(string merchantCode, CollectionReportsDto report)
    {
        var merchantValidation = await ValidateAndActivateMerchant(merchantCode);
        if (!merchantValidation.Status) return merchantValidation;

        // The not-found path returns with StatusCode "-1" and only a message. Status and
        // ErrorCodeEnum are left at whatever the new entity holds.
        var response = new ResponseStatusEntity() { StatusCode = "-1" };

        if (!_context.IsPaymentExist(report.ReversalID))
        {
            response.StatusMessage = "Original Transaction cannot be found.";
            return response;
        }

        // For example, when the original payment exists and its assessment is confirmed, the
        // result has Status false, StatusCode "-1" and the message "Used transaction reversed".
        var isOpenForReversal = !_context.IsAssessmentConfirmed(report.ReversalID);
        response.Status = isOpenForReversal;
        response.PaymentRefNumber = report.PaymentRefNumber;
        response.ErrorCodeEnum = isOpenForReversal ? ErrorCodeEnum.OperationSuccessful : ErrorCodeEnum.InvalidRequestFormat;
        response.Status = isOpenForReversal;
        response.StatusCode = isOpenForReversal ? "00" : "-1";
        response.StatusMessage = isOpenForReversal ? "This transaction is open for reversal" : "Used transaction reversed";

        return response;
    }



    #endregion Private Methods
}
