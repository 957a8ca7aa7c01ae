/*
 * Reads and changes collection payment records through two routes: Dapper queries sent through the
 * IDapper wrapper, and Entity Framework queries on ApplicationDbContext. Both use the
 * DefaultConnection from AppSettings, which the constructor binds once. The methods look up
 * revenue and payment details, change a payment's payer and revenue fields after staging a copy of
 * the old row, and build online receipt data with a signature and barcode path. Others search
 * collections with optional filters, check a batch of references for normalisation against a payer
 * name, and record merchant validation failures. Results come back as Response or status objects
 * carrying Succeeded or Status plus a message, and several methods turn exceptions into such
 * failures.
 */
using Application.PaymentNotificationResponses;


namespace Infrastructure.Persistence.Repositories
{
    using Application;
    using Application.Commands;
    using Application.Dtos;
    using Application.Interfaces;
    using Application.Interfaces.Webhook;
    using Application.Models;
    using Application.Queries;
    using AutoMapper;
    using Dapper;
    using Infrastructure.Persistence.Contexts;
    using Infrastructure.Shared.ApiNegotiator;
    using Infrastructure.Shared.DapperHelper;
    using Infrastructure.Shared.Helpers;
    using Microsoft.AspNetCore.Http;
    using Microsoft.Data.SqlClient;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Infrastructure.Persistence.Extention;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using Domain.Entities;
    using Application.Enums;
    using Application.Exceptions;
    using Application.MappingProfiles;
    using System.Net.Http.Json;
    using Application.Queries.Collection;

    public partial class EntityManagerAsync : IEntityManager
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IDapper _dapper;
        private IConfiguration _configuration;
        /// <summary>
        /// Holds the bound "AppSettings" section: connection string, merchant code, USSD merchant
        /// and channel code lists, and barcode service, URL and path settings used below.
        /// </summary>
        private readonly AppSettings _appSettings;
        /// <summary>
        /// Entity Framework context used for lookups, for the modification log and for error rows;
        /// its pending changes are written only when a method here calls a save.
        /// </summary>
        private readonly ApplicationDbContext _context;
        private readonly ValmefenRevenueDbContext _valmefenRevenueContext;
        private readonly IMapper _mapper;
        private readonly IGenericHttpClientHandlerService _genericHttpClientHandlerService;
        /// <summary>
        /// Supplies the name comparison used when checking payments for normalisation.
        /// </summary>
        private readonly ICoreUtils _coreUtils;
        private readonly ILogger<EntityManagerAsync> _logger;
        private readonly IWebhookDispatcher _iWebhookDispatcher;
        private readonly IPaymentRestrictionValidationService _iPaymentRestrictionValidationService;
        /// <summary>
        /// Only stores the injected services; the one piece of work done here is binding the
        /// settings section.
        /// </summary>
        public EntityManagerAsync(ApplicationDbContext context, IHttpContextAccessor httpContextAccessor, IDapper dapper, IConfiguration configuration, IMapper mapper, IGenericHttpClientHandlerService genericHttpClientHandlerService, ValmefenRevenueDbContext valmefenRevenueContext, ICoreUtils coreUtils, ILogger<EntityManagerAsync> logger,  IWebhookDispatcher iWebhookDispatcher, IPaymentRestrictionValidationService iPaymentRestrictionValidationService)
        {
            _httpContextAccessor = httpContextAccessor;
            _dapper = dapper;
            _configuration = configuration;
            _context = context;
            _mapper = mapper;
            // Get<AppSettings>() builds a new object from the section at this moment, so later
            // changes to configuration are not seen by this instance; a missing section gives
            // null, and the first member access on it would then throw.
            _appSettings = _configuration.GetSection("AppSettings").Get<AppSettings>();
            _genericHttpClientHandlerService = genericHttpClientHandlerService;
            _valmefenRevenueContext = valmefenRevenueContext;
            _logger = logger;
            _iWebhookDispatcher = iWebhookDispatcher;
            _coreUtils = coreUtils;
            _iPaymentRestrictionValidationService = iPaymentRestrictionValidationService;
        }

        /// <summary>
        /// Finds the agency and revenue names for one revenue code by joining revenue to agency on
        /// AgencyId. A revenue whose AgencyId has no agency row returns nothing.
        /// </summary>
        public async Task<RevenueDetailsDto> GetRevenueDetailsAsync(GetRevenueDetailsQuery request)
        {

            var dbQuery = new DynamicParameters();
            // The parameter name matches the @RevenueCode placeholder, so the code is sent as a
            // bound value and not pasted into the SQL text.
            dbQuery.Add("RevenueCode", request.RevenueCode);
            string sqlQuery = $@"
            SELECT a.AgencyCode, a.AgencyName, b.RevenueCode, b.RevenueName
            FROM Collection.CollectionAgency a
            INNER JOIN Collection.CollectionRevenue b ON b.AgencyId = a.AgencyId
            WHERE b.RevenueCode = @RevenueCode";

            var result = await _dapper.GetAllAsync<RevenueDetailsDto>(sqlQuery, dbQuery, commandType: CommandType.Text, connectionString: _appSettings.DefaultConnection).ConfigureAwait(false);

            // With no row the result is null. With several rows the first is taken, and since the
            // query has no ORDER BY, which row that is depends on the database.
            return result.FirstOrDefault();
        }

