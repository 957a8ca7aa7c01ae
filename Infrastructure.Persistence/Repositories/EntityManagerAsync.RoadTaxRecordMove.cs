/*
 * Moves one road-tax payment from the collection reports into the road-taxes tables, after
 * checking it with the AutoReg service and before sending AutoReg a payment notification. It first
 * rejects an id that already has a road-taxes record, then joins CollectionReports to
 * RoadTaxesRevenues to find the payment, and takes the first matching row that has an assessment
 * number. That number drives a GET to the AutoReg invoice endpoint, and the reply must pass amount
 * and detail-count checks. A RoadTaxesDto is then mapped to a record, with one detail row per
 * reply item, and the collection row is flagged. A SHA-512-signed notification is then posted, and
 * its status is written back onto the saved record.
 */
using Application;
using Application.Dtos;
using Application.Exceptions;
using Application.Interfaces;
using Application.Models.AutoRegPaymentNotification;
using Application.Models.RoadTaxesRequests;
using AutoMapper;
using Domain.Entities;
using Domain.Settings;
using Hangfire;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// The customerId may be a transaction reference, an assessment number or a payment
        /// reference, depending on which lookup matches. The method reports every outcome through
        /// the returned Response, using Succeeded and Message. An exception raised inside the try
        /// block becomes a failed response carrying the exception's Output text.
        /// </summary>
        public async Task<Response<string>> MoveRecordToRoadTaxesTblByCustomerId(
            string customerId, CancellationToken cancellationToken)
        {
            // This one response object is filled in and returned by every branch. On the storing
            // paths, a Message set early can be replaced later by the notification outcome.
            Response<string> response = new Response<string>();
            // This client is used only for the invoice GET. The payment notification is posted
            // through _genericHttpClientHandlerService instead.
            var httpClient = new HttpClient();
            // Declared outside the try block. It is replaced by the assembled DTO just before the
            // record is mapped and added.
            RoadTaxesDto roadTaxesEntry = new RoadTaxesDto();
            try
            {
                //Get Deatils From Transactio Ref. No
                var checkDbForRecordsAgainstThisTransId = await _context.RoadTaxesRecords.Where(a => a.TransactionRefNo ==
                customerId.Trim() || a.PaymentRefNumber == customerId.Trim())
                    .Select(a => new { a.PaymentRefNumber, a.TransactionRefNo, a.IssueDate, a.Amount })
                    .Distinct().OrderByDescending(x => x.IssueDate).ToListAsync().ConfigureAwait(false);

                // The duplicate guard matches the trimmed id against both TransactionRefNo and
                // PaymentRefNumber. The query is Distinct over four columns and sorted by
                // IssueDate descending, so the message below quotes the newest matching record.
                if (checkDbForRecordsAgainstThisTransId.Any())
                {
                    // FirstOrDefault cannot be null here because Any() has just confirmed at least
                    // one row.
                    var pymtRefNo = checkDbForRecordsAgainstThisTransId.FirstOrDefault().PaymentRefNumber;
                    var transRefNo = checkDbForRecordsAgainstThisTransId.FirstOrDefault().TransactionRefNo;
                    // Returning here leaves CollectionReports untouched, so the payment keeps its
                    // current SentToRoadTaxesTbl state.
                    response.Succeeded = false;
                    response.Message = $"Record Already Exist In Road Taxes Database Payment Ref. No. {pymtRefNo}" +
                        $" and  Customer Id - {transRefNo}";
                    return response;
                }
                else
                {
                    // The inner join keeps only collection rows whose RevenueCode exists in
                    // RoadTaxesRevenues, so payments under other revenue codes are never found.
                    // The projection uses only collection columns, so Distinct folds together rows
                    // repeated by several revenue entries with the same code. Unlike the first
                    // check, customerId is matched here exactly as passed, without trimming.
                    var assDetailsWithoutAssessmentNo = await _context.CollectionReports.Join(_context.RoadTaxesRevenues, a =>
                    a.RevenueCode, b => b.RevenueCode, (a, b) => new { a, b }).Where(a => a.a.AssessmentNo ==
                     customerId || a.a.PaymentRefNumber == customerId)
                        .Select(a => new CollectionRoadTaxesReportsDto
                        {
                            PaymentRefNumber = a.a.PaymentRefNumber,
                            AssessmentNo = a.a.AssessmentNo,
                            Amount = a.a.Amount,
                            PayerName = a.a.PayerName,
                            PayerAddress = a.a.PayerAddress,
                            RevenueCode = a.a.RevenueCode,
                            RevenueName = a.a.RevenueName,
                            AgencyCode = a.a.AgencyCode,
                            AgencyName = a.a.AgencyName,
                            PaymentDate = a.a.PaymentDate
                        }).Distinct().ToListAsync().ConfigureAwait(false);

                    // Reached when the id matches no collection row under a road-tax revenue code.
                    // The trimmed id is echoed back in the message.
                    if (!assDetailsWithoutAssessmentNo.Any())
                    {
                        response.Succeeded = false;
                        response.Message = $"No Record Found For {customerId.Trim()}";
                        return response;
                    }


                    //Check For Empty Assessment No
                    var assDetailsWithoutAssessmentNoDefault = assDetailsWithoutAssessmentNo.Where(x => !string.IsNullOrEmpty(x.AssessmentNo) && !string.IsNullOrWhiteSpace(x.AssessmentNo)).Select(a =>
                                new CollectionRoadTaxesReportsDto
                                {
                                    PaymentRefNumber = a.PaymentRefNumber,
                                    AssessmentNo = a.AssessmentNo,
                                    Amount = a.Amount,
                                    PayerName = a.PayerName,
                                    PayerAddress = a.PayerAddress,
                                    RevenueCode = a.RevenueCode,
                                    RevenueName = a.RevenueName,
                                    AgencyCode = a.AgencyCode,
                                    AgencyName = a.AgencyName,
                                    PaymentDate = a.PaymentDate
                                }).ToList();

                    // The list above keeps rows whose AssessmentNo is not null, empty or
                    // whitespace. When none remain, control skips to the message after this block,
                    // which reports an empty transaction reference.
                    if (assDetailsWithoutAssessmentNoDefault.Any())
                    {
                        // The query has no ordering, so which row counts as first depends on the
                        // order the database returns. All later values read from this row come
                        // from that one row.
                        var assDetailsWithoutAssessmentNoDefaultFirstOrDefault = assDetailsWithoutAssessmentNoDefault.FirstOrDefault();
                        // This assessment number is used in three places: the invoice URL, the
                        // second duplicate check, and as the record's TransactionRefNo.
                        var assRefNo = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.AssessmentNo;

                        // GET REQUEST
                        var url = $"{_appSettings.AutoRegServiceBaseUrl}{AppConstants.AutoRegInvoiceMethod}/{assRefNo.Trim()}/{_appSettings.AutoRegStateCode}";
                        // The URL is built from the base URL, the invoice method constant, the
                        // trimmed assessment number and the state code, joined with slashes. These
                        // lines ask for a JSON reply on this freshly created client.
                        httpClient.DefaultRequestHeaders.Accept.Clear();
                        httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");


                        //call  Http
                        var res = await httpClient.GetAsync(url);
                        //not successul
                        if (!res.IsSuccessStatusCode)
                        {
                            // On a non-success status, the error body is read synchronously
                            // through Result and parsed as CustomerVerification. A body that is
                            // not valid JSON makes DeserializeObject throw, which ends in the
                            // catch block.
                            var successtResultContent = JsonConvert.DeserializeObject<CustomerVerification>(res.Content.ReadAsStringAsync().Result);
                            if (successtResultContent != null)
                            {
                                // The service's own StatusMessage is passed back, tagged with the
                                // caller's id and the collection row's payment reference.
                                response.Succeeded = false;
                                response.Message = $"{successtResultContent.StatusMessage} For Transaction Ref. No. : {customerId} " +
                                    $"and Payment Ref. No - {assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentRefNumber}";
                                return response;
                            }
                            // Reached when the error body parses to null, so there is no service
                            // text to show.
                            response.Succeeded = false;
                            response.Message = $"No Message Returns From AutoReg Validation Service For Transaction Ref. No. : {customerId} " +
                                    $"and Payment Ref. No - {assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentRefNumber}";
                            return response;
                        }

                        //sussful
                        var successResultContent = res.Content.ReadAsStringAsync().Result;
                        // A successful body is parsed into a wrapper whose customerVerification
                        // member holds every field read below.
                        var successResultContentDeserialize = JsonConvert.DeserializeObject<ValidatedAutoRegServiceResponse>(successResultContent);
                       
                        // A null parse result stops the move before anything is added to the
                        // context.
                        if (successResultContentDeserialize == null)
                        {
                            response.Succeeded = false;
                            response.Message = $"AutoReg Validation Service Returns No Record For Transaction Ref. No. : {assRefNo} " +
                                $"and Payment Ref. No - { assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentRefNumber}";
                            return response;

                        }
                        // Status true marks a valid invoice. Every path through this block ends in
                        // a return, so control never falls through to the later checks.
                        if (successResultContentDeserialize != null && successResultContentDeserialize.customerVerification.Status == true )
                        {
                            // A zero or negative amount is rejected before any DTO is built or
                            // anything is tracked by the context.
                            if(successResultContentDeserialize.customerVerification.Amount <= 0)
                            {
                                response.Succeeded = false;
                                response.Message = $"Amount must be greater than zero for Transaction Ref. No. : {assRefNo} " +
                                        $"and Payment Ref. No - { assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentRefNumber}";
                                return response;
                            }
                            //Verify Count
                            var customerVerificationTransactionDetailsCount = successResultContentDeserialize.customerVerification.TransactionDetailsCount;
                            // The reply states its own count of detail items and also carries the
                            // list itself. For example, if TransactionDetailsCount is 3 but only 2
                            // items arrive, the move is refused.
                            var customerVerificationTransactionDetailsCountFromReference = successResultContentDeserialize.customerVerification.TransactionDetails.Count;

                            // On a count mismatch, nothing has been added to the context yet, so
                            // returning here leaves both tables unchanged.
                            if (customerVerificationTransactionDetailsCount != customerVerificationTransactionDetailsCountFromReference)
                            {
                                response.Succeeded = false;
                                response.Message = $"Inconsistence Transaction Details Count for Transaction Ref. No. : {assRefNo} " +
                                        $"and Payment Ref. No - { assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentRefNumber}";
                                return response;
                            }

                            //get PmtDetails

                            var customerVerificationVehicleType = successResultContentDeserialize.customerVerification.VehicleType;
                            // The vehicle, registration and date fields are read straight from the
                            // verification reply. They go unchanged into the DTO built below.
                            var customerVerificationVehicleMake = successResultContentDeserialize.customerVerification.VehicleMake;
                            var customerVerificationVehicleModel = successResultContentDeserialize.customerVerification.VehicleModel;
                            var customerVerificationVehicleUse = successResultContentDeserialize.customerVerification.VehicleUse;
                            var customerVerificationVehicleColor = successResultContentDeserialize.customerVerification.VehicleColor;
                            var customerVerificationVehicleNo = successResultContentDeserialize.customerVerification.VehicleNo;
                            var customerVerificationVehicleEngineNo = successResultContentDeserialize.customerVerification.VehicleEngineNo;
                            var customerVerificationVehicleChasisNo = successResultContentDeserialize.customerVerification.VehicleChasisNo;
                            var customerVerificationStateRegistered = successResultContentDeserialize.customerVerification.StateRegistered;
                            var customerVerificationOwnersStateofResidence = successResultContentDeserialize.customerVerification.OwnersStateofResidence;
                            var customerVerificationEngineCapacity = successResultContentDeserialize.customerVerification.EngineCapacity;
                            var customerVerificationPayerAddress = successResultContentDeserialize.customerVerification.PayerAddress;
                            var customerVerificationIssueDate = successResultContentDeserialize.customerVerification.IssueDate;
                            var customerVerificationExpiryDate = successResultContentDeserialize.customerVerification.ExpiryDate;
                            var customerVerificationTransDate = successResultContentDeserialize.customerVerification.TransDate;
                            var customerVerificationProcessingPoint = successResultContentDeserialize.customerVerification.ProcessingPoint;

                            // The reply's PayerName only decides whether a name is stored. If the
                            // reply's name is empty the stored name is null; otherwise the
                            // collection row's PayerName is used.
                            var assPayerName = string.IsNullOrEmpty(successResultContentDeserialize.customerVerification.PayerName) ? null : assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PayerName;
                            var assPhoneNo = successResultContentDeserialize.customerVerification.PayerPhoneNo;
                            // The payer address, payment reference, revenue and agency values all
                            // come from the collection row, not from the reply.
                            var assPayerAddress = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PayerAddress;
                            var assPaymentRefNumber = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentRefNumber;
                            // The record's TransactionRefNo is the assessment number. The second
                            // duplicate check and the notification lookups rely on this when they
                            // search by that number.
                            var assTransactionRefNo = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.AssessmentNo;
                            // The stored Amount is the reply's Amount converted to decimal. The
                            // notified Total below is taken from the collection row's Amount
                            // instead.
                            var assTotalAmount = Convert.ToDecimal(successResultContentDeserialize.customerVerification.Amount);
                            var assRevenueCode = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.RevenueCode;
                            var assRevenueName = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.RevenueName;
                            var assAgencyCode = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.AgencyCode;
                            var assAgencyName = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.AgencyName;
                            // DateCreated uses local time, while the SentToRoadTaxesTblOn and
                            // NotifyAutoRegOn stamps below use UTC.
                            var assTransactionCreationTime = DateTime.Now;

                            // The transaction type code and name are not known at this point and
                            // are stored as null.
                            var assTransactionTypeCode = (string)null;
                            var assTransactionTypeName = (string)null;
                            var assVehicleType = customerVerificationVehicleType;
                            var assVehicleMake = customerVerificationVehicleMake;
                            var assVehicleModel = customerVerificationVehicleModel;
                            var assVehicleColor = customerVerificationVehicleColor;
                            var assVehicleNo = customerVerificationVehicleNo;
                            var assVehicleEngineNo = customerVerificationVehicleEngineNo;
                            var assVehicleChasisNo = customerVerificationVehicleChasisNo;
                            var assStateRegistered = customerVerificationStateRegistered;
                            var assOwnersStateofResidence = customerVerificationOwnersStateofResidence;
                            var assEngineCapacity = customerVerificationEngineCapacity;
                            var assIssueDate = customerVerificationIssueDate;
                            var assExpiryDate = customerVerificationExpiryDate;
                            var assTransDate = customerVerificationTransDate;
                            var assProcessingPoint = customerVerificationProcessingPoint;

                            //put stuff together
                            RoadTaxesDto roadTaxesEntryOuter = new RoadTaxesDto();
                            // Copies the gathered values into the DTO that AutoMapper turns into a
                            // RoadTaxesRecord.
                            roadTaxesEntryOuter.Name = assPayerName;
                            roadTaxesEntryOuter.Phone = assPhoneNo;
                            roadTaxesEntryOuter.PayerAddress = assPayerAddress;
                            roadTaxesEntryOuter.PaymentRefNumber = assPaymentRefNumber;
                            roadTaxesEntryOuter.TransactionRefNo = assTransactionRefNo;
                            roadTaxesEntryOuter.Amount = assTotalAmount;
                            roadTaxesEntryOuter.RevenueCode = assRevenueCode;
                            roadTaxesEntryOuter.RevenueName = assRevenueName;
                            roadTaxesEntryOuter.AgencyCode = assAgencyCode;
                            roadTaxesEntryOuter.AgencyName = assAgencyName;
                            roadTaxesEntryOuter.DateCreated = assTransactionCreationTime;
                            roadTaxesEntryOuter.TransactionTypeCode = assTransactionTypeCode;
                            roadTaxesEntryOuter.TransactionTypeName = assTransactionTypeName;
                            roadTaxesEntryOuter.VehicleType = assVehicleType;
                            roadTaxesEntryOuter.VehicleMake = assVehicleMake;
                            roadTaxesEntryOuter.VehicleModel = assVehicleModel;
                            roadTaxesEntryOuter.VehicleColor = assVehicleColor;
                            roadTaxesEntryOuter.VehicleNo = assVehicleNo;
                            roadTaxesEntryOuter.VehicleEngineNo = assVehicleEngineNo;
                            roadTaxesEntryOuter.VehicleChasisNo = assVehicleChasisNo;
                            roadTaxesEntryOuter.StateRegistered = assStateRegistered;
                            roadTaxesEntryOuter.OwnersStateofResidence = assOwnersStateofResidence;
                            roadTaxesEntryOuter.EngineCapacity = assEngineCapacity;
                            roadTaxesEntryOuter.IssueDate = assIssueDate;
                            roadTaxesEntryOuter.ExpiryDate = assExpiryDate;
                            roadTaxesEntryOuter.TransDate = assTransDate;
                            roadTaxesEntryOuter.ProcessingPoint = assProcessingPoint;
                            // A fresh GUID is turned into text, with its hyphens removed and the
                            // letters lower-cased, so each call yields a new reference.
                            roadTaxesEntryOuter.UniqueReference = SessionNullChecker.ObjectToString(Guid.NewGuid()).Replace("-", "").ToLowerInvariant().Trim();

                            roadTaxesEntry = roadTaxesEntryOuter;

                            // This second duplicate check uses the assessment number, not the
                            // caller's id. For example, if the caller passed a payment reference
                            // and the first check found nothing, a record already stored under the
                            // assessment number still blocks the move here.
                            var usersObvsWithSameTransId = await _context.RoadTaxesRecords.Where(r =>
                  r.TransactionRefNo == assRefNo).Distinct().ToListAsync().ConfigureAwait(false);
                            var alreadyInLocalDb = usersObvsWithSameTransId.Any(r => r.TransactionRefNo == assRefNo);

                            if (alreadyInLocalDb)
                            {
                                // The first row can be read safely here because alreadyInLocalDb
                                // is true only when the list is non-empty.
                                var pymtRefNo = usersObvsWithSameTransId.FirstOrDefault().PaymentRefNumber;
                                var transRefNo = usersObvsWithSameTransId.FirstOrDefault().TransactionRefNo;
                                response.Succeeded = false;
                                response.Message = $"Record Already Exist In Road Taxes Database Payment Ref. No. {pymtRefNo}" +
                                    $" and  Customer Id - {transRefNo}";
                                return response;
                            }
                            else
                            {
                                if (!alreadyInLocalDb)
                                {
                                    // Add only starts tracking the mapped entity. It is written by
                                    // the next SaveChangeAsync on this context, together with the
                                    // detail rows.
                                    var result = _mapper.Map<Domain.Entities.RoadTaxesRecord>(roadTaxesEntry);
                                    _context.RoadTaxesRecords.Add(result);

                                    //Break Down
                                    foreach (var e in successResultContentDeserialize.customerVerification.TransactionDetails)
                                    {
                                        // One detail row is built for each item in the reply. Each
                                        // row takes its TransactionRefNo from the reply's
                                        // TransactionRefNo, not from the assessment number, and
                                        // has a local creation time.
                                        var nnnn = new RoadTaxesTransactionDetailsDto
                                        {
                                            TransactionRefNo = successResultContentDeserialize.customerVerification.TransactionRefNo,
                                            ProductCode = e.ProductCode,
                                            ProductName = e.ProductName,
                                            Amount = e.ProductAmount,
                                            CreationTime = DateTime.Now
                                        };

                                        var resultOuterNN = _mapper.Map<Domain.Entities.RoadTaxesTransactionDetails>(nnnn);

                                        // AddRange is given a one-element array, so each loop pass
                                        // tracks exactly one detail entity.
                                        _context.RoadTaxesTransactionDetail.AddRange(new[] { resultOuterNN });
                                    }

                                    //update collections
                                    var collectionsList = await _context.CollectionReports.Where(x => 
                                    x.PaymentRefNumber == assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentRefNumber).ToListAsync().ConfigureAwait(false);
                                    // Every collection row with this payment reference is loaded,
                                    // but only the first one is flagged as sent, stamped with the
                                    // UTC time.
                                    if (collectionsList.Any())
                                    {
                                        collectionsList.FirstOrDefault().SentToRoadTaxesTbl = true;
                                        collectionsList.FirstOrDefault().SentToRoadTaxesTblOn = DateTime.UtcNow;

                                        // This single save writes the new record, its detail rows
                                        // and the collection flag together.
                                        await _context.SaveChangeAsync();

                                        // This message stands only if the notification reply has a
                                        // status other than null, "1" or "0". Every other outcome
                                        // overwrites it.
                                        response.Succeeded = true;
                                        response.Message = $"Transaction Successfully Save in Road Taxes Database for Transaction Id : {assDetailsWithoutAssessmentNoDefaultFirstOrDefault.AssessmentNo} " +
                                            $"and Payment Ref. No - {assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentRefNumber}";
                                    }


                                    //Send PmtNotofication Start

                                    //get amount
                                    var total = Convert.ToDecimal(assDetailsWithoutAssessmentNoDefaultFirstOrDefault.Amount);
                                    // The invariant two-decimal format gives a plain string whatever
                                    // the server culture; for example 1234.5 becomes "1234.50".
                                    // The same string goes into the hash input and into Total, so
                                    // the two must always be built from this one value.
                                    var autoRegTotalAmount1 = total.ToString("F2", CultureInfo.InvariantCulture);

                                    //get Hash
                                    var assessMentNoPlusAutoRegPkey =
                                        assDetailsWithoutAssessmentNoDefaultFirstOrDefault.AssessmentNo + _appSettings.AutoRegPasskey.Trim() + autoRegTotalAmount1;
                                    // The hash input is the assessment number, then the trimmed
                                    // passkey, then the formatted total, joined with no
                                    // separators. For example, with assessment "AB12", passkey "
                                    // K9 " and amount 1500, the input is "AB12K91500.00", and that
                                    // string is hashed with SHA-512.
                                    var hashOut = HashValuesExtention.CreateSHA512(assessMentNoPlusAutoRegPkey);

                                    var pmtDate = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentDate;
                                    // The invariant culture keeps the date as a four-digit year, a
                                    // two-digit month and a two-digit day joined by hyphens,
                                    // whatever the server culture is.
                                    var date1 = pmtDate.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);


                                    // Customer_id carries the same assessment number used in the
                                    // hash, so the receiver can rebuild the hash from Customer_id,
                                    // its passkey and Total. ServicesDetails is sent as null.
                                    var roadTaxesPaymentNotification = new RoadTaxesPaymentNotification()
                                    {
                                        Total = autoRegTotalAmount1,
                                        Date = date1,
                                        Source = _appSettings.AutoRegSourceName,
                                        Customer_id = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.AssessmentNo,
                                        PassKey = _appSettings.AutoRegPasskey,
                                        Hash = hashOut,
                                        ServicesDetails = null
                                    };


                                    // Posts to the base URL, followed by the notification method
                                    // constant and the merchant code, with no separator added
                                    // between them.
                                    RoadTaxesPaymentNotificationResponse? roadTaxesPaymentNotificationResponse =
                                        await _genericHttpClientHandlerService.PostAsync<RoadTaxesPaymentNotification,
                                            RoadTaxesPaymentNotificationResponse>($"{_appSettings.AutoRegServiceBaseUrl}" +
                                            $"{AppConstants.AutoRegPaymentNotificationMethod}{_appSettings.AutoRegMerchantCode}",
                                            roadTaxesPaymentNotification, "", null);



                                    // A null reply still counts as success, because the record is
                                    // already stored. NotifyAutoReg is left as it was mapped.
                                    if (roadTaxesPaymentNotificationResponse == null)
                                    {
                                        response.Succeeded = true;
                                        response.Message = $"Transaction Successful For Transaction Ref. No. {roadTaxesPaymentNotification.Customer_id} But AutoReg Payment Notification Service is down.";
                                        return response;
                                    }
                                    //Successful Payment Notificaton
                                    if (roadTaxesPaymentNotificationResponse != null && roadTaxesPaymentNotificationResponse.statusCode == "1")
                                    {
                                        // Status "1" is reported as success, with the service's
                                        // message appended.
                                        response.Succeeded = true;
                                        response.Message = $"Transaction Successful For Transaction Ref. No. {roadTaxesPaymentNotification.Customer_id} But AutoReg Payment Notification Service Message is :- {roadTaxesPaymentNotificationResponse.message}";


                                        // The record is looked up again by Customer_id, which
                                        // equals the TransactionRefNo given to the record above.
                                        var checkRoadTaxesDbForRecordsAgainstThisTransId = await _context.RoadTaxesRecords.Where(r =>
                                        r.TransactionRefNo == roadTaxesPaymentNotification.Customer_id).Distinct().ToListAsync().ConfigureAwait(false);


                                        //update for the record in the datatbase rather

                                        var res1 = checkRoadTaxesDbForRecordsAgainstThisTransId.Distinct().ToList().FirstOrDefault();
                                        // After a "1" reply NotifyAutoReg is cleared, and the time
                                        // and the service message are stored with it.
                                        res1.NotifyAutoReg = false;
                                        res1.NotifyAutoRegOn = DateTime.UtcNow;
                                        res1.NotifyAutoRegMsg = roadTaxesPaymentNotificationResponse.message;


                                        // The save result is not checked in this branch; the
                                        // response set above is returned either way.
                                        await _context.SaveChangeAsync();

                                        return response;
                                    }

                                    //failed Payment Notificaton
                                    if (roadTaxesPaymentNotificationResponse != null && roadTaxesPaymentNotificationResponse.statusCode == "0")
                                    {
                                        //update for the record in the datatbase rather

                                        var checkRoadTaxesDbForRecordsAgainstThisTransId = await _context.RoadTaxesRecords.Where(r =>
                                        r.TransactionRefNo == roadTaxesPaymentNotification.Customer_id).Distinct().ToListAsync().ConfigureAwait(false);

                                        var res1 = checkRoadTaxesDbForRecordsAgainstThisTransId.Distinct().ToList().FirstOrDefault();
                                        // A "0" reply sets NotifyAutoReg to true, so the flag is
                                        // true only after this status. The service message and the
                                        // UTC time are saved with it.
                                        res1.NotifyAutoReg = true;
                                        res1.NotifyAutoRegOn = DateTime.UtcNow;
                                        res1.NotifyAutoRegMsg = roadTaxesPaymentNotificationResponse.message;

                                        // The wording of the message depends on whether the save
                                        // wrote any rows: "And" when at least one row changed,
                                        // "But" when none did.
                                        if (await _context.SaveChangeAsync() > 0)
                                        {
                                            response.Succeeded = true;
                                            response.Message = $"Transaction Successful For Transaction Ref. No. {roadTaxesPaymentNotification.Customer_id} And AutoReg Payment Notification Service Message is :- {roadTaxesPaymentNotificationResponse.message}";
                                            return response;
                                        }

                                        // Reached when the save reports zero affected rows.
                                        // Succeeded stays true, because the record itself was
                                        // stored earlier.
                                        response.Succeeded = true;
                                        response.Message = $"Transaction Successful For Transaction Ref. No. {roadTaxesPaymentNotification.Customer_id} But AutoReg Payment Notification Service Message is :- {roadTaxesPaymentNotificationResponse.message}";
                                        return response;

                                    }
                                    // Any other reply status leaves the saved record as it is.
                                    return response;


                                }
                            }
                        }
                        // A reply with Status false that still lists at least one transaction
                        // detail is handled in the same way as a valid one. It goes through the
                        // same amount and count checks and the same storing and notification
                        // steps.
                        if (successResultContentDeserialize != null && successResultContentDeserialize.customerVerification.Status == false && successResultContentDeserialize.customerVerification.TransactionDetails.Count > 0)
                        {
                            //not valid
                            if (successResultContentDeserialize.customerVerification.Amount <= 0)
                            {
                                // Same rule as the valid path: a zero or negative reply amount
                                // stops the move before anything is added to the context.
                                response.Succeeded = false;
                                response.Message = $"Amount must be greater than zero for Transaction Ref. No. : {assRefNo} " +
                                        $"and Payment Ref. No - { assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentRefNumber}";
                                return response;
                            }
                            //Verify Count
                            var customerVerificationTransactionDetailsCount = successResultContentDeserialize.customerVerification.TransactionDetailsCount;
                            // This compares the stated TransactionDetailsCount with the number of
                            // items that actually arrived.
                            var customerVerificationTransactionDetailsCountFromReference = successResultContentDeserialize.customerVerification.TransactionDetails.Count;

                            // A mismatch returns before the context is touched, so nothing is
                            // stored for this reply.
                            if (customerVerificationTransactionDetailsCount != customerVerificationTransactionDetailsCountFromReference)
                            {
                                response.Succeeded = false;
                                response.Message = $"Inconsistence Transaction Details Count for Transaction Ref. No. : {assRefNo} " +
                                        $"and Payment Ref. No - { assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentRefNumber}";
                                return response;
                            }

                            //get PmtDetails

                            var customerVerificationVehicleType = successResultContentDeserialize.customerVerification.VehicleType;
                            // These reply fields flow unchanged into the DTO below, exactly as on
                            // the Status-true path.
                            var customerVerificationVehicleMake = successResultContentDeserialize.customerVerification.VehicleMake;
                            var customerVerificationVehicleModel = successResultContentDeserialize.customerVerification.VehicleModel;
                            var customerVerificationVehicleUse = successResultContentDeserialize.customerVerification.VehicleUse;
                            var customerVerificationVehicleColor = successResultContentDeserialize.customerVerification.VehicleColor;
                            var customerVerificationVehicleNo = successResultContentDeserialize.customerVerification.VehicleNo;
                            var customerVerificationVehicleEngineNo = successResultContentDeserialize.customerVerification.VehicleEngineNo;
                            var customerVerificationVehicleChasisNo = successResultContentDeserialize.customerVerification.VehicleChasisNo;
                            var customerVerificationStateRegistered = successResultContentDeserialize.customerVerification.StateRegistered;
                            var customerVerificationOwnersStateofResidence = successResultContentDeserialize.customerVerification.OwnersStateofResidence;
                            var customerVerificationEngineCapacity = successResultContentDeserialize.customerVerification.EngineCapacity;
                            var customerVerificationPayerAddress = successResultContentDeserialize.customerVerification.PayerAddress;
                            var customerVerificationIssueDate = successResultContentDeserialize.customerVerification.IssueDate;
                            var customerVerificationExpiryDate = successResultContentDeserialize.customerVerification.ExpiryDate;
                            var customerVerificationTransDate = successResultContentDeserialize.customerVerification.TransDate;
                            var customerVerificationProcessingPoint = successResultContentDeserialize.customerVerification.ProcessingPoint;

                            // The same name rule applies here: the collection row's PayerName is
                            // kept only when the reply's PayerName is not empty.
                            var assPayerName = string.IsNullOrEmpty(successResultContentDeserialize.customerVerification.PayerName) ? null : assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PayerName;
                            var assPhoneNo = successResultContentDeserialize.customerVerification.PayerPhoneNo;
                            var assPayerAddress = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PayerAddress;
                            var assPaymentRefNumber = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentRefNumber;
                            var assTransactionRefNo = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.AssessmentNo;
                            // As on the valid path, the stored Amount comes from the reply, while
                            // the notified Total comes from the collection row.
                            var assTotalAmount = Convert.ToDecimal(successResultContentDeserialize.customerVerification.Amount);
                            var assRevenueCode = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.RevenueCode;
                            var assRevenueName = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.RevenueName;
                            var assAgencyCode = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.AgencyCode;
                            var assAgencyName = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.AgencyName;
                            // This is a local timestamp for DateCreated, in contrast to the UTC
                            // flag times.
                            var assTransactionCreationTime = DateTime.Now;

                            // No transaction type is known for this payment, so both type fields
                            // are stored as null.
                            var assTransactionTypeCode = (string)null;
                            var assTransactionTypeName = (string)null;
                            var assVehicleType = customerVerificationVehicleType;
                            var assVehicleMake = customerVerificationVehicleMake;
                            var assVehicleModel = customerVerificationVehicleModel;
                            var assVehicleColor = customerVerificationVehicleColor;
                            var assVehicleNo = customerVerificationVehicleNo;
                            var assVehicleEngineNo = customerVerificationVehicleEngineNo;
                            var assVehicleChasisNo = customerVerificationVehicleChasisNo;
                            var assStateRegistered = customerVerificationStateRegistered;
                            var assOwnersStateofResidence = customerVerificationOwnersStateofResidence;
                            var assEngineCapacity = customerVerificationEngineCapacity;
                            var assIssueDate = customerVerificationIssueDate;
                            var assExpiryDate = customerVerificationExpiryDate;
                            var assTransDate = customerVerificationTransDate;
                            var assProcessingPoint = customerVerificationProcessingPoint;

                            //put stuff together
                            RoadTaxesDto roadTaxesEntryOuter = new RoadTaxesDto();
                            // Fills the DTO from the reply and the collection row, field for field
                            // as on the Status-true path.
                            roadTaxesEntryOuter.Name = assPayerName;
                            roadTaxesEntryOuter.Phone = assPhoneNo;
                            roadTaxesEntryOuter.PayerAddress = assPayerAddress;
                            roadTaxesEntryOuter.PaymentRefNumber = assPaymentRefNumber;
                            roadTaxesEntryOuter.TransactionRefNo = assTransactionRefNo;
                            roadTaxesEntryOuter.Amount = assTotalAmount;
                            roadTaxesEntryOuter.RevenueCode = assRevenueCode;
                            roadTaxesEntryOuter.RevenueName = assRevenueName;
                            roadTaxesEntryOuter.AgencyCode = assAgencyCode;
                            roadTaxesEntryOuter.AgencyName = assAgencyName;
                            roadTaxesEntryOuter.DateCreated = assTransactionCreationTime;
                            roadTaxesEntryOuter.TransactionTypeCode = assTransactionTypeCode;
                            roadTaxesEntryOuter.TransactionTypeName = assTransactionTypeName;
                            roadTaxesEntryOuter.VehicleType = assVehicleType;
                            roadTaxesEntryOuter.VehicleMake = assVehicleMake;
                            roadTaxesEntryOuter.VehicleModel = assVehicleModel;
                            roadTaxesEntryOuter.VehicleColor = assVehicleColor;
                            roadTaxesEntryOuter.VehicleNo = assVehicleNo;
                            roadTaxesEntryOuter.VehicleEngineNo = assVehicleEngineNo;
                            roadTaxesEntryOuter.VehicleChasisNo = assVehicleChasisNo;
                            roadTaxesEntryOuter.StateRegistered = assStateRegistered;
                            roadTaxesEntryOuter.OwnersStateofResidence = assOwnersStateofResidence;
                            roadTaxesEntryOuter.EngineCapacity = assEngineCapacity;
                            roadTaxesEntryOuter.IssueDate = assIssueDate;
                            roadTaxesEntryOuter.ExpiryDate = assExpiryDate;
                            roadTaxesEntryOuter.TransDate = assTransDate;
                            roadTaxesEntryOuter.ProcessingPoint = assProcessingPoint;
                            // Each call generates a new hyphen-free, lower-case GUID string as the
                            // unique reference.
                            roadTaxesEntryOuter.UniqueReference = SessionNullChecker.ObjectToString(Guid.NewGuid()).Replace("-", "").ToLowerInvariant().Trim();
                            roadTaxesEntry = roadTaxesEntryOuter;

                            // The duplicate check is keyed by the assessment number, which becomes
                            // the new record's TransactionRefNo.
                            var usersObvsWithSameTransId = await _context.RoadTaxesRecords.Where(r =>
                  r.TransactionRefNo == assRefNo).Distinct().ToListAsync().ConfigureAwait(false);
                            var alreadyInLocalDb = usersObvsWithSameTransId.Any(r => r.TransactionRefNo == assRefNo);

                            if (alreadyInLocalDb)
                            {
                                // Safe to read, because alreadyInLocalDb implies the list holds at
                                // least one row.
                                var pymtRefNo = usersObvsWithSameTransId.FirstOrDefault().PaymentRefNumber;
                                var transRefNo = usersObvsWithSameTransId.FirstOrDefault().TransactionRefNo;
                                response.Succeeded = false;
                                response.Message = $"Record Already Exist In Road Taxes Database Payment Ref. No. {pymtRefNo}" +
                                    $" and  Customer Id - {transRefNo}";
                                return response;
                            }

                            // Once this block is entered, every exit from it is a return.
                            if (!alreadyInLocalDb)
                            {
                                // Mapping and Add only track the new record. The first
                                // SaveChangeAsync that follows writes it.
                                var result = _mapper.Map<Domain.Entities.RoadTaxesRecord>(roadTaxesEntry);
                                _context.RoadTaxesRecords.Add(result);

                                //Break Down
                                foreach (var e in successResultContentDeserialize.customerVerification.TransactionDetails)
                                {
                                    // Detail rows take the reply's TransactionRefNo and a local
                                    // creation time, with one row per reply item.
                                    var nnnn = new RoadTaxesTransactionDetailsDto
                                    {
                                        TransactionRefNo = successResultContentDeserialize.customerVerification.TransactionRefNo,
                                        ProductCode = e.ProductCode,
                                        ProductName = e.ProductName,
                                        Amount = e.ProductAmount,
                                        CreationTime = DateTime.Now
                                    };

                                    var resultOuterNN = _mapper.Map<Domain.Entities.RoadTaxesTransactionDetails>(nnnn);

                                    // Each detail entity is tracked on its own, passed as a
                                    // one-item array.
                                    _context.RoadTaxesTransactionDetail.AddRange(new[] { resultOuterNN });
                                }

                                //update collections
                                var collectionsList = await _context.CollectionReports.Where(x =>
                                x.PaymentRefNumber == assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentRefNumber).ToListAsync().ConfigureAwait(false);
                                // Only the first collection row with this payment reference is
                                // flagged as sent, even when several rows match.
                                if (collectionsList.Any())
                                {
                                    collectionsList.FirstOrDefault().SentToRoadTaxesTbl = true;
                                    collectionsList.FirstOrDefault().SentToRoadTaxesTblOn = DateTime.UtcNow;

                                    // Writes the record, its detail rows and the collection flag
                                    // in one save.
                                    await _context.SaveChangeAsync();

                                    // This message is replaced by the notification outcome unless
                                    // the reply carries some other status code.
                                    response.Succeeded = true;
                                    response.Message = $"Transaction Successfully Save in Road Taxes Database for Transaction Id : {assDetailsWithoutAssessmentNoDefaultFirstOrDefault.AssessmentNo} " +
                                    $"and Payment Ref. No - {assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentRefNumber}";
                                }


                                //Send PmtNotofication Start

                                //get amount
                                var total = Convert.ToDecimal(assDetailsWithoutAssessmentNoDefaultFirstOrDefault.Amount);
                                // Total is the collection row's Amount, not the reply's Amount
                                // that was stored on the record. The two can therefore differ in
                                // the notification.
                                var autoRegTotalAmount1 = total.ToString("F2", CultureInfo.InvariantCulture);

                                //get Hash
                                var assessMentNoPlusAutoRegPkey =
                                    assDetailsWithoutAssessmentNoDefaultFirstOrDefault.AssessmentNo + _appSettings.AutoRegPasskey.Trim() + autoRegTotalAmount1;
                                // The hash covers the assessment number, the trimmed passkey and
                                // the formatted total, in that order and with no separators.
                                var hashOut = HashValuesExtention.CreateSHA512(assessMentNoPlusAutoRegPkey);

                                var pmtDate = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentDate;
                                // The payment date from the collection row is sent in invariant
                                // year-month-day form.
                                var date1 = pmtDate.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);


                                // The assessment number doubles as Customer_id, which lets the
                                // receiver check the hash against the fields sent alongside it.
                                var roadTaxesPaymentNotification = new RoadTaxesPaymentNotification()
                                {
                                    Total = autoRegTotalAmount1,
                                    Date = date1,
                                    Source = _appSettings.AutoRegSourceName,
                                    Customer_id = assDetailsWithoutAssessmentNoDefaultFirstOrDefault.AssessmentNo,
                                    PassKey = _appSettings.AutoRegPasskey,
                                    Hash = hashOut,
                                    ServicesDetails = null
                                };


                                // The target URL is the base URL, then the notification method
                                // constant, then the merchant code, joined directly.
                                RoadTaxesPaymentNotificationResponse? roadTaxesPaymentNotificationResponse =
                                    await _genericHttpClientHandlerService.PostAsync<RoadTaxesPaymentNotification,
                                        RoadTaxesPaymentNotificationResponse>($"{_appSettings.AutoRegServiceBaseUrl}" +
                                        $"{AppConstants.AutoRegPaymentNotificationMethod}{_appSettings.AutoRegMerchantCode}",
                                        roadTaxesPaymentNotification, "", null);



                                // The record stays stored even without a reply, so this outcome is
                                // still reported as a success.
                                if (roadTaxesPaymentNotificationResponse == null)
                                {
                                    response.Succeeded = true;
                                    response.Message = $"Transaction Successful For Transaction Ref. No. {roadTaxesPaymentNotification.Customer_id} But AutoReg Payment Notification Service is down.";
                                    return response;
                                }
                                //Successful Payment Notificaton
                                if (roadTaxesPaymentNotificationResponse != null && roadTaxesPaymentNotificationResponse.statusCode == "1")
                                {
                                    // A "1" reply is a success; the service message is included in
                                    // the response.
                                    response.Succeeded = true;
                                    response.Message = $"Transaction Successful For Transaction Ref. No. {roadTaxesPaymentNotification.Customer_id} But AutoReg Payment Notification Service Message is :- {roadTaxesPaymentNotificationResponse.message}";

                                    // Finds the stored record through the shared key, where
                                    // Customer_id equals its TransactionRefNo.
                                    var checkRoadTaxesDbForRecordsAgainstThisTransId = await _context.RoadTaxesRecords.Where(r =>
                                    r.TransactionRefNo == roadTaxesPaymentNotification.Customer_id).Distinct().ToListAsync().ConfigureAwait(false);


                                    //update for the record in the datatbase rather

                                    var res1 = checkRoadTaxesDbForRecordsAgainstThisTransId.Distinct().ToList().FirstOrDefault();
                                    // Clears NotifyAutoReg and stores the reply message with a UTC
                                    // time.
                                    res1.NotifyAutoReg = false;
                                    res1.NotifyAutoRegOn = DateTime.UtcNow;
                                    res1.NotifyAutoRegMsg = roadTaxesPaymentNotificationResponse.message;


                                    // This branch returns the same response whatever number of
                                    // rows the save reports.
                                    await _context.SaveChangeAsync();

                                    return response;
                                }

                                //failed Payment Notificaton
                                if (roadTaxesPaymentNotificationResponse != null && roadTaxesPaymentNotificationResponse.statusCode == "0")
                                {
                                    //update for the record in the datatbase rather

                                    var checkRoadTaxesDbForRecordsAgainstThisTransId = await _context.RoadTaxesRecords.Where(r =>
                                    r.TransactionRefNo == roadTaxesPaymentNotification.Customer_id).Distinct().ToListAsync().ConfigureAwait(false);

                                    // Takes the first record with this TransactionRefNo, in order
                                    // to flag the "0" reply on it.
                                    var res1 = checkRoadTaxesDbForRecordsAgainstThisTransId.Distinct().ToList().FirstOrDefault();
                                    // NotifyAutoReg becomes true only on a "0" reply, and the
                                    // reply message is kept with it.
                                    res1.NotifyAutoReg = true;
                                    res1.NotifyAutoRegOn = DateTime.UtcNow;
                                    res1.NotifyAutoRegMsg = roadTaxesPaymentNotificationResponse.message;

                                    // A save that changes rows gives the "And" wording; a save
                                    // that changes none gives the "But" wording below.
                                    if (await _context.SaveChangeAsync() > 0)
                                    {
                                        response.Succeeded = true;
                                        response.Message = $"Transaction Successful For Transaction Ref. No. {roadTaxesPaymentNotification.Customer_id} And AutoReg Payment Notification Service Message is :- {roadTaxesPaymentNotificationResponse.message}";
                                        return response;
                                    }

                                    // Reached when the save wrote no rows. The move itself is
                                    // still reported as successful.
                                    response.Succeeded = true;
                                    response.Message = $"Transaction Successful For Transaction Ref. No. {roadTaxesPaymentNotification.Customer_id} But AutoReg Payment Notification Service Message is :- {roadTaxesPaymentNotificationResponse.message}";
                                    return response;

                                }
                                // Any other reply status leaves the saved record as it is.
                                return response;


                            }
                        }

                        //fails
                        if (successResultContentDeserialize.customerVerification.Status == false)
                        {
                            // Reached when the reply's Status is false and it lists no transaction
                            // details. The service's StatusMessage is returned and nothing is
                            // stored.
                            response.Succeeded = false;
                            response.Message = $"{successResultContentDeserialize.customerVerification.StatusMessage} For Transaction Ref. No. : {assRefNo} " +
                                $"and Payment Ref. No - { assDetailsWithoutAssessmentNoDefaultFirstOrDefault.PaymentRefNumber}";
                            return response;
                        }


                    }

                    // Reached, for example, when every matched collection row has a blank
                    // AssessmentNo, so there was no number to validate with AutoReg.
                    response.Succeeded = false;
                    // The message quotes the PaymentRefNumber of the first matched collection row.
                    // That row exists, because the empty case already returned earlier.
                    response.Message = $"Empty Transaction Ref. No. Found Against This Payment Ref. No {assDetailsWithoutAssessmentNo.FirstOrDefault().PaymentRefNumber}";


                }
            }
            catch (Exception exception)
            {
                // Any exception from the queries, the HTTP calls, JSON parsing or the saves ends
                // here. The text from the exception's Output becomes the failure message.
                string msg = exception.Output();
                response.Succeeded = false;
                response.Message = msg;

            }
                // Returns the response filled in by the exception handler or by the
                // empty-assessment path.
                return response;
        }
    }
}
