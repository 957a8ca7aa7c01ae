/*
 * Records road tax payments, attaches payers to collected payments ("normalisation"), and answers
 * payment lookups for the partial EntityManagerAsync class, using the shared _context,
 * _appSettings, _mapper, _dapper and _logger members. The two road tax methods share one flow:
 * reject a known TransactionRefNo, build a RoadTaxesDto from the request and settings, map it and
 * each detail line to entities, then save once. Normalisation validates the request, uses
 * CheckPaymentNormalisationStatus to refuse references already done, then lets the private
 * ProcessPaymentNormalisation update CollectionReports and insert CollectionReportNormalisations
 * in one save. Failures come back as status objects rather than exceptions, except in
 * UpdateCollectionAutomaticAsync and the synchronous wrapper at the end.
 */
using Application;
using Application.Commands;
using Application.Dtos;
using Application.Enums;
using Application.Interfaces;
using Application.Models.Collections;
using Application.PaymentNotificationResponses;
using Application.Queries;
using AutoMapper.Features;
using Dapper;
using Domain.Entities;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion.Internal;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;

namespace Infrastructure.Persistence.Repositories
{
    /// <summary>
    /// EntityManager is used to execute and push payment notification to db
    /// </summary>
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Stores one road tax payment and its detail lines inside an explicit database transaction
        /// run under EF Core's execution strategy; StatusId is 1 on a save that reports rows
        /// written, otherwise -1, and any exception is turned into StatusId -1 with the text from
        /// ex.Output().
        /// </summary>
        public async Task<MessageClass> ProcessRoadTaxesRecordCollectionsBefore(RoadTaxesRecordCollectionsCommand request, CancellationToken cancellationToken)
        {
            MessageClass bc = new MessageClass();
            RoadTaxesDto roadTaxesDto = new RoadTaxesDto();
            string input = string.Empty;
            try
            {
                // Duplicate guard: a TransactionRefNo already in RoadTaxesRecords ends the call
                // with StatusId -1 before anything is added to the context.
                var transactionExist = _context.RoadTaxesRecords.Any(r => r.TransactionRefNo == request.TransactionRefNo);

                if (transactionExist)
                {
                    bc.StatusId = -1;
                    bc.StatusMessage = $"Transaction Reference Number previously exist with us for Transaction Ref. No. : {request.TransactionRefNo}";
                    input = JsonConvert.SerializeObject(request);
                    return bc;
                }
                var notifyVis = false; // Check if Notify VIS is required
                DateTime? visDate = null; // Store the date if notification is required
                string visMsg = string.Empty; // Store the message if notification is required
                var notifyAutoReg = false; // Check if Notify AutoReg is required
                DateTime? autoRegDate = null; // Store the date if notification is required
                string autoRegMsg = string.Empty; // Store the message if notification is required

                // Only the exact lower-case string "false" switches a notification off; the record
                // is then stored as already notified, stamped with the current UTC time and the
                // "not activated" message, while any other setting value leaves the flag false and
                // the date null.
                if (_appSettings.VISNotificationRequire == "false")
                {
                    notifyVis = true;
                    visDate = DateTime.UtcNow;
                    visMsg = "Service not activated for this Merchant.";
                }
                if (_appSettings.AutoRegPaymentNotificationRequire == "false")
                {
                    notifyAutoReg = true;
                    autoRegDate = DateTime.UtcNow;
                    autoRegMsg = "Service not activated for this Merchant.";
                }

                // Revenue and transaction type fields are stored as null, and the agency comes
                // from settings, not from the request; UniqueReference is the text of a new GUID
                // with hyphens removed and lower-cased, so each record gets a fresh value. If
                // Convert.ToDecimal cannot convert the amount, the exception lands in the outer
                // catch.
                var enityConfig = roadTaxesDto = new RoadTaxesDto
                {
                    Name = request.PayerName ?? string.Empty,
                    Phone = request.PayerPhoneNo,
                    PayerAddress = request.PayerAddress,
                    PaymentRefNumber = request.PaymentRefNumber,
                    TransactionRefNo = request.TransactionRefNo,
                    Amount = Convert.ToDecimal(request.Amount),
                    RevenueCode = null,
                    RevenueName = null,
                    AgencyCode = _appSettings.AutoRegAgencyCode,
                    AgencyName = _appSettings.AutoRegAgencyName,
                    DateCreated = DateTime.Now,
                    TransactionTypeCode = null,
                    TransactionTypeName = null,
                    VehicleType = request.VehicleType,
                    VehicleMake = request.VehicleMake,
                    VehicleModel = request.VehicleModel,
                    VehicleColor = request.VehicleColor,
                    VehicleNo = request.VehicleNo,
                    VehicleEngineNo = request.VehicleEngineNo,
                    VehicleChasisNo = request.VehicleChasisNo,
                    StateRegistered = request.StateRegistered,
                    OwnersStateofResidence = request.OwnersStateofResidence,
                    EngineCapacity = request.EngineCapacity,
                    IssueDate = request.IssueDate,
                    ExpiryDate = request.ExpiryDate,
                    TransDate = request.TransDate,
                    ProcessingPoint = request.ProcessingPoint,
                    UniqueReference = SessionNullChecker.ObjectToString(Guid.NewGuid()).Replace("-", "").ToLowerInvariant().Trim(),
                    IsSentToVIS = notifyVis,
                    SentToVISOn = visDate,
                    VISResponseMsg = visMsg,
                    NotifyAutoReg = notifyAutoReg,
                    NotifyAutoRegOn = autoRegDate,
                    NotifyAutoRegMsg = autoRegMsg

                };
                // Start of transaction
                var strategy = _context.Database.CreateExecutionStrategy();
                // The execution strategy may run this delegate again after a transient failure, so
                // the transaction is begun inside it and each attempt gets its own.
                await strategy.ExecuteAsync(async () =>
                {
                    IDbContextTransaction transaction = await _context.Database.BeginTransactionAsync();
                    try
                    {
                        //RoadTaxesRecord Table
                        var roadTaxesRecord = _mapper.Map<Domain.Entities.RoadTaxesRecord>(roadTaxesDto);


                        // Adding only marks the entity for insertion; nothing reaches the database
                        // until SaveChangeAsync below, so the header and all detail rows are
                        // written together.
                        _context.RoadTaxesRecords.Add(roadTaxesRecord);

                        input = JsonConvert.SerializeObject(roadTaxesDto);

                        // A null TransactionDetail throws here and is reported through the outer
                        // catch; an empty one stores the header alone.
                        foreach (var detail in request.TransactionDetail)
                        {
                            //RoadTaxesTransactionDetails Table
                            var detailRecord = new RoadTaxesTransactionsDetailDto
                            {
                                TransactionRefNo = request.TransactionRefNo,
                                ProductCode = detail.ProductCode,
                                ProductName = detail.ProductName,
                                Amount = detail.ProductAmount,
                                ProductPaymentRefNumber = detail.ProductPaymentRefNumber
                            };

                            // Every detail row carries the parent's TransactionRefNo, which is the
                            // only link between header and details built here.
                            var trans = _mapper.Map<Domain.Entities.RoadTaxesTransactionDetails>(detailRecord);

                            _context.RoadTaxesTransactionDetail.AddRange(new[] { trans });
                        }

                        // A result above zero counts as success; zero leaves StatusId -1, yet the
                        // transaction below is still committed.
                        if (await _context.SaveChangeAsync() > 0)
                        {
                            bc.StatusId = 1;
                            bc.StatusMessage = $"Transaction Successful.";
                        }
                        else
                        {
                            bc.StatusId = -1;
                            bc.StatusMessage = $"Transaction Unsuccessful";
                        }
                        // Reached only when saving did not throw; an exception skips the commit,
                        // and disposing an uncommitted transaction in finally rolls it back.
                        await transaction.CommitAsync();
                    }
                    finally
                    {
                        if (transaction is not null)
                            await transaction.DisposeAsync();

                    }
                });
                // End of transaction

            }
            catch (Exception ex)
            {
                // Catches failures from the duplicate check, the DTO build, mapping, saving and
                // committing alike, so callers always receive a MessageClass rather than an
                // exception.
                var exception = ex.Output();
                bc.StatusId = -1;
                bc.StatusMessage = exception;
                return bc;
            }
            return bc;
        }
        /// <summary>
        /// Same flow as ProcessRoadTaxesRecordCollectionsBefore, but without an execution strategy
        /// or explicit transaction, relying on the single SaveChangeAsync call, and it also stamps
        /// each detail row with a local CreationTime.
        /// </summary>
        public async Task<MessageClass> ProcessRoadTaxesRecordCollections(RoadTaxesRecordCollectionsCommand request, CancellationToken cancellationToken)
        {
            MessageClass bc = new MessageClass();
            RoadTaxesDto roadTaxesDto = new RoadTaxesDto();
            string input = string.Empty;
            try
            {
                // A reference already stored returns StatusId -1 without adding anything, exactly
                // as in the transactional variant.
                var transactionExist = _context.RoadTaxesRecords.Any(r => r.TransactionRefNo == request.TransactionRefNo);

                if (transactionExist)
                {
                    bc.StatusId = -1;
                    bc.StatusMessage = $"Transaction Reference Number previously exist with us for Transaction Ref. No. : {request.TransactionRefNo}";
                    input = JsonConvert.SerializeObject(request);
                    return bc;
                }
                var notifyVis = false; // Check if Notify VIS is required
                DateTime? visDate = null; // Store the date if notification is required
                string visMsg = string.Empty; // Store the message if notification is required
                var notifyAutoReg = false; // Check if Notify AutoReg is required
                DateTime? autoRegDate = null; // Store the date if notification is required
                string autoRegMsg = string.Empty; // Store the message if notification is required

                if (_appSettings.VISNotificationRequire == "false")
                {
                    notifyVis = true;
                    visDate = DateTime.UtcNow;
                    visMsg = "Service not activated for this Merchant.";
                }
                if (_appSettings.AutoRegPaymentNotificationRequire == "false")
                {
                    notifyAutoReg = true;
                    autoRegDate = DateTime.UtcNow;
                    autoRegMsg = "Service not activated for this Merchant.";
                }

                var enityConfig = roadTaxesDto = new RoadTaxesDto
                {
                    Name = request.PayerName ?? string.Empty,
                    Phone = request.PayerPhoneNo,
                    PayerAddress = request.PayerAddress,
                    PaymentRefNumber = request.PaymentRefNumber,
                    TransactionRefNo = request.TransactionRefNo,
                    Amount = Convert.ToDecimal(request.Amount),
                    RevenueCode = null,
                    RevenueName = null,
                    AgencyCode = _appSettings.AutoRegAgencyCode,
                    AgencyName = _appSettings.AutoRegAgencyName,
                    DateCreated = DateTime.Now,
                    TransactionTypeCode = null,
                    TransactionTypeName = null,
                    VehicleType = request.VehicleType,
                    VehicleMake = request.VehicleMake,
                    VehicleModel = request.VehicleModel,
                    VehicleColor = request.VehicleColor,
                    VehicleNo = request.VehicleNo,
                    VehicleEngineNo = request.VehicleEngineNo,
                    VehicleChasisNo = request.VehicleChasisNo,
                    StateRegistered = request.StateRegistered,
                    OwnersStateofResidence = request.OwnersStateofResidence,
                    EngineCapacity = request.EngineCapacity,
                    IssueDate = request.IssueDate,
                    ExpiryDate = request.ExpiryDate,
                    TransDate = request.TransDate,
                    ProcessingPoint = request.ProcessingPoint,
                    UniqueReference = SessionNullChecker.ObjectToString(Guid.NewGuid()).Replace("-", "").ToLowerInvariant().Trim(),
                    IsSentToVIS = notifyVis,
                    SentToVISOn = visDate,
                    VISResponseMsg = visMsg,
                    NotifyAutoReg = notifyAutoReg,
                    NotifyAutoRegOn = autoRegDate,
                    NotifyAutoRegMsg = autoRegMsg

                };

                //RoadTaxesRecord Table
                var transaction = _mapper.Map<Domain.Entities.RoadTaxesRecord>(roadTaxesDto);


                // The header entity is queued first and the details in the loop below, all for one
                // save.
                _context.RoadTaxesRecords.Add(transaction);

                input = JsonConvert.SerializeObject(roadTaxesDto);

                // A null TransactionDetail throws and is reported by the catch with StatusId -1.
                foreach (var detail in request.TransactionDetail)
                {
                    //RoadTaxesTransactionDetails Table
                    var detailRecord = new RoadTaxesTransactionsDetailDto
                    {
                        TransactionRefNo = request.TransactionRefNo,
                        ProductCode = detail.ProductCode,
                        ProductName = detail.ProductName,
                        Amount = detail.ProductAmount,
                        ProductPaymentRefNumber = detail.ProductPaymentRefNumber,
                        CreationTime = DateTime.Now

                    };

                    var trans = _mapper.Map<Domain.Entities.RoadTaxesTransactionDetails>(detailRecord);

                    _context.RoadTaxesTransactionDetail.AddRange(new[] { trans });
                }

                // Success returns at once with StatusId 1; a save reporting zero rows falls
                // through to the failure status set below.
                if (await _context.SaveChangeAsync() > 0)
                {
                    bc.StatusId = 1;
                    bc.StatusMessage = $"Transaction Successful.";
                   return bc;
                }
                bc.StatusId = -1;
                bc.StatusMessage = $"Transaction Unsuccessful";

            }
            catch (Exception ex)
            {
                var exception = ex.Output();
                bc.StatusId = -1;
                bc.StatusMessage = exception;
                return bc;
            }
            return bc;
        }