        /// <summary>
        /// The one reference value is matched against both PaymentRefNumber and IcmaReceipt, so a
        /// caller may pass either a payment reference or a receipt number.
        /// </summary>
        public async Task<Response<PaymentDetails>> VerifyPaymentDetailsAsync(VerifyPaymentDetailsQuery request, CancellationToken cancellationToken)
        {

            Response<PaymentDetails> response = new Response<PaymentDetails>();
            var dbQuery = new DynamicParameters();
            dbQuery.Add("PaymentReferenceNo", request.PaymentReferenceNo);

            string sqlQuery = @"
                SELECT PayerName, AssessmentNo, PayerID, PayerUtin, NormalisedBy, NormalisedDate, 
                       PayerAddress, Amount, PaymentPeriod, PaymentDate, PaymentRefNumber, 
                       IcmaReceipt, ReceiptNo, BankName, BankCode, BranchName, BranchCode, 
                       PaymentMethodCode, ChannelCode, AgencyCode, AgencyName, RevenueCode, RevenueName 
                FROM [Collection].[CollectionReport] 
                WHERE (PaymentRefNumber = @PaymentReferenceNo OR IcmaReceipt = @PaymentReferenceNo)";
            var result = await _dapper.QuerySingleAsync<PaymentDetails>(sqlQuery, dbQuery, commandType: CommandType.Text, connectionString: _appSettings.DefaultConnection).ConfigureAwait(false);

            // A null result is read as no match; Data is then left unset and only the failure
            // message is returned.
            if (result != null)
            {
                response.Succeeded = true;
                response.Message = "Transaction Successful.";
                response.Data = result;
            }
            else
            {
                response.Succeeded = false;
                response.Message = "Transaction Unsuccessful.";
            }

            return response;
        }
        
        
        /// <summary>
        /// Narrower check than VerifyPaymentDetailsAsync. It matches PaymentRefNumber only, and it
        /// needs a PaymentBalance above zero plus at least one of PayerID or PayerUtin. A payment
        /// whose balance is used up, or that has no payer identity, therefore reports "Transaction
        /// Unsuccessful.".
        /// </summary>
        public async Task<Response<PaymentDetails>> VerifyPaymentDetailsForAssessmentPurposeAsync(VerifyPaymentDetailsForAssessmentPurposeQuery request, CancellationToken cancellationToken)
        {

            Response<PaymentDetails> response = new Response<PaymentDetails>();
            var dbQuery = new DynamicParameters();
            dbQuery.Add("PaymentReferenceNo", request.PaymentReferenceNo);

            string sqlQuery = @"SELECT PayerName, PayerAddress, Amount, PaymentPeriod, PaymentDate, PaymentRefNumber, 
                               IcmaReceipt, ReceiptNo, BankName, BankCode, BranchName, BranchCode, 
                               PaymentMethodCode, PaymentBalance, ChannelCode, AgencyCode, AgencyName, 
                               RevenueCode, RevenueName 
                        FROM [Collection].[CollectionReport] 
                        WHERE PaymentRefNumber = @PaymentReferenceNo 
                          AND PaymentBalance > 0 
                          AND (PayerID IS NOT NULL OR PayerUtin IS NOT NULL)";
            var result = await _dapper.QuerySingleAsync<PaymentDetails>(sqlQuery, dbQuery, commandType: CommandType.Text, connectionString: _appSettings.DefaultConnection).ConfigureAwait(false);

            if (result != null)
            {
                response.Succeeded = true;
                response.Message = "Transaction Successful.";
                response.Data = result;
            }
            else
            {
                response.Succeeded = false;
                response.Message = "Transaction Unsuccessful.";
            }

            return response;
        }
        
        
        /// <summary>
        /// Overload that looks a payment up by numeric id in the Payments table over its own
        /// SqlConnection instead of the IDapper wrapper. Only four columns are selected, so the
        /// other PaymentDetails members keep their defaults.
        /// </summary>
        public async Task<Response<PaymentDetails>> VerifyPaymentDetailsForAssessmentPurposeAsync(int paymentId)
        {
            var response = new Response<PaymentDetails>();

            try
            {
                // Ids of zero or below are refused before any connection is opened; for example,
                // paymentId 0 returns "Invalid Payment ID".
                if (paymentId <= 0)
                {
                    response.Message = "Invalid Payment ID";
                    response.Succeeded = false;
                    return response;
                }

                // The using declaration disposes the connection when the method leaves, whether it
                // returns early, succeeds or ends in one of the catch blocks.
                using var connection = new SqlConnection(_appSettings.DefaultConnection);
                await connection.OpenAsync();

                const string sqlQuery = @"
                SELECT PaymentId, Amount, Status, AssessmentDate
                FROM Payments
                WHERE PaymentId = @PaymentId";

                var dbQuery = new DynamicParameters();
                dbQuery.Add("@PaymentId", paymentId, DbType.Int32);

                // QuerySingleOrDefaultAsync gives null for no row and throws for more than one
                // row; that exception lands in the general catch below.
                var result = await connection.QuerySingleOrDefaultAsync<PaymentDetails>(sqlQuery, dbQuery);


                if (result == null)
                {
                    response.Message = "Payment not found";
                    response.Succeeded = false;
                    return response;
                }
                response.Message = "Payment found";
                response.Succeeded = true;
                response.Data = result;
                return response;
            }
            catch (NullReferenceException ex)
            {
                _logger.LogError("Null reference encountered: " + ex.Message);
                response.Message = "Unexpected error occurred";
                response.Succeeded = false;
                return response;
            }
            catch (SqlException ex)
            {
                // The id is logged as a structured value, so database failures can be traced to
                // the payment that was asked for.
                _logger.LogError(ex, "Database error occurred while verifying payment ID {PaymentId}", paymentId);
                response.Message = "Database error occurred. Please try again later.";
                response.Succeeded = false;
                return response;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An unexpected error occurred while verifying payment ID {PaymentId}", paymentId);
                response.Message = "An unexpected error occurred. Please try again later.";
                response.Succeeded = false;
                return response;
            }
        }




