/*
 * Persists collection agencies and incoming payment records through the shared database context.
 * CreateAgency rejects a duplicate name. It then either derives the next numeric agency code or
 * accepts a unique code from the caller, and on success returns that code in Message.
 * ProcessSplitting records a split request and rewrites the amounts of matching collection reports
 * in a single save. ValidateCollectionReport runs a batch through per-record checks, database
 * duplicate checks and, in bulk mode, a batch-id check, then saves restriction log rows before the
 * accepted reports; an early failure returns one error and stores no reports.
 */
using Application;
using Application.Commands;
using Application.Dtos;
using Application.Dtos.Enums;
using Application.Enums;
using Application.Exceptions;
using Application.Interfaces;
using Application.Models;
using Application.Models.AutoRegPaymentNotification;
using Application.Models.Collections;
using Application.PaymentNotificationResponses;
using AutoMapper;


using Domain.Entities;

using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Polly;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Security.Cryptography;


namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        public async Task<Response<string>> CreateAgency(CreateAgencyCommand request, CancellationToken cancellationToken)
        {
            var response = new Response<string>();
            try
            {
                // A matching name stops creation before any code is generated or any row is added.
                var isExist = await _context.CollectionAgencys.AnyAsync(x => x.AgencyName.Equals(request.AgencyName), cancellationToken: cancellationToken);
                if (isExist)
                {
                    response.Message = "This Agency name already exist";
                    response.Succeeded = false;
                    return response;
                }

                // IsInternal is true only when IsExternalParty equals false; CreatedBy and
                // MerchantCode come from a constant and from settings, not from the request.
                var obj = new CollectionAgency
                {
                    AgencyName = request.AgencyName,
                    ShortName = request.ShortName,
                    CreatedDate = DateTime.Now,
                    IsActive = true,
                    IsBIR = false,
                    IsInternal = request.IsExternalParty == false,
                    MerchantCode = _appSettings.MerchantCode,
                    CreatedBy = "RevenueCompanion"
                };

                // Modes are compared by their enum names as strings, and any mode other than
                // Traditional takes the caller-supplied code branch.
                if (request.Mode.ToString() == AgencyRevenueCreationModeEnum.Traditional.ToString())
                {
                    // The search starts from the highest AgencyId, not the highest code, so with
                    // id 5 holding "200" and id 7 holding "105" the new code is "106".
                    var previousId = await _context.CollectionAgencys
                                         .OrderByDescending(x => x.AgencyId)
                                         .Select(x => new { x.AgencyCode, x.AgencyId })
                                         .FirstOrDefaultAsync(cancellationToken);

                    decimal newCode = 0;
                    string checkIfEmpty = previousId?.AgencyCode;
                    if (previousId != null)
                    {
                        // Walks back by AgencyId until it finds a code that parses as a decimal,
                        // then adds one. For example, with codes "105" (id 7) and "HQ" (id 8), id
                        // 8 is skipped and the new code is "106". With no numeric code at all the
                        // new code is "0".
                        while (true)
                        {
                            if (decimal.TryParse(checkIfEmpty, out newCode))
                            {
                                newCode++;
                                break;
                            }
                            else
                            {
                                previousId = await _context.CollectionAgencys
                                             .OrderByDescending(x => x.AgencyId)
                                             .Select(x => new { x.AgencyCode, x.AgencyId }).Where(x => x.AgencyId < previousId.AgencyId)
                                             .FirstOrDefaultAsync(); // Fetch the single latest entity
                                if (previousId == null)
                                {
                                    break;
                                }
                                checkIfEmpty = previousId.AgencyCode;
                            }
                        }
                    }
                    // Decimal keeps the parsed scale, so a latest code of "12.50" yields "13.50".
                    obj.AgencyCode = newCode.ToString();
                }
                else
                {
                    // In every other mode the caller must supply a code that no agency already
                    // has; both failures return before anything is added.
                    if (string.IsNullOrEmpty(request.AgencyCode))
                    {
                        response.Message = "Kindly provide an agency code for this mode";
                        response.Succeeded = false;
                        return response;
                    }
                    var checkAgencyCode = await _context.CollectionAgencys.AnyAsync(x => x.AgencyCode == request.AgencyCode, cancellationToken);
                    if (checkAgencyCode)
                    {
                        response.Message = "This agency code already exist, kindly try another one";
                        response.Succeeded = false;
                        return response;
                    }
                    obj.AgencyCode = request.AgencyCode;
                }

                await _context.CollectionAgencys.AddAsync(obj, cancellationToken);

                // On success Message carries the new agency code rather than a sentence, and Data
                // is not set here.
                if (await _context.SaveChangeAsync(cancellationToken) > 0)
                {
                    response.Message = obj.AgencyCode;
                    response.Succeeded = true;
                }
                else
                {
                    response.Message = "Agency was not created";
                    response.Succeeded = false;
                }

            }
            catch (Exception ex)
            {
                // Any exception, including one from the save, is logged at critical level and
                // turned into a generic failed response instead of being thrown.
                _logger.LogCritical(ex.Message, "An error has occurred on EntityManagerAsync , Create Agency");
                response.Message = "An error occurred while creating the agency";
                response.Succeeded = false;
                response.Data = null;
            }
            return response;
        }

        public async Task<GalriNoResponseStatusEntity<string>> ProcessSplitting(PaymentSplittingCommand request,
            CancellationToken cancellationToken)
        {
            var response = new GalriNoResponseStatusEntity<string>();
            try
            {
                // The payment date is overwritten with the server's local time before mapping, so
                // any date the caller sent is discarded.
                request.PaymentDate = DateTime.Now;
                var addRequest = _mapper.Map<PaymentSplittingDto>(request);
                // The split record and the amount changes below are queued on the same context and
                // committed together by the single save that follows.
                _context.paymentSplitting.Add(addRequest); //Add Split ont collection repot split table

                // Each split targets the first collection report with the same PaymentRefNumber;
                // splits with no matching report are skipped, and the response shows no error for
                // them.
                foreach (var split in request.CollectionReportSplit)
                {
                    var findPayment = await _context.CollectionReports
                        .FirstOrDefaultAsync(x => x.PaymentRefNumber == split.PaymentRefNumber);
                    if (findPayment != null)
                    {
                        // The found report is removed and added again, carrying the split's Amount
                        // in place of its stored amount.
                        _context.CollectionReports.Remove(findPayment);
                        findPayment.Amount = split.Amount;
                        _context.CollectionReports.Add(findPayment);
                    }
                }

                // Status "00" means this save wrote at least one row; "06" means it wrote none.
                var status = await _context.SaveChangeAsync(cancellationToken);
                if (status > 0)
                {
                    response.StatusCode = "00";
                    response.StatusMessage = "Payment has been sucessfully Split";
                }
                else
                {
                    response.StatusCode = "06";
                    response.StatusMessage = "Payment split was unsucessful, kindly try again";
                }
            }
            catch (Exception e)
            {
                // Errors are printed to the console and rethrown, so unlike CreateAgency the
                // caller receives the exception rather than a failure response.
                Console.WriteLine(e);
                throw;
            }

            return response;
        }

        /// <summary>
        /// Returns at the first problem found, in this order: per-record validation, a duplicate
        /// receipt in the database, a duplicate payment reference in the database, and a reused
        /// bulk batch id; only after all of these pass are logs and reports written.
        /// </summary>
        public async Task<ResponseStatusEntity<CollectionReport>> ValidateCollectionReport(
            Application.Models.Collections.CollectionReportInput input, CancellationToken cancellationToken)
        {
            var response = new ResponseStatusEntity();
            var validationFailedResponses = new List<ResponseStatusEntity<CollectionReport>>();

            // The filter is evaluated as the loop runs, so once a record fails, later records with
            // the same PaymentRefNumber are not validated again.
            foreach (var x in input.CollectionReports.Where(x =>
                         !validationFailedResponses.Select(y => y.PaymentRefNumber).Contains(x.PaymentRefNumber)))
            {
                var result =
                    await ValidateCollectionReportAsync(
                        _mapper.Map<CollectionReportsDto>(x));
                // Success is detected by comparing StatusCode with the numeric value of
                // ResponseCodeEnum.Success as text.
                if (result.StatusCode != ((int)ResponseCodeEnum.Success).ToString().Trim())
                {
                    validationFailedResponses.Add(result);
                }
            }

            // Only the first failure is returned, even when several records failed, and nothing
            // has been saved yet.
            if (validationFailedResponses.Count > 0)
            {
                return validationFailedResponses.FirstOrDefault();
            }


            foreach (var x in input.CollectionReports.Where(x =>
                         !validationFailedResponses.Select(y => y.PaymentRefNumber).Contains(x.PaymentRefNumber)))
            {
                // errorDetails supplies the status code that both duplicate responses below reuse.
                var errorDetails = _appSettings.CommonResponses.FirstOrDefault(x =>
                    x.StatusCode == nameof(ProcessPaymentNotificationResponseEnum).CapitalizeFirst()
                        .Replace(" ", string.Empty));

                // Each record costs up to two database lookups, and a receipt number already
                // stored anywhere stops the batch before its payment reference is checked.
                var findReceiptFromDb = await _context.CollectionReports.Where(s => s.ReceiptNo == x.ReceiptNo)
                    .FirstOrDefaultAsync();
                if (findReceiptFromDb != null)
                {
                    return new ResponseStatusEntity<CollectionReport>
                    {
                        StatusCode = errorDetails.StatusCode,
                        StatusMessage = "Duplicate Receipt Detected :: " + x.ReceiptNo,
                        ErrorCodeEnum = Application.Enums.ErrorCodeEnum.DuplicateReceiptErrorCode,
                        PaymentRefNumber = x.PaymentRefNumber,
                    };
                }

                // A stored payment reference is reported with the same DuplicateReceiptErrorCode
                // as a stored receipt; only StatusMessage tells the two apart.
                var dupPaymentFromDb = await _context.CollectionReports.Where(s => s.PaymentRefNumber == x.PaymentRefNumber).FirstOrDefaultAsync();
                if (dupPaymentFromDb != null)
                {
                    return new ResponseStatusEntity<CollectionReport>
                    {
                        StatusCode = errorDetails.StatusCode,
                        StatusMessage = "Duplicate Payment Reference Detected:: " + x.PaymentRefNumber,
                        ErrorCodeEnum = Application.Enums.ErrorCodeEnum.DuplicateReceiptErrorCode,
                        PaymentRefNumber = x.PaymentRefNumber,
                    };
                }
            }

            // Only bulk requests are tracked by batch, and their ExternalLoggingId must not match
            // any PaymentRefBatch logged earlier.
            if (input.PaymentNotificationRequestMode == nameof(PaymentNotificationRequestModeEnum.Bulk))
            {
                var batch = _context.collectionReportRecordRequestLogs.Where(x => x.PaymentRefBatch == input.ExternalLoggingId).FirstOrDefault();
                if (batch != null)
                {
                    return new ResponseStatusEntity<CollectionReport>
                    {
                        StatusCode = ((int)ResponseCodeEnum.Conflict).ToString().Trim(),
                        StatusMessage = "Duplicate Request Detected :" + batch.PaymentRefBatch,
                        ErrorCodeEnum = Application.Enums.ErrorCodeEnum.DuplicateRequestBatch
                    };
                }
                // The log row joins the batch's payment references with a pipe, so references A1
                // and B2 give "A1|B2".
                await _context.collectionReportRecordRequestLogs.AddAsync(new Domain.Entities.CollectionReportRecordRequestLog()
                {
                    CreatedDate = DateTime.UtcNow,
                    MerchantCode = _appSettings.MerchantCode,
                    PaymentRefBatch = input.ExternalLoggingId,
                    PaymentRefNumberAttached = String.Join("|", _mapper.Map<List<Domain.Entities.CollectionReport>>(
                        input.CollectionReports).Select(x => x.PaymentRefNumber).ToList())
                });
                // This row is saved immediately, so the batch id stays recorded even if a later
                // step throws, and a resend with the same ExternalLoggingId then receives the
                // Conflict response.
                await _context.SaveChangeAsync(cancellationToken);
            }

            var collectionReports = new List<CollectionReport>();
            var responses = new List<CollectionReportResponse>();
            var validationRestrictionLogRequests = new List<CollectionRestrictionValidationLogDto>();
            foreach (var item in input.CollectionReports
                         .Where(x => !validationFailedResponses.Select(y => y.PaymentRefNumber)
                             .Contains(x.PaymentRefNumber)))
            {
                // Each record starts with the outer response's status and is marked fresh; the
                // restriction check below may overwrite that status.
                var collectionReportResponse = new CollectionReportResponse
                {
                    PaymentRefNumber = item.PaymentRefNumber,
                    StatusCode = response.StatusCode,
                    StatusMessage = response.StatusMessage,
                    IsFreshPayment = true
                };
                responses.Add(collectionReportResponse);

                var itemToAdd = _mapper.Map<CollectionReport>(item);
                // Reports with no source are tagged "API", and every report takes the request's
                // ExternalLoggingId as its batch.
                itemToAdd.source = itemToAdd.source ?? "API";
                itemToAdd.PaymentRefBatch = input.ExternalLoggingId;

                // A restriction log row is built for every record with IsRestricted false and
                // RestrictionType 0, whatever the restriction check below returns.
                var collectionRestrictionValidationLogDto = _mapper.Map<CollectionRestrictionValidationLog>(_mapper.Map<CollectionReportsDto>(item));
                collectionRestrictionValidationLogDto.IsRestricted = false;
                collectionRestrictionValidationLogDto.RestrictionType = 0;
                validationRestrictionLogRequests.Add(_mapper.Map<CollectionRestrictionValidationLogDto>(collectionRestrictionValidationLogDto));

                var validationResponse = await ValidateRestrictedReceiptAndPaymentRef(_mapper.Map<CollectionReportsDto>(item));
                if (validationResponse.StatusCode != ((int)ResponseCodeEnum.Success).ToString().Trim())
                {
                    // paycode is null when no revenue with this code exists, and a null never
                    // equals a withholding code.
                    var paycode =
                        _context.CollectionRevenues.FirstOrDefault(x =>
                                x.RevenueCode == item.RevenueCode)
                            ?.RevenueCode;
                    // WithholdingRevenueCodes is a comma-separated setting and only its first two
                    // entries are compared, so it must hold at least two; with "X1,X2" a
                    // restricted record whose revenue code is "x2" counts as withholding, since
                    // case is ignored.
                    var withholdStatus = _appSettings.WithholdingRevenueCodes.Split(',');
                    if (string.Equals(paycode, withholdStatus[0], StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(paycode, withholdStatus[1], StringComparison.OrdinalIgnoreCase))
                    {
                        // Both branches copy the failing status into the record's response; only
                        // the withholding flag differs, and that flag decides below whether the
                        // report is stored.
                        collectionReportResponse.IsWithHoldingTax = true;
                        collectionReportResponse.StatusCode = validationResponse.StatusCode;
                        collectionReportResponse.StatusMessage = validationResponse.StatusMessage;
                    }
                    else
                    {
                        collectionReportResponse.StatusCode = validationResponse.StatusCode;
                        collectionReportResponse.StatusMessage = validationResponse.StatusMessage;
                    }
                }

                // A report's own merchant code is kept, and an empty one falls back to the
                // configured code.
                itemToAdd.MerchantCode = string.IsNullOrEmpty(itemToAdd.MerchantCode)
                    ? _appSettings.MerchantCode
                    : itemToAdd.MerchantCode;
                // The token hashes, in this order and with no separators, the configured merchant
                // code (not the report's own), the revenue code, receipt number, amount, payment
                // reference, switch API key and DBT; changing any of these values or their text
                // form changes the token.
                itemToAdd.InstantConfirmationToken = GenerateHash(_appSettings.MerchantCode + itemToAdd.RevenueCode +
                                                                  itemToAdd.ReceiptNo + itemToAdd.Amount +
                                                                  itemToAdd.PaymentRefNumber +
                                                                  _appSettings.SwitchApiKey + itemToAdd.DBT);
                collectionReports.Add(itemToAdd);
            }

            // Restriction logs for all records are committed in their own save before the reports,
            // so they stay stored even if the report save fails.
            _context.CollectionRestrictionValidationLogs.AddRange(
                _mapper.Map<List<CollectionRestrictionValidationLog>>(validationRestrictionLogRequests));
            await _context.SaveChangeAsync(cancellationToken);
            // Restricted withholding-tax records are dropped here and never stored; other
            // restricted records are still stored, with the failing status only in their response
            // entry.
            collectionReports.RemoveAll(ar =>
                responses.Any(a => a.PaymentRefNumber == ar.PaymentRefNumber && a.IsWithHoldingTax == true));

            _context.CollectionReports.AddRange(collectionReports);
            // DbResult holds the number of rows written by the report save.
            response.DbResult = await _context.SaveChangeAsync(cancellationToken);

            response.ResponseStatus = Application.PaymentNotificationResponses.ResponseCodeEnum.SuccessCode;
            // EntityResult lists only the reports that were added, while
            // PaymentNotificationResponse still has an entry for every record, including the
            // dropped withholding ones.
            return new ResponseStatusEntity<CollectionReport>()
            {
                StatusCode = response.StatusCode,
                StatusMessage = response.StatusMessage,
                PaymentNotificationResponse = new CollectionReportOutput { CollectionReports = responses },
                EntityResult = collectionReports,
            };
        }
    }
}
