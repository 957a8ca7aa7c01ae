/*
 * Finds the newest unsent roadworthiness record for a transaction reference, posts its vehicle and
 * payment details to the VIS service, and records the outcome on the stored rows. The query reads
 * from _context, the request goes through _genericHttpClientHandlerService, and the endpoint,
 * bearer value, revenue code and state name come from _appSettings. A shared MessageClass carries
 * the result: StatusId 1 for success, nothing to send or an already-posted reply, and -1 for a
 * null reply, any other rejection, or an exception. The call never throws to its caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Application;
using Application.Dtos;
using Application.Interfaces;
using Application.Models.RoadTaxesRequests;
using Application.Wrappers;
using Domain.Common;
using Domain.Entities;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Because the catch block below takes every exception, a cancelled token also ends as
        /// StatusId -1 with the exception text rather than propagating.
        /// </summary>
        public async Task<MessageClass> Sent_TransactionsRecord_ToVISAsync(string transactionRefNo, CancellationToken cancellationToken)
        {
            // One instance is written by whichever branch runs last, so the returned status
            // reflects the final step reached.
            MessageClass message = new MessageClass();
            List<Domain.Entities.RoadTaxesRecord> response = new List<Domain.Entities.RoadTaxesRecord>();
            try
            {
                // Only unsent roadworthiness rows for the trimmed reference are read, and only the
                // one with the latest issue date is sent per call.
                var getPreviousEntryForToday = await _context.RoadTaxesRecords.Where(a => a.IsSentToVIS == false
                && a.RevenueCode == _appSettings.RoadWorthenessRevenueCode && a.TransactionRefNo == transactionRefNo.Trim()).Select(a => new
                {
                    a.VehicleMake,
                    a.VehicleModel,
                    a.VehicleEngineNo,
                    a.VehicleChasisNo,
                    a.Name,
                    a.Address,
                    a.VehicleColor,
                    a.ExpiryDate,
                    a.IssueDate,
                    a.PaymentRefNumber,
                    a.TransactionRefNo,
                    a.VehicleNo,
                    a.Phone,
                    a.VehicleType,
                    a.TransactionTypeName,
                    a.Amount,
                    a.EngineCapacity
                }).Distinct().OrderByDescending(x => x.IssueDate).Take(1).ToListAsync(cancellationToken).ConfigureAwait(false);

                // An empty query is reported as success with a timestamped message, and no HTTP
                // call is made.
                if (getPreviousEntryForToday.Count == 0)
                {
                    message.StatusId = 1; //Success
                    message.StatusMessage = $"No Record to push as at - {DateTime.Now}";
                    return message;
                }

                // The configured bearer value is passed through CreateSHA512 once per call, and
                // that result is what gets sent as the token.
                var bearerToken = HashValuesExtention.CreateSHA512(_appSettings.VISBearer.Trim());

                // Take(1) above means this loop runs at most once.
                foreach (var item in getPreviousEntryForToday)
                {
                    // Most fields come straight from the projected row. StateOfRegistration comes
                    // from settings, while Registration_Center and PaymentStatus are fixed
                    // literals sent the same for every record.
                    var request_ = new AutoRegVehicleDetails()
                    {
                        VehicleMake = item.VehicleMake,
                        VehicleModel = item.VehicleModel,
                        EngineNumber = item.VehicleEngineNo,
                        ChassisNumber = item.VehicleChasisNo,
                        OwnerName = item.Name,
                        OwnerAddress = item.Address,
                        VehicleColor = item.VehicleColor,
                        StateOfRegistration = _appSettings.StateName,
                        ExpiryDate = item.ExpiryDate,
                        IssueDate = item.IssueDate,
                        PaymentReference = item.PaymentRefNumber,
                        ReferenceNumber = item.TransactionRefNo,
                        Registration_Number = item.VehicleNo,
                        Owner_Phone_number = item.Phone,
                        Vehicle_Type = item.VehicleType,
                        Registration_Center = "Main Office, Sample Town.",
                        ServiceType = item.TransactionTypeName,
                        PaymentStatus = "1",
                        PaymentAmount = Convert.ToString(item.Amount),
                        EngineCapacity = item.EngineCapacity
                    };

                    var requestBody = Newtonsoft.Json.JsonConvert.SerializeObject(request_);

                    // The URL is the configured base joined to AppConstants.VISServiceMethod.
                    var parsedRes = await _genericHttpClientHandlerService
                           .PostAsync<AutoRegVehicleDetails, VISResponse>(_appSettings.VISServiceUrl + AppConstants.VISServiceMethod, request_, bearerToken, null);

                    // A null reply leaves every row unsent, so the same reference is selected
                    // again on a later call.
                    if (parsedRes == null)
                    {
                        message.StatusId = -1; //error
                        message.StatusMessage = "Sorry, your request can not be process this time. Kindly try later.";
                        return message;
                    }

                    if (parsedRes.status)
                    {
                        // The reload filters only on TransactionRefNo, so every row with that
                        // reference is marked, not just the single projected row. For example,
                        // three rows sharing a reference all receive the same SentToVISOn value,
                        // taken once before the loop.
                        response = await _context.RoadTaxesRecords.Where(x => x.TransactionRefNo == item.TransactionRefNo).ToListAsync(cancellationToken);
                        var newTime = DateTime.Now;
                        foreach (var v in response)
                        {
                            message.StatusId = 1;
                            message.StatusMessage = parsedRes.message;
                            v.IsSentToVIS = true;
                            v.SentToVISOn = newTime;
                            v.VISResponseMsg = message.StatusMessage;
                            // The save is awaited once per row inside the loop. If it throws
                            // partway, the catch returns -1 even though the earlier saves in this
                            // loop have already completed.
                            await _context.SaveChangeAsync(cancellationToken);
                        }
                    }
                    else
                    {
                        // The rows are loaded before the message is checked, but they are only
                        // changed in the already-posted branch.
                        response = await _context.RoadTaxesRecords.Where(x => x.TransactionRefNo == item.TransactionRefNo).ToListAsync(cancellationToken);
                        // A rejection whose message is exactly "Transaction already Posted" is
                        // treated like acceptance, so every row for the reference is marked sent;
                        // any other rejection leaves the rows unsent and is returned as an error
                        // with the service's message, so the same reference is picked up again on
                        // the next call.
                        if (parsedRes.message == "Transaction already Posted")
                        {
                            // One timestamp is shared by all rows here, the same as in the
                            // acceptance branch.
                            var newTime = DateTime.Now;
                            foreach (var v in response)
                            {
                                message.StatusId = 1;
                                message.StatusMessage = parsedRes.message;
                                v.IsSentToVIS = true;
                                v.SentToVISOn = newTime;
                                v.VISResponseMsg = message.StatusMessage;
                                await _context.SaveChangeAsync(cancellationToken);
                            }
                        } 
                        else
                        {
                            // No rows are modified in this case, and the service's own message is
                            // passed back to the caller.
                            message.StatusId = -1; //error
                            message.StatusMessage = parsedRes.message;
                        }
                    }
                    parsedRes = null;
                    request_ = null;
                }
                bearerToken = null;
            }
            catch (Exception ex)
            {
                // The text produced by ex.Output() becomes the status message the caller sees.
                string exception = ex.Output();
                message.StatusId = -1; //error
                message.StatusMessage = exception;
            }

            // On success this return carries the service message that was stored on the last
            // updated row.
            return message;
        }
	}
}
