/*
 * Validates merchants and collection providers and lists collection agencies and revenues for this
 * partial IEntityManager implementation. Merchant checks and lookups go through the EF Core
 * `_context` and only match rows with `IsActive` set. Provider lookups return a mapped DTO, and a
 * failed provider check is recorded as a `PostedTransactionError` row. Agency lists come either
 * from raw SQL through `_dapper` on `DefaultConnection` or from `_context`. Every list method
 * wraps its result in a `Response`, and an empty result gives `Succeeded = false` with an empty
 * list rather than null. The lookup helpers catch database exceptions and turn them into false or
 * null, so callers cannot tell "not found" from "query failed".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Application;
using Application.Interfaces;
using Application.Dtos;
using Application.Enums;
using Application.Models;
using Application.Models.AutoRegPaymentNotification;
using Application.PaymentNotificationResponses;
using Application.Queries;
using Domain.Entities;
using AutoMapper;
using Dapper;
using Infrastructure.Persistence.Contexts;
using Newtonsoft.Json;
using Microsoft.Extensions.DependencyInjection;
using Hangfire;
using Infrastructure.Shared.DapperHelper;
using Infrastructure.Shared.Helpers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Checks the merchant twice: first with `IsMerchantValidAsync`, then again inside
        /// `SwitchMerchant`, which also loads the row. `Status` becomes true only when
        /// `SwitchMerchant` returns a merchant. On success `StatusMessage` and `StatusCode` are
        /// left unset.
        /// </summary>
        private async Task<ResponseStatusEntity> ValidateAndActivateMerchant(string merchantCode)
        {
            var response = new ResponseStatusEntity();

            //check if merchant exist
            var merchantExist = await IsMerchantValidAsync(merchantCode);
            if (!merchantExist)
            {
                var errorDetails = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.COL_MERCHANTINVALID);
                // The log entry is written before the response is built; if logging fails, the
                // failure is swallowed inside InsertMerchantValidationErrors. Status stays false on
                // this path.
                await InsertMerchantValidationErrors(merchantCode, errorDetails.StatusDescription); //Save error
                response.StatusMessage = errorDetails.StatusDescription;
                response.StatusCode = errorDetails.StatusCode;

                return response;

            }
            // `SwitchMerchant` returns null when its own check fails or when `SingleAsync` throws.
            // For example, two active rows with the same code make `SingleAsync` throw, so
            // `Status` ends up false even though the check above passed.
            var responseObject = await SwitchMerchant(merchantCode);
            response.Status = responseObject !=null;
            return response;
        }


        /// <summary>
        /// Records a failed provider check as a `PostedTransactionError`, storing the provider code
        /// in its `MerchantCode` column. The returned `Status` tells whether the log row was saved,
        /// not whether the provider is valid. A null `msg` concatenates as empty, so the message
        /// then starts with " :: ".
        /// </summary>
        public async Task<ResponseStatusEntity> InsertProviderValidationErrors(string colProviderCode, string msg = null)
        {
            var response = new ResponseStatusEntity();

            try
            {
                // `PostDetails` is false and `PostedDate` uses local time (`DateTime.Now`), not
                // UTC.
                PostedTransactionError json = new PostedTransactionError()
                {
                    ExceptionMessage = msg + " :: Collection Provider validation failed",
                    PostDetails = false,
                    PostedDate = DateTime.Now,
                    MerchantCode = colProviderCode,
                };
                // The response is prefilled before saving so it carries a failure status code if
                // the save is interrupted. The catch block still overwrites all three fields, and
                // the success path below replaces them.
                var errorReturn = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.COL_ERRORLOGFAILED);
                response.ErrorCodeEnum = ErrorCodeEnum.COL_PROVIDERVALIDERROR;
                response.StatusMessage = msg + " :: Collection Provide validation failed";
                response.StatusCode = errorReturn.StatusCode;
                // `SaveChangesAsync` on the shared `_context` also writes any other pending
                // tracked changes. A failure in any of them lands in the catch block as a logging
                // failure.
                _context.PostedTransactionErrors.Add(json);
                await _context.SaveChangesAsync();

                // Reached only after the save succeeds. This is the only path that sets `Status`
                // to true.
                errorReturn = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.COL_ERRORLOG);
                response.Status = true;
                response.ErrorCodeEnum = ErrorCodeEnum.COL_ERRORLOG;
                response.StatusMessage = errorReturn.StatusDescription;
                response.StatusCode = errorReturn.StatusCode;
            }
            catch (Exception)
            {
                // `Status` keeps its default false here, and the exception itself is discarded
                // without being logged.
                var errorReturn = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.COL_ERRORLOGFAILED);
                response.ErrorCodeEnum = ErrorCodeEnum.COL_ERRORLOGFAILED;
                response.StatusMessage = errorReturn.StatusDescription;
                response.StatusCode = errorReturn.StatusCode;
            }

            return response;
        }
        /// <summary>
        /// A provider counts as valid when any `CollectionProviders` row has the code; no active
        /// flag is checked. The response from `InsertProviderValidationErrors` is ignored, so a
        /// failed log write does not change the result returned here.
        /// </summary>
        private async Task<ResponseStatusEntity> ValidateAndActivateProvider(string colProviderCode)
        {
            var response = new ResponseStatusEntity();

            var merchantExist = await IsProviderValidAsync(colProviderCode);
            // `IsProviderValidAsync` also returns null when the query throws, so a database error
            // is reported as an invalid provider.
            if (merchantExist == null)
            {
                var errorDetails = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.COL_COLLECTIONPROVINVALID);

                await InsertProviderValidationErrors(colProviderCode, errorDetails.StatusDescription);//Save error
                response.StatusMessage = errorDetails.StatusDescription;
                response.StatusCode = errorDetails.StatusCode;
                return response;
            }

            response.Status = true;
            return response;
        }

        /// <summary>
        /// Returns the single active merchant with this code, or null. Every exception is caught
        /// and logged as critical, including the `ArgumentException` thrown just below, so callers
        /// never see an exception. Null covers unknown or inactive codes, duplicate active rows and
        /// database errors. A valid code costs two round trips: `AnyAsync`, then `SingleAsync`.
        /// </summary>
        public async Task<Merchant?> SwitchMerchant(string merchantCode)
        {
            try
            {
                if (!await IsMerchantValidAsync(merchantCode))
                {
                    // The throw only routes control to the catch block, so this case is logged
                    // with the merchant code and returns null.
                    throw new ArgumentException("Unknown merchant code " + merchantCode);
                }

                var merchant = await _context.Merchant.SingleAsync(x => x.MerchantCode == merchantCode && x.IsActive);

                return merchant;
            }
            catch (Exception e)
            {
                _logger.LogCritical("Error occurred while switching merchant with code {merchantCode}. {error}", merchantCode, e.Output());
                return null;
            }
        }

        /// <summary>
        /// Returns true if at least one active merchant row has the code. A database error is
        /// logged and reported as false, the same as an unknown code.
        /// </summary>
        public async Task<bool> IsMerchantValidAsync(string merchantCode)
        {
            try
            {
                var result = await _context.Merchant.AnyAsync(x => x.MerchantCode == merchantCode && x.IsActive);
                return result;
            }
            catch (Exception e)
            {
                _logger.LogCritical("Error occurred while validating merchant with code {merchantCode}. {error}", merchantCode, e.Output());
                return false;
            }
        }

        /// <summary>
        /// Returns the mapped provider or null, and callers treat null as not found. If several
        /// rows share the code, `FirstOrDefaultAsync` takes whichever one the database returns
        /// first, since no ordering is given. No `IsActive` filter is applied.
        /// </summary>
        public async Task<CollectionProviderDto?> IsProviderValidAsync(string colProviderCode)
        {
            try
            {

                var result = _mapper.Map<CollectionProviderDto>(await _context.CollectionProviders.FirstOrDefaultAsync(x => x.ColProviderCode == colProviderCode));
                return result;
            }
            catch (Exception e)
            {
                _logger.LogCritical("Error occurred while validating collection provider with code {colProviderCode}. {error}", colProviderCode, e.Output());
                return null;
            }
        }
        /// <summary>
        /// Unlike the other helpers, this throws `ArgumentException` to its caller for an unknown
        /// provider, and also when the lookup failed on a database error, because that surfaces as
        /// null too. Otherwise it returns the provider's `RestrictionRequired` flag.
        /// </summary>
        public async Task<bool> IsProviderRestrictionRequiredAsync(string colProviderCode)
        {
            var collectionProvider = await IsProviderValidAsync(colProviderCode);
            if (collectionProvider == null)
            {
                throw new ArgumentException("Unknown collection provider code " + colProviderCode);
            }
            if (collectionProvider != null && collectionProvider.RestrictionRequired)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Picks the source by `BillPurpose`. The value "true" in any letter case (so "TRUE" as
        /// well) runs a cross-merchant SQL query. Anything else, including null, loads the
        /// merchant's non-internal agencies through EF. Both branches are sorted by `AgencyName`
        /// before returning. The message always names `request.MerchantCode`, even though the SQL
        /// branch does not filter on it.
        /// </summary>
        public async Task<Response<List<CollectionAgencyDto>>> GetAllAgenciesForPaymentCode(GetAllAgenciesForPaymentCodeQuery request, CancellationToken cancellationToken)
        {
            var responseObject = new Response<List<CollectionAgencyDto>>();
            List<CollectionAgencyDto> results;
            // `string.Equals` handles a null `BillPurpose` by returning false, which leads to the
            // merchant query.
            if (string.Equals(request.BillPurpose, "true", StringComparison.OrdinalIgnoreCase))
            {
                // Lists agencies that own at least one active, external revenue usable for payment
                // codes without bill validation. `DISTINCT` collapses an agency with several such
                // revenues into one row. `cancellationToken` is not passed to this call.
                results = await _dapper.GetAllAsync<CollectionAgencyDto>(@"
            SELECT DISTINCT 
                b.AgencyId, 
                b.AgencyCode, 
                b.AgencyName 
            FROM [Collection].[CollectionRevenue] a
            INNER JOIN [Collection].[CollectionAgency] b 
                ON a.AgencyId = b.AgencyId
            WHERE 
                a.IsForPaymentCode = 1
                AND a.BillValidationRequired = 0
                AND a.IsActive = 1
                AND a.IsInternal = 0", null, CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);

            }
            else
            {
                // The EF branch filters only on merchant and `IsInternal`; it does not check any
                // active flag on the agency.
                var records = await _context.CollectionAgencys
                   .Where(x => x.MerchantCode == request.MerchantCode && x.IsInternal == false)
                   .ToListAsync(cancellationToken).ConfigureAwait(false);

                results = _mapper.Map<List<CollectionAgencyDto>>(records);
            }


            // If no results, return a failed response
            if (results == null || !results.Any())
            {
                return new Response<List<CollectionAgencyDto>>
                {
                    Succeeded = false,
                    Message = "Record not found for Merchant Code : " + request.MerchantCode,
                    Data = new List<CollectionAgencyDto>() // Return an empty list
                };
            }

            // Sorting here applies to both branches, so the EF results also come back ordered by
            // `AgencyName`.
            return new Response<List<CollectionAgencyDto>>
            {
                Succeeded = true,
                Message = "Transaction Successful for Merchant Code : " + request.MerchantCode,
                Data = results.OrderBy(x => x.AgencyName).ToList()
            };
        }

        /// <summary>
        /// Similar to `GetAllAgenciesForPaymentCode`, but the bill-purpose comparison is
        /// case-sensitive: `value.ToLowerInvariant().Trim()` is just "true", so "True" takes the
        /// merchant branch. The SQL branch also lacks the `IsForPaymentCode` condition. Only the
        /// SQL branch sorts by `AgencyName`; the EF branch returns rows in database order.
        /// </summary>
        public async Task<Response<List<CollectionAgencyDto>>> GetAllAgencyByMerchantCode(GetAllAgencyByMerchantCodeQuery request, CancellationToken cancellationToken)
        {
            var emptyData = new List<CollectionAgencyDto>();
            var responseObject = new Response<List<CollectionAgencyDto>>();
            var dto = new List<CollectionAgencyDto>();
            string value = "true";
            List<CollectionRevenue> collectionRevenues = new ();
            List<CollectionAgency> collectionAgencies = new ();

            if (!String.IsNullOrEmpty(request.BillPurpose) && request.BillPurpose == (value.ToLowerInvariant().Trim()))
            {
                // Returns every active, external agency owning a revenue without bill validation,
                // across all merchants. `MerchantCode` appears only in the response message.
                var sql = "SELECT DISTINCT b.AgencyId, b.AgencyCode, b.AgencyName "
                                   + "FROM [Collection].[CollectionRevenue] a "
                                   + "INNER JOIN [Collection].[CollectionAgency] b on a.AgencyId = b.AgencyId "
                                   + "WHERE a.BillValidationRequired = '0' AND a.IsActive = '1' and a.isInternal = '0'";

                dto = await _dapper.GetAllAsync<CollectionAgencyDto>((sql ?? ""), null, CommandType.Text, _appSettings.DefaultConnection).ConfigureAwait(false);

                if (! dto.Any())
                {
                    responseObject.Succeeded = false;
                    responseObject.Message = "Record not found for Merchant Code : " + request.MerchantCode;
                    responseObject.Data = emptyData;
                    return responseObject;
                }

                responseObject.Succeeded = true;
                responseObject.Message = "Transaction Successful for Merchant Code : " + request.MerchantCode;
                responseObject.Data = dto.Distinct().OrderBy(x => x.AgencyName).ToList();

                return responseObject;
            }
            else
            {
                // Filters by merchant and `IsInternal` only. The mapped list is returned without
                // sorting.
                collectionAgencies = await _context.CollectionAgencys.Where(x => x.MerchantCode == request.MerchantCode && x.IsInternal == false)
              .ToListAsync(cancellationToken).ConfigureAwait(false);

                if ( !collectionAgencies.Any())
                {
                    responseObject.Succeeded = false;
                    responseObject.Message = "Record not found for Merchant Code : " + request.MerchantCode;
                    responseObject.Data = emptyData;
                    return responseObject;
                }

                dto = _mapper.Map<List<CollectionAgencyDto>>(collectionAgencies);

                responseObject.Succeeded = true;
                responseObject.Message = "Transaction Successful for Merchant Code : " + request.MerchantCode;
                responseObject.Data = dto;

                return responseObject;
            }

        }

        /// <summary>
        /// `request.Mode` selects the revenue filter: 1 = no bill validation and either payer
        /// validation required or validation optional; 2 = bill validation without payer
        /// validation; 3 = optional validation without payer validation; any other value lists all
        /// active external agencies straight from `CollectionAgency` with no revenue join. For
        /// example, under Mode 1 a revenue with bill validation off and `ValidationIsOptional` on
        /// qualifies even when payer validation is off. `MerchantCode` only appears in the message.
        /// </summary>
        public async Task<Response<List<CollectionAgencyDto>>> GetAllAgencyForPaymentAsync(GetAllAgencyForPaymentQuery request,
            CancellationToken cancellationToken)
        {
            var emptyData = new List<CollectionAgencyDto>();
            var responseObject = new Response<List<CollectionAgencyDto>>();
            var dto = new List<CollectionAgencyDto>();

            string baseSQL;
            var parameters = new DynamicParameters();

            switch (request.Mode)
            {
                case 1:
                    baseSQL = "SELECT DISTINCT b.AgencyId, b.AgencyCode, b.AgencyName " +
                              "FROM [Collection].[CollectionRevenue] a " +
                              "INNER JOIN [Collection].[CollectionAgency] b on a.AgencyId = b.AgencyId " +
                              "WHERE a.BillValidationRequired = @BillValidationRequired " +
                              "  AND (a.PayerValidationRequired = @PayerValidationRequired OR a.ValidationIsOptional = @ValidationIsOptional) " +
                              "  AND a.IsActive = @IsActive " +
                              "  and a.isInternal = @IsInternal";

                    // Flags are passed as the strings "0"/"1" and compared against the columns by
                    // SQL Server. Each case adds exactly the parameters its own SQL names.
                    parameters.Add("@BillValidationRequired", "0");
                    parameters.Add("@PayerValidationRequired", "1");
                    parameters.Add("@ValidationIsOptional", "1");
                    parameters.Add("@IsActive", "1");
                    parameters.Add("@IsInternal", "0");
                    break;

                case 2: // Agencies with bill validation option. List as only agencies with bill option
                    baseSQL = "SELECT DISTINCT b.AgencyId, b.AgencyCode, b.AgencyName " +
                              "FROM [Collection].[CollectionRevenue] a " +
                              "INNER JOIN [Collection].[CollectionAgency] b on a.AgencyId = b.AgencyId " +
                              "WHERE a.BillValidationRequired = @BillValidationRequired " +
                              "  AND a.PayerValidationRequired = @PayerValidationRequired " +
                              "  AND a.IsActive = @IsActive " +
                              "  and a.isInternal = @IsInternal";

                    parameters.Add("@BillValidationRequired", "1");
                    parameters.Add("@PayerValidationRequired", "0");
                    parameters.Add("@IsActive", "1");
                    parameters.Add("@IsInternal", "0");
                    break;

                // Mode 3 does not constrain `BillValidationRequired`, so a revenue with optional
                // validation and bill validation on can still qualify here.
                case 3:
                    baseSQL = "SELECT DISTINCT b.AgencyId, b.AgencyCode, b.AgencyName " +
                              "FROM [Collection].[CollectionRevenue] a " +
                              "INNER JOIN [Collection].[CollectionAgency] b on a.AgencyId = b.AgencyId " +
                              "WHERE a.ValidationIsOptional = @ValidationIsOptional " +
                              "  AND a.PayerValidationRequired = @PayerValidationRequired " +
                              "  AND a.IsActive = @IsActive " +
                              "  AND a.isInternal = @IsInternal";

                    parameters.Add("@ValidationIsOptional", "1");
                    parameters.Add("@PayerValidationRequired", "0");
                    parameters.Add("@IsActive", "1");
                    parameters.Add("@IsInternal", "0");
                    break;

                // Covers Mode 0, negative values and any number above 3.
                default:
                    baseSQL = "SELECT DISTINCT AgencyId, AgencyCode, AgencyName " +
                              "FROM [Collection].[CollectionAgency] " +
                              "WHERE IsActive = @IsActive " +
                              "  AND isInternal = @IsInternal";

                    parameters.Add("@IsActive", "1");
                    parameters.Add("@IsInternal", "0");
                    break;
            }


            dto = await _dapper.GetAllAsync<CollectionAgencyDto>(baseSQL, parameters, CommandType.Text,
                _appSettings.DefaultConnection).ConfigureAwait(false);

            // A zero count returns `Succeeded = false` with an empty list, the same shape as the
            // other list methods.
            if (dto.Count == 0)
            {
                responseObject.Succeeded = false;
                responseObject.Message = "Record not found for Merchant Code : " + request.MerchantCode;
                responseObject.Data = emptyData;
                return responseObject;
            }

            responseObject.Succeeded = true;
            responseObject.Message = "Transaction Successful for Merchant Code : " + request.MerchantCode;
            responseObject.Data = dto.Distinct().OrderBy(x => x.AgencyName).ToList();
            return responseObject;
        }

        /// <summary>
        /// Lists the active, external revenues of one agency. When `InvoicePurpose` is true, it
        /// also keeps only revenues with bill validation off or payer validation on. For example, a
        /// revenue with bill validation on and payer validation off is returned normally but
        /// dropped in invoice mode. Neither branch sorts the result.
        /// </summary>
        public async Task<Response<List<CollectionRevenueDto>>> GetAllRevenueByAgencyId(GetAllRevenueByAgencyIdQuery request,
            CancellationToken cancellationToken)
        {
            var emptyData = new List<CollectionRevenueDto>();
            var responseObject = new Response<List<CollectionRevenueDto>>();

            // Both branches build the response the same way; only the query filter differs.
            if (request.InvoicePurpose)
            {
                var records = await _context.CollectionRevenues
                   .Where(x => x.AgencyId == request.AgencyId && x.IsActive == true && x.IsInternal == false &&
                   (x.BillValidationRequired == false || x.PayerValidationRequired == true))
                   .ToListAsync(cancellationToken).ConfigureAwait(false);

                // An agency with no matching revenues, or an `AgencyId` that does not exist, gives
                // `Succeeded = false` and an empty list.
                if (!records.Any())
                {
                    responseObject.Succeeded = false;
                    responseObject.Message = $"Record not found for Agency Id : {request.AgencyId}";
                    responseObject.Data = emptyData;
                    return responseObject;
                }
                var _dto = _mapper.Map<List<CollectionRevenueDto>>(records);

                responseObject.Succeeded = true;
                responseObject.Message = $"Transaction Successful for Agency Id : {request.AgencyId}";
                responseObject.Data = _dto;

                return responseObject;
            }
            else
            {
                var records = await _context.CollectionRevenues
                  .Where(x => x.AgencyId == request.AgencyId && x.IsActive == true && x.IsInternal == false)
                  .ToListAsync(cancellationToken).ConfigureAwait(false);

                if (!records.Any())
                {
                    responseObject.Succeeded = false;
                    responseObject.Message = $"Record not found for Agency Id : {request.AgencyId}";
                    responseObject.Data = emptyData;
                    return responseObject;
                }
                var _dto = _mapper.Map<List<CollectionRevenueDto>>(records);

                responseObject.Succeeded = true;
                responseObject.Message = $"Transaction Successful for Agency Id : {request.AgencyId}";
                responseObject.Data = _dto;

                return responseObject;

            }

        }

    }
}
