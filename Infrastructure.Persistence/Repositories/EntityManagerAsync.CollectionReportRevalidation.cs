/*
 * Validates and stores collection (payment) reports for the merchant in _appSettings.MerchantCode,
 * and reads them back. ReValidateCollectionReport checks the provider and channel, the receipt
 * fields and receipt duplicates, then passes the report through three validators on _context in a
 * fixed order, each handing its possibly changed report to the next. Two methods record a bad
 * batch or blank credentials as a PostedTransactionError row and save it at once.
 * InsertIntoCollectionsTable either builds a new CollectionReport from a command, resolving codes
 * to ids and forming a payment reference, or maps a given DTO, and then saves it.
 * GetPaymentDetails filters cleared, unmodified reports and projects them to DTOs.
 */
using Application;
using Application.Commands;
using Application.Dtos;
using Application.Enums;
using Application.Interfaces;
using Application.Models.Collections;
using Application.PaymentNotificationResponses;
using Application.Queries;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Domain.Entities;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.Helpers;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Infrastructure.Persistence.Repositories.EntityManagerExtensions;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Status stays false unless every check passes; on success ResponseObject holds the report
        /// as returned by the last validator. Missing receipt data and duplicate receipts do not
        /// stop the flow: they set error fields and add a note to colReport.Exception. The success
        /// path at the end rewrites those fields, so they reach the caller only when a later step
        /// returns early.
        /// </summary>
        public ResponseStatusEntity<CollectionReportsDto> ReValidateCollectionReport(CollectionReportsDto colReport)
        {
            ResponseStatusEntity<CollectionReportsDto> responseStatus = new ResponseStatusEntity<CollectionReportsDto>();
            ErrorCode error;
            // Holds the count from ReceiptExistOccurrence, which becomes the suffix on a duplicate
            // receipt number.
            var duplicateOccurrence = 0;

            if (colReport == null)
            {
                error = CollectionErrorCodes.GetErrorCode(Application.Enums.ErrorCodeEnum.CollectionObjectNull);

                responseStatus.ErrorCodeEnum = Application.Enums.ErrorCodeEnum.CollectionObjectNull;
                responseStatus.StatusMessage = "Record to be validated cannot be null or empty";
                responseStatus.StatusCode = error.StatusCode;

                return responseStatus;
            }

            // Preset code for the early returns below. The provider/channel failure returns with
            // it, and a validator failure keeps this code or whichever receipt-related code was
            // set after it, with only the message replaced.
            error = CollectionErrorCodes.GetErrorCode(Application.Enums.ErrorCodeEnum.CollectionPaymentRefNoNull);

            responseStatus.ErrorCodeEnum = Application.Enums.ErrorCodeEnum.CollectionPaymentRefNoNull;
            responseStatus.StatusCode = error.StatusCode;


            // The provider and channel must match an active row for the configured merchant.
            // Otherwise the message is stored through InsertMerchantValidationErrors and the
            // method returns before any receipt check.
            if (!_context.CollectionMerchantProviderChannels
                .Any(x => x.MerchantCode == _appSettings.MerchantCode && x.ColProviderCode == colReport.ColProviderCode && x.ChannelCode == colReport.ChannelCode && x.IsActive))
            {
                responseStatus.StatusMessage = "Unknown Provider/Channel details";

                InsertMerchantValidationErrors(_appSettings.MerchantCode, responseStatus.StatusMessage);

                return responseStatus;
            }

            // The two branches run the same missing-field checks. They differ in which existence
            // check is used, and only the else branch copies ReceiptNo and ReceiptDate into the
            // Icma fields.
            if (_context.IsIcmaReceiptRequired(colReport.ColProviderCode, colReport.ChannelCode, _appSettings.MerchantCode))
            {
                if (colReport.ReceiptNo.IsNullOrWhiteSpace())
                {
                    error = CollectionErrorCodes.GetErrorCode(Application.Enums.ErrorCodeEnum.CollectionObjectPropertyNull);

                    responseStatus.ErrorCodeEnum = Application.Enums.ErrorCodeEnum.CollectionObjectPropertyNull;
                    responseStatus.StatusMessage = string.Format(error.StatusDescription, "ReceiptNo");
                    responseStatus.StatusCode = error.StatusCode;

                    // A blank number is turned into null before the existence check below receives
                    // it.
                    colReport.ReceiptNo = null; 
                    // Exception is a running note. It starts the text when null, otherwise " :: "
                    // joins the new part. With both number and date missing from null, it ends as
                    // " No Receipt Number  :: No Receipt Date".
                    colReport.Exception = colReport.Exception == null ? $" No Receipt Number " : $"{colReport.Exception} :: No Receipt Number";
                }

                if (!colReport.ReceiptDate.HasValue)
                {
                    error = CollectionErrorCodes.GetErrorCode(Application.Enums.ErrorCodeEnum.CollectionObjectPropertyNull);

                    responseStatus.ErrorCodeEnum = Application.Enums.ErrorCodeEnum.CollectionObjectPropertyNull;
                    responseStatus.StatusMessage = string.Format(error.StatusDescription, "ReceiptDate");
                    responseStatus.StatusCode = error.StatusCode;

                    colReport.Exception = colReport.Exception == null ? $"No Receipt Date " : $"{colReport.Exception} :: No Receipt Date";
                }

                // On a duplicate, Exception is replaced rather than appended, so earlier notes are
                // dropped.
                if (_context.IsIcmaReceiptExist(colReport.ReceiptNo, colReport.PaymentRefNumber, _appSettings.MerchantCode))
                {
                    error = CollectionErrorCodes.GetErrorCode(Application.Enums.ErrorCodeEnum.CollectionRecordExist);

                    responseStatus.ErrorCodeEnum = Application.Enums.ErrorCodeEnum.CollectionRecordExist;
                    responseStatus.StatusMessage = $"Receipt No already exist";
                    responseStatus.StatusCode = error.StatusCode;

                    colReport.Exception = $"Duplicate Receipt No {colReport.ReceiptNo}";

                    // The occurrence count is read before the number is renamed, so it is looked
                    // up for the original receipt number.
                    duplicateOccurrence = _context.ReceiptExistOccurrence(colReport.ReceiptNo, colReport.PaymentRefNumber, _appSettings.MerchantCode);

                    // Example: receipt "R100" with an occurrence count of 2 is stored as "R100_2".
                    colReport.ReceiptNo = $"{colReport.ReceiptNo}_{duplicateOccurrence}";
                }
            }
            else
            {
                if (colReport.ReceiptNo.IsNullOrWhiteSpace())
                {
                    error = CollectionErrorCodes.GetErrorCode(Application.Enums.ErrorCodeEnum.CollectionObjectPropertyNull);

                    responseStatus.ErrorCodeEnum = Application.Enums.ErrorCodeEnum.CollectionObjectPropertyNull;
                    responseStatus.StatusMessage = string.Format(error.StatusDescription, "ReceiptNo");
                    responseStatus.StatusCode = error.StatusCode;

                    colReport.ReceiptNo = null;
                    colReport.Exception = colReport.Exception == null ? $" No Receipt Number " : $"{colReport.Exception} :: No Receipt Number";
                }

                if (!colReport.ReceiptDate.HasValue)
                {
                    error = CollectionErrorCodes.GetErrorCode(Application.Enums.ErrorCodeEnum.CollectionObjectPropertyNull);

                    responseStatus.ErrorCodeEnum = Application.Enums.ErrorCodeEnum.CollectionObjectPropertyNull;
                    responseStatus.StatusMessage = string.Format(error.StatusDescription, "ReceiptDate");
                    responseStatus.StatusCode = error.StatusCode;

                    colReport.Exception = colReport.Exception == null ? $"No Receipt Date " : $"{colReport.Exception} :: No Receipt Date";
                }

                // Same duplicate handling as the branch above, but checked with IsReceiptExist.
                if (_context.IsReceiptExist(colReport.ReceiptNo, colReport.PaymentRefNumber, _appSettings.MerchantCode))
                {
                    error = CollectionErrorCodes.GetErrorCode(Application.Enums.ErrorCodeEnum.CollectionRecordExist);

                    responseStatus.ErrorCodeEnum = Application.Enums.ErrorCodeEnum.CollectionRecordExist;
                    responseStatus.StatusMessage = $"Receipt No already exist";
                    responseStatus.StatusCode = error.StatusCode;

                    colReport.Exception = $"Duplicate Receipt No {colReport.ReceiptNo}";

                    duplicateOccurrence = _context.ReceiptExistOccurrence(colReport.ReceiptNo, colReport.PaymentRefNumber, _appSettings.MerchantCode);

                    colReport.ReceiptNo = $"{colReport.ReceiptNo}_{duplicateOccurrence}";
                }

                // The copy is taken after any suffix, so IcmaReceipt holds the renamed value, such
                // as "R100_2", or null if the number was blank.
                colReport.IcmaReceipt = colReport.ReceiptNo;
                colReport.IcmaReceiptDate = colReport.ReceiptDate;
            }

            // The order is payment items, then banks, then other requirements. The first failing
            // validator ends the method with its own message.
            var response = _context.ValidatePaymentItems(_appSettings.MerchantCode, colReport);

            if (!response.Status)
            {
                responseStatus.StatusMessage = response.StatusMessage;
                return responseStatus;
            }

            // The local report is replaced with the validator's returned object, so the next
            // validator sees any changes it made.
            colReport = response.ResponseObject;

            response = _context.ValidateBanks(_appSettings.MerchantCode, colReport);

            if (!response.Status)
            {
                responseStatus.StatusMessage = response.StatusMessage;
                return responseStatus;
            }

            colReport = response.ResponseObject;

            colReport = response.ResponseObject;

            response = _context.ValidateCollectionReportOtherRequirements(_appSettings.MerchantCode, colReport);

            if (!response.Status)
            {
                responseStatus.StatusMessage = response.StatusMessage;
                return responseStatus;
            }

            colReport = response.ResponseObject;

            // Reached only when all three validators pass. Successful overwrites any receipt code
            // and message set above, leaving those findings only in colReport.Exception.
            error = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.Successful);

            responseStatus.ErrorCodeEnum = Application.Enums.ErrorCodeEnum.Successful;
            responseStatus.StatusCode = error.StatusCode;
            responseStatus.StatusMessage = error.StatusDescription;
            responseStatus.Status = true;
            responseStatus.ResponseObject = colReport;


            return responseStatus;
        }
        /// <summary>
        /// Compares the declared CollectionReportCount with the real list size. A mismatch, or null
        /// input, writes a PostedTransactionError row and saves it at once. Example: a declared
        /// count of 10 with 9 items stores "Number of Records : 9 - Record Count : 10".
        /// </summary>
        public ResponseStatusEntity InsertCollectionReportCountErrorsValidation(CollectionReportInput colReports)
        {
            ResponseStatusEntity responseStatus = new ResponseStatusEntity();
            ErrorCode error;

            try
            {
                var postedTransactionError = new PostedTransactionError();



                //Validate Count
                if (colReports != null)
                {
                    // If CollectionReports is null here, the Count access throws and the catch
                    // returns GenericError.
                    if (colReports.CollectionReportCount != colReports.CollectionReports.Count)
                    {
                        postedTransactionError = new PostedTransactionError()
                        {
                            ExceptionMessage = $"Record Count inconsistent with Number of Records. Number of Records : {colReports.CollectionReports.Count} - Record Count : {colReports.CollectionReportCount}",
                            PostDetails = false,
                            PostedDate = DateTime.Now,
                            MerchantCode = colReports.MerchantCode
                        };


                        error = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.DuplicateFuzzyRecords);

                        responseStatus.StatusCode = error.StatusCode;
                        responseStatus.StatusMessage = "Record Count inconsistent with Number of Records";
                        


                        if (postedTransactionError != null)
                        {
                            _context.PostedTransactionErrors.Add(postedTransactionError);
                        }

                        // Saves immediately, so the error row is stored no matter what the caller
                        // does with the result.
                        _context.SaveChanges();
                    }
                }
                else
                {
                    // Null input also stores a row. The null-conditional reads leave the counts
                    // empty in the message and MerchantCode null.
                    postedTransactionError = new PostedTransactionError()
                    {
                        ExceptionMessage = $"Record Count inconsistent with Number of Records. Number of Records : {colReports?.CollectionReports?.Count} - Record Count : {colReports?.CollectionReportCount}",
                        PostDetails = false,
                        PostedDate = DateTime.Now,
                        MerchantCode = colReports?.MerchantCode
                    };


                    error = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.DuplicateFuzzyRecords);

                    responseStatus.StatusCode = error.StatusCode;
                    responseStatus.StatusMessage = "Record Count inconsistent with Number of Records";
                    


                    if (postedTransactionError != null)
                    {
                        _context.PostedTransactionErrors.Add(postedTransactionError);
                    }

                    _context.SaveChanges();
                }

                // Every path that does not throw ends here with Status true and the
                // DuplicateFuzzyRecords description, replacing the message set in a branch. A
                // mismatch then shows only as the stored PostedTransactionError row.
                error = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.DuplicateFuzzyRecords);

                responseStatus.Status = true;
                responseStatus.ErrorCodeEnum = Application.Enums.ErrorCodeEnum.DuplicateFuzzyRecords;
                responseStatus.StatusMessage = error.StatusDescription;
                responseStatus.StatusCode = error.StatusCode;
            }
            catch (Exception ex)
            {
                // Any exception, including one from SaveChanges, leaves Status false with
                // GenericError and is logged at critical level together with the input batch.
                error = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.GenericError);

                responseStatus.ErrorCodeEnum = Application.Enums.ErrorCodeEnum.GenericError;
                responseStatus.StatusMessage = error.StatusDescription;
                responseStatus.StatusCode = error.StatusCode;

                _logger.LogCritical(ex, "InsertUpdateCollectionReport {@colReports}", colReports);
            }

            return responseStatus;
        }
        /// <summary>
        /// A row is written only when the username or the password is blank; otherwise nothing is
        /// stored. Both outcomes end with Status true and DuplicateFuzzyRecords, unless an
        /// exception occurs.
        /// </summary>
        public ResponseStatusEntity InsertPlatformValidationErrors(string username, string password, string appIp = null)
        {
            ResponseStatusEntity responseStatus = new ResponseStatusEntity();
            ErrorCode error;

            try
            {
                var postedTransactionError = new PostedTransactionError();


                if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
                {
                    // The password appears as given only when it is blank; any non-blank value is
                    // written as "******". The username is stored as given, and MerchantCode is
                    // not set on this row.
                    postedTransactionError.ExceptionMessage = "Merchant / Platform validation failed :: Username ^ " + username + " Password^ " + (string.IsNullOrWhiteSpace(password) ? password : "******");
                    postedTransactionError.PostDetails = false;
                    postedTransactionError.PostedDate = DateTime.Now;
                    // These status values are overwritten by the closing block, so on success they
                    // are never returned.
                    error = CollectionErrorCodes.GetErrorCode(Application.Enums.ErrorCodeEnum.GenericError);

                    responseStatus.ErrorCodeEnum = Application.Enums.ErrorCodeEnum.InvalidUserCredentials;
                    responseStatus.StatusMessage = "Merchant / Platform validation failed";
                    responseStatus.StatusCode = error.StatusCode;


                    if (postedTransactionError != null)
                    {
                        _context.PostedTransactionErrors.Add(postedTransactionError);
                    }

                    _context.SaveChanges();
                }


                // Same closing status as the batch-count method, whether or not a row was written.
                error = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.DuplicateFuzzyRecords);

                responseStatus.Status = true;
                responseStatus.ErrorCodeEnum = Application.Enums.ErrorCodeEnum.DuplicateFuzzyRecords;
                responseStatus.StatusMessage = error.StatusDescription;
                responseStatus.StatusCode = error.StatusCode;
            }
            catch (Exception)
            {
                error = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.GenericError);

                responseStatus.ErrorCodeEnum = Application.Enums.ErrorCodeEnum.GenericError;
                responseStatus.StatusMessage = error.StatusDescription;
                responseStatus.StatusCode = error.StatusCode;
            }

            return responseStatus;
        }
        /// <summary>
        /// Takes the command path when sentData is set and the DTO is null; every other case,
        /// including both null, takes the DTO path. StatusId is 1 only when the save writes rows.
        /// It is -1 for an unknown code, a duplicate reference, a save that writes nothing, or an
        /// exception.
        /// </summary>
        public async Task<MessageClass> InsertIntoCollectionsTable(AssNormOrCreditNoteCommand sentData,
                                                                   CollectionReportsDto collectionReportsDto = null,
                                                                   CancellationToken cancellationToken = default(CancellationToken))
        {
            MessageClass msgClass = new MessageClass();
            var collectionData = new CollectionReport();

            try
            {

                string utin = string.Empty;
                string receiptNo = string.Empty;
                string formedPaymentRef = string.Empty;
                DateTime receiptDate = DateTime.Now;
                string today = DateTime.Today.ToString("dd-MM-yyyy");
                // The "hh" formats are 12-hour, and the dateTime stamp has no AM/PM marker, so
                // 14:05:09 and 02:05:09 both end in "020509".
                var time = DateTime.Now.ToString("hh:mm:ss tt", DateTimeFormatInfo.InvariantInfo);
                var dateTimetoday = DateTime.Now.ToString("dd MMM yyyy hh:mm:ss tt", DateTimeFormatInfo.InvariantInfo);
                var dateTime = DateTime.Now.ToString("ddMMyyyyhhmmss", DateTimeFormatInfo.InvariantInfo);
                var dateToday = DateTime.Today.ToString("ddMMyyyy");
                // All the random digits go into receiptNo; only those after the first five go into
                // the generated payment reference.
                var randomNumbers = GetDigitRandomNumbers();
                var lastDigitRandomNumbers = string.Join("", randomNumbers.Skip(5));
                // The merchant code's characters are reversed, e.g. "ABC" becomes "CBA".
                var reverseString = _appSettings.MerchantCode.Reverse().ToArray();
                var merchantReversedString = new string(reverseString);

                var platformCode = "";

                if (sentData != null && collectionReportsDto == null)
                {


                    // Codes are resolved in the order agency, revenue, bank, branch. The first
                    // unknown one returns -1 before anything is added to the context.
                    var agencyId = _context.CollectionAgencys.FirstOrDefault(x => x.AgencyCode == sentData.AgencyCode)?.AgencyId;
                    if (agencyId is null)
                        return new MessageClass() { StatusId = -1, StatusMessage = "Unknown Agency Code Detected for Agency Code : " + sentData.AgencyCode };


                    var revenueId = _context.CollectionRevenues.FirstOrDefault(x => x.RevenueCode == sentData.RevenueCode)?.RevenueId;
                    if (revenueId is null)
                        return new MessageClass() { StatusId = -1, StatusMessage = "Unknown Revenue Code Detected for Revenue Code : " + sentData.RevenueCode };


                    var bankId = _context.CollectionBanks.FirstOrDefault(x => x.BankCode == sentData.BankCode)?.BankId;
                    if (bankId is null)
                        return new MessageClass() { StatusId = -1, StatusMessage = "Unknown Bank Code Detected for Bank Code : " + sentData.BankCode };


                    var branchId = _context.CollectionBankBranchs.FirstOrDefault(x => x.BranchCode == sentData.BranchCode)?.BranchId;
                    if (branchId is null)
                        return new MessageClass() { StatusId = -1, StatusMessage = "Unknown Branch Code Detected for Branch Code : " + sentData.BranchCode };


                    // When given, PaymentDate sets both the stored PaymentDate and the date part
                    // of a generated reference; otherwise the current time and today are used.
                    if (sentData.PaymentDate != null)
                    {
                        receiptDate = sentData.PaymentDate.Value;
                        today = sentData.PaymentDate.Value.ToString("dd-MM-yyyy");
                    }

                    //Generate Custom Payment Reference Number
                    if (string.IsNullOrEmpty(sentData.PaymentRefNumber))
                    {
                        platformCode = sentData.PlatFormName;
                        // Reversing, skipping two and reversing back drops the last two
                        // characters, e.g. "PLATXY" gives "PLAT"; a name of two characters or
                        // fewer gives an empty string.
                        var platformCodeReversedString = new string(platformCode.ToArray().Reverse().Skip(2).ToArray().Reverse().ToArray());
                        // Example: bank "058", merchant "ABC" and platform "PLATXY" give
                        // "058|CBAPLAT|" followed by the dd-MM-yyyy date, the random tail and the
                        // ddMMyyyyhhmmss stamp, all joined by "|".
                        formedPaymentRef = $"{sentData.BankCode}|{merchantReversedString}{platformCodeReversedString}|{today}|{lastDigitRandomNumbers}|{dateTime}";
                    }
                    else
                    {
                        formedPaymentRef = sentData.PaymentRefNumber;
                    }


                    // Supplied and generated references alike are checked against every stored
                    // report, with no merchant filter. A match returns -1 with that reference.
                    var paymentRef = _context.CollectionReports
                                    .FirstOrDefault(x => x.PaymentRefNumber == formedPaymentRef)?.PaymentRefNumber;

                    if (paymentRef is not null)
                        return new MessageClass() { StatusId = -1, StatusMessage = "Duplicated Payment Ref. No. Detected. : " + paymentRef };



                    // An empty UTIN is stored as null in PayerID; the PayerUtin column itself is
                    // always set to null below.
                    utin = (sentData.PayerUtin is null || sentData.PayerUtin == "") ? null : sentData.PayerUtin;

                    var receiptPrefixValue = _appSettings.ReceiptPrefixValue;
                    var epmty = string.Empty;
                    var ConvertedrandomNumbers = randomNumbers;
                    // The receipt number is the configured prefix followed by all the random
                    // digits joined with no separator.
                    receiptNo = receiptPrefixValue + string.Join(epmty, ConvertedrandomNumbers);

                    // The row is fixed as an ICMA, cleared ("00"), NGN, unreversed entry whose
                    // Balance equals the amount. ReceiptDate and ValueDate take the current time
                    // even when PaymentDate was supplied.
                    collectionData = new CollectionReport()
                    {

                        MerchantCode = _appSettings.MerchantCode,
                        ColProviderCode = "ICMA",

                        ChannelCode = sentData.PaymentChannel,

                        PaymentRefNumber = formedPaymentRef,

                        PaymentDate = receiptDate,
                        Amount = (decimal)sentData.ProposedAmount,

                        PayerName = sentData.PayerName,
                        PayerID = utin,

                        PayerAddress = sentData.PayerAddress,

                        DepositSlipNumber = null,
                        TelephoneNumber = null,

                        PaymentMethodCode = sentData.PaymentMethodCode,
                        PaymentValueStatusCode = "00",
                        ValueStatus = "CLEARED",
                        ValueDate = DateTime.Now,

                        ReceiptNo = receiptNo,
                        ReceiptDate = DateTime.Now,
                        IcmaReceiptDate = null,
                        IcmaReceipt = null,
                        RevenueId = revenueId.Value,
                        RevenueCode = sentData.RevenueCode,
                        RevenueName = sentData.RevenueName,

                        AgencyId = agencyId.Value,
                        AgencyCode = sentData.AgencyCode,
                        AgencyName = sentData.AgencyName,


                        BankCode = sentData.BankCode,
                        BankName = sentData.BankName,
                        BranchId = branchId,
                        BranchCode = sentData.BranchCode,
                        BranchName = sentData.BranchName,

                        ChequeNumber = null,
                        ChequeBankCode = null,
                        ChequeBankName = null,
                        PostedBy = sentData.ApprovedBy,
                        CreatedDate = DateTime.Now,
                        IsReversed = false,
                        ReversedDate = null,
                        ReversalId = null,
                        TransactionReference = null,
                        AssessmentNo = null,
                        ControlNumber = null,
                        PaymentPeriod = sentData.PaymentPeriod,
                        Exception = null,

                        IsModified = false,
                        
                        IsUsed = null,
                        IsSplitted = null,
                        PayerUtin = null,
                        NormalisedBy = null,
                        NormalisedDate = null,
                        UserId = null,
                        PlatformCode = platformCode,
                        Balance = sentData.ProposedAmount,
                        StateCode = null,
                        IsPaymentPeriodSplitted = false,
                        IsPushedToPlatformOwner = false,
                        FinalUTIN = null,
                        CurrencyCode = "NGN",
                        IsDateExtended = false,
                    };

                    _context.CollectionReports.Add(collectionData);

                    // Only a positive saved-row count counts as success, and the payment reference
                    // used for the row goes back in RecordResponseObject.
                    if (await _context.SaveChangeAsync(cancellationToken) > 0)
                    {
                        return new MessageClass()
                        {
                            StatusId = 1,
                            StatusMessage = "Record inserted into collections table successfully",
                            RecordResponseObject = formedPaymentRef,
                        };
                    }
                }
                else
                {
                    _logger.LogInformation("CollectionReportDto is not null, processing the collectionReportsDto");
                    // On the DTO path, AutoMapper builds the entity with no code lookups or
                    // duplicate-reference check, and the success result carries no reference.
                    collectionData = _mapper.Map<CollectionReport>(collectionReportsDto);


                    // The DTO is logged twice: once as a structured argument and once as a JSON
                    // string.
                    _logger.LogInformation($"CollectionReportDto: {{@CollectionReportDto}}", collectionReportsDto);
                    _logger.LogInformation(JsonConvert.SerializeObject(collectionReportsDto));
                    _context.CollectionReports.Add(collectionData);

                    if (await _context.SaveChangeAsync(cancellationToken) > 0)
                    {
                        return new MessageClass()
                        {
                            StatusId = 1,
                            StatusMessage = "Record inserted into collections table successfully",
                        };
                    }
                }
                // Reached when a save reports zero rows on either path.
                return new MessageClass()
                {
                    StatusId = -1,
                    StatusMessage = "Unable to insert record into collections table successfully"
                };


            }
            catch (Exception ex)
            {
                // The exception becomes text through ex.Output() and is returned as the message;
                // nothing is rethrown to the caller.
                var psb = ex.Output();
                return new MessageClass() { StatusId = -1, StatusMessage = psb };
            }
        }

        /// <summary>
        /// The base filter keeps rows with value status "00" whose IsModified is not true, so both
        /// null and false pass. The optional filters are combined with AND, and an empty result
        /// fails with "No record found".
        /// </summary>
        public async Task<Response<List<CollectionReportDto>>> GetPaymentDetails(GetPaymentDetailsQuery request, CancellationToken cancellationToken)
        {
            var collectionReports = new List<CollectionReport>();
            var collectionReportsDto = new List<CollectionReportDto>();

            try
            {
                string searchValue = request.PaymentRefNo;
                string bankCode = request.BankCode;
                DateTimeOffset? fromDate = request.FromDate;
                DateTimeOffset? toDate = request.ToDate;

                var query = _context.CollectionReports.AsQueryable().Where(x => (x.PaymentValueStatusCode == "00" ) &&  x.IsModified != true);

                // The comparisons after IsNullOrEmpty catch a single space only. A longer
                // whitespace string is still used as a reference filter and will match only an
                // identical stored value.
                if (!string.IsNullOrEmpty(searchValue) && searchValue != "" && searchValue != " " )
                {
                    query = query.Where(x => x.PaymentRefNumber == searchValue);
                }

                // The bank code and the payment date range narrow the search when they are given.
                if (!string.IsNullOrWhiteSpace(bankCode))
                    query = query.Where(x => x.BankCode == bankCode);
                // Each offset is reduced to its DateTime part, dropping the offset. Both bounds
                // are inclusive, so a toDate at midnight excludes later payments on that same day.
                if (fromDate != null)
                    query = query.Where(x => x.PaymentDate >= fromDate.Value.DateTime);
                if (toDate != null)
                    query = query.Where(x => x.PaymentDate <= toDate.Value.DateTime);
                
                // The query runs here; the projection below works on the loaded rows in memory.
                collectionReports = query.ToList();

                if (collectionReports.Count == 0)
                {
                    return await Response<List<CollectionReportDto>>.FailAsync("No record found");
                }

                else
                {
                    // The id is turned into a string.
                    var results = collectionReports.Select(c => new CollectionReportDto
                    {
                        CollectionReportId = c.PaymentId.ToString(),
                        AgencyCode = c.AgencyCode,
                        AgencyName = c.AgencyName,
                        BankCode = c.BankCode,
                        BankName = c.BankName,
                        BranchCode = c.BranchCode,
                        BranchName = c.BranchName,
                        AssessmentNo = c.AssessmentNo,
                        Amount = c.Amount,
                        ColProviderCode = c.ColProviderCode,
                        ChannelCode = c.ChannelCode,
                        ControlNumber = c.ControlNumber,
                        CurrencyCode = c.CurrencyCode,
                        IcmaReceipt = c.IcmaReceipt,
                        IcmaReceiptDate = c.IcmaReceiptDate,
                        PaymentPeriod = c.PaymentPeriod,
                        MerchantCode = c.MerchantCode,
                        PayerIdentificationId = c.PayerID,
                        PayerAddress = c.PayerAddress,
                        PayerName = c.PayerName,
                        ChequeNumber = c.ChequeNumber,
                        PaymentMethodCode = c.PaymentMethodCode,
                        PaymentRefNumber = c.PaymentRefNumber,
                        PaymentDate = c.PaymentDate,
                        PaymentValueStatusCode = c.PaymentValueStatusCode,
                        PlatformCode = c.PlatformCode,
                        ReceiptDate = c.ReceiptDate,
                        ReceiptNo = c.ReceiptNo,
                        RevenueCode = c.RevenueCode,
                        RevenueName = c.RevenueName,
                        TransactionReference = c.TransactionReference,
                        IsPushedToPlatformOwner = c.IsPushedToPlatformOwner
                    });

                    // The projection is materialised before it is handed to SuccessAsync, so the
                    // returned list does not re-run the mapping.
                    collectionReportsDto = results.ToList();
                    return await Response<List<CollectionReportDto>>.SuccessAsync(collectionReportsDto);

                }


            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error has occurred on EntityManagerAsync, GetPaymentDetails");
            }

            // This is reached only after an exception, which is logged above. The dto list is
            // still empty then, so the failure message passed on is null.
            return await Response<List<CollectionReportDto>>.FailAsync(collectionReportsDto.Select(x => x.Status.ToString()).FirstOrDefault());

        }
    }
}
