/*
 * Reads payment and road-tax records for the payer, PDMS and CMBS callers, and sets the
 * payers-ledger flag on one collection record. The read methods send SQL text or a stored
 * procedure through _dapper, always against _appSettings.DefaultConnection. They map the rows to
 * DTOs and wrap them in a Response whose Succeeded and Message tell the caller whether anything
 * came back. Both PDMS methods build the same date window from DateTime.Today and use
 * request.IncludeBackLog to choose between "every row not yet downloaded" and "rows inside the
 * window". The ledger method alone writes, through the EF context _context, and the methods share
 * no state, so any of them can be called in any order.
 */
using Application;
using Application.Commands;
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using AutoMapper;
using Dapper;
using Domain.Entities;
using Hangfire;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Persistence.Extention;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.Options;
using System.Net.Http;
using System.Text.Json;



namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Builds one list of a payer's payments from the main and the split collection reports,
        /// then flattens it to the TaxSmart DTO. If neither table has a matching row, Succeeded is
        /// false, TotalCount is 0 and CollectionReportDetails is null instead of an empty list.
        /// </summary>
        public async Task<Response<CollectionReportTaxSmartResponseDto>> GetAllPaymentDetailsByPayerIdAsync(GetPaymentDetailsByPayerIdQuery request, CancellationToken cancellationToken)
        {
            // The one @PayerUtin value is tested against both PayerID and PayerUtin, so callers
            // may pass either identifier. Rows that are reversed or carry a ReversalId are
            // excluded.
            var query = "SELECT PaymentRefNumber, PaymentDate, PayerID, PayerUtin, PayerName, ReceiptNo, Amount, RevenueCode, RevenueName FROM [Collection].[CollectionReport] WHERE MerchantCode = @MerchantCode AND IsReversed = '0' AND ReversalId IS NULL AND (PayerID = @PayerUtin OR PayerUtin = @PayerUtin)";
            // Only split rows that have a ParentPaymentRefNumber are read from the split table.
            var querySplitted = "SELECT PaymentRefNumber, PaymentDate, PayerID, PayerUtin, PayerName, ReceiptNo, Amount, RevenueCode, RevenueName FROM [Collection].[CollectionSplittedReport] WHERE MerchantCode = @MerchantCode AND IsReversed = '0' AND ReversalId IS NULL AND ParentPaymentRefNumber IS NOT NULL AND (PayerID = @PayerUtin OR PayerUtin = @PayerUtin)";

            var parameters = new DynamicParameters();
            // The merchant code comes from configuration, not from the request, so each deployment
            // only sees its own merchant's payments.
            parameters.Add("@MerchantCode", _appSettings.MerchantCode);
            parameters.Add("@PayerUtin", request.PayerUtin);

            var response = new Response<CollectionReportTaxSmartResponseDto>();
            CollectionReportTaxSmartResponseDto collectionReportTaxSmart = new();

            long? paymentTotalCount = 0;
            
            var collectionReports = await _dapper.GetAllAsync<CollectionReport>(query, parameters, commandType: CommandType.Text, connectionString: _appSettings.DefaultConnection).ConfigureAwait(false);
            // The same DynamicParameters instance serves both queries, since they bind identical
            // parameter names.
            var collectionReportsSplitted = await _dapper.GetAllAsync<CollectionReport>(querySplitted, parameters, commandType: CommandType.Text, connectionString: _appSettings.DefaultConnection).ConfigureAwait(false);

            // Union drops the elements that CollectionReport's default equality comparer treats as
            // equal. Whether a row present in both tables shows up once therefore depends on how
            // that type defines equality.
            var collectionsReportFinal = collectionReports.Union(collectionReportsSplitted).ToList();
            if (!collectionsReportFinal.Any())
            {
                collectionReportTaxSmart = new CollectionReportTaxSmartResponseDto()
                {
                    TotalCount = paymentTotalCount,
                    CollectionReportDetails = null
                };

                response.Succeeded = false;
                response.Message = "Record not found";
                response.Data = collectionReportTaxSmart; 

                return response;
            }

            // TotalCount is the size of the merged list, so it always matches the number of
            // details returned.
            paymentTotalCount = collectionsReportFinal.Count;

            var records = new List<CollectionReportTaxSmartDto>(collectionsReportFinal.Count);
            records.AddRange(collectionsReportFinal.Select(collectionReportDto => new CollectionReportTaxSmartDto()
            {
                PayerName = collectionReportDto.PayerName,
                PayerId = collectionReportDto.PayerUtin ?? collectionReportDto.PayerID,
                PaymentRefNumber = collectionReportDto.PaymentRefNumber,
                RevenueCode = collectionReportDto.RevenueCode,
                RevenueName = collectionReportDto.RevenueName,
                Amount = collectionReportDto.Amount,
                ReceiptNo = collectionReportDto.ReceiptNo,
                PaymentDate = collectionReportDto.PaymentDate
            }));


            collectionReportTaxSmart = new CollectionReportTaxSmartResponseDto()
            {
                TotalCount = paymentTotalCount,
                CollectionReportDetails = records
            };

            response.Succeeded = true;
            response.Message = "Record found";
            response.Data = collectionReportTaxSmart;

            return response;
        }
        //Get All Road Taxes for PDMS
        public async Task<Response<PDMSRoadTaxesReport>> GetAllRoadTaxesForPdmsAsync(DownloadAllRoadTaxesPdmsQuery request, CancellationToken cancellationToken)
        {
            // The count covers the whole table, downloaded rows included, and becomes TotalCount
            // on every path that returns data.
            var totalRecordsQuery = $"SELECT COUNT(*) FROM dbo.RoadTaxesRecord";


            var testDateToday = DateTime.Today;
            // Stepping back a day and then one more tick lands on the last instant of the day
            // before yesterday. If today is day 10, that gives day 8 at 23:59:59.9999999,
            // formatted as day 8.
            testDateToday = testDateToday.AddDays(-1);
            testDateToday = testDateToday.AddTicks(-1);

            var yesterday = testDateToday.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);

            var testDateTomm = DateTime.Today;
            testDateTomm = testDateTomm.AddDays(1);
            // One day plus one tick past midnight formats to the next date. If today is day 10
            // this gives day 11, so the window [day 8, day 11) spans three calendar days.
            testDateTomm = testDateTomm.AddTicks(1);

            var tomorrow = testDateTomm.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);

            // Every not-yet-downloaded row is loaded and the filtering is done in memory below.
            var query = "SELECT * FROM dbo.RoadTaxesRecord WHERE IsDownloadedToPDMS = '0'";
            var response = new Response<PDMSRoadTaxesReport>();
            PDMSRoadTaxesReport roadTaxesReport = new();

            long? recordTotalCount = 0;
            int recordCount = await _dapper.QuerySingleAsync<int>(totalRecordsQuery, null, commandType: CommandType.Text, connectionString: _appSettings.DefaultConnection).ConfigureAwait(false);
           
            var recordsLists = await _dapper.GetAllAsync<RoadTaxesRecord>(query, null, commandType: CommandType.Text, connectionString: _appSettings.DefaultConnection).ConfigureAwait(false);
            // Finding no undownloaded rows is the only case reported as Succeeded = false.
            // TotalCount stays 0 even when the table holds downloaded rows.
            if (!recordsLists.Any())
            {
                roadTaxesReport = new PDMSRoadTaxesReport()
                {
                    TotalCount = recordTotalCount,
                    roadTaxesDetails = null,
                    roadTaxesTransactionDetails = null
                };

                response.Succeeded = false;
                response.Message = "Record not found";
                response.Data = roadTaxesReport;

                return response;
            }

            recordTotalCount = recordCount;
            var records_ = new List<RoadTaxesRecord>();
            if (request.IncludeBackLog)
            {
                // Backlog mode ignores the date window and returns up to 500 rows, newest
                // IssueDate first.
                records_ = recordsLists.Distinct().OrderByDescending(x=> x.IssueDate).Take(500).ToList();
            }
            else
            {
                // Rows are kept only when DateCreated falls inside the window. Take(500) runs
                // before the sort, so the cap keeps the first 500 rows in query order and only
                // those are ordered by IssueDate.
                records_ = recordsLists.Where(x => x.DateCreated >= Convert.ToDateTime(yesterday) && x.DateCreated < Convert.ToDateTime(tomorrow) && !x.IsDownloadedToPDMS).Distinct().Take(500).OrderByDescending(x=> x.IssueDate).ToList();
            }

            // The capacity is sized from the unfiltered list, not from the filtered records_.
            var response_ = new List<PDMSRoadTaxesDto>(recordsLists.Count);
            // If the filter left nothing, control jumps to the final block, which still reports
            // success but returns null lists.
            if (records_.Any())
            {
                response_.AddRange(records_.Select(record => new PDMSRoadTaxesDto()
                {
                    
                    PaymentRefNumber = record.PaymentRefNumber,
                    Amount = record.Amount,
                    Name = record.Name,
                    PayerAddress = record.Address,
                    RevenueName = record.RevenueName,
                    RevenueCode = record.RevenueCode,
                    AgencyName = record.AgencyName,
                    AgencyCode = record.AgencyCode,
                    DateCreated = record.DateCreated,
                    TransactionRefNo = record.TransactionRefNo,
                    Phone = record.Phone,
                    VehicleNo = record.VehicleNo,
                    VehicleType = record.VehicleType,
                    VehicleMake = record.VehicleMake,
                    VehicleModel = record.VehicleModel,
                    VehicleColor = record.VehicleColor,
                    VehicleEngineNo = record.VehicleEngineNo,
                    VehicleChasisNo = record.VehicleChasisNo,
                    StateRegistered = record.StateRegistered,
                    OwnersStateofResidence = record.OwnersStateofResidence,
                    ProcessingPoint = record.ProcessingPoint,
                    EngineCapacity = record.EngineCapacity,
                    IssueDate = record.IssueDate,
                    ExpiryDate = record.ExpiryDate,
                    TransDate = record.TransDate
                }));

                string query_;
                DynamicParameters parameters = null;
                if (request.IncludeBackLog)
                {
                    // Backlog mode reads every undownloaded transaction detail with no date limit,
                    // matching the record list above.
                    query_ = "SELECT * FROM dbo.RoadTaxesTransactionDetails WHERE IsDownloadedToPDMS = '0'";
                }
                else
                {
                    // The window bounds are bound as yyyy-MM-dd strings, so SQL Server has to
                    // convert them when comparing against CreationTime.
                    query_ = "SELECT * FROM dbo.RoadTaxesTransactionDetails WHERE CreationTime >= @Yesterday AND CreationTime < @Tomorrow AND IsDownloadedToPDMS = '0'";
                    parameters = new DynamicParameters();
                    parameters.Add("@Yesterday", yesterday);
                    parameters.Add("@Tomorrow", tomorrow);
                }


                // parameters stays null in backlog mode because that query has no placeholders.
                var recordsLists_ = await _dapper.GetAllAsync<RoadTaxesTransactionDetails>(query_, parameters, commandType: CommandType.Text, connectionString: _appSettings.DefaultConnection).ConfigureAwait(false);
                var response_01 = new List<RoadTaxesTransactionsDetailDto>(recordsLists_.Count);
                if (recordsLists_.Any())
                {

                    // No more than 100 transaction detail rows are mapped, whatever the size of
                    // the road-tax record list. Amount is converted to double.
                    response_01.AddRange(recordsLists_.Take(100).Select(record => new RoadTaxesTransactionsDetailDto()
                    {
                        ProductCode = record.ProductCode,
                        ProductName = record.ProductName,
                        Amount = (double)record.Amount,
                        TransactionRefNo = record.TransactionRefNo,
                        ProductPaymentRefNumber = record.ProductPaymentRefNumber,
                        CreationTime = record.CreationTime,
                    }));

                }

                roadTaxesReport = new PDMSRoadTaxesReport()
                {
                    TotalCount = recordTotalCount,
                    roadTaxesDetails = response_,
                    roadTaxesTransactionDetails = response_01
                };

                response.Succeeded = true;
                response.Message = "Record found";
                response.Data = roadTaxesReport;

                return response;
                
            }

            // Rows existed but none passed the window filter. This path still sets Succeeded =
            // true and "Record found", with both detail lists null.
            roadTaxesReport = new PDMSRoadTaxesReport()
            {
                TotalCount = recordTotalCount,
                roadTaxesDetails = null,
                roadTaxesTransactionDetails = null
            };

            response.Succeeded = true;
            response.Message = "Record found";
            response.Data = roadTaxesReport;

            return response;

        }
        //Get payments for CMBS
        public async Task<Response<List<GetPaymentAutomaticForCMBSDto>>> GetPaymentDetailsAutoForCMBS(GetPaymentsAutomaticQuery request, CancellationToken cancellationToken)
        {
            Response<List<GetPaymentAutomaticForCMBSDto>> response = new();
            try
            {
                // The procedure name comes from StoredProcedureExtension and is run with
                // CommandType.StoredProcedure.
                var procedure = StoredProcedureExtension.GetAutoCollectionReportDetails_SP();
                var parameters = new DynamicParameters();
                // Trim is called straight on MerchantCode and PlatformCode, so a null value throws
                // here and ends in the general catch below.
                parameters.Add("@MerchantCode", request.MerchantCode.Trim());
                parameters.Add("@PlatformCode", request.PlatformCode.Trim());

                var records = await _dapper.GetAllAsync<GetPaymentAutomaticForCMBSDto>(procedure, parameters, commandType: CommandType.StoredProcedure, connectionString: _appSettings.DefaultConnection).ConfigureAwait(false);
                
                // With no rows, only Message is set. Succeeded keeps the value the new Response
                // started with, and Data is not assigned.
                if(records.Count == 0)
                {
                    response.Message = "No records found";
                    return response;
                }

                response.Succeeded = true;
                response.Data = records;
            }
            catch (DbUpdateConcurrencyException ex)
            {
                response.Message = "An error occurred, please contact the administrator or try again.";

                // The trace text built by Output is logged at Critical level for concurrency
                // failures. Every other exception is logged at Error with the exception object.
                var traceResult = ex.Output();
                _logger.LogCritical(traceResult, $"Concurrency Exception occurred while processing {{@methodName}}", nameof(GetPaymentDetailsAutoForCMBS));

            }
            catch (Exception ex)
            {
                response.Message = "An error occurred, please contact the administrator or try again.";

                _logger.LogError(ex, $"Exception occurred while processing {{@methodName}}", nameof(GetPaymentDetailsAutoForCMBS));

            }

            return response;
        }
        //Road Taxes Details by date PDMS
        public async Task<Response<PDMSRoadTaxesDetailsReport>> GetAllRoadTaxesDetailsForPdmsAsync(DownloadAllRoadTaxesDetailsPdmsQuery request, CancellationToken cancellationToken)
        {
            // Counts every transaction detail row, downloaded or not, and that count becomes
            // TotalCount.
            var totalRecordsQuery = $"SELECT COUNT(*) FROM dbo.RoadTaxesTransactionDetails";


            var testDateToday = DateTime.Today;
            // Uses the same window arithmetic as the road-tax method: if today is day 10, the
            // bounds are day 8 and day 11.
            testDateToday = testDateToday.AddDays(-1);
            testDateToday = testDateToday.AddTicks(-1);

            var yesterday = testDateToday.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);

            var testDateTomm = DateTime.Today;
            testDateTomm = testDateTomm.AddDays(1);
            testDateTomm = testDateTomm.AddTicks(1);

            var tomorrow = testDateTomm.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);

            // TOP 500 has no ORDER BY, so the SQL alone decides which 500 undownloaded rows come
            // back. Both modes below only work on that set.
            var query = "SELECT TOP 500* FROM dbo.RoadTaxesTransactionDetails WHERE IsDownloadedToPDMS = '0'";
            var response = new Response<PDMSRoadTaxesDetailsReport>();
            PDMSRoadTaxesDetailsReport roadTaxesReport = new();

            long? recordTotalCount = 0;
            int recordCount = await _dapper.QuerySingleAsync<int>(totalRecordsQuery, null, commandType: CommandType.Text, connectionString: _appSettings.DefaultConnection).ConfigureAwait(false);

            var recordsLists = await _dapper.GetAllAsync<RoadTaxesTransactionDetails>(query, null, commandType: CommandType.Text, connectionString: _appSettings.DefaultConnection).ConfigureAwait(false);
            // No undownloaded row at all gives Succeeded = false with TotalCount 0.
            if (!recordsLists.Any())
            {
                roadTaxesReport = new PDMSRoadTaxesDetailsReport()
                {
                    TotalCount = recordTotalCount,
                    roadTaxesTransactionDetails = null
                };

                response.Succeeded = false;
                response.Message = "Record not found";
                response.Data = roadTaxesReport;

                return response;
            }

            recordTotalCount = recordCount;
            var records = new List<RoadTaxesTransactionDetails>();
            if (request.IncludeBackLog)
            {
                // Backlog mode sorts the fetched rows newest CreationTime first. Take(500) can cut
                // nothing more, since the query already returned at most 500 rows.
                records = recordsLists.Distinct().OrderByDescending(x => x.CreationTime).Take(500).ToList();
            }
            else
            {
                // Window mode filters by CreationTime within the up to 500 fetched rows and adds
                // no further cap.
                records = recordsLists.Where(x => x.CreationTime >= Convert.ToDateTime(yesterday) && x.CreationTime < Convert.ToDateTime(tomorrow) && !x.IsDownloadedToPDMS).Distinct().OrderByDescending(x => x.CreationTime).ToList();
            }


            var response_ = new List<RoadTaxesTransactionsDetailDto>(recordsLists.Count);
            if (records.Any())
            {
                response_.AddRange(records.Select(record => new RoadTaxesTransactionsDetailDto()
                {
                    ProductCode = record.ProductCode,
                    ProductName = record.ProductName,
                    Amount = (double)record.Amount,
                    TransactionRefNo = record.TransactionRefNo,
                    ProductPaymentRefNumber = record.ProductPaymentRefNumber,
                    CreationTime = record.CreationTime,
                }));



                roadTaxesReport = new PDMSRoadTaxesDetailsReport()
                {
                    TotalCount = recordTotalCount,
                    roadTaxesTransactionDetails = response_
                };

                response.Succeeded = true;
                response.Message = "Record found";
                response.Data = roadTaxesReport;

                return response;

            }

            // Reached when the window filter removed every row. It still reports success, with a
            // null detail list.
            roadTaxesReport = new PDMSRoadTaxesDetailsReport()
            {
                TotalCount = recordTotalCount,
                roadTaxesTransactionDetails = null
            };

            response.Succeeded = true;
            response.Message = "Record found";
            response.Data = roadTaxesReport;

            return response;

        }
        //Update PushedToPayersLedgerStatus
        public async Task<MessageClass> UpdatePushedToPayersLedgerStatus(PushedToPayersLedgerStatusCommand request, CancellationToken cancellationToken)
        {

            MessageClass messageClass = new();
            try
            {
                // All rows with the reference are loaded, but only one of them is updated below.
                var collectionRecord = await _context.CollectionReports
                            .Where(x => x.PaymentRefNumber == request.PaymentRefNumber)
                            .ToListAsync().ConfigureAwait(false);

                if (!collectionRecord.Any())
                {
                    messageClass.StatusId = -1;
                    messageClass.StatusMessage = "Payment Reference No Not Found.";

                    return messageClass;
                }

                // The list is known to be non-empty here, so FirstOrDefault returns a record. Any
                // other rows with the same reference keep their current flag.
                var updateRecord = collectionRecord.FirstOrDefault();
                updateRecord.IsPushedToPayersLedger = true;

                // A positive return from SaveChangeAsync counts as success. Zero is reported as a
                // failed update, not as an exception.
                if ((await _context.SaveChangeAsync()) > 0)
                {
                    messageClass.StatusId = 1;
                    messageClass.StatusMessage = "Record updated successfully in collection database.";
                }
                else
                {
                    messageClass.StatusId = -1;
                    messageClass.StatusMessage = "Unable to update record in collections table successfully";
                }
            }
            catch (Exception ex)
            {
                // The text built by Output becomes StatusMessage, so the caller sees the exception
                // details rather than a generic message.
                var message = ex.Output();
                messageClass.StatusId = -1;
                messageClass.StatusMessage = message;

                return messageClass;
            }

            return messageClass;
        }
    }
}
