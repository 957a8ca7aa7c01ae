/*
 * Validates an incoming batch of external payment collection records for one merchant and
 * provider, then persists the records that pass and reports a status per record. Checks run in a
 * fixed order: null input, merchant, record count, provider, assessment amount, optional payment
 * restrictions, then duplicate receipts and references. The first five checks reject the whole
 * batch. The later checks only add per-record failures to a shared list keyed by PaymentRefNumber.
 * Records not in that list are processed concurrently and bulk-saved, and follow-up work is handed
 * to Hangfire background jobs.
 */
using Application;
using Application.Dtos;
using Application.Enums;
using Application.Interfaces;
using Application.Models.Collections;
using Application.PaymentNotificationResponses;
using Dapper;
using Domain.Entities;
using Hangfire;
using Infrastructure.Shared.Helpers;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;


namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Builds the response in place and returns it early on any batch-level failure; otherwise
        /// CollectionReports ends up holding one entry per processed record plus one per failure
        /// entry.
        /// </summary>
        public async Task<GalriNoResponseStatusEntity<CollectionReportOutput>> ProcessExternalPaymentNotification(CollectionReportInput input, CancellationToken cancellationToken)
        {
            var response = new GalriNoResponseStatusEntity<CollectionReportOutput>
            {
                ResponseObject = new CollectionReportOutput { MerchantCode = input?.MerchantCode }
            };

            if (input != null)
            {
                //merchant validation
                if (!await IsMerchantValidAsync(input.MerchantCode))
                {
                    var errorDetails = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.INVALID_MERCHANT);
                    InsertMerchantValidationErrors(input.MerchantCode, null);
                    response.StatusCode = errorDetails.StatusCode;
                    response.StatusMessage = errorDetails.StatusDescription;

                    return response;
                }

                // A second merchant check after the validity check; on failure its own status is
                // converted and returned, so the response built above is discarded.
                var validateMerchant = await ValidateAndActivateMerchant(input.MerchantCode);
                if (!validateMerchant.Status)
                {
                    return validateMerchant.ToGalriNoResponseStatusEntity<CollectionReportOutput>();
                }

                // The declared count must equal the actual list size. For example, a count of 3
                // with 2 reports rejects the entire batch with a fixed message instead of the
                // error code's description.
                if (input.CollectionReportCount != input.CollectionReports.Count)
                {
                    InsertCollectionReportCountErrorsValidation(input);
                    var errorDetails = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.PAYMENT_COUNT_ERROR);
                    response.StatusCode = errorDetails.StatusCode;
                    response.StatusMessage = "Inconsistent payment record(s) count";
                    return response;
                }

                List<ResponseStatusEntity<CollectionReport>> validationFailedResponses = new List<ResponseStatusEntity<CollectionReport>>();



                //check provider validity
                var validateProvider = await ValidateAndActivateProvider(input.ColProviderCode);

                if (!validateProvider.Status)
                {
                    var errorDetails = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.PROVIDER_NOT_FOUND);

                    response.StatusCode = errorDetails.StatusCode;

                    response.StatusMessage = $"Unknown Provider {input.ColProviderCode} detected. Kindly confirm the provider and try again or contack support.";
                    _logger.LogInformation("Unknown Provider : {@restrictedRecords} detected", input.ColProviderCode);



                    // These assignments replace the values set just above, so the caller receives
                    // the error code's standard description and the provider code reaches only the
                    // log.
                    response.StatusCode = errorDetails.StatusCode;
                    response.StatusMessage = errorDetails.StatusDescription;



                    return response;
                }

                //validate Assessment Details
                var invoiceNoRequest = new ValidateInvoiceNoDto
                {
                    InvoiceNo = input.AssessmentNo,
                    IsVerificationPurpose = "Payment Collection Service"

                };

                // Posts the assessment number to the invoice validation service; the result may be
                // null or unsuccessful, and in both cases processing continues.
                var validateAssessment = await _genericHttpClientHandlerService.PostAsync<ValidateInvoiceNoDto, Response<ValidatePaymentCodeResponse>>(_appSettings.VISServiceUrl + AppConstants.ValidateInvoiceNoMethod, invoiceNoRequest, "", null);
                // Set only when the service succeeds and its amount equals the batch amount. A
                // true value lets the restriction check below be skipped.
                bool noInvoiceValidation = false;

                if (validateAssessment != null && validateAssessment.Succeeded)
                {
                    if (validateAssessment.Data.AmountPaid == input.AmountPaid)
                    {
                        noInvoiceValidation = true;
                    }
                    else
                    {

                        // Amount mismatch rejects the batch using the service's status code; for
                        // example, an assessment of 500 against a payment of 450 stops here.
                        response.StatusCode = validateAssessment.StatusCode.ToString();
                        response.StatusMessage = $"The assessment amount {validateAssessment.Data.AmountPaid} is not equal to anount you are trying to pay {input.AmountPaid}";

                        response.Status = false;
                        return response;

                    }

                }

                // Restriction validation applies only to providers that require it and only when
                // the assessment amount was not already confirmed.
                if (await IsProviderRestrictionRequiredAsync(input.ColProviderCode) && !noInvoiceValidation)
                {
                    var paymentRestrictionErrors = await _iPaymentRestrictionValidationService.ValidatePaymentRestriction(input.CollectionReports, input.ColProviderCode);

                    if (paymentRestrictionErrors.Where(x => !x.Status).Any())
                    {
                        var unknownRevenueCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.INVALID_RECORD_FORMAT);
                        // Deduplicated by PaymentRefNumber for logging only; the full,
                        // undeduplicated error list is what gets added below.
                        List<ResponseStatusEntity<CollectionReport>> distinctEntityStatus = paymentRestrictionErrors.GroupBy(x => x.PaymentRefNumber).Select(g => g.First()).ToList();
                        _logger.LogInformation("Restricted Failed Records : {@restrictedRecords}", distinctEntityStatus);


                        validationFailedResponses.AddRange(paymentRestrictionErrors);

                    }
                }
                //Duplicate Plausibility Check
                var duplicateRecNos = input.CollectionReports.Duplicates(x => x.ReceiptNo).ToList();

                // Each duplicate gets its own failure entry. Because exclusion works by
                // PaymentRefNumber, a duplicate receipt also removes its record from processing.
                // The whole batch is mapped and logged with the "REC" tag.
                if (duplicateRecNos.Count != 0)
                {
                    var errorDetails = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.INVALID_RECORD_FORMAT);
                    _logger.LogInformation("Duplicate Receipt No: {@dupReceipts}", duplicateRecNos);
                    var records = _mapper.Map<List<CollectionReportsDto>>(input.CollectionReports);
                    InsertDuplicateReceiptValidationErrors(records, "REC", input.MerchantCode);

                    validationFailedResponses.AddRange(duplicateRecNos.Select(x => new ResponseStatusEntity<CollectionReport>()
                    {

                        StatusCode = errorDetails.StatusCode,
                        StatusMessage = "Duplicate Receipt Detected :: " + x.ReceiptNo,
                        ErrorCodeEnum = ErrorCodeEnum.INVALID_RECORD_FORMAT,
                        PaymentRefNumber = x.PaymentRefNumber
                    }));
                }

                // Same handling as receipts, but keyed on PaymentRefNumber and logged with the
                // "REF" tag.
                var duplicateRefs = input.CollectionReports.Duplicates(x => x.PaymentRefNumber).ToList();

                if (duplicateRefs.Count != 0)
                {

                    var errorDetails = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.INVALID_RECORD_FORMAT);
                    _logger.LogInformation("Duplicate Payment Reference : {@dupPaymentReference}", duplicateRefs);
                    var records = _mapper.Map<List<CollectionReportsDto>>(input.CollectionReports);

                    InsertDuplicateReceiptValidationErrors(records, "REF", input.MerchantCode);

                    validationFailedResponses.AddRange(duplicateRefs.Select(x => new ResponseStatusEntity<CollectionReport>()
                    {

                        StatusCode = errorDetails.StatusCode,
                        StatusMessage = "Duplicate Payment Reference Detected:: " + x.PaymentRefNumber,
                        ErrorCodeEnum = ErrorCodeEnum.INVALID_RECORD_FORMAT,
                        PaymentRefNumber = x.PaymentRefNumber
                    }));
                }


                // The Select is lazy; Task.WhenAll enumerates it and starts every
                // InsertUpdateCollectionReportAsync call before awaiting them together, so these
                // calls run concurrently.
                var tasks = input.CollectionReports.Where(x => !validationFailedResponses.Any(v => v.PaymentRefNumber == x.PaymentRefNumber)).ToList().Select(x => InsertUpdateCollectionReportAsync(x, cancellationToken));
                var results = await Task.WhenAll(tasks);

                var validResponses = results.Where(x => x.Status);
                var allProcessedRecords = validResponses.Select(x => x.ResponseObject).ToList();

                // Combines failures from the async processing with the earlier validation
                // failures. One record can fail more than one check, and Distinct removes only
                // entries that ResponseStatusEntity's equality treats as equal.
                var invalidResponses = results.Where(x => !x.Status).ToList();
                invalidResponses.AddRange(validationFailedResponses.Distinct());

                //Perform Insertion
                if (allProcessedRecords.Count != 0)
                {
                    // One synchronous bulk save for all records that passed; its single status is
                    // copied onto every processed record's response entry.
                    var entityStatus = InsertUpdateCollectionReport(allProcessedRecords);
                    response.ResponseObject.CollectionReports.AddRange(allProcessedRecords.Select(x => new CollectionReportResponse
                    {
                        PaymentRefNumber = x.PaymentRefNumber,
                        StatusCode = entityStatus.StatusCode,
                        StatusMessage = entityStatus.StatusMessage
                    }));
                    BackgroundJob.Enqueue(() => TriggerOtherCollectionNotificationProcessing(input, response, cancellationToken));

                    // Checked again here without regard to noInvoiceValidation, so reconciliation
                    // entries are built even when the restriction check was skipped above.
                    if (await IsProviderRestrictionRequiredAsync(input.ColProviderCode))
                    {
                        List<CollectionRestrictionValidationLogDto> requests = new List<CollectionRestrictionValidationLogDto>();

                        foreach (var item in allProcessedRecords)
                        {

                            // Finds the original input record for each processed one by reference,
                            // taking the first match.
                            var rec = input.CollectionReports.FirstOrDefault(x => x.PaymentRefNumber == item.PaymentRefNumber);

                            if (rec != null)
                            {

                                // Success is computed from the entries in the list at this moment,
                                // which are only processed records carrying the bulk-save status.
                                // In effect it records whether that save returned "00".
                                var successDetails = new CollectionRestrictionValidationLogDto()
                                {
                                    PayerId = rec.PayerUtin,
                                    Amount = rec.AmountPaid.Value,
                                    RevenueCode = rec.RevenueCode,
                                    PaymentRefNumber = rec.PaymentRefNumber,
                                    ColProviderCode = rec.ProviderCode,
                                    PaymentCode = rec.AssessmentNo,
                                    Success = response.ResponseObject.CollectionReports.All(x => x.StatusCode == "00"),
                                    UseForNotification = null
                                };

                                requests.Add(successDetails);
                            }
                        }
                        // Queued with CancellationToken.None, so the reconciliation job does not
                        // depend on the request's token.
                        BackgroundJob.Enqueue(() => CollectionRestrictionValidationReconciliationAsync(requests, System.Threading.CancellationToken.None));
                    }

                }

                if (invalidResponses.Count != 0)
                {
                    response.ResponseObject.CollectionReports.AddRange(invalidResponses.Select(x => new CollectionReportResponse
                    {
                        PaymentRefNumber = x.PaymentRefNumber,
                        StatusCode = x.StatusCode,
                        StatusMessage = x.StatusMessage,
                    }));
                }

                // True only if every entry is "00". For example, three saved records plus one
                // duplicate failure give false. An empty batch with a count of 0 yields no
                // entries, so All returns true.
                response.Status = response.ResponseObject.CollectionReports.All(x => x.StatusCode == "00");

            }
            else
            {
                // A null input is passed through to ProcessTransactionError, which supplies the
                // message; the status code always comes from INVALID_RECORD_FORMAT.
                var errorDetails = ProcessTransactionError(input);
                var errorCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.INVALID_RECORD_FORMAT);
                response.StatusCode = errorCode.StatusCode;
                response.StatusMessage = errorDetails.StatusMessage;

                return response;
            }


            // Reached only after the full per-record processing; every rejection path has already
            // returned.
            return response;
        }
    }
}
