/*
 * Reads collection payments and vehicle-ownership records for three downstream consumers (a payers
 * ledger, PDMS downloads and an external partner) and wraps each result in a Response carrying
 * Succeeded, Message and Data. The ledger method queries through the EF Core context. The PDMS and
 * partner methods send raw SQL through the Dapper helper on the DefaultConnection string, fetching
 * up to 500 rows and then narrowing, reordering and mapping them in memory. Every query except the
 * vehicle-ownership ones is scoped by the configured MerchantCode. None of these methods change
 * IsPushedToPayersLedger or IsDownloadedToPDMS or add TransactionsPulledDetails rows, so the same
 * records come back on every call until those flags or rows change.
 */
using Application;
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Dapper;
using Domain.Entities;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Returns up to the 100 newest pending ledger rows, copied field by field into
        /// CollectionReportDto. When nothing is pending, the result has Succeeded false and Data
        /// left at its default rather than an empty list.
        /// </summary>
        public async Task<Response<List<CollectionReportDto>>> GetAllPaymentsPendingPayersLedgerPushAsync(GetAllPaymentsPendingPayersLedgerPushQuery request, CancellationToken cancellationToken)
        {
            var customResponse = new Response<List<CollectionReportDto>>();

            // Only rows still flagged as not pushed and carrying a PayerUtin are read, the newest
            // 100 per call, so repeated calls work through the backlog in batches.
            var collectionReports = await _context.CollectionReports
            .Where(x => x.MerchantCode == _appSettings.MerchantCode && x.IsPushedToPayersLedger == false && (x.PayerUtin != string.Empty && x.PayerUtin != null))
            .Distinct()
            .OrderByDescending(x => x.CreatedDate)
            .Take(100)
            .ToListAsync(cancellationToken: cancellationToken).ConfigureAwait(false);

            // The capacity matches the fetched count because the filter below keeps every row the
            // query returned.
            var entity = new List<CollectionReportDto>(collectionReports.Count);
            if (collectionReports.Any())
            {
                // Rows with a null or empty PayerUtin were already left out by the query.
                entity.AddRange(collectionReports.Where(x => !string.IsNullOrEmpty(x.PayerUtin) || !string.IsNullOrWhiteSpace(x.PayerUtin)).Select(collectionReportDto => new CollectionReportDto()
                {
                    AgencyCode = collectionReportDto.AgencyCode,
                    AgencyName = collectionReportDto.AgencyName,
                    RevenueCode = collectionReportDto.RevenueCode,
                    RevenueName = collectionReportDto.RevenueName,
                    Amount = collectionReportDto.Amount,
                    BankName = collectionReportDto.BankName,
                    ChannelCode = collectionReportDto.ChannelCode,
                    ReceiptNo = collectionReportDto.ReceiptNo,
                    PayerAddress = collectionReportDto.PayerAddress,
                    PaymentDate = collectionReportDto.PaymentDate,
                    PaymentRefNumber = collectionReportDto.PaymentRefNumber,
                    PayerUtin = collectionReportDto.PayerUtin,
                    PayerName = collectionReportDto.PayerName,
                    BranchName = collectionReportDto.BranchName,
                    PostedBy = collectionReportDto.PostedBy
                }));
            }

            // Success is judged on the fetched rows, so Data is assigned only on this path.
            if (collectionReports.Any())
            {
                customResponse.Succeeded = true;
                customResponse.Message = "Record found";
                customResponse.Data = entity;

                return customResponse;
            }

            customResponse.Succeeded = false;
            customResponse.Message = "Record not found";

            return customResponse;
        }
        /// <summary>
        /// Builds the PDMS download batch. It counts the merchant's non-reversed payments, fetches
        /// up to 500 that are neither reversed nor downloaded, and then returns either all of them
        /// (IncludeBackLog) or only those paid in a short window around today, newest CreatedDate
        /// first.
        /// </summary>
        public async Task<Response<PDMSCollectionReportDto>> GetAllPaymentsForPdmsAsync(GetAllPaymentsForPdmsQuery request, CancellationToken cancellationToken)
        {
            // Taking one tick off midnight of yesterday lands on the day before, so on day D this
            // string is the date of D-2. The tick added to tomorrow is dropped by the date-only
            // format, giving the date of D+1.
            var yesterday = DateTime.Today.AddDays(-1).AddTicks(-1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            var tomorrow = DateTime.Today.AddDays(1).AddTicks(1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

            // Both '{"0"}' and '{0}' interpolate to the literal '0', so the SQL compares both
            // flags with '0' and only MerchantCode travels as a parameter. The PaymentDate
            // ordering decides which 500 rows are fetched; the in-memory step below reorders them
            // by CreatedDate.
            var query = $"SELECT TOP 500* FROM Collection.CollectionReport WHERE MerchantCode = @MerchantCode AND IsReversed = '{"0"}' AND IsDownloadedToPDMS = '{0}' ORDER BY PaymentDate DESC";
            // The count does not filter on IsDownloadedToPDMS. TotalCount therefore reports every
            // non-reversed payment of the merchant, not the size of the pending batch.
            var queryCount = $"SELECT COUNT(*) FROM Collection.CollectionReport WHERE MerchantCode = @MerchantCode AND IsReversed = '{"0"}'";
            var parameters = new DynamicParameters();
            parameters.Add("MerchantCode", _appSettings.MerchantCode);

            var customResponse = new Response<PDMSCollectionReportDto>();
            var collectionReportDto = new PDMSCollectionReportDto();
            long? paymentTotalCount = 0;

            // Both statements share one parameter set that holds only MerchantCode.
            var collectionReportsCount = await _dapper.QuerySingleAsync<int>(queryCount ?? "", parameters, commandType: CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);
            var collectionReports = await _dapper.GetAllAsync<CollectionReport>(query ?? "", parameters, commandType: CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);
            // When nothing is pending, TotalCount stays 0 even if the count above was positive,
            // because the count is copied only after this check.
            if (!collectionReports.Any())
            {
                collectionReportDto = new PDMSCollectionReportDto()
                {
                    TotalCount = paymentTotalCount,
                    collectionReportDetails = null
                };

                customResponse.Succeeded = false;
                customResponse.Message = "Record not found";
                customResponse.Data = collectionReportDto;

                return customResponse;
            }
            paymentTotalCount = collectionReportsCount;

            List<CollectionReport> collectionReportDetails = new List<CollectionReport>();

            // The backlog path skips the date window, so a pending payment of any age can be
            // returned. It is still limited to the 500 rows the SQL picked.
            if (request.IncludeBackLog)
            {
                collectionReportDetails = collectionReports.Distinct().OrderByDescending(x => x.CreatedDate).Take(500).ToList();
            }
            else
            {
                // For example, on day D the bounds parse back to midnight of D-2 and midnight of
                // D+1, so payments dated D-2, D-1 or D qualify. The merchant and download checks
                // repeat what the SQL already applied.
                collectionReportDetails = collectionReports.Distinct().Where(x => x.MerchantCode == _appSettings.MerchantCode && x.PaymentDate >= Convert.ToDateTime(yesterday) && x.PaymentDate < Convert.ToDateTime(tomorrow) && x.IsDownloadedToPDMS == false).OrderByDescending(x => x.CreatedDate).Take(500).ToList();
            }

            // This is sized from the fetched rows, which is an upper bound for the filtered list.
            var resuleCollectionReportDetails = new List<CollectionReportDetails>(collectionReports.Count);
            if (collectionReportDetails.Any())
            {
                resuleCollectionReportDetails.AddRange(collectionReportDetails.Select(collectionReportDto => new CollectionReportDetails()
                {
                    PayerName = collectionReportDto.PayerName,
                    PayerUtin = collectionReportDto.PayerUtin,
                    PaymentRefNumber = collectionReportDto.PaymentRefNumber,
                    AgencyCode = collectionReportDto.AgencyCode,
                    AgencyName = collectionReportDto.AgencyName,
                    RevenueCode = collectionReportDto.RevenueCode,
                    RevenueName = collectionReportDto.RevenueName,
                    Amount = collectionReportDto.Amount,
                    BankName = collectionReportDto.BankName,
                    ChannelOfPayment = collectionReportDto.ChannelCode,
                    IcmaReceipt = collectionReportDto.ReceiptNo,
                    PayerAddress = collectionReportDto.PayerAddress,
                    PaymentDate = collectionReportDto.PaymentDate,
                    BranchName = collectionReportDto.BranchName,
                    PostedBy = collectionReportDto.PostedBy,
                    CreatedDate= collectionReportDto.CreatedDate
                }));

                // TotalCount here is the merchant-wide figure from the count query, not the number
                // of details returned.
                collectionReportDto = new PDMSCollectionReportDto()
                {
                    TotalCount = paymentTotalCount,
                    collectionReportDetails = resuleCollectionReportDetails,
                };

                customResponse.Succeeded = true;
                customResponse.Message = "Record found";
                customResponse.Data = collectionReportDto;

                return customResponse;
            }

            // Reached when rows were pending but none fell in the window. This path still reports
            // success with the real TotalCount and null details, unlike the empty-fetch case
            // above.
            collectionReportDto = new PDMSCollectionReportDto()
            {
                TotalCount = paymentTotalCount,
                collectionReportDetails = null
            };

            customResponse.Succeeded = true;
            customResponse.Message = "Record found";
            customResponse.Data = collectionReportDto;

            return customResponse;
        }

        /// <summary>
        /// Has the same shape as the PDMS payment method, but reads vehicle-ownership records.
        /// There is no merchant filter and no SQL parameters, and both the window and the in-memory
        /// ordering use ReceivedOn.
        /// </summary>
        public async Task<Response<FRSCVehicleOwnershipDto>> GetAllFRSCVehicleOwnershipForPdmsAsync(GetAllFRSCVehicleOwnershipForPdmsQuery request, CancellationToken cancellationToken)
        {
            // Without any tick adjustment these are plain yesterday and tomorrow dates. On day D
            // the window runs from midnight of D-1 up to, but not including, midnight of D+1,
            // which covers yesterday and today.
            var yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            var tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");

            // The SQL keeps the 500 newest by ServiceDate, while the in-memory step orders by
            // ReceivedOn. The count covers the whole table, downloaded or not.
            var query = "SELECT TOP 500 * FROM Collection.FRSCVehicleOwnership WHERE IsDownloadedToPDMS = 0 ORDER BY ServiceDate DESC";
            var queryCount = $"SELECT COUNT(*) FROM Collection.FRSCVehicleOwnership";

            var customResponse = new Response<FRSCVehicleOwnershipDto>();
            var frscVehicleOwnershipDto = new FRSCVehicleOwnershipDto();
            long? paymentTotalCount = 0;

            // Null is passed as the parameter set because neither statement has placeholders.
            var collectionReportsCount = await _dapper.QuerySingleAsync<int>(queryCount, null, commandType: CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);
            var frscVehicleOwnerships = await _dapper.GetAllAsync<FRSCVehicleOwnership>(query, null, commandType: CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);
            // With no undownloaded rows the result is a failure with TotalCount 0, whatever the
            // table count was.
            if (!frscVehicleOwnerships.Any())
            {
                frscVehicleOwnershipDto = new FRSCVehicleOwnershipDto()
                {
                    TotalCount = paymentTotalCount,
                    FRSCVehicleOwnershipPulledDetails = null
                };

                customResponse.Succeeded = false;
                customResponse.Message = "Record not found";
                customResponse.Data = frscVehicleOwnershipDto;

                return customResponse;
            }
            paymentTotalCount = collectionReportsCount;

            List<FRSCVehicleOwnership> frscVehicleOwnerships1;

            if (request.IncludeBackLog)
            {
                // The backlog path ignores the ReceivedOn window and returns every fetched row,
                // reordered by ReceivedOn.
                frscVehicleOwnerships1 = frscVehicleOwnerships.Distinct().OrderByDescending(x => x.ReceivedOn).Take(500).ToList();
            }
            else
            {
                frscVehicleOwnerships1 = frscVehicleOwnerships.Distinct().Where(x => x.ReceivedOn >= Convert.ToDateTime(yesterday) && x.ReceivedOn < Convert.ToDateTime(tomorrow) && x.IsDownloadedToPDMS == false).OrderByDescending(x => x.ReceivedOn).Take(500).ToList();
            }

            // The copied IsDownloadedToPDMS value is false for every row, since the SQL only
            // returned undownloaded ones.
            var frscVehicleOwnershipPulled = frscVehicleOwnerships1.Select(collectionReport => new FRSCVehicleOwnershipPulled()
            {
                CustomerName = collectionReport.CustomerName,
                CustomerPhoneNumber = collectionReport.CustomerPhoneNumber,
                Amount = collectionReport.Amount,
                Reference = collectionReport.Reference,
                ServiceName = collectionReport.ServiceName,
                PlateNumber = collectionReport.PlateNumber,
                VehicleMake = collectionReport.VehicleMake,
                VehicleModel = collectionReport.VehicleModel,
                VehicleCategory = collectionReport.VehicleCategory,
                VehicleType = collectionReport.VehicleType,
                ServiceDate = collectionReport.ServiceDate,
                CustomerAddress = collectionReport.CustomerAddress,
                Center = collectionReport.Center,
                ReceivedOn = collectionReport.ReceivedOn,
                IsDownloadedToPDMS = collectionReport.IsDownloadedToPDMS,
            }).ToList();

            // Unlike the payment method, an empty filtered list reaches the caller as an empty
            // list with success, not as null details.
            frscVehicleOwnershipDto = new FRSCVehicleOwnershipDto()
            {
                TotalCount = paymentTotalCount,
                FRSCVehicleOwnershipPulledDetails = frscVehicleOwnershipPulled,
            };

            customResponse.Succeeded = true;
            customResponse.Message = "Record found";
            customResponse.Data = frscVehicleOwnershipDto;

            return customResponse;
        }

        /// <summary>
        /// Returns up to 500 non-reversed merchant payments whose CreatedDate lies between
        /// StartDate and EndDate, both bounds included, newest PaymentDate first. The merchant-wide
        /// count is returned alongside them.
        /// </summary>
        public async Task<Response<PaymentsPulledDto>> GetPaymentsForExternalPartyAsync(GetPaymentsForExternalPartyQuery request, CancellationToken cancellationToken)
        {
            // Both bounds go to SQL as invariant strings with millisecond precision. For example,
            // a time of 08:05 becomes 08:05:00.000, so the inclusive end bound keeps any
            // sub-second part the request carried.
            var startDate = Convert.ToDateTime(request.StartDate).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            var endDate = Convert.ToDateTime(request.EndDate).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

            // The count has no date filter, so it is the merchant's full non-reversed total, not
            // the number of payments in range.
            var queryCount = $"SELECT COUNT(*) FROM Collection.CollectionReport WHERE MerchantCode = @MerchantCode AND IsReversed = '{"0"}'";
            var query = $"SELECT TOP 500 PayerName, PayerUtin, PaymentRefNumber, AgencyCode, AgencyName, RevenueCode, RevenueName, Amount, BankName, BranchName, ReceiptNo, PayerAddress, PaymentDate, CreatedDate, PostedBy, ChannelCode FROM Collection.CollectionReport WHERE CreatedDate >= @StartDate AND CreatedDate <= @EndDate AND MerchantCode = @MerchantCode AND IsReversed = '{"0"}'";
            var parameters = new DynamicParameters();
            parameters.Add("MerchantCode", _appSettings.MerchantCode);
            parameters.Add("StartDate", startDate);
            parameters.Add("EndDate", endDate);

            var customResponse = new Response<PaymentsPulledDto>();
            var collectionReportDto = new PaymentsPulledDto();
            long? paymentTotalCount = 0;

            // The count runs first with the same parameter set. The extra StartDate and EndDate
            // values are not referenced by its SQL.
            var collectionReportsCount = await _dapper.QuerySingleAsync<int>(queryCount ?? "", parameters, commandType: CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);

            var collectionReports = await _dapper.GetAllAsync<CollectionReport>(query ?? "", parameters, commandType: CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);
            // This branch also requires the merchant to have some rows. When the count is 0 as
            // well, control falls through to the final not-found return, which gives the same
            // result.
            if (!collectionReports.Any() && collectionReportsCount > 0)
            {
                collectionReportDto = new PaymentsPulledDto()
                {
                    TotalAvailableRecord = paymentTotalCount,
                    CollectionReportDetails = null
                };

                customResponse.Succeeded = false;
                customResponse.Message = "Record not found";
                customResponse.Data = collectionReportDto;

                return customResponse;
            }

            // The SQL has no ORDER BY, so the database chooses which 500 rows come back. This line
            // only sorts that set by PaymentDate.
            var collectionReportDetails = collectionReports.Distinct().OrderByDescending(x => x.PaymentDate).Take(500).ToList();

            var entity = new List<CollectionReportPulled>(collectionReportDetails.Count);
            if (collectionReportDetails.Any())
            {
                // CreatedDate is passed on as NotificationDate, and it is the same column the date
                // range filtered on.
                entity.AddRange(collectionReportDetails.Select(collectionReportDto => new CollectionReportPulled()
                {
                    PayerName = collectionReportDto.PayerName,
                    PayerUtin = collectionReportDto.PayerUtin,
                    PayerAddress = collectionReportDto.PayerAddress,
                    PaymentRefNumber = collectionReportDto.PaymentRefNumber,
                    PaymentDate = collectionReportDto.PaymentDate,
                    NotificationDate = collectionReportDto.CreatedDate,
                    AgencyCode = collectionReportDto.AgencyCode,
                    AgencyName = collectionReportDto.AgencyName,
                    RevenueCode = collectionReportDto.RevenueCode,
                    RevenueName = collectionReportDto.RevenueName,
                    Amount = collectionReportDto.Amount,
                    BankName = collectionReportDto.BankName,
                    BranchName = collectionReportDto.BranchName,
                    ChannelOfPayment = collectionReportDto.ChannelCode,
                    PostedBy = collectionReportDto.PostedBy,
                }));

                // TotalAvailableRecord is the merchant-wide count and TotalPulledRecord is the
                // number of rows returned, at most 500.
                collectionReportDto = new PaymentsPulledDto()
                {
                    TotalAvailableRecord = collectionReportsCount,
                    TotalPulledRecord = entity.Count,
                    CollectionReportDetails = entity
                };

                customResponse.Succeeded = true;
                customResponse.Message = "Record found";
                customResponse.Data = collectionReportDto;

                return customResponse;
            }

            // Reached only when the fetch returned no rows, and TotalAvailableRecord is then 0.
            collectionReportDto = new PaymentsPulledDto()
            {
                TotalAvailableRecord = paymentTotalCount,
                CollectionReportDetails = null
            };

            customResponse.Succeeded = false;
            customResponse.Message = "Record not found";
            customResponse.Data = collectionReportDto;

            return customResponse;
        }

        /// <summary>
        /// Returns this merchant's payments in a date window that the given partner has not
        /// received yet. A payment counts as received when its PaymentRefNumber appears among that
        /// PartnerCode's TransactionsPulledDetails rows in the same window.
        /// </summary>
        public async Task<Response<PaymentsPulledDto>> GetUnpulledPaymentsForExternalPartyAsync(GetPaymentsForExternalPartyQuery request, CancellationToken cancellationToken)
        {
            // With StartDate on day S and EndDate on day E, the bounds are midnight of S-1 and
            // midnight of E+1, because the added tick is lost to the date-only format. So the
            // window reaches one day before StartDate and includes all of EndDate.
            var yesterday = Convert.ToDateTime(request.StartDate).AddDays(-1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            var tomorrow = Convert.ToDateTime(request.EndDate).AddDays(1).AddTicks(1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

            // Only PaymentDate bounds the window. At most 500 rows are fetched, with no ORDER BY,
            // before the exclusion below, so unpulled payments outside that 500 wait for a later
            // call once earlier ones are recorded.
            var query = $"SELECT TOP 500 PayerName, PayerUtin, PaymentRefNumber, AgencyCode, AgencyName, RevenueCode, RevenueName, Amount, BankName, BranchName, ReceiptNo, PayerAddress, PaymentDate, PostedBy, ChannelCode FROM Collection.CollectionReport WHERE PaymentDate >= @Yesterday AND PaymentDate < @Tomorrow AND MerchantCode = @MerchantCode AND IsReversed = '{"0"}'";
            var parameters = new DynamicParameters();
            parameters.Add("Yesterday", yesterday);
            parameters.Add("Tomorrow", tomorrow);
            parameters.Add("MerchantCode", _appSettings.MerchantCode);

            var customResponse = new Response<PaymentsPulledDto>();
            var collectionReportDto = new PaymentsPulledDto();
            long? paymentTotalCount = 0;

            // These are read before the payments and use the same parsed bounds, so only
            // references in the same window are excluded. The result is a plain list, searched
            // once for each fetched payment.
            var transactionsPulledDetails = await _context.TransactionsPulledDetails
                .Where(x => x.PartnerCode == request.PartnerCode && x.PaymentDate >= Convert.ToDateTime(yesterday) && x.PaymentDate < Convert.ToDateTime(tomorrow))
                .Distinct()
                .OrderByDescending(x => x.PaymentDate)
                .Select(y => y.PaymentRefNumber)
                .ToListAsync()
                .ConfigureAwait(false);
            var collectionReports = await _dapper.GetAllAsync<CollectionReport>(query ?? "", parameters, commandType: CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);
            // With no payments in the window, the result is a failure with a zero total.
            if (!collectionReports.Any())
            {
                collectionReportDto = new PaymentsPulledDto()
                {
                    TotalAvailableRecord = paymentTotalCount,
                    CollectionReportDetails = null
                };

                customResponse.Succeeded = false;
                customResponse.Message = "Record not found";
                customResponse.Data = collectionReportDto;

                return customResponse;
            }

            // Already-sent references are removed first, then the newest 100 of the rest are
            // taken, so the result holds 0 to 100 rows.
            var collectionReportDetails = collectionReports.Distinct().Where(t => !transactionsPulledDetails.Contains(t.PaymentRefNumber))
                .OrderByDescending(x => x.PaymentDate).Take(100).ToList();

            // Sized to the filtered list, which holds at most 100 rows.
            var entity = new List<CollectionReportPulled>(collectionReportDetails.ToList().Count);
            if (collectionReportDetails.Any())
            {
                entity.AddRange(collectionReportDetails.Select(collectionReportDto => new CollectionReportPulled()
                {
                    PayerName = collectionReportDto.PayerName,
                    PayerUtin = collectionReportDto.PayerUtin,
                    PaymentRefNumber = collectionReportDto.PaymentRefNumber,
                    AgencyCode = collectionReportDto.AgencyCode,
                    AgencyName = collectionReportDto.AgencyName,
                    RevenueCode = collectionReportDto.RevenueCode,
                    RevenueName = collectionReportDto.RevenueName,
                    Amount = collectionReportDto.Amount,
                    BankName = collectionReportDto.BankName,
                    ChannelOfPayment = collectionReportDto.ChannelCode,
                    PayerAddress = collectionReportDto.PayerAddress,
                    PaymentDate = collectionReportDto.PaymentDate,
                    BranchName = collectionReportDto.BranchName,
                    PostedBy = collectionReportDto.PostedBy,
                }));

                // Here TotalAvailableRecord is the number of payments fetched in the window (at
                // most 500). That is a different measure from the merchant-wide count in
                // GetPaymentsForExternalPartyAsync.
                collectionReportDto = new PaymentsPulledDto()
                {
                    TotalAvailableRecord = collectionReports.Count,
                    TotalPulledRecord = entity.Count,
                    CollectionReportDetails = entity
                };

                customResponse.Succeeded = true;
                customResponse.Message = "Record found";
                customResponse.Data = collectionReportDto;

                return customResponse;
            }

            // Reached when every fetched payment was already pulled by this partner. The result is
            // success with null details, TotalAvailableRecord 0 and TotalPulledRecord left unset.
            collectionReportDto = new PaymentsPulledDto()
            {
                TotalAvailableRecord = paymentTotalCount,
                CollectionReportDetails = null
            };

            customResponse.Succeeded = true;
            customResponse.Message = "Record found";
            customResponse.Data = collectionReportDto;

            return customResponse;
        }
    }
}