        /// <summary>
        /// Changes a payment's payer, revenue and agency fields. It first finds the report, stages
        /// a copy of its current values as a modification row, and resolves the revenue and agency
        /// ids for the new revenue code. Then it runs the UPDATE and finally saves the staged row.
        /// Returning early after the revenue lookup leaves the staged row unsaved by this method.
        /// </summary>
        public async Task<Response<string>> ModifyPaymentDetailsAsync(ModifyPaymentDetailsCommand request, CancellationToken cancellationToken)
        {

            Response<string> response = new Response<string>();
            int result = 0;
            try
            {
                // The report is matched by exact reference with no reversal filter, so reversed
                // payments can also be modified.
                CollectionReport sqlResult = _context.CollectionReports.FirstOrDefault(x => x.PaymentRefNumber == request.PaymentRefNumber);
                if (sqlResult == null)
                {
                    response.Succeeded = false;
                    response.Message = "Transaction Unsuccessful. This Payment Ref. No. " + request.PaymentRefNumber + " Not Found.";
                    _logger.LogWarning(response.Message);
                    return response;
                }

                //Begin Log Changes
                CollectionReportModification data = new CollectionReportModification()
                {
                    MerchantCode = _appSettings.MerchantCode,
                    ColProviderCode = sqlResult.ColProviderCode,
                    ChannelCode = sqlResult.ChannelCode,
                    PaymentRefNumber = sqlResult.PaymentRefNumber,
                    PaymentDate = sqlResult.PaymentDate,
                    Amount = sqlResult.Amount,
                    PayerName = sqlResult.PayerName,
                    PayerID = sqlResult.PayerID,
                    PayerAddress = sqlResult.PayerAddress,
                    DepositSlipNumber = sqlResult.DepositSlipNumber,
                    TelephoneNumber = sqlResult.TelephoneNumber,
                    PaymentMethodCode = sqlResult.PaymentMethodCode,
                    PaymentValueStatusCode = sqlResult.PaymentValueStatusCode,
                    ValueStatus = sqlResult.ValueStatus,
                    ValueDate = sqlResult.ValueDate,
                    ReceiptNo = sqlResult.ReceiptNo,
                    IcmaReceipt = sqlResult.IcmaReceipt,
                    IcmaReceiptDate = sqlResult.IcmaReceiptDate,
                    RevenueId = sqlResult.RevenueId,
                    RevenueCode = sqlResult.RevenueCode,
                    RevenueName = sqlResult.RevenueName,
                    AgencyId = sqlResult.AgencyId,
                    AgencyName = sqlResult.AgencyName,
                    AgencyCode = sqlResult.AgencyCode,
                    BankCode = sqlResult.BankCode,
                    BankName = sqlResult.BankName,
                    BranchId = sqlResult.BranchId,
                    BranchCode = sqlResult.BranchCode,
                    BranchName = sqlResult.BranchName,
                    ChequeNumber = sqlResult.ChequeNumber,
                    ChequeBankCode = sqlResult.ChequeBankCode,
                    ChequeBankName = sqlResult.ChequeBankName,
                    PostedBy = sqlResult.PostedBy,
                    CreatedDate = sqlResult.CreatedDate,
                    IsReversed = sqlResult.IsReversed,
                    ReversedDate = sqlResult.ReversedDate,
                    TransactionReference = sqlResult.TransactionReference
                };
                CollectionReportModification CollectionReportModification = _mapper.Map<CollectionReportModification>(data);
                // AddAsync only starts tracking the log row; it reaches the database when
                // SaveChangeAsync runs after the UPDATE.
                await _context.CollectionReportModifications.AddAsync(CollectionReportModification, cancellationToken);
                //End Modification Logs

                var dbQuery = new DynamicParameters();
                dbQuery.Add("RevenueCode", request.RevenueCode);
                string sqlQuery = "SELECT a.RevenueId, a.AgencyId FROM Collection.CollectionRevenue a INNER JOIN Collection.CollectionAgency b ON b.AgencyId = a.AgencyId WHERE a.RevenueCode = @RevenueCode";
                
                // A null result means the revenue code is unknown, or its agency row is missing
                // because of the inner join; the method then stops before any update.
                var revenueDetails = await _dapper.GetAsync<ModifyRevenueDetails>(sqlQuery, dbQuery, commandType: CommandType.Text, connectionString: _appSettings.DefaultConnection).ConfigureAwait(false);
                
                if (revenueDetails == null)
                {
                    response.Succeeded = false;
                    response.Message = "Transaction Unsuccessful. - Unknown Revenue Details " + request.RevenueCode;
                    _logger.LogWarning(response.Message);
                    return response;
                }

                // The WHERE clause only touches rows with no AssessmentNo and with PayerID or
                // PayerUtin missing. A payment already tied to an assessment, or carrying both
                // identifiers, is left as it is, and the method reports failure. Matching rows are
                // flagged with IsModified = 1.
                string updateQuery = @"
                        UPDATE [Collection].[CollectionReport]
                        SET
                            PayerName = @PayerName,
                            PayerAddress = @PayerAddress,
                            AgencyCode = @AgencyCode,
                            AgencyName = @AgencyName,
                            RevenueCode = @RevenueCode,
                            RevenueName = @RevenueName,
                            RevenueId = @RevenueId,
                            AgencyId = @AgencyId,
                            PaymentPeriod = @PaymentPeriod,
                            IsModified = 1
                        WHERE
                            PaymentRefNumber = @PaymentRefNumber
                            AND AssessmentNo IS NULL
                            AND (PayerID IS NULL OR PayerUtin IS NULL)";

                var dbSetQuery = new DynamicParameters();
                // RevenueId and AgencyId come from the lookup above, so they always belong to the
                // requested RevenueCode. AgencyCode, AgencyName and RevenueName are taken from the
                // request as given.
                dbSetQuery.AddDynamicParams(new
                {
                    PayerName = request.PayerName,
                    PayerAddress = request.PayerAddress,
                    AgencyCode = request.AgencyCode,
                    AgencyName = request.AgencyName,
                    RevenueCode = request.RevenueCode,
                    RevenueName = request.RevenueName,
                    RevenueId = revenueDetails.RevenueId,
                    AgencyId = revenueDetails.AgencyId,
                    PaymentPeriod = request.PaymentPeriod,
                    PaymentRefNumber = request.PaymentRefNumber
                });

                // The UPDATE runs on its own connection through IDapper, while the log row is
                // saved by the EF context on the next line. The two writes are not one
                // transaction, and the log row is saved even when the UPDATE matched nothing.
                result = await _dapper.ExecuteAsync<int>(updateQuery, dbSetQuery, commandType: CommandType.Text, connectionString: _appSettings.DefaultConnection);
                await _context.SaveChangeAsync(cancellationToken);

                // The returned number is read as a count of changed rows; for example, one
                // qualifying row gives 1 and a success, while a row that fails the WHERE
                // conditions gives 0 and a failure.
                if (result > 0)
                {
                    response.Succeeded = true;
                    response.Message = "Transaction Successful.";
                    return response;
                }
                else
                {
                    response.Succeeded = false;
                    response.Message = "Transaction Unsuccessful.";
                    _logger.LogWarning(response.Message);
                    return response;
                }
            }
            catch (Exception ex)
            {
                response.Succeeded = false;
                response.Message = "Transaction Unsuccessful. " + ex.Message;
                _logger.LogCritical(response.Message);
                return response;
            }
        }

