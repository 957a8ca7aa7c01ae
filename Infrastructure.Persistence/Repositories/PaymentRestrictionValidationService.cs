/*
 * Validates incoming payments against a provider's collection restrictions and turns each outcome
 * into a per-payment status entry. The public ValidatePaymentRestriction builds a list of
 * PaymentRestrictionValidationRequest, either from an explicit CollectionValidationRequest or by
 * mapping collection reports, and passes it to the private ValidatePaymentsRestrictions. That
 * method walks each request through an ordered chain of checks backed by IDatabaseService lookups:
 * provider, amount, duplicate reference, revenue, minimum amount, individual and global monthly
 * limits, payment code and payer id, and the one-time limit. The first failing check sets the
 * message, status code and error enum, and ends the work on that request.
 */
using Application.Dtos;
using Application.Enums;
using Application.Interfaces;
using Application.Models.Collections;
using Application.PaymentNotificationResponses;
using Domain.Entities;
using Infrastructure.Shared.Helpers;
using Microsoft.Extensions.Logging;

namespace Infrastructure.Persistence.Repositories
{
    public class PaymentRestrictionValidationService : IPaymentRestrictionValidationService
    {
        private readonly ILogger<PaymentRestrictionValidationService> _logger;
        /// <summary>
        /// The source of providers, revenues, existing payments and monthly totals used by every
        /// check.
        /// </summary>
        private readonly IDatabaseService _iDatabaseService;

        public PaymentRestrictionValidationService(ILogger<PaymentRestrictionValidationService> logger, IDatabaseService iDatabaseService)
        {
            _logger = logger;
            _iDatabaseService = iDatabaseService;
        }

        /// <summary>
        /// Processes restricted validations for payments
        /// </summary>
        /// <param name="requests"></param>
        /// <param name="colProviderCode"></param>
        /// <returns></returns>
        private async Task<List<PaymentRestrictionValidationResponse<PaymentRestrictionValidationRequest>>> ValidatePaymentsRestrictions(List<PaymentRestrictionValidationRequest> requests, string colProviderCode)
        {
            // Responses are built in the same order as the input requests, one per request. A
            // rejected request adds its response and continues, while the pass path and the
            // exception path share the Add at the end of the loop.
            var responses = new List<PaymentRestrictionValidationResponse<PaymentRestrictionValidationRequest>>();
            foreach (var request in requests)
            {
                // Success starts false, so any path that does not explicitly pass, including an
                // exception, reports failure. Data keeps the original request so callers can read
                // its PaymentRefNumber.
                var response = new PaymentRestrictionValidationResponse<PaymentRestrictionValidationRequest> { Success = false, Data = request };
                try
                {
                    // The provider is looked up once per request inside the try, so a lookup
                    // failure marks only that request as failed through the catch below.
                    var provider = await _iDatabaseService.GetPaymentProvider(colProviderCode);

                    // An unknown provider code fails every request in the batch with
                    // TaxpayerValidationError.
                    if (provider is null)
                    {
                        response.Message = $"Invalid payment provider: {colProviderCode}";
                        response.StatusCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.TaxpayerValidationError).StatusCode;
                        response.ErrorCodeEnum = ErrorCodeEnum.TaxpayerValidationError;
                        _logger.LogError("Message: {Message}. Details: {Details}. Source: {Source}", response.Message, response.Message, nameof(ValidatePaymentsRestrictions));
                        responses.Add(response);
                        continue;
                    }
                    // Zero and negative amounts are rejected before any restriction flag is read,
                    // so this check applies even to providers without restrictions.
                    if (request.Amount is <= 0)
                    {
                        response.Message = $"Invalid amount detected: {request.Amount}. Amount should be greater than zero";
                        response.StatusCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.InvalidDataEntry).StatusCode;
                        response.ErrorCodeEnum = ErrorCodeEnum.InvalidDataEntry;
                        _logger.LogError("Message: {Message}. Details: {Details}. Source: {Source}", response.Message, response.Message, nameof(ValidatePaymentsRestrictions));
                        responses.Add(response);
                        continue;
                    }

                    // 1. Feature toogle for restriction validation is off
                    if (!provider.RestrictionRequired)
                    {
                        // With restrictions switched off for the provider, only the provider and
                        // amount checks above apply.
                        response.Success = true;
                        response.Message = "All validations pass proceed to process payments";
                        response.StatusCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.NoError).StatusCode;
                        response.ErrorCodeEnum = ErrorCodeEnum.NoError;
                        _logger.LogDebug("Message: {Message}. Details: {Details}. Source: {Source}", response.Message, response.Message, nameof(ValidatePaymentsRestrictions));
                        responses.Add(response);
                        continue;
                    }


