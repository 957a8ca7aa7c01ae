/*
 * Finds the latest payment for a customer id and wraps it in a Response. Road tax records are
 * searched first by transaction reference, and collection reports by assessment number only when
 * that finds nothing. A match fills the notification with the configured source name, the amount,
 * the id as passed in and the payment reference. Any exception becomes an unsuccessful response
 * instead of being rethrown.
 */
using Application.Interfaces;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Application.Models.AutoRegPaymentNotification;
using Application;
using System.Text.Json;
using Infrastructure.Shared.Helpers;
using System.Net.Http;
using System.Net.Http.Headers;
using Domain.Entities;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        public async Task<Response<RoadTaxesPaymentNotificationOnDemand>> GetRoadTaxesPaymentDetailsBycustomerId(string customerId, CancellationToken cancellationToken)
        {
            var response = new Response<RoadTaxesPaymentNotificationOnDemand>();
            RoadTaxesPaymentNotificationOnDemand notification;
            try
            {
                // The id is trimmed only for matching; the notification and messages use it
                // untrimmed. Distinct over the four projected columns drops duplicate rows, and
                // the descending IssueDate order puts the latest issued record first.
                var roadTaxes = await _context.RoadTaxesRecords
                    .Where(a => a.TransactionRefNo == customerId.Trim())
                    .Select(a => new { a.PaymentRefNumber, a.TransactionRefNo, a.IssueDate, a.Amount })
                    .Distinct()
                    .OrderByDescending(x => x.IssueDate)
                    .ToListAsync(cancellationToken)
                    .ConfigureAwait(false);

                // The collection report table is queried only when no road tax row matched.
                if (roadTaxes.Count == 0)
                {
                    var collections = await _context.CollectionReports
                        .Where(a => a.AssessmentNo == customerId.Trim())
                        .Select(a => new { a.PaymentRefNumber, a.AssessmentNo, a.CreatedDate, a.Amount })
                        .Distinct()
                        .OrderByDescending(x => x.CreatedDate)
                        .ToListAsync(cancellationToken)
                        .ConfigureAwait(false);

                    // With both sources empty, Succeeded is false and Data stays unset.
                    if (collections.Count == 0)
                    {
                        response.Succeeded = false;
                        response.Message = "No Payment Found For Customer Id - " + customerId;
                        return response;
                    }

                    // The list is non-empty here, so this is the row with the latest CreatedDate.
                    var collection = collections.FirstOrDefault();
                    notification = new RoadTaxesPaymentNotificationOnDemand
                    {
                        Source = _appSettings.AutoRegSourceName,
                        TotalAmount = (double)collection.Amount,
                        CustomerId = customerId,
                        PaymentRefNumber = collection.PaymentRefNumber
                    };
                    response.Succeeded = true;
                    response.Message = "Payment Found For Customer Id - " + customerId;
                    response.Data = notification;
                    return response;
                }

                var roadTax = roadTaxes.FirstOrDefault();
                notification = new RoadTaxesPaymentNotificationOnDemand
                {
                    Source = _appSettings.AutoRegSourceName,
                    TotalAmount = (double?)roadTax.Amount,
                    CustomerId = customerId,
                    PaymentRefNumber = roadTax.PaymentRefNumber
                };
                // Falls through to the shared return at the end rather than returning inside the
                // try.
                response.Succeeded = true;
                response.Message = "Payment Found For Customer Id - " + customerId;
                response.Data = notification;
            }
            catch (Exception ex)
            {
                // The message becomes the text that the Output extension produces for the
                // exception.
                response.Succeeded = false;
                response.Message = ex.Output();
                return response;
            }
            return response;
        }
    }
}