        /// <summary>
        /// Returns a random integer from 1 to 899999999 as text, left-padded with zeros to at least
        /// five digits, so 42 becomes "00042" while larger values keep their full length; a new
        /// Random is created on every call.
        /// </summary>
        public static string GetDigitRandomNumbers()
        {
            Random random = new Random();
            return random.Next(1, 900000000).ToString("D5");
        }

        /// <summary>
        /// Asks the database function Collection.GenerateRevenueCode for a code and returns the
        /// first value, or null when the query yields no row; the cancellation token is passed to
        /// the query.
        /// </summary>
        private async Task<string?> GenerateRevenueCode(string agencyCode, CancellationToken cancellationToken)
        {
            var merchantCode = _appSettings.MerchantCode?.Trim();
            agencyCode = agencyCode?.Trim();

            // The agency code is passed only for the "OGSS" merchant (compared ignoring case,
            // after trimming); for every other merchant the function receives a null agency.
            if (!string.Equals(merchantCode, "OGSS", StringComparison.OrdinalIgnoreCase))
                agencyCode = null;

            // EF Core's SqlQuery turns the interpolated values into SQL parameters rather than
            // pasting them into the text, and a scalar result must be aliased as Value for it to
            // be read.
            return await _context.Database
                .SqlQuery<string?>(
                    $@"SELECT Collection.GenerateRevenueCode({merchantCode}, {agencyCode}) AS Value"
                )
                .FirstOrDefaultAsync(cancellationToken);
        }