        /// <summary>
        /// Passes the request and token unchanged to GetVerifyReceiptsDetailsAsyncOp and returns
        /// its response as it is.
        /// </summary>
        public async Task<Response<VerifyReceiptsDetailsResponse>> VerifyReceiptsDetailsAsync(VerifyReceiptsDetailsQuery VerifyReceiptsDetailsRequest, CancellationToken cancellationToken)
        {
            return await this.GetVerifyReceiptsDetailsAsyncOp(VerifyReceiptsDetailsRequest, cancellationToken);
        }

        /// <summary>
        /// Asks the barcode service to encode a string by posting it to BarcodeServiceUrl plus
        /// "/api/v1/QrCoder/encode-string". Failures come back as a BarcodeResponse with succeeded
        /// false instead of an exception, so callers check the flag.
        /// </summary>
        private async Task<BarcodeResponse> GenerateConfirmDocBarcode(string urlpath)
        {
            try
            {

                // A null or empty string is refused without calling the service.
                if (string.IsNullOrEmpty(urlpath))
                {

                    return new BarcodeResponse()
                    {
                        data = null,
                        message = "barcode request was empty or not well formated.",
                        succeeded = false
                    };
                }
                BarCodeRequest request = new BarCodeRequest()
                {
                    rawString = urlpath
                };

                var response = await _genericHttpClientHandlerService.PostAsync<BarCodeRequest, BarcodeResponse>(this._appSettings.BarcodeServiceUrl + "/api/v1/QrCoder/encode-string", request);
                // A null reply from the HTTP helper is reported as a failed handshake rather than
                // passed on.
                if (response == null)
                {
                    return new BarcodeResponse()
                    {
                        data = null,
                        message = "Error occured while processing your request, service handshake failed",
                        succeeded = false
                    };
                }

                return response;
            }
            catch (Exception ex)
            {

                ex.Output();
                // The inner exception's message is preferred when there is one; otherwise a
                // generic message is used.
                return new BarcodeResponse()
                {
                    data = null,
                    message = ex.InnerException == null ? "Error occured while processing your request" : ex.InnerException.Message,
                    succeeded = false
                };
            }

        }

