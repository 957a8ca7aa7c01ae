/*
 * Read-only lookups over collection revenues, agencies and vehicle ownership rows, each wrapped in
 * a Response that carries Succeeded, Message and Data. Each method queries the `_context` database
 * context, keeps rows by activity, internal flag, agency, revenue code or date, and returns them
 * directly or mapped to DTOs through `_mapper`. Some methods first read an exception table of
 * revenue codes or agency codes and use it to add or remove rows. When no row matches, most
 * methods return Succeeded false with an empty list rather than a null Data.
 * GetAllRevenuePaymentsDetails is the exception: it reports success even when its list is empty.
 */
using Application;
using Application.Dtos;
using Application.Enums;
using Application.Interfaces;
using Application.Queries;
using AutoMapper;
using Domain.Entities;
using Infrastructure.Persistence.Contexts;
using Microsoft.EntityFrameworkCore;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        #region Views for Collections

        /// <summary>
        /// Picks one of two filters by request.InvoicePurpose. Both keep only the agency's active,
        /// non-internal revenues with IsForPaymentCode set. The invoice filter also needs
        /// BillValidationRequired false or PayerValidationRequired true. So a revenue with bill
        /// validation required and payer validation not required is left out for invoices but
        /// returned otherwise.
        /// </summary>
        public async Task<Response<List<CollectionRevenueDto>>> GetAllRevenueByAgencyForPaymentCode(GetAllRevenueByAgencyForPaymentCodeQuery request, CancellationToken cancellationToken)
        {
            // Shared empty list used as Data on failure, so callers always get a list, never null.
            List<CollectionRevenueDto> emptyData = new();
            Response<List<CollectionRevenueDto>> returnValue = new();

            if (request.InvoicePurpose)
            {
                var collectionResultForPaymentCode = await _context.CollectionRevenues.Where(x => x.AgencyId == request.AgencyId  && x.IsActive == true  && x.IsInternal == false && x.IsForPaymentCode == true &&  (x.BillValidationRequired == false  ||  x.PayerValidationRequired == true)).ToListAsync(cancellationToken).ConfigureAwait(false);

                if (!collectionResultForPaymentCode.Any())
                {
                    returnValue.Succeeded = false;
                    returnValue.Message = $"Record not found for Agency Id : {request.AgencyId}";
                    returnValue.Data = emptyData;

                    return returnValue;
                }

                var responseForPaymentCode = _mapper.Map<List<CollectionRevenueDto>>(collectionResultForPaymentCode);

                returnValue.Succeeded = true;
                returnValue.Message = $"Transaction Successful for Agency Id : {request.AgencyId}";
                returnValue.Data = responseForPaymentCode;

                return returnValue;
            }

            // Non-invoice path: same filter without the validation condition, so its result is
            // always a superset of the invoice result for the same agency.
            var collectionResultOthers = await _context.CollectionRevenues.Where(x => x.AgencyId == request.AgencyId && x.IsActive == true && x.IsInternal == false && x.IsForPaymentCode == true).ToListAsync(cancellationToken).ConfigureAwait(false);

            if (!collectionResultOthers.Any())
            {
                returnValue.Succeeded = false;
                returnValue.Message = $"Record not found for Agency Id : {request.AgencyId}";
                returnValue.Data = emptyData;

                return returnValue;
            }

            var responseOthers = _mapper.Map<List<CollectionRevenueDto>>(collectionResultOthers);

            returnValue.Succeeded = true;
            returnValue.Message = $"Transaction Successful for Agency Id : {request.AgencyId}";
            returnValue.Data = responseOthers;

            return returnValue;

        }

        /// <summary>
        /// Reads the revenue codes of active payment-online exceptions, then filters the agency's
        /// active, non-internal revenues by request.Mode. Some modes remove the exception codes and
        /// one mode keeps only them. The result is mapped to CollectionRevenueDto.
        /// </summary>
        public async Task<Response<List<CollectionRevenueDto>>> GetAllRevenueByAgencyIdForPaymentsAsync(GetAllRevenueByAgencyIdForPaymentsQuery request, CancellationToken cancellationToken)
        {
            List<CollectionRevenueDto> emptyData = new();
            Response<List<CollectionRevenueDto>> returnValue = new();

            // The codes are pulled into memory as strings, so the later Contains calls inside the
            // CollectionRevenues queries compare RevenueCode against this fixed list.
            var collectionResultPayeOrWHT = await _context.PaymentOnlineRevenueExceptions.Where(x => x.IsActive == true).Select(y => y.RevenueCode).ToListAsync(cancellationToken).ConfigureAwait(false);

            List<string> PayeWhtBackDutyRevenueList = collectionResultPayeOrWHT;

            // With no active exception codes, only mode 4 fails early. Every other mode carries
            // on, and the Contains checks then exclude nothing.
            if (!PayeWhtBackDutyRevenueList.Any() && request.Mode == 4)
            {
                returnValue.Succeeded = false;

                returnValue.Message = $"Revenue is yet to be set up for the is mode {4}. Record not found for Agency Id : {request.AgencyId}";

                returnValue.Data = emptyData;

                return returnValue;

            }

            List<CollectionRevenue>? collectionRevenueResult;

            // The cases compare against the int values of the Mode enum. A mode matching none of
            // them falls to the default branch, which applies no validation or exception-code
            // filtering. In that branch, revenues in the exception list are returned as well.
            switch (request.Mode)
            {
                case (int)Mode.PayerVal:
                    // Payer-validation mode: bill validation must be off, and either payer
                    // validation is required or validation is optional. Exception codes are
                    // excluded.
                    collectionRevenueResult = await _context.CollectionRevenues.Where(x => x.AgencyId == request.AgencyId && x.IsActive == true && x.IsInternal == false && x.BillValidationRequired == false && (x.PayerValidationRequired == true || x.ValidationIsOptional == true) && !PayeWhtBackDutyRevenueList.Contains(x.RevenueCode)).ToListAsync(cancellationToken).ConfigureAwait(false);
                    break;
                case (int)Mode.BillVal:
                    // Bill-validation mode: only BillValidationRequired is checked. Payer and
                    // optional flags may take any value, and exception codes are excluded.
                    collectionRevenueResult = await _context.CollectionRevenues.Where(x => x.AgencyId == request.AgencyId && x.IsActive == true && x.IsInternal == false && x.BillValidationRequired == true && !PayeWhtBackDutyRevenueList.Contains(x.RevenueCode)).ToListAsync(cancellationToken).ConfigureAwait(false);
                    break;
                case (int)Mode.Optional:
                    // Optional mode: ValidationIsOptional true and PayerValidationRequired false.
                    // BillValidationRequired is not tested here, and exception codes are excluded.
                    collectionRevenueResult = await _context.CollectionRevenues.Where(x => x.AgencyId == request.AgencyId && x.IsActive == true && x.IsInternal == false && x.ValidationIsOptional == true && x.PayerValidationRequired == false && !PayeWhtBackDutyRevenueList.Contains(x.RevenueCode)).ToListAsync(cancellationToken).ConfigureAwait(false);
                    break;
                case (int)Mode.PayeWhtBackDuty:
                    // Exception mode: keeps only revenues whose code is in the exception list.
                    // They must also have payer validation required and bill validation off.
                    collectionRevenueResult = await _context.CollectionRevenues.Where(x => x.AgencyId == request.AgencyId && x.IsActive == true && x.IsInternal == false && x.BillValidationRequired == false && x.PayerValidationRequired == true && PayeWhtBackDutyRevenueList.Contains(x.RevenueCode)).ToListAsync(cancellationToken).ConfigureAwait(false);
                    break;
                default:
                    collectionRevenueResult = await _context.CollectionRevenues.Where(x => x.AgencyId == request.AgencyId && x.IsActive == true && x.IsInternal == false).ToListAsync(cancellationToken).ConfigureAwait(false);
                    break;
            }

            // Reached by every mode, including the default one, when the chosen filter matched
            // nothing.
            if (!collectionRevenueResult.Any())
            {
                returnValue.Succeeded = false;

                returnValue.Message = $"Record not found for Agency Id : {request.AgencyId}";

                returnValue.Data = emptyData;

                return returnValue;
            }

            var response = _mapper.Map<List<CollectionRevenueDto>>(collectionRevenueResult);

            returnValue.Succeeded = true;

            returnValue.Message = $"Transaction Successful for Agency Id : {request.AgencyId}";

            returnValue.Data = response;

            return returnValue;
        }

        /// <summary>
        /// Matches by revenue code across all agencies, so a code held by several agencies yields
        /// one row per agency.
        /// </summary>
        public async Task<Response<List<CollectionRevenuePaymentsDto>>> GetAllRevenuePaymentsByRevenueCode(GetAllRevenuePaymentsByRevenueCodeQuery request, CancellationToken cancellationToken)
        {
            List<CollectionRevenuePaymentsDto> emptyData = new();
            Response<List<CollectionRevenuePaymentsDto>> returnValue = new();

            var result = await _context.CollectionRevenues.Where(x => x.RevenueCode == request.RevenueCode && x.IsActive == true && x.IsInternal == false).ToListAsync(cancellationToken).ConfigureAwait(false);

            if (!result.Any())
            {
                returnValue.Succeeded = false;
                returnValue.Message = "Record not found for Revenue Code : " + request.RevenueCode;
                returnValue.Data = emptyData;

                return returnValue;
            }

            var response = _mapper.Map<List<CollectionRevenuePaymentsDto>>(result);

            returnValue.Succeeded = true;
            returnValue.Message = "Transaction Successful for Revenue Code : " + request.RevenueCode;
            returnValue.Data = response;

            return returnValue;
        }

        /// <summary>
        /// Loads all active non-internal revenues and all non-internal agencies into memory and
        /// joins them there on AgencyId. It drops agencies listed for the caller's secret key and
        /// orders the result by AgencyName. request.Purpose and request.RevenueCode choose among
        /// three branches. No branch reports failure, so an empty result still comes back with
        /// Succeeded true.
        /// </summary>
        public async Task<Response<List<CollectionRevenueAgenciesDto>>> GetAllRevenuePaymentsDetails(GetAllRevenuePaymentsDetailsQuery request, CancellationToken cancellationToken)
        {
            List<CollectionRevenueAgenciesDto> emptyData = new();
            Response<List<CollectionRevenueAgenciesDto>> returnValue = new();
            // Lowercasing and trimming this constant leaves it as "true", but request.Purpose is
            // compared as given. So "True" or " true" does not match and falls to the last branch.
            const string purposeDenotion = "true";

            var revenueResult = await _context.CollectionRevenues.Where(x => x.IsActive == true && x.IsInternal == false).ToListAsync(cancellationToken).ConfigureAwait(false);

            // Agencies are filtered only on IsInternal, not on IsActive, so revenues of inactive
            // agencies can still be joined.
            var agencyResult = await _context.CollectionAgencys.Where(x => x.IsInternal == false).ToListAsync(cancellationToken).ConfigureAwait(false);

            // Agency codes in this list are removed from every branch's output for the payment
            // provider whose SecretKey matches the request.
            var paymentProviderAgencyExceptionResult = await _context.PaymentProviderAgencyExceptions.Where(x => x.SecretKey == request.SecretKey && x.IsActive == true).Select(y => y.AgencyCode).ToListAsync(cancellationToken).ConfigureAwait(false);

            List<string> paymentProviderAgencyExceptionList = paymentProviderAgencyExceptionResult!;

            // First branch: Purpose equals "true" and a revenue code is given, so only that code's
            // revenue-agency pairs are returned.
            if (!String.IsNullOrEmpty(request.Purpose) && request.Purpose == purposeDenotion.ToLowerInvariant().Trim() && !String.IsNullOrEmpty(request.RevenueCode))
            {
                // The inner join drops revenues whose AgencyId has no non-internal agency.
                // MaximumAmountAllowed is filled from the entity's MinimunAmount field.
                var subResult = (from o in revenueResult
                                 join t in agencyResult on o.AgencyId equals t.AgencyId
                                 select new { o, t })
                     .Where(a => a.o.RevenueCode == request.RevenueCode)
                     .Select(a => new CollectionRevenueAgenciesDto
                     {
                         AgencyCode = a.t.AgencyCode,
                         AgencyName = a.t.AgencyName,
                         RevenueCode = a.o.RevenueCode,
                         RevenueName = a.o.RevenueName,
                         MaximumAmountAllowed = a.o.MinimunAmount,
                         BillValidationRequired = a.o.BillValidationRequired,
                         PayerValidationRequired = a.o.PayerValidationRequired
                     });

                // Filtering is skipped for an empty list. Applying it would give the same rows.
                if (paymentProviderAgencyExceptionList.Any())
                {
                    subResult = subResult.Where(t => !paymentProviderAgencyExceptionList.Contains(t.AgencyCode));
                }

                // Copies the same seven fields again and sorts by AgencyName. Since OrderBy is
                // stable, rows with equal names keep their join order.
                var result = (subResult.Select(g => new CollectionRevenueAgenciesDto
                {
                    AgencyCode = g.AgencyCode,
                    AgencyName = g.AgencyName,
                    RevenueCode = g.RevenueCode,
                    RevenueName = g.RevenueName,
                    MaximumAmountAllowed = g.MaximumAmountAllowed,
                    BillValidationRequired = g.BillValidationRequired,
                    PayerValidationRequired = g.PayerValidationRequired
                })).AsEnumerable().OrderBy(x => x.AgencyName).ToList();

                returnValue.Succeeded = true;
                returnValue.Message = "Transaction Successful for Revenue Code : " + request.RevenueCode;
                returnValue.Data = result.ToList();

                return returnValue;
            }

            else if (!String.IsNullOrEmpty(request.Purpose) && request.Purpose == purposeDenotion.ToLowerInvariant().Trim())
            {
                // Second branch: Purpose is "true" but no revenue code is given, so every external
                // revenue with its agency is returned. The message then shows an empty revenue
                // code.
                var subResult = (from o in revenueResult
                                 join t in agencyResult on o.AgencyId equals t.AgencyId
                                 select new CollectionRevenueAgenciesDto
                                 {
                                     AgencyCode = t.AgencyCode,
                                     AgencyName = t.AgencyName,
                                     RevenueCode = o.RevenueCode,
                                     RevenueName = o.RevenueName,
                                     MaximumAmountAllowed = o.MinimunAmount,
                                     BillValidationRequired = o.BillValidationRequired,
                                     PayerValidationRequired = o.PayerValidationRequired
                                 });

                if (paymentProviderAgencyExceptionList.Any())
                {
                    subResult = subResult.Where(t => !paymentProviderAgencyExceptionList.Contains(t.AgencyCode));
                }

                var result = (subResult.Select(g => new CollectionRevenueAgenciesDto
                {
                    AgencyCode = g.AgencyCode,
                    AgencyName = g.AgencyName,
                    RevenueCode = g.RevenueCode,
                    RevenueName = g.RevenueName,
                    MaximumAmountAllowed = g.MaximumAmountAllowed,
                    BillValidationRequired = g.BillValidationRequired,
                    PayerValidationRequired = g.PayerValidationRequired
                })).AsEnumerable().OrderBy(x => x.AgencyName).ToList();

                // Sorting the already sorted list by the same key leaves the order unchanged.
                var agenciesResultNew = result.OrderBy(x => x.AgencyName);

                returnValue.Succeeded = true;
                returnValue.Message = "Transaction Successful for Revenue Code : " + request.RevenueCode;
                returnValue.Data = agenciesResultNew.ToList();

                return returnValue;
            }


            else
            {
                // Last branch: Purpose is empty or not exactly "true". Rows are joined the same
                // way as in the other branches.
                var subResult = (from o in revenueResult
                                 join t in agencyResult on o.AgencyId equals t.AgencyId
                                 select new CollectionRevenueAgenciesDto
                                 {
                                     AgencyCode = t.AgencyCode,
                                     AgencyName = t.AgencyName,
                                     RevenueCode = o.RevenueCode,
                                     RevenueName = o.RevenueName,
                                     MaximumAmountAllowed = o.MinimunAmount,                                     
                                     BillValidationRequired = o.BillValidationRequired,
                                     PayerValidationRequired = o.PayerValidationRequired
                                 });

                if (paymentProviderAgencyExceptionList.Any())
                {
                    subResult = subResult.Where(t => !paymentProviderAgencyExceptionList.Contains(t.AgencyCode));
                }

                // Only agency and revenue codes and names are copied here. MaximumAmountAllowed
                // and both validation flags keep their default values in this branch's output.
                var result = (subResult.Select(g => new CollectionRevenueAgenciesDto
                {
                    AgencyCode = g.AgencyCode,
                    AgencyName = g.AgencyName,
                    RevenueCode = g.RevenueCode,
                    RevenueName = g.RevenueName
                })).AsEnumerable().OrderBy(x => x.AgencyName).ToList();

                returnValue.Succeeded = true;
                returnValue.Message = "Transaction Successful for Revenue Code : " + request.RevenueCode;
                returnValue.Data = result;

                return returnValue;
            }
        }

        #endregion

        #region Generic Views
        /// <summary>
        /// Returns FRSCVehicleOwnership entities whose ReceivedOn falls within the requested date
        /// range, oldest first, without mapping them to a DTO.
        /// </summary>
        public async Task<Response<List<FRSCVehicleOwnership>>> ViewAllFRSCVehicleOwnershipDetails(ViewAllFRSCVehicleOwnershipQuery request, CancellationToken cancellationToken)
        {
            List<FRSCVehicleOwnership> emptyData = new();
            Response<List<FRSCVehicleOwnership>> returnValue = new();

            // The upper bound is pushed forward one day and one tick. For a start of day D at
            // midnight and an end of day E at midnight, rows are kept with ReceivedOn from D up
            // to, but not including, E+1 at 00:00:00.0000001. The dates round-trip through
            // ToString and Convert.ToDateTime, so they are parsed with the current culture.
            var yesterday = Convert.ToDateTime(request.StartDate.ToString());
            var tomorrow = Convert.ToDateTime(request.EndDate.ToString()).AddDays(1).AddTicks(1);
            // Both bounds and the ordering go into the database query, so only rows in the range
            // are loaded.
            var result = await _context.FRSCVehicleOwnership.Where(x => x.ReceivedOn >= yesterday && x.ReceivedOn < tomorrow).OrderBy(x => x.ReceivedOn).ToListAsync(cancellationToken).ConfigureAwait(false);

            // An empty range, for example a start date after the end date, also ends here with
            // "Record not found."
            if (result.Count == 0)
            {
                returnValue.Succeeded = false;
                returnValue.Message = "Record not found.";
                returnValue.Data = emptyData;

                return returnValue;
            }

            returnValue.Succeeded = true;
            returnValue.Message = "Transaction Successful.";
            returnValue.Data = result;

            return returnValue;

        }

        #endregion
    }
}