                    // 2. Revenue is required for validations for provider
                    if (provider.RevenueRestrictionRequired)
                    {
                        // 3. Ensure payment/transaction is unique
                        var paymentExist = await _iDatabaseService.IsPaymentExistAsync(request.PaymentRefNumber);
                        // A reference number that already exists as a payment is rejected, so the
                        // same payment cannot be notified twice.
                        if (paymentExist)
                        {
                            response.Message = $"Payment reference number previously used for notification: {request.PaymentRefNumber}";
                            response.StatusCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.InvalidDataEntry).StatusCode;
                            response.ErrorCodeEnum = ErrorCodeEnum.InvalidDataEntry;
                            _logger.LogError("Message: {Message}. Details: {Details}. Source: {Source}", response.Message, response.Message, nameof(ValidatePaymentsRestrictions));
                            responses.Add(response);
                            continue;
                        }

                        // 4. Revenue is active
                        var revenue = await _iDatabaseService.GetRevenue(request.RevenueCode);
                        // The revenue record supplies MinimunAmount, PayerValidationRequired and
                        // BillValidationRequired, which the later checks depend on.
                        if (revenue is null)
                        {
                            response.Message = $"Invalid revenue code: {request.RevenueCode}";
                            response.StatusCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.InvalidDataEntry).StatusCode;
                            response.ErrorCodeEnum = ErrorCodeEnum.InvalidDataEntry;
                            _logger.LogError("Message: {Message}. Details: {Details}. Source: {Source}", response.Message, response.Message, nameof(ValidatePaymentsRestrictions));
                            responses.Add(response);
                            continue;
                        }
                        // 5. Validate minimum amount
                        if (revenue.MinimunAmount > 0 && request.Amount < revenue.MinimunAmount)
                        {
                            // A MinimunAmount of 0 or less turns this check off. With a minimum of
                            // 500, an amount of 400 fails and 500 passes.
                            response.Message = $"Minimum Amount({revenue.MinimunAmount}) not met for this revenue ({request.RevenueCode}) for this provider ({colProviderCode})";
                            response.StatusCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.MinimumAmountError).StatusCode;
                            response.ErrorCodeEnum = ErrorCodeEnum.MinimumAmountError;
                            _logger.LogError("Message: {Message}. Details: {Details}. Source: {Source}", response.Message, response.Message, nameof(ValidatePaymentsRestrictions));
                            responses.Add(response);
                            continue;
                        }

                        // 6. Validate individual monthly restriction amount
                        if (provider.IndividualRestriction && provider.IndividualMonthlyRestrictionAmount > 0)
                        {
                            // 6.1. Ensure payer id is provided if restriction query by payer id
                            if (string.IsNullOrWhiteSpace(request.PayerId) && revenue.PayerValidationRequired)
                            {
                                // The individual limit is only enforced when the revenue requires
                                // payer validation. If it does not, a missing payer id skips
                                // straight to the global limit check.
                                response.Message = $"Payer ID is required for individual restriction validation for this revenue code {request.RevenueCode}. Kindly provide a valid Payer ID and try again.";
                                response.StatusCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.InvalidDataEntry).StatusCode;
                                response.ErrorCodeEnum = ErrorCodeEnum.InvalidDataEntry;
                                _logger.LogError("Message: {Message}. Details: {Details}. Source: {Source}", response.Message, response.Message, nameof(ValidatePaymentsRestrictions));
                                responses.Add(response);
                                continue;
                            }

                            // 6.2. Restriction validity by payer id
                            if (!string.IsNullOrWhiteSpace(request.PayerId) && revenue.PayerValidationRequired)
                            {
                                // 6.3. Get payer monthly filing for this provider
                                var now = DateTime.Now;
                                // The month window starts on the first day of the current local
                                // month. For example, any time on the 15th of March gives the 1st
                                // of March and the 1st of April as the bounds.
                                var firstDayOfMonth = new DateTime(now.Year, now.Month, 1);
                                // AddMonths rolls December over to January of the next year, so
                                // the upper bound stays correct at year end.
                                var firstDayOfNextMonth = firstDayOfMonth.AddMonths(1);
                                // The total is scoped to both the payer and this provider, so the
                                // same payer's payments through other providers do not count.
                                var payerTotalMonthlyFiling = await _iDatabaseService.GetPayerMonthlyTotal(request.PayerId, colProviderCode, firstDayOfMonth, firstDayOfNextMonth);
                                // The incoming amount is added to the amount already recorded this
                                // month. With a limit of 1000 and 900 recorded, a payment of 100
                                // passes and a payment of 500 fails.
                                if (payerTotalMonthlyFiling + request.Amount > provider.IndividualMonthlyRestrictionAmount)
                                {
                                    // The month in the message is formatted with the server's
                                    // current culture.
                                    response.Message = $"Maximum Individual Amount({provider.IndividualMonthlyRestrictionAmount}) exceeded for this payer id ({request.PayerId}) for this month ({DateTime.Now:MMMM yyyy})";
                                    response.StatusCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.IndividualLimitError).StatusCode;
                                    response.ErrorCodeEnum = ErrorCodeEnum.IndividualLimitError;
                                    _logger.LogError("Message: {Message}. Details: {Details}. Source: {Source}", response.Message, response.Message, nameof(ValidatePaymentsRestrictions));
                                    responses.Add(response);
                                    continue;
                                }
                            }
                        }

                        // 7. Validate off global monthly restriction amount
                        if (provider.GlobalRestrictionAmount > 0)
                        {

                            // 7.1 Get provider transactions for this month
                            var now = DateTime.Now;
                            // This uses the same window as the individual check, but DateTime.Now
                            // is read again, so the two checks could see different months for a
                            // request processed right at a month boundary.
                            var firstDayOfMonth = new DateTime(now.Year, now.Month, 1);
                            var firstDayOfNextMonth = firstDayOfMonth.AddMonths(1);
                            // Despite its name, this variable holds the provider's total for the
                            // whole month, not just today.
                            var todayProviderFilings = await _iDatabaseService.GetProviderMonthlyTotal(colProviderCode, firstDayOfMonth, firstDayOfNextMonth);
                            // This follows the same rule as the individual limit: the current
                            // payment's amount is added to the provider's month total.
                            if (todayProviderFilings + request.Amount > provider.GlobalRestrictionAmount)
                            {
                                // The global limit runs for any payer, including one without a
                                // payer id. It is checked after the individual limit, so a payer
                                // over both limits gets IndividualLimitError.
                                response.Message = $"Maximum Global Amount({provider.GlobalRestrictionAmount}) exceeded for this provider ({colProviderCode}) for the month ({DateTime.Now:MMMM yyyy})";
                                response.StatusCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.GlobalLimitError).StatusCode;
                                response.ErrorCodeEnum = ErrorCodeEnum.GlobalLimitError;
                                responses.Add(response);
                                _logger.LogError("Message: {Message}. Details: {Details}. Source: {Source}", response.Message, response.Message, nameof(ValidatePaymentsRestrictions));
                                continue;
                            }
                        }

                        // 8. Assessment no/PayerId validation for providers
                        if (provider.PayerIdAssessmentValidationRequired)
                        {
                            // 8.1. Ensure payment code is present
                            if (revenue.BillValidationRequired && string.IsNullOrWhiteSpace(request.PaymentCode))
                            {
                                // Payment code and payer id checks run only when the provider flag
                                // is set. The code itself is required only when the revenue
                                // demands bill validation.
                                response.Message = $"Payment Code is required for this transaction. Kindly provide a valid Payment Code and try again.";
                                response.StatusCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.InvalidDataEntry).StatusCode;
                                response.ErrorCodeEnum = ErrorCodeEnum.InvalidDataEntry;
                                _logger.LogError("Message: {Message}. Details: {Details}. Source: {Source}", response.Message, response.Message, nameof(ValidatePaymentsRestrictions));
                                responses.Add(response);
                                continue;
                            }

                            // 8.2. Paycode  / Assessment No validation
                            if (revenue.BillValidationRequired && !string.IsNullOrWhiteSpace(request.PaymentCode))
                            {
                                // A non-null result means the payment code already appears on a
                                // recorded payment, so it is treated as already paid.
                                var findReport = await _iDatabaseService.PaymentContainAssessmentNo(request.PaymentCode);
                                if (findReport is not null)
                                {
                                    response.Message = "Payment Code already been paid for. Kindly provide unpaid Payment Code and try again.";
                                    response.StatusCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.InvalidDataEntry).StatusCode;
                                    response.ErrorCodeEnum = ErrorCodeEnum.InvalidDataEntry;
                                    _logger.LogError("Message: {Message}. Details: {Details}. Source: {Source}", response.Message, response.Message, nameof(ValidatePaymentsRestrictions));
                                    responses.Add(response);
                                    continue;
                                }
                            }

                            // 8.3. Ensure payer id is present
                            if (revenue.PayerValidationRequired && string.IsNullOrWhiteSpace(request.PayerId))
                            {
                                // This check can only be reached when PayerId is blank, so a payer
                                // validation failure under 6.1 has already stopped the request
                                // whenever the individual limit is active. Otherwise this is where
                                // a missing payer id is caught.
                                response.Message = $"Payer ID is required for this transaction. Kindly provide a valid Payer ID and try again.";
                                response.StatusCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.InvalidDataEntry).StatusCode;
                                response.ErrorCodeEnum = ErrorCodeEnum.InvalidDataEntry;
                                _logger.LogError("Message: {Message}. Details: {Details}. Source: {Source}", response.Message, response.Message, nameof(ValidatePaymentsRestrictions));
                                responses.Add(response);
                                continue;
                            }
                        }

                        // 9. validate restrictions on one time transaction limit amount
                        if (provider.OneTimeTransactionLimitAmount > 0 && request.Amount > provider.OneTimeTransactionLimitAmount)
                        {
                            // A limit of 0 or less disables this check. With a limit of 10000, an
                            // amount of 10000 passes and 10001 fails.
                            response.Message = $"Maximum One Time Transaction Limit Amount({provider.OneTimeTransactionLimitAmount}) exceeded for this amount ({request.Amount}) for this provider ({colProviderCode})";
                            response.StatusCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.TransactionLimitError).StatusCode;
                            response.ErrorCodeEnum = ErrorCodeEnum.TransactionLimitError;
                            responses.Add(response);
                            _logger.LogError("Message: {Message}. Details: {Details}. Source: {Source}", response.Message, response.Message, nameof(ValidatePaymentsRestrictions));
                            continue;
                        }


                    }

                    // This is reached when every check passes, and also when restrictions are on
                    // but RevenueRestrictionRequired is false, in which case checks 3 to 9 are
                    // skipped entirely.
                    response.Success = true;
                    response.Message = "All validations pass proceed to process payment";
                    response.StatusCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.NoError).StatusCode;
                    response.ErrorCodeEnum = ErrorCodeEnum.NoError;
                    _logger.LogDebug("Message: {Message}. Details: {Details}. Source: {Source}", response.Message, response.Message, nameof(ValidatePaymentsRestrictions));

                }
                catch (Exception ex)
                {
                    response.Message = "Error during restriction validation processing of payments";
                    // Full failure details go only to the log. The caller sees the generic message
                    // and InvalidDataEntry, with Success still false from the initial value.
                    var failureDetails = ex.Output();
                    _logger.LogCritical("Message: {Message}. Details: {Details}. Source: {Source}", response.Message, failureDetails, nameof(ValidatePaymentsRestrictions));

                    response.StatusCode = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.InvalidDataEntry).StatusCode;
                    response.ErrorCodeEnum = ErrorCodeEnum.InvalidDataEntry;
                }
                // The shared Add for the pass path and the exception path. Rejecting paths have
                // already added their response and continued.
                responses.Add(response);
            }
            return responses;

        }


        /// <summary>
        /// Processes restricted validations for payments
        /// </summary>
        /// <param name="collectionReports"></param>
        /// <param name="colProviderCode"></param>
        /// <param name="paymentRestrictionValidationRequests"></param>
        /// <returns></returns>
        public async Task<List<ResponseStatusEntity<CollectionReport>>> ValidatePaymentRestriction(List<CollectionReportsRequest> collectionReports, string colProviderCode, CollectionValidationRequest? paymentRestrictionValidationRequests = null)
        {
            // Returns an empty list when no requests reach validation, for example an empty report
            // list.
            List<PaymentRestrictionValidationResponse<PaymentRestrictionValidationRequest>> restrictionValidationResult = [];
            var restrictionValidationResponses = new List<ResponseStatusEntity<CollectionReport>>();
            // When an explicit validation request is supplied, its list is validated and
            // collectionReports is ignored completely.
            if (paymentRestrictionValidationRequests is not null)
            {
                restrictionValidationResult =
                    await ValidatePaymentsRestrictions(paymentRestrictionValidationRequests.CollectionReportValidationRequests, colProviderCode);
                if (restrictionValidationResult is not null && restrictionValidationResult.Count != 0)
                {
                    // Data is always the request set at construction, so PaymentRefNumber carries
                    // through to correlate each status with its payment.
                    restrictionValidationResponses.AddRange(restrictionValidationResult.Select(x => new ResponseStatusEntity<CollectionReport>()
                    {
                        StatusCode = x.StatusCode,
                        StatusMessage = x.Message,
                        PaymentRefNumber = x.Data!.PaymentRefNumber,
                        Status = x.Success,
                        ErrorCodeEnum = x.ErrorCodeEnum
                    }));
                }
                return restrictionValidationResponses;
            }

            // Collection reports are mapped field by field: PayerUtin becomes PayerId and
            // AssessmentNo becomes PaymentCode. A missing AmountPaid becomes 0, which the amount
            // check then rejects as InvalidDataEntry.
            var collectionReportsValidationRequest = collectionReports.Select(x => new PaymentRestrictionValidationRequest()
            {
                PayerId = x.PayerUtin,
                PaymentRefNumber = x.PaymentRefNumber!,
                Amount = x.AmountPaid ?? 0,
                RevenueCode = x.RevenueCode!,
                PaymentCode = x.AssessmentNo
            }).ToList();
            // The same validation chain runs here as for explicit requests, so both entry points
            // produce identical status mappings.
            restrictionValidationResult = await ValidatePaymentsRestrictions(collectionReportsValidationRequest, colProviderCode);

            if (restrictionValidationResult is not null && restrictionValidationResult.Count != 0)
            {
                restrictionValidationResponses.AddRange(restrictionValidationResult.Select(x => new ResponseStatusEntity<CollectionReport>()
                {
                    StatusCode = x.StatusCode,
                    StatusMessage = x.Message,
                    PaymentRefNumber = x.Data!.PaymentRefNumber,
                    Status = x.Success,
                    ErrorCodeEnum = x.ErrorCodeEnum
                }));
            }
            return restrictionValidationResponses;
        }
    }
}