        /// <summary>
        /// Builds the data for an online receipt. It loads the signature setting, finds the
        /// non-reversed payment, applies the USSD rule and loads the paying agency. It then copies
        /// payment and agency fields into OnlinePaymentDetails and attaches the barcode path and
        /// signature. Each failed step returns an unsuccessful response with its own message, and
        /// unexpected errors fall to the outer catch.
        /// </summary>
        public async Task<Response<OnlinePaymentDetails>> GenerateOnlineReceiptAsync(GenerateOnlineReceiptQuery request, CancellationToken cancellationToken)
        {

            try
            {
                var response = new Response<OnlinePaymentDetails>();
                //Get Signature
                var onlineReceiptLov = await _context.LinkedOptionsValue.FirstOrDefaultAsync(x => x.Domain == "ONLINE_RECEIPT" && x.Name == "SIGNATURE", cancellationToken);
                // Used when no LinkedOptionsValue row exists for domain ONLINE_RECEIPT and name
                // SIGNATURE, or when that row's value is empty.
                string defaultSignature = "1200908145,2023-12-12,Director,BFirst,Head";
                var signature = defaultSignature;

                if (onlineReceiptLov != null && !string.IsNullOrEmpty(onlineReceiptLov.Value))
                {
                    signature = onlineReceiptLov.Value;
                }

                //Collection Report
                var collectionReportResult = await _context.CollectionReports.FirstOrDefaultAsync(x => x.PaymentRefNumber == request.PaymentRefNo && x.IsReversed == false);
                if (collectionReportResult == null)
                {
                    response.Succeeded = false;
                    response.Message = "Request Unsuccessful! Provide valid Payment Ref. No.!";
                    return response;
                }

                // A receipt is refused only when the merchant code is not in UssdMerchantCodes and
                // the channel code is in UssdChannelCodes, both compared case-insensitively. For
                // example, an unlisted merchant on a listed USSD channel is refused, while a
                // listed merchant passes whatever its channel.
                if (!_appSettings.UssdMerchantCodes.Contains(collectionReportResult.MerchantCode, StringComparer.OrdinalIgnoreCase))
                {
                    if (_appSettings.UssdChannelCodes.Contains(collectionReportResult.ChannelCode, StringComparer.OrdinalIgnoreCase))
                    {
                        response.Succeeded = false;
                        response.Message = "Request Unsuccessful! This transaction Ref. No. " + collectionReportResult.PaymentRefNumber + " is not authorized for online receipt generation.";
                        return response;
                    }
                }

                //GET COLLECTION AGENCY 
                var agency = await _context.CollectionAgencys.FirstOrDefaultAsync(x => x.AgencyCode == collectionReportResult.AgencyCode.Trim(), cancellationToken);
                //GET COLLECTION REVENUE
                var revenue = await _context.CollectionRevenues.FirstOrDefaultAsync(x => x.RevenueCode == collectionReportResult.RevenueCode.Trim(), cancellationToken);

                // Only a missing agency stops the receipt, because the agency's credit account
                // fields fill the beneficiary section below.
                if (agency == null)
                {
                    response.Succeeded = false;
                    response.Message = $"Request Unsuccessful! Agency does not exist! {collectionReportResult.AgencyCode}";
                    return response;
                }
                // Missing assessment numbers show as "Not Available.". PayerTin and LinkedTin both
                // take PayerUtin, and ChannelCode and CollectionChannel both take the channel
                // code.
                OnlinePaymentDetails onlinePaymentDetails = new OnlinePaymentDetails()
                {
                    PayerName = collectionReportResult.PayerName,
                    PayerID = collectionReportResult.PayerID,
                    PayerAddress = collectionReportResult.PayerAddress,
                    PayerAssessmentNo = collectionReportResult.AssessmentNo ?? "Not Available.",
                    PayerTin = collectionReportResult.PayerUtin,
                    AgencyCode = collectionReportResult.AgencyCode,
                    AgencyName = collectionReportResult.AgencyName,
                    RevenueCode = collectionReportResult.RevenueCode,
                    RevenueName = collectionReportResult.RevenueName,
                    PaymentPeriod = collectionReportResult.PaymentPeriod,
                    ChannelCode = collectionReportResult.ChannelCode,
                    CollectionChannel = collectionReportResult.ChannelCode,//GET COLLECTION CHANNEL
                    PaymentReference = collectionReportResult.PaymentRefNumber,
                    ReceiptNo = collectionReportResult.ReceiptNo,
                    IcmaReceipt = collectionReportResult.IcmaReceipt,
                    PaymentDate = collectionReportResult.PaymentDate,
                    Amount = collectionReportResult.Amount,
                    LinkedTin = collectionReportResult.PayerUtin,
                    RevenueBalance = collectionReportResult.RevenueBalance,
                    PaymentBalance = collectionReportResult.PaymentBalance,
                    CollectionBank = collectionReportResult.BankName,
                    CollectionBranch = collectionReportResult.BranchName,
                    WelretroBeneficiaryAccountNumber = agency.CreditAccountNumber,
                    WelretroBeneficiaryAccountName = agency.CreditAccountName,
                    WelretroBeneficiaryBank = agency.CreditBankName,
                    WelretroBeneficiaryBranch = agency.CreditBankBranchName
                };

                // ChequeCashier is filled from PostedBy only when the payment method code is "01";
                // for other methods it stays unset.
                if (collectionReportResult.PaymentMethodCode == "01")
                {
                    onlinePaymentDetails.ChequeCashier = collectionReportResult.PostedBy;
                }

                //BARCODE
                string receiptBarcode;
                string barcodeUrl = _appSettings.BarcodeUrl;
                string strParam = collectionReportResult.PaymentRefNumber ?? string.Empty;
                // The text sent for encoding is BarcodeUrl followed by "?Transaction_ID=" and the
                // payment reference, then "&TransactionDate=" and the payment date in the
                // dd-MMM-yyyy HH:mm:ss pattern.
                string newBarCodeUrl = barcodeUrl + "?Transaction_ID=" + collectionReportResult.PaymentRefNumber + "&TransactionDate=" + collectionReportResult.PaymentDate.ToString("dd-MMM-yyyy HH:mm:ss");

                try
                {
                    var qrCode = newBarCodeUrl;

                    //Generate Barcode
                    var barcodeResponse = await GenerateConfirmDocBarcode(qrCode);
                    string barcodePath = GeneralUtilities.GetReceiptBarcodePath(_appSettings.BarcodePath);
                    string fileName = GeneralUtilities.GetBarcodeFileName(strParam);
                    qrCode = barcodePath + fileName;
                    receiptBarcode = qrCode;
                }
                catch (Exception ex)
                {
                    receiptBarcode = string.Empty;
                    ex.Output();
                    _logger.LogCritical("Barcode Error: {@ErrorMessage}", ex.Message);

                    response.Succeeded = false;
                    response.Message = "Request Unsuccessful! Error Hanppened.: " + ex.Message;
                    return response;
                }



                onlinePaymentDetails.BarcodeUrl = receiptBarcode;
                // The signature is the configured LinkedOptionsValue text or the built-in default
                // chosen at the start.
                onlinePaymentDetails.Signature = signature;

                response.Succeeded = true;
                response.Message = "Successful";
                response.Data = onlinePaymentDetails;
                return response;
            }
            catch (Exception ex)
            {
                // The inner exception's message is added after " => " when there is one, so the
                // caller sees both levels.
                var innerException = ex.InnerException == null ? "" : $" => {ex.InnerException.Message}";
                var response = new Response<OnlinePaymentDetails>();
                response.Succeeded = false;
                response.Message = $"Request Unsuccessful! {ex.Message} {innerException}";
                return response;
            }
        }

        /// <summary>
        /// This is the auto-registration road-worthiness push of one transaction to VIS.
        /// </summary>
        public async Task<MessageClass> PushSingleAutoRegRoadWorthinessToVIS(string transactionRefNo, CancellationToken cancellationToken)
        {
            // Passes the reference and token straight through and returns the MessageClass result
            // unchanged.
            return await Sent_TransactionsRecord_ToVISAsync(transactionRefNo, cancellationToken);
        }