        /// <summary>
        /// Attaches payers to a batch of payments: rejects a count mismatch, a foreign merchant
        /// code, or references already normalised, then writes through the private overload and
        /// reports Succeeded only when it returns more than zero.
        /// </summary>
        public async Task<Response<string>> ProcessPaymentNormalisation(ProcessPaymentNormalisationCommand input)
        {
            var response = new Response<string>();
            try
            {
                // PaymentItemCount must equal the number of items actually sent, e.g. a count of 3
                // with 2 items is refused before any database access.
                if (input.Request.PaymentItemCount != input.Request.CollectionNormaliseItems.Count)
                {
                    var errorDetail = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.ItemCountIsDifferent);
                    response.Succeeded = false;
                    response.Message = "Inconsistent normalisation record(s) count";
                    return response;
                }

                // The merchant code must match the configured one exactly, including case.
                if (input.Request.MerchantCode != _appSettings.MerchantCode)
                {
                    response.Succeeded = false;
                    response.Message = "Invalid Merchant Code detected " + input.Request.MerchantCode;
                    return response;
                }



                // Duplicate references in the request are kept as they are; the lookups below use
                // them as a set of values.
                var paymentList = input.Request.CollectionNormaliseItems.Select(x => x.PaymentRefNumber).ToList();

                // Only rows already in the normalisation table block the request; the collection
                // report lookup feeds the message text alone.
                var normalisationList = CheckPaymentNormalisationStatus(paymentList);
                var collectionNormalisationList = CheckCollectionReportStatus(paymentList);
                if (normalisationList.Count != 0)
                {


                    response.Succeeded = false;
                    // Lists every blocking reference joined by " And ", each with payer,
                    // normaliser and a date formatted as day/month/year, 12-hour time and the
                    // first letter of the AM/PM marker.
                    response.Message = string.Join(" And ",
                        normalisationList.Any()
                            ? normalisationList.Select(x => $"{x.PaymentRefNumber} already normalised to {x.PayerUtin} by {x.NormalisedBy} on {x.NormalisedDate:dd/MM/yyyy hh:mm t}")
                            : collectionNormalisationList.Select(x => $"{x.PaymentRefNumber} already normalised to {x.PayerUtin} by {x.NormalisedBy} on {x.NormalisedDate:dd/MM/yyyy hh:mm t}"));

                    return response;
                }

                // Each item becomes a normalisation row stamped with the local time; PlatformCode
                // and UserId stay unset on this path.
                var collectionPayments = input.Request.CollectionNormaliseItems.Select(x =>
                    new CollectionReportNormalisation
                    {
                        PaymentRefNumber = x.PaymentRefNumber,
                        PayerUtin = x.PayerUtin,
                        PayerName = x.PayerName,
                        NormalisedBy = x.NormalisedBy,
                        NormalisedDate = DateTime.Now
                    }
                ).ToList();

                // The private overload returns -1 for an empty list and 0 when any reference has
                // no collection report, so both land in the failure message below.
                if (await ProcessPaymentNormalisation(collectionPayments) > 0)
                {
                    response.Succeeded = true;
                    response.Message = "Successful";
                    return response;
                }

                response.Succeeded = false;
                response.Message = "Failed to complete, kindly check pass parameter";

            }
            catch (Exception e)
            {
                // Exceptions are logged at critical level and reduced to a generic message with
                // null Data, so callers never see the exception itself.
                _logger.LogCritical(e.Message, "An error has occurred on EntityManagerAsync, ProcessPaymentNormalisation");
                response.Message = "An error occurred while creating the Revenue";
                response.Succeeded = false;
                response.Data = null;
            }
            return response;
        }
        /// <summary>
        /// Looks up payment details by reference number; the result of QueryPaymentByRefNumberAsync
        /// is returned unchanged, and only an exception produces the locally built failure
        /// response.
        /// </summary>
        public async Task<Response<List<Application.Models.PaymentDetails>>> VerifyPaymentAsync(
        VerifyPaymentQuery request, CancellationToken cancellationToken)
        {
            var response = new Response<List<Application.Models.PaymentDetails>>();
            try
            {
                var queryParam = new
                {
                    PaymentRefNumber = request.PaymentRefNo
                };

                // The anonymous object's property name PaymentRefNumber is what the query helper
                // receives as its parameter.
                return await QueryPaymentByRefNumberAsync(queryParam);
            }
            catch (Exception e)
            {
                // On failure the raw exception message is passed back to the caller in Message.
                _logger.LogCritical(e.Message, "An error has occurred on EntityManagerAsync, VerifyPaymentAsync");
                response.Succeeded = false;
                response.Message = e.Message;
            }
            return response;
        }


        /// <summary>
        /// Lists a year's collection payments, either for everyone (payerType "SuperAdmin") or for
        /// one payer (payerType "AG", "DA" or "PA" matched on PayerUtin or PayerID); any other
        /// payerType, including null, returns an empty response with Succeeded left at its default.
        /// </summary>
        public async Task<Response<List<CollectionReportDto>>> GetTotalPaymentRemittedAsync(string taxAgentUtin, string? taxYear, string? payerType, CancellationToken cancellationToken)
        {
            var response = new Response<List<CollectionReportDto>>();
            try
            {
                var usedTaxYear = string.Empty;

                // A null or empty year falls back to the current local year; a non-numeric year
                // makes Convert.ToInt32 throw, which the catch reports as a generic error.
                usedTaxYear = string.IsNullOrEmpty(taxYear) ? Convert.ToString(DateTime.Now.Year) : taxYear;


                // SuperAdmin ignores taxAgentUtin entirely and returns every payment dated in the
                // chosen year.
                if (!string.IsNullOrWhiteSpace(payerType) && payerType == "SuperAdmin")
                {
                    // The formatting in this final Select runs on the client after the rows are
                    // fetched; PaymentDate is formatted with the invariant "dd MMM yyyy hh:mm:ss
                    // tt" pattern and parsed back using the current culture, which drops any
                    // fractions of a second.
                    var superAdminQuery = await _context.CollectionReports
                  .Where(a => a.PaymentDate.Year == Convert.ToInt32(usedTaxYear))
                  .Select(a => new CollectionReportDto
                  {
                      PayerName = a.PayerName,
                      PayerUtin = a.PayerUtin,
                      Amount = a.Amount,
                      PaymentRefNumber = a.PaymentRefNumber,
                      PaymentDate = Convert.ToDateTime(Convert.ToDateTime(a.PaymentDate.ToString("dd MMM yyyy hh:mm:ss tt", System.Globalization.DateTimeFormatInfo.InvariantInfo))),
                      PaymentDateFormatted = a.PaymentDate.ToString("dd MMM yyyy hh:mm:ss tt", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                      PayerAddress = a.PayerAddress,
                      ReceiptNo = a.ReceiptNo,
                      TelephoneNumber = a.TelephoneNumber,
                      DepositSlipNumber = a.DepositSlipNumber,
                      AgencyName = a.AgencyName, 
                      RevenueName = a.RevenueName
                  })
                  .ToListAsync();

                    // Succeeded reflects whether any rows were found, so an empty year is reported
                    // as unsuccessful with an empty list.
                    response.Succeeded = superAdminQuery.Any();
                    response.Data = superAdminQuery;

                    return response;
                }
                else if ((payerType != null) && (payerType == "AG" || payerType == "DA" || payerType == "PA"))
                {
                    // Matches the given identifier against either PayerUtin or PayerID, since
                    // normalisation writes the same value into both.
                    var query = await _context.CollectionReports
                        .Where(a => (a.PayerUtin == taxAgentUtin || a.PayerID == taxAgentUtin) && a.PaymentDate.Year == Convert.ToInt32(usedTaxYear))
                        .Select(a => new CollectionReportDto
                        {
                            PayerName = a.PayerName,
                            PayerUtin = a.PayerUtin,
                            Amount = a.Amount,
                            PaymentRefNumber = a.PaymentRefNumber,
                            PaymentDate = Convert.ToDateTime(Convert.ToDateTime(a.PaymentDate.ToString("dd MMM yyyy hh:mm:ss tt", System.Globalization.DateTimeFormatInfo.InvariantInfo))),
                            PaymentDateFormatted = a.PaymentDate.ToString("dd MMM yyyy hh:mm:ss tt", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            PayerAddress = a.PayerAddress,
                            ReceiptNo = a.ReceiptNo,
                            TelephoneNumber = a.TelephoneNumber,
                            DepositSlipNumber = a.DepositSlipNumber,
                            AgencyName = a.AgencyName,
                            RevenueName = a.RevenueName
                        })
                        .ToListAsync();

                    response.Succeeded = query.Any();
                    response.Data = query;

                    return response;
                }
            }
            catch (Exception e)
            {
                _logger.LogCritical(e.Output(), "An error has occurred on EntityManagerAsync, VerifyPaymentAsync");
                response.Message = "An error occurred while processing your request";
            }
            // Reached by unsupported payer types and after an exception; in both cases Data is
            // left unset.
            return response;
        }


        /// <summary>
        /// Update Payment details obtained automatically
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<Response<string>> UpdateCollectionAutomaticAsync(
            AutoUpdatePaymentDetailsDto request, CancellationToken cancellationToken)
        {
            // Runs the stored procedure [Collection].[UpdateAutoPaymentDetails] and turns its
            // output parameters into the response; there is no try/catch, so database errors
            // propagate to the caller.
            var response = new Response<string>();
            var parameters = new DynamicParameters();

            // The merchant code comes from settings, not from the request, so the procedure only
            // sees the configured merchant.
            parameters.Add("PaymentRefNumber", request.PaymentRefNumber, dbType: DbType.String,
                direction: ParameterDirection.Input);
            parameters.Add("MerchantCode", _appSettings.MerchantCode, dbType: DbType.String,
                direction: ParameterDirection.Input);
            parameters.Add("AssessmentNo", request.AssessmentNo, dbType: DbType.String,
                direction: ParameterDirection.Input);
            parameters.Add("PayerUtin", request.PayerUtin, dbType: DbType.String,
                direction: ParameterDirection.Input);
            // Output parameters declared with a leading "@" are read back below without it; Dapper
            // treats both spellings as the same name. ErrMsg is limited to 100 characters.
            parameters.Add("@ErrMsg", null, dbType: DbType.String, direction: ParameterDirection.Output, size: 100);
            parameters.Add("@ErrId", null, dbType: DbType.Int32, direction: ParameterDirection.Output, size: 2);

            // ConfigureAwait(false) lets the continuation that reads the outputs run without
            // returning to the caller's context.
            await _dapper.ExecuteAsync("[Collection].[UpdateAutoPaymentDetails]", parameters,
                commandType: CommandType.StoredProcedure, _appSettings.DefaultConnection).ConfigureAwait(false);

            var message = parameters.Get<string>("ErrMsg");
            var errorId = parameters.Get<int>("ErrId");
            // Success is defined by the procedure's ErrId being positive; zero or a negative value
            // means failure, and ErrMsg is passed on in both cases.
            response.Succeeded = errorId > 0;
            response.Message = message;
            return response;
        }


        /// <summary>
        /// Returns the normalisation rows for the given references that are complete, meaning
        /// NormalisedBy, PayerUtin and NormalisedDate are all set; Contains becomes a SQL IN list.
        /// </summary>
        private List<CollectionReportNormalisation> CheckPaymentNormalisationStatus(List<string> paymentList)
        {
            return _context.CollectionReportNormalisations
                .Where(x => paymentList.Contains(x.PaymentRefNumber)
                            && x.NormalisedBy != null
                            && x.PayerUtin != null
                            && x.NormalisedDate != null
                        ).ToList();
        }
        /// <summary>
        /// Returns collection reports for the given references that already carry a normaliser and
        /// date plus either a PayerUtin or a PayerID.
        /// </summary>
        private List<CollectionReport> CheckCollectionReportStatus(List<string> paymentList)
        {
            return _context.CollectionReports
                .Where(x => paymentList.Contains(x.PaymentRefNumber)
                            && x.NormalisedBy != null
                            && (x.PayerUtin != null || x.PayerID != null)
                            && x.NormalisedDate != null
                        ).ToList();
        }

        /// <summary>
        /// Maps incoming items to normalisation rows stamped with the local time, carrying the
        /// optional platform code and user id onto every row.
        /// </summary>
        private List<CollectionReportNormalisation> ToCollectionReportNormalisations(
            List<CollectionNormaliseDto> payments, string? platformCode = null, int? userId = default)
        {
            return payments.Select(x =>
                new CollectionReportNormalisation
                {
                    PaymentRefNumber = x.PaymentRefNumber,
                    PayerUtin = x.PayerUtin,
                    PayerName = x.PayerName,
                    NormalisedBy = x.NormalisedBy,
                    NormalisedDate = DateTime.Now,
                    PlatformCode = platformCode,
                    UserId = userId
                }
            )
            .ToList();
        }

        /// <summary>
        /// Returns -1 for a null or empty list, 0 when a reference has no collection report, or
        /// otherwise the number of rows written.
        /// </summary>
        private async Task<int> ProcessPaymentNormalisation(List<CollectionReportNormalisation> colPayments)
        {
            // Empty input returns -1 so callers can tell it apart from a missing report (0) and
            // from a successful write (positive).
            if (colPayments == null || colPayments.Count == 0)
                return -1;

            // All reports are modified before saving, so the report updates and the new
            // normalisation rows are written in one SaveChangesAsync call.
            foreach (var colPayment in colPayments)
            {
                var payRef = colPayment.PaymentRefNumber;
                // SingleOrDefault throws if two reports share a reference; that exception reaches
                // the public method's catch.
                var payment = _context.CollectionReports.Where(a => a.PaymentRefNumber == payRef).SingleOrDefault();
                // The first missing report ends the method with 0 and nothing is saved in this
                // call.
                if (payment == null)
                    return 0;
                // NormalisedDate is stamped again here, so the report's time can differ slightly
                // from the time on the matching normalisation row.
                payment.NormalisedBy = colPayment.NormalisedBy;
                payment.NormalisedDate = DateTime.Now;
                // PayerID and PayerUtin both receive the incoming PayerUtin, which is why payer
                // lookups match on either column.
                payment.PayerID = colPayment.PayerUtin;
                payment.PayerUtin = colPayment.PayerUtin;
            }
            // Inserts the audit rows after every referenced report has been found and updated in
            // memory.
            await _context.CollectionReportNormalisations.AddRangeAsync(colPayments);
            // Returns the number of entries written, e.g. two payments give two updated reports
            // plus two inserted normalisation rows, 4 in total.
            return await _context.SaveChangesAsync();
        }
        /// <summary>
        /// Synchronous entry point that blocks the calling thread until the asynchronous
        /// notification processing finishes.
        /// </summary>
        public void TriggerOtherCollectionNotificationProcessing(CollectionReportInput input, GalriNoResponseStatusEntity<CollectionReportOutput> response, CancellationToken cancellationToken)
        {
            // GetAwaiter().GetResult() rethrows the original exception rather than wrapping it in
            // an AggregateException.
            TriggerOtherCollectionNotificationProcessingAsync(input, response, cancellationToken).GetAwaiter().GetResult();
        }
    }
}