        /// <summary>
        /// Searches collections with one SQL statement. It keeps non-reversed payments with a
        /// positive amount, a payer name containing the given text, a payment date inside the
        /// inclusive range and a revenue code in the comma-separated list split by STRING_SPLIT.
        /// Rows with a normalisation record are left out. Because of that last condition,
        /// IsNormalised is 0 in every returned row.
        /// </summary>
        public async Task<Response<List<CollectionSearchResponseDto>>> GetCollectionSearchRawSql(GetCollectionSearchQuery input, CancellationToken cancellationToken)
        {
            var response = new Response<List<CollectionSearchResponseDto>>();
            var collectionReports = new List<CollectionReportNormalInternalDto>();

            var sqlQuery = @"
                        SELECT 
                            CASE WHEN normal.PaymentRefNumber IS NOT NULL THEN 1 ELSE 0 END AS IsNormalised,
                            normal.* AS CollectionReportNormalisation,
                            a.* AS CollectionReport,
                            CP.ProviderName AS ProviderName,
                            ch.ChannelName AS ChannelName,
                            p.PaymentMethodName AS PaymentMethodName
                        FROM 
                            CollectionReports AS a
                        JOIN 
                            CollectionChannels AS ch ON a.ChannelCode = ch.ChannelCode
                        JOIN 
                            CollectionProviders AS CP ON a.ColProviderCode = CP.ColProviderCode
                        JOIN 
                            PaymentMethods AS p ON a.PaymentMethodCode = p.PaymentMethodCode
                        LEFT JOIN 
                            CollectionReportNormalisations AS normal ON a.PaymentRefNumber = normal.PaymentRefNumber
                        WHERE 
                            a.IsReversed = 0
                            AND a.Amount > 0
                            AND a.PayerName LIKE '%' + @payerName + '%'
                            AND a.PaymentDate >= @startDate
                            AND a.PaymentDate <= @endDate
                            AND a.RevenueCode IN (SELECT value FROM STRING_SPLIT(@revenueCodes, ','))
                            AND normal.PaymentRefNumber IS NULL;
                    ";

            using (var connection = new SqlConnection("YourConnectionString"))
            {
                // The anonymous object's property names match the @payerName, @startDate, @endDate
                // and @revenueCodes placeholders; the query runs synchronously on this connection.
                var result = connection.Query<CollectionReportNormalInternalDto>(sqlQuery, new
                {
                    payerName = input.PayerName,
                    startDate = input.StartDate,
                    endDate = input.EndDate,
                    revenueCodes = input.RevenueCodes
                });

                // DistinctBy keeps the first row for each payment reference, then rows are ordered
                // newest payment first. Only the flag and the three lookup names are copied into
                // the response items.
                var collectionSearchResultList = result
                    .DistinctBy(x => x.CollectionReport.PaymentRefNumber)
                    .OrderByDescending(x => x.CollectionReport.PaymentDate)
                    .ToList()
                    .Select(x => new CollectionSearchResponseDto
                    {
                        IsNormalised = x.IsNormalised,
                        ProviderName = x.ProviderName,
                        ChannelName = x.ChannelName,
                        PaymentMethodName = x.PaymentMethodName
                    })
                    .ToList();

                response.Data = collectionSearchResultList;
            }
            return response;
        }
        /// <summary>
        /// Searches collection reports with EF raw SQL. Fixed filters cover date range and
        /// payer-name prefix; optional OR groups cover payment methods, channels and providers; and
        /// the given codes are read both as revenue codes and as agency codes. The matching
        /// references are then reloaded one by one with their normalisation and returned newest
        /// first. Exceptions are not caught here and leave the method.
        /// </summary>
        public async Task<Response<List<CollectionSearchResponseDto>>> GetCollectionSearch(GetCollectionSearchQuery input, CancellationToken cancellationToken)
        {

            var response = new Response<List<CollectionSearchResponseDto>>();
            var collectionReports = new List<CollectionReportNormalInternalDto>();

            //Start Payer Name filter

            string filterPayerNameString = input.PayerName + "%";

            //End Payer Name filter

            var queryParameters = new List<object> { input.StartDate, input.EndDate, filterPayerNameString };

            //Start Payment Method filter
            string paymentMethodFilter = "";
            // A null list counts as zero items, so its filter group stays empty and is left out of
            // the query.
            for (int i = 0; i < (input.PaymentMethods?.Count() ?? 0); i++)
            {
                paymentMethodFilter += (string.IsNullOrWhiteSpace(paymentMethodFilter) ? "" : " OR ");
                // The placeholder number is the list count before the value is added, so number
                // and position always match. For example, methods M1 and M2 get {3} and {4}, and a
                // following channel C1 gets {5}.
                paymentMethodFilter += " a.PaymentMethodCode = {" + queryParameters.Count + "} ";
                queryParameters.Add(input.PaymentMethods.ElementAt(i));
            }

            // The parentheses keep the ORs of one group from mixing with the ANDs they are joined
            // to, so "(method M1 OR method M2) AND (channel C1)" keeps its meaning.
            if (!string.IsNullOrWhiteSpace(paymentMethodFilter))
                paymentMethodFilter = " (" + paymentMethodFilter + ") ";
            //End Payment Method filter

            //Start Collection Channel filter
            string channelFilter = "";
            for (int i = 0; i < (input.Channels?.Count() ?? 0); i++)
            {
                channelFilter += (string.IsNullOrWhiteSpace(channelFilter) ? "" : " OR ");
                channelFilter += " a.ChannelCode = {" + queryParameters.Count + "} ";
                queryParameters.Add(input.Channels.ElementAt(i));
            }

            if (!string.IsNullOrWhiteSpace(channelFilter))
                channelFilter = " (" + channelFilter + ") ";


            //End Collection Channel filter

            //Start Collection Provider filter
            string providerFilter = "";
            for (int i = 0; i < (input.Providers?.Count() ?? 0); i++)
            {
                providerFilter += (string.IsNullOrWhiteSpace(providerFilter) ? "" : " OR ");
                providerFilter += " a.ColProviderCode = {" + queryParameters.Count + "} ";
                queryParameters.Add(input.Providers.ElementAt(i));
            }

            if (!string.IsNullOrWhiteSpace(providerFilter))
                providerFilter = " (" + providerFilter + ") ";

            //End Collection Provider filter

            //Start Revenue filter

            string finalFilter = "";

            // Each non-empty group is added with a leading " AND ", so any subset of groups gives
            // valid SQL and an empty group puts no limit on the results.
            if (!string.IsNullOrWhiteSpace(paymentMethodFilter))
                finalFilter = " AND " + paymentMethodFilter;

            if (!string.IsNullOrWhiteSpace(channelFilter))
                finalFilter += " AND " + channelFilter;

            if (!string.IsNullOrWhiteSpace(providerFilter))
                finalFilter += " AND " + providerFilter;

            // These placeholders are numbered from 0 on their own because they belong to a
            // separate query; for example, codes R1 and A7 give "{0},{1}", used in both halves of
            // the union with the same value array.
            string revenueCodeParameters = String.Join(",", input.RevenueCodes.Select((code, index) => "{" + index + "}"));
            var revenueCodeValues = input.RevenueCodes.Cast<object>().ToArray();

            // The same codes are tried as revenue codes and as agency codes. The result then holds
            // a RevenueId column and an AgencyId column, and the other column is 0 in each row.
            string revenueQuery = @"SELECT a.RevenueId,0 AS AgencyId FROM [Collection].CollectionRevenue a WHERE a.RevenueCode IN (" + revenueCodeParameters + @")
                                UNION ALL
                                SELECT 0 AS RevenueId,a.AgencyId FROM [Collection].CollectionAgency a WHERE a.AgencyCode IN (" + revenueCodeParameters + @")";

            // Each entity set runs the same union query but reads one column. For example, if R1
            // is revenue 12 and A7 is agency 40, the rows are (12,0) and (0,40); revenue becomes
            // [12,0] and agency becomes [0,40].
            var revenue = await _context.CollectionRevenues.FromSqlRaw(revenueQuery, revenueCodeValues)
                .Select(s => s.RevenueId)
                .ToArrayAsync(cancellationToken);

            // The cast to long gives both arrays the same element type, so they can be combined
            // with Union below.
            var agency = await _context.CollectionAgencys.FromSqlRaw(revenueQuery, revenueCodeValues)
                .Select(s => (long)s.AgencyId)
                .ToArrayAsync(cancellationToken);

            var revAgency = revenue.Union(agency);
            // When no code matched as either a revenue or an agency, the search stops with
            // "Invalid Revenue/Agency Code(s)" and the report query is never run.
            if (revAgency.Count() <= 0)
            {

                response.Succeeded = false;
                response.Message = "Invalid Revenue/Agency Code(s)";
                return response;
            }

            // The ids are written into the IN lists as comma-separated numbers, for example
            // "12,40,41": revenue ids go against the report's RevenueId and agency ids against its
            // AgencyId.
            var revenueFilter = string.Join(",", revenue);
            var agencyFilter = string.Join(",", agency);

            //End Revenue filter
            string strQuery =
                @"SELECT a.* FROM [Collection].CollectionReport AS a
                JOIN [Collection].CollectionChannel AS ch ON a.ChannelCode = ch.ChannelCode
                JOIN [Collection].CollectionProvider AS CP ON a.ColProviderCode = CP.ColProviderCode
                JOIN [Collection].PaymentMethod AS p ON a.PaymentMethodCode =p.PaymentMethodCode
                LEFT JOIN [Collection].CollectionReportNormalisation AS normal ON a.PaymentRefNumber = normal.PaymentRefNumber
                WHERE a.IsReversed = 0 AND a.Amount >  0 AND a.PayerName LIKE {2}
                AND a.PaymentDate >= {0} AND a.PaymentDate <= {1}
                AND (a.RevenueId IN (" + revenueFilter + ") OR a.AgencyId IN (" + agencyFilter + "))";
            // The optional method, channel and provider groups are appended after the
            // revenue/agency condition.
            if (!string.IsNullOrWhiteSpace(finalFilter))
                strQuery += finalFilter;
            // EF wraps the raw SQL as a subquery and joins it to channels, providers and payment
            // methods, so only reports with all three lookups are kept. The group join sets
            // IsNormalised, but only PaymentRefNumber is read back, and normalised reports are not
            // excluded, unlike GetCollectionSearchRawSql.
            var queriedResult = await _context.CollectionReports.FromSqlRaw(strQuery, queryParameters.ToArray())
                .Join(_context.CollectionChannels, a1 => a1.ChannelCode, b => b.ChannelCode, (a1, b) => new
                {
                    a = a1,
                    ch = b,

                })
                .Join(_context.CollectionProviders, c1 => c1.a.ColProviderCode, d => d.ColProviderCode, (c1, d) => new
                {
                    t1 = c1,
                    CP = d
                })
                .Join(_context.PaymentMethods, e1 => e1.t1.a.PaymentMethodCode, f => f.PaymentMethodCode, (e1, f) => new
                {
                    u1 = e1,
                    p = f
                })
                .GroupJoin(_context.CollectionReportNormalisations, g1 => g1.u1.t1.a.PaymentRefNumber, e => e.PaymentRefNumber, (g1, e) => new CollectionReportNormalInternalDto
                {
                    IsNormalised = e.Any(),

                    ProviderName = g1.u1.CP.ProviderName,
                    ChannelName = g1.u1.t1.ch.ChannelName,
                    PaymentMethodName = g1.p.PaymentMethodName,
                    CollectionReport = g1.u1.t1.a,
                })
                .Select(s => s.CollectionReport.PaymentRefNumber)
                .ToArrayAsync(cancellationToken);

            // Repeated references from the joins are reduced to one each before the reports are
            // reloaded.
            var result = queriedResult.DistinctBy(d => d).ToArray();
            var collectionSearchResultList = new List<CollectionSearchResponseDto>();
            foreach (var r in result)
            {
                // One query per reference loads the report with its Normalisation, so the time
                // taken grows with the number of matches.
                var cReport = await _context.CollectionReports.Include(i => i.Normalisation).FirstOrDefaultAsync(x => x.PaymentRefNumber == r, cancellationToken);
                var customClass = new CollectionSearchResponseDto
                {
                    IsNormalised = cReport.Normalisation.ObjectNotNull(),
                    collectionReport = cReport
                };
                collectionSearchResultList.Add(customClass);
            }
            // The final list is ordered by payment date, newest first, because the reloaded
            // reports come back in reference order.
            collectionSearchResultList = collectionSearchResultList.OrderByDescending(x => x.collectionReport.PaymentDate).ToList();
            response.Succeeded = true;
            response.Data = collectionSearchResultList;
            return response;
        }


        /// <summary>
        /// Loads every blacklisted word in one query so the list can be passed to each name check
        /// without going back to the database.
        /// </summary>
        private async Task<List<string>> GetBlacklistedWordsAsync(CancellationToken cancellationToken)
        {
            return await _context.BlacklistedWords.Select(x => x.BlackWord).ToListAsync(cancellationToken);
        }

        /// <summary>
        /// Removes every blacklisted word from the name, ignoring case, and trims after each
        /// removal. Words are removed as substrings: with the list ["mr"], "Mr John" becomes "John"
        /// and "Amra" becomes "Aa". A null name makes Replace throw.
        /// </summary>
        private string CleanPayerName(string payerName, List<string> blackListedWords)
        {
            foreach (var blackWord in blackListedWords)
            {
                payerName = payerName.Replace(blackWord, string.Empty, StringComparison.OrdinalIgnoreCase).Trim();
            }
            return payerName;
        }


        /// <summary>
        /// Checks a batch of payment references for normalisation against one payer name. The
        /// blacklist and the matching payments are fetched once, then each requested reference,
        /// found or not, gets exactly one result entry in request order with a status message.
        /// Succeeded is set to true for the batch; the outcome of each reference is in its own
        /// entry.
        /// </summary>
        public async Task<Response<List<CollectionReportNormDto>>> GetCollectionSearchNorm(CollectionSearchNormRequestDto input, CancellationToken cancellationToken)
        {

            var response = new Response<List<CollectionReportNormDto>>();
            var paymentList = new List<CollectionReportNormDto>();

            var blackListedWords = await GetBlacklistedWordsAsync(cancellationToken);
            var queriedResult = await GetCollectionNormSearch(input.PaymentReferences);

            foreach (var paymentReference in input.PaymentReferences)
            {
                var customClass = new CollectionReportNormDto()
                {
                    PaymentReference = paymentReference
                };
                // References are compared after trimming on both sides. If two fetched rows trim
                // to the same reference, SingleOrDefault throws and the exception leaves the
                // method.
                var collectionResult = queriedResult.SingleOrDefault(x => x.PaymentRefNumber.Trim() == paymentReference.Trim());

                if (collectionResult != null)
                {
                    // A payer ID on the search result, or a UTIN on its report, counts as an
                    // identity already being present.
                    var isPayerIdOrTinAvailable = !string.IsNullOrWhiteSpace(collectionResult.PayerId) || !string.IsNullOrWhiteSpace(collectionResult.collectionReport?.PayerUtin);

                    // A payment that is already normalised or that already carries a payer ID or
                    // TIN is not offered again for normalisation.
                    if (collectionResult.IsNormalised || isPayerIdOrTinAvailable)
                    {
                        // When the skip comes only from a payer ID or TIN, with no normalisation
                        // record, the null-conditional parts print as empty text in the message.
                        customClass.StatusMessage = $"Payment already normalised to {collectionResult.CollectionNormalisation?.NormalisedTo} on {collectionResult.CollectionNormalisation?.DateNormalised:dd/MM/yyyy hh:mm:ss tt} by {collectionResult.CollectionNormalisation?.NormalisedBy}";
                    }
                    else
                    {
                        // Both names are trimmed and compared with the blacklist and the fixed
                        // arguments 3 and 1; a null input name makes Trim throw.
                        var isNameCompared = _coreUtils.NameComparison(input.PayerName.Trim(), collectionResult.PayerName.Trim(), blackListedWords, 3, 1);

                        // The report is returned only when the name check passes, so a failed
                        // match gives a status message and no payment data.
                        customClass.CollectionReport = isNameCompared ? collectionResult : null;
                        customClass.StatusMessage = isNameCompared ? "Payment found" : "Payment failed name verification";
                        customClass.Status = isNameCompared;
                    }
                }
                else
                {
                    customClass.StatusMessage = "Payment not found";
                }
                paymentList.Add(customClass);
            }
            response.Data = paymentList;
            response.Succeeded = true;
            return response;
        }

        /// <summary>
        /// Checks only that a merchant code is present. A blank code writes a
        /// PostedTransactionError row and returns INVALID_MERCHANT_CODE with the GENERAL_ERROR
        /// status code and Status left unset. Any other code returns the success code without
        /// writing anything. A null msg makes the message start with " :: Merchant / Platform
        /// validation failed".
        /// </summary>
        public async Task<ResponseStatusEntity> InsertMerchantValidationErrors(string merchantCode, string msg = null)
        {

            ResponseStatusEntity response = new ResponseStatusEntity();

            try
            {
                PostedTransactionError transactionError = new PostedTransactionError();
                ErrorCode messageObj;
                if(string.IsNullOrWhiteSpace(merchantCode))
                {
                    
                    transactionError.ExceptionMessage = msg + $" :: Merchant / Platform validation failed";
                    transactionError.PostDetails = false;
                    // DateTime.Now stores the server's local time, not UTC.
                    transactionError.PostedDate = DateTime.Now;
                    transactionError.MerchantCode = merchantCode;
                    
                    messageObj = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.GENERAL_ERROR);

                    response.ErrorCodeEnum = ErrorCodeEnum.INVALID_MERCHANT_CODE;
                    response.StatusMessage = msg + $" :: Merchant / Platform validation failed";
                    response.StatusCode = messageObj.StatusCode;
                    _context.PostedTransactionErrors.Add(transactionError);
                    // SaveChangesAsync writes every change the context is tracking, not only this
                    // error row.
                    await _context.SaveChangesAsync();
                    return response;
                }                

                messageObj = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.MS_GENERIC_SUCCESS); 
                response.Status = true;
                response.ErrorCodeEnum = ErrorCodeEnum.MS_GENERIC_SUCCESS;
                response.StatusMessage = messageObj.StatusDescription;
                response.StatusCode = messageObj.StatusCode;

            }
            catch (Exception)
            {
                var messageObj = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.GENERAL_ERROR);
                response.ErrorCodeEnum = ErrorCodeEnum.GENERAL_ERROR;
                response.StatusMessage = messageObj.StatusDescription;
                response.StatusCode = messageObj.StatusCode;
            }

            return response;

        }
    }

}
