/*
 * Handles payment splitting and local receipt printing across two databases: _context holds the
 * source collection reports and split rows, and _valmefenRevenueContext holds the destination
 * tblCollectionReports. ProcessPaymentSplittingAsync checks a split request against the source
 * records. Inside a transaction it then stores a copy of the parent payment and one split row per
 * child, and flags the parent as split. PrintReceiptLocalAsync then either inserts a destination
 * row for a split child or refreshes an ordinary payment's destination row and marks it pending
 * for download. A split receipt can only be printed after splitting, because the print path reads
 * the split rows that splitting writes. Every path returns a MessageClass with StatusId 1 on
 * success or -1 on failure, and caught exceptions also become -1.
 */
using Application;
using Application.Commands;
using Application.Dtos;
using Application.Interfaces;
using AutoMapper;
using Domain.Entities;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Takes one of two paths, chosen by IsSplittedReceipt. Only split receipts add a new
        /// destination row; ordinary payments update the existing one. Each lookup that finds
        /// nothing returns -1 at once with a message naming the table or database that lacked the
        /// reference.
        /// </summary>
        public async  Task<MessageClass> PrintReceiptLocalAsync(PrintReceiptLocalCommand request, CancellationToken cancellationToken)
        {
            // The early failure returns fill in this shared instance. The success and save-failure
            // returns build new MessageClass objects instead.
            MessageClass response = new MessageClass();
            var _collectionReports = new List<CollectionReport>();
            var _splittedCollectionReports = new List<CollectionSplittedReport>();
            TblCollectionReportDto tblCollectionReportDto = new TblCollectionReportDto();
            try
            {
                if (request.IsSplittedReceipt)
                {
                    // Finds rows whose own PaymentRefNumber equals the request. For a child
                    // written by splitting, this is the SplitedPaymentRefNumber, and its
                    // ParentPaymentRefNumber points back to the original payment.
                    _splittedCollectionReports = await _context.CollectionSplittedReport.Where(x => x.PaymentRefNumber == request.PaymentRefNumber).ToListAsync(cancellationToken).ConfigureAwait(false);
                    if (_splittedCollectionReports.Count == 0)
                    {
                        response.StatusId = -1;
                        response.StatusMessage = $"Splitted Payment Reference No. - {request.PaymentRefNumber} - Not Found in splitted table.";
                        return response;
                    }

                    // The child reference must also exist as a source collection report under the
                    // same number. Splitting in this file writes no such row, so it has to come
                    // from elsewhere.
                    _collectionReports = await _context.CollectionReports.Where(x => x.PaymentRefNumber == request.PaymentRefNumber).ToListAsync(cancellationToken).ConfigureAwait(false);
                    if (_collectionReports.Count == 0)
                    {
                        response.StatusId = -1;
                        response.StatusMessage = $"Splitted Payment Reference No. - {request.PaymentRefNumber} - Not Found in collection report table.";
                        return response;
                    }

                    // Only the first row of each list is used. Any further split or collection
                    // rows with the same reference are ignored.
                    var _splittedCollectionReportfirst = _splittedCollectionReports.FirstOrDefault();
                    var _collectionreportfirst = _collectionReports.FirstOrDefault();

                    if (_collectionreportfirst != null && _splittedCollectionReportfirst != null)
                    {
                        // The lookup uses the parent's reference, not the requested one. The new
                        // row takes ApplicationID, Status, town, cheque bank list ID, return date,
                        // payment method, channel and provider from the parent's destination row.
                        var _cmuPayment = await _valmefenRevenueContext.tblCollectionReports.Where(x => x.PaymentRefNumber == _splittedCollectionReportfirst.ParentPaymentRefNumber)

                        .ToListAsync(cancellationToken).ConfigureAwait(false);

                        //Payment not processed in the    destination database
                        if (!_cmuPayment.Any())
                        {
                            response.StatusId = -1;
                            response.StatusMessage = $"Parent Payment record not found in destination database for {_splittedCollectionReportfirst.ParentPaymentRefNumber}.";
                            return response;
                        }

                        // When several destination rows share the parent reference, only the first
                        // supplies the borrowed fields.
                        var _CmuPaymentFirst = _cmuPayment.First();

                        // The new destination row combines three sources. Amount, payer, receipt,
                        // cheque and bank/agency/branch codes come from the split row. Provider,
                        // channel, currency, IDs, revenue name, reversal and normalisation data
                        // come from the source report. Application, status and town data come from
                        // the parent's destination row. ChequeStatus takes the source report's
                        // ValueStatus, and fields with no source are left null.
                        tblCollectionReportDto = new TblCollectionReportDto
                        {
                            MerchantCode = _appSettings.MerchantCode,
                            ProviderCode = _collectionreportfirst.ColProviderCode,
                            ChannelCode = _collectionreportfirst.ChannelCode,
                            PaymentRefNumber = request.PaymentRefNumber,
                            CurrencyCode = _collectionreportfirst.CurrencyCode,
                            DebitTranID = null,
                            CMUDownloadStatus = null,
                            TaxSmartDownloadStatus = null,
                            Memo = null,
                            OGVASUploadStatus = null,
                            HomeOwnersStatus = null,
                            UploadStatus = null,
                            UsedBy = null,
                            DateUsed = null,
                            ApprovedBy = null,
                            DateApproved = null,
                            Approval = null,
                            ConsultantsDownloadStatus = null,
                            MappingConditionDescription = null,
                            isBreakDown = null,
                            isBulk = null,
                            ReversalID = _collectionreportfirst.ReversalId,
                            UpdateMessage = null,
                            RoadTaxTransferStatus = null,
                            NormalisedBy = _collectionreportfirst.NormalisedBy,

                            DateNormalised = _collectionreportfirst.NormalisedDate,
                            AssessmentNumber = _collectionreportfirst.AssessmentNo,
                            ApplicationID = _CmuPaymentFirst.ApplicationID,
                            DateUpdated = null,
                            Amount = _splittedCollectionReportfirst.Amount,
                            PayerName = _splittedCollectionReportfirst.PayerName,
                            PayerID = _splittedCollectionReportfirst.PayerID,
                            PayerAddress = _splittedCollectionReportfirst.PayerAddress,
                            DepositSlipNumber = _splittedCollectionReportfirst.DepositSlipNumber,
                            TelephoneNumber = _splittedCollectionReportfirst.TelephoneNumber,
                            PaymentMethodCode = _splittedCollectionReportfirst.PaymentMethodCode,
                            PaymentValueStatusCode = _splittedCollectionReportfirst.PaymentValueStatusCode,
                            ValueStatus = _splittedCollectionReportfirst.ValueStatus,
                            DateCreated = _collectionreportfirst.CreatedDate,
                            CentralDownload = null,
                            ControlNumber = null,
                            PrintedDate = null,
                            PrintedBy = null,
                            GeneratedBy = null,
                            ReceiptDownloadStatus = null,
                            AmountWords = "",
                            Status = _CmuPaymentFirst.Status,
                            PostedBy = _splittedCollectionReportfirst.PostedBy,

                            ChequeValueDate = _splittedCollectionReportfirst.ValueDate,
                            ReceiptNo = _splittedCollectionReportfirst.ReceiptNo,
                            ReceiptDate = _splittedCollectionReportfirst.ReceiptDate,
                            ICMAeReceipts = null,
                            EReceiptsDate = _splittedCollectionReportfirst.IcmaReceiptDate,
                            EReceipts = _splittedCollectionReportfirst.IcmaReceipt,
                            StationCode = null,
                            TownName = _CmuPaymentFirst.TownName,
                            TownListID = _CmuPaymentFirst.TownListID,
                            DateChequeReturned = _CmuPaymentFirst.DateChequeReturned,
                            ChequeBankCodeName = _splittedCollectionReportfirst.ChequeBankName,
                            ChequeBankCodeListID = _CmuPaymentFirst.ChequeBankCodeListID,
                            ChequeNumber = _splittedCollectionReportfirst.ChequeNumber,
                            PaymentMethod = _CmuPaymentFirst.PaymentMethod,
                            ChequeStatus = _collectionreportfirst.ValueStatus,
                            RevenueId = _collectionreportfirst.RevenueId,
                            RevenueCode = _splittedCollectionReportfirst.RevenueCode,
                            RevenueName = _collectionreportfirst.RevenueName,
                            AgencyId = _collectionreportfirst.AgencyId,
                            AgencyCode = _splittedCollectionReportfirst.AgencyCode,
                            AgencyName = _splittedCollectionReportfirst.AgencyName,
                            BankCode = _splittedCollectionReportfirst.BankCode,
                            BankName = _splittedCollectionReportfirst.BankName,
                            BranchId = _collectionreportfirst.BranchId,
                            BranchCode = _splittedCollectionReportfirst.BranchCode,
                            BranchName = _splittedCollectionReportfirst.BranchName,
                            PaymentDate = _splittedCollectionReportfirst.PaymentDate,
                            Channel = _CmuPaymentFirst.Channel,
                            Provider = _CmuPaymentFirst.Provider
                        };


                        // AutoMapper turns the DTO into the entity. AddAsync only starts tracking
                        // it, and the insert happens at SaveChangeAsync.
                        var _tblCollectionReports = _mapper.Map<TblCollectionReport>(tblCollectionReportDto);
                        await _valmefenRevenueContext.AddAsync(_tblCollectionReports, cancellationToken);

                        // Zero rows reported means failure. Nothing here checks whether a
                        // destination row for the child reference already exists, so repeating the
                        // call for the same reference adds another row.
                        var rowsAffected = await _valmefenRevenueContext.SaveChangeAsync(cancellationToken);

                        if (rowsAffected > 0)
                        {
                            return new MessageClass
                            {
                                StatusId = 1,
                                StatusMessage = $"Splitted Payment is now available for download locally for - {request.PaymentRefNumber}."
                            };
                        }
                        else
                        {
                            return new MessageClass
                            {
                                StatusId = -1,
                                StatusMessage = $"Unable to process record successfully For :- {request.PaymentRefNumber}"
                            };
                        }

                    }
                    else
                    {
                        return new MessageClass
                        {
                            StatusId = -1,
                            StatusMessage = $"Payment not found For Payment Ref. No. :- {request.PaymentRefNumber}"
                        };
                    }
                }

                // Non-split path. The payment must exist in the source database, and a destination
                // row under the same reference must already exist for it to update.
                _collectionReports = await _context.CollectionReports.Where(x => x.PaymentRefNumber == request.PaymentRefNumber).ToListAsync(cancellationToken).ConfigureAwait(false);
                if (_collectionReports.Count == 0)
                {
                    response.StatusId = -1;
                    response.StatusMessage = $"Payment record not found in source database for {request.PaymentRefNumber}.";
                    return response;
                }

                var _cmuPayments = await _valmefenRevenueContext.tblCollectionReports.Where(x => x.PaymentRefNumber == request.PaymentRefNumber)

                   .ToListAsync(cancellationToken).ConfigureAwait(false);

                //Payment not processed in the    destination database
                if (!_cmuPayments.Any())
                {
                    response.StatusId = -1;
                    response.StatusMessage = $"Payment record not found in destination database for {request.PaymentRefNumber}.";
                    return response;
                }

                // When several rows match on either side, only the first source row is copied, and
                // only onto the first destination row.
                var _collectionReportfirst = _collectionReports.First();
                var _cmuPaymentfirst = _cmuPayments.First();
                // The destination entity came from a tracking query. Assigning these properties is
                // enough for SaveChangeAsync to issue an update, and no explicit Update call is
                // needed. The copied fields are payer, revenue, agency, bank, branch and channel
                // code.
                _cmuPaymentfirst.PayerName = _collectionReportfirst.PayerName;
                _cmuPaymentfirst.PayerID = _collectionReportfirst.PayerID;
                _cmuPaymentfirst.PayerAddress = _collectionReportfirst.PayerAddress;
                _cmuPaymentfirst.RevenueCode = _collectionReportfirst.RevenueCode;
                _cmuPaymentfirst.RevenueId = _collectionReportfirst.RevenueId;
                _cmuPaymentfirst.RevenueName = _collectionReportfirst.RevenueName;
                _cmuPaymentfirst.AgencyCode = _collectionReportfirst.AgencyCode;
                _cmuPaymentfirst.AgencyId = _collectionReportfirst.AgencyId;
                _cmuPaymentfirst.AgencyName = _collectionReportfirst.AgencyName;
                _cmuPaymentfirst.BankCode = _collectionReportfirst.BankCode;
                _cmuPaymentfirst.BankName = _collectionReportfirst.BankName;
                _cmuPaymentfirst.BranchCode = _collectionReportfirst.BranchCode;
                _cmuPaymentfirst.BranchId = _collectionReportfirst.BranchId;
                _cmuPaymentfirst.BranchName = _collectionReportfirst.BranchName;
                _cmuPaymentfirst.ChannelCode = _collectionReportfirst.ChannelCode;
                // Uses local server time, not UTC.
                _cmuPaymentfirst.DateUpdated = DateTime.Now;
                // Both download flags are reset to "Pending". The success message reports this as
                // the payment being available for download again.
                _cmuPaymentfirst.CentralDownload = "Pending";
                _cmuPaymentfirst.ReceiptDownloadStatus = "Pending";


                // DateUpdated is reset on every call, so the entity is normally seen as modified
                // even when the copied values are unchanged.
                var rowsAffecteds = await _valmefenRevenueContext.SaveChangeAsync(cancellationToken);

                if (rowsAffecteds > 0)
                {
                    return new MessageClass
                    {
                        StatusId = 1,
                        StatusMessage = $"Modified Payment is now available for download locally for - {request.PaymentRefNumber}."
                    };
                }
                else
                {
                    return new MessageClass
                    {
                        StatusId = -1,
                        StatusMessage = $"Unable to process record successfully For :- {request.PaymentRefNumber}"
                    };
                }

            }
            catch (Exception Ex)
            {
                // The Output extension from the shared helpers supplies the message text. Every
                // exception becomes a -1 response instead of propagating.
                string exMessage = Ex.Output();
                return new MessageClass
                {
                    StatusId = -1,
                    StatusMessage = exMessage
                };
            }
        }


        /// <summary>
        /// The checks run in a fixed order before anything is written. First the payment must
        /// exist. Then its total must equal AmountPaid and the children's total. No split may have
        /// been recorded before. Every child amount must be positive. Finally the first source row
        /// must have a positive balance. Only then does a transaction begin.
        /// </summary>
        public async Task<MessageClass> ProcessPaymentSplittingAsync(
    PaymentSplittingCommand request,
    CancellationToken cancellationToken)
        {
            var response = new MessageClass();

            try
            {
                // Logs the whole request serialised as JSON, including all child details.
                _logger.LogInformation("Splitted Recxord Received: {Request}", JsonConvert.SerializeObject(request));

                var collectionReports = await _context.CollectionReports
                    .Where(x => x.PaymentRefNumber == request.PaymentRefNumber)
                    .ToListAsync(cancellationToken)
                    .ConfigureAwait(false);

                if (!collectionReports.Any())
                {
                    return CreateResponse(response, -1, $"Payment Reference No. Not Found {request.PaymentRefNumber}");
                }

                // The helper writes the failure status and message into response itself, so
                // returning response here passes its message through.
                if (!ValidatePaymentAmounts(request, collectionReports, response))
                    return response;

                // Acts as a duplicate guard. A successful split adds a copy of the parent row
                // whose PaymentRefNumber is the parent reference, so any later request for the
                // same reference finds it and is rejected.
                var splittedReportsExist = await _context.CollectionSplittedReport
                    .Where(x => x.PaymentRefNumber == request.PaymentRefNumber)
                    .ToListAsync(cancellationToken)
                    .ConfigureAwait(false);

                if (splittedReportsExist.Any())
                {
                    return CreateResponse(response, -1, $"Request previously received for Payment Reference No. {request.PaymentRefNumber}");
                }

                // Runs after the sum check, so it catches lists that balance but contain bad
                // items. For example, children of 150 and -50 with AmountPaid 100 pass the sum
                // check and are rejected here.
                if (!ValidateSplittedAmounts(request, response))
                    return response;

                // Only the first source row's balance is checked. The same row is the one copied
                // and flagged as split.
                var firstReport = collectionReports.First();
                // The check is <= 0, so a zero balance is rejected as well as a negative one.
                if (firstReport.PaymentBalance <= 0)
                {
                    return CreateResponse(response, -1, $"Payment Balance can't be less than zero for Payment Ref. No. {request.PaymentRefNumber}");
                }

                // Everything added or flagged in ProcessMainAndSplittedRecordsAsync stays pending
                // in _context until the commit below.
                await _context.BeginTransactionAsync(cancellationToken);

                await ProcessMainAndSplittedRecordsAsync(firstReport, request, cancellationToken);

                // The result of CommitTransactionAsync is treated as a row count. Any value above
                // zero counts as success, and zero gives the "Unable to process" response.
                return await _context.CommitTransactionAsync(cancellationToken) > 0
                    ? CreateResponse(response, 1, $"Record received successfully for Payment Ref. No. {request.PaymentRefNumber}")
                    : CreateResponse(response, -1, $"Unable to process record for Payment Ref. No. {request.PaymentRefNumber}");
            }
            catch (Exception ex)
            {
                var exMessage = ex.Output();
                // Only the exception message is logged at critical level. The caller receives the
                // Output text instead.
                _logger.LogCritical(ex.Message);
                return CreateResponse(response, -1, exMessage);
            }
        }

        /// <summary>
        /// Mutates and returns the same instance it is given, so callers in this file return the
        /// shared response object, not a new one.
        /// </summary>
        private MessageClass CreateResponse(MessageClass response, int statusId, string statusMessage)
        {
            response.StatusId = statusId;
            response.StatusMessage = statusMessage;
            return response;
        }

        /// <summary>
        /// Makes two exact equality checks against AmountPaid. For example, source rows of 60 and
        /// 40 give 100, so AmountPaid must be 100 and the children must also total 100, such as 70
        /// and 30. On the first mismatch it fills response, logs a warning and returns false.
        /// </summary>
        private bool ValidatePaymentAmounts(
            PaymentSplittingCommand request,
            List<CollectionReport> collectionReports,
            MessageClass response)
        {
            // Sums every source row with this reference, not just the first one that is later
            // copied.
            var amount = collectionReports.Sum(x => x.Amount);
            if (amount != request.AmountPaid)
            {
                response.StatusId = -1;
                response.StatusMessage = $"Payment Amount {amount} must be equal to the requested amount {request.AmountPaid} for Payment Reference No. {request.PaymentRefNumber}.";
                _logger.LogWarning(response.StatusMessage);
                return false;
            }

            // SplitedAmount is nullable, and LINQ Sum skips null values. A child with no amount
            // therefore does not break this total, and ValidateSplittedAmounts rejects it
            // afterwards.
            var amountChild = request.PaymentSplittedDetail.Sum(x => x.SplitedAmount);
            if (amountChild != request.AmountPaid)
            {
                response.StatusId = -1;
                response.StatusMessage = $"Request Amount {request.AmountPaid} must be equal to the requested amount details {request.PaymentSplittedDetail.Sum(x => x.SplitedAmount)} for Payment Reference No. {request.PaymentRefNumber}.";
                _logger.LogWarning(response.StatusMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rejects the whole request if any child amount is missing, zero or negative. The ordering by
        /// payer name does not affect the result, because only whether the list is empty is checked.
        /// </summary>
        private bool ValidateSplittedAmounts(PaymentSplittingCommand request, MessageClass response)
        {
            var invalidItems = request.PaymentSplittedDetail
                .Where(p => p.SplitedAmount == null || p.SplitedAmount <= 0)
                .OrderBy(p => p.PayerName)
                .ToList();

            if (invalidItems.Any())
            {
                response.StatusId = -1;
                response.StatusMessage = $"Splitted Amount must be greater than Zero for Payment Reference No. {request.PaymentRefNumber}.";
                _logger.LogWarning(response.StatusMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds the copy of the parent first, then sets the split flag, then adds one child row per
        /// detail in request order. None of this is saved here; the caller's commit writes it all
        /// together.
        /// </summary>
        private async Task ProcessMainAndSplittedRecordsAsync(
            CollectionReport firstReport,
            PaymentSplittingCommand request,
            CancellationToken cancellationToken)
        {
            var collectionSplittedReportDto = CreateSplittedReportDto(firstReport, request);

            var collectionSplittedReport = _mapper.Map<CollectionSplittedReport>(collectionSplittedReportDto);
            _context.CollectionSplittedReport.Add(collectionSplittedReport);

            // firstReport was loaded through _context, so this flag is saved by the same commit as
            // the new rows, provided that context tracks its query results.
            firstReport.IsSplitted = true;

            // An empty detail list would add only the parent copy. In practice
            // ValidatePaymentAmounts rejects an empty list, because its zero total cannot equal a
            // payment amount that passed the positive-balance check.
            foreach (var item in request.PaymentSplittedDetail)
            {
                var childReportDto = CreateChildSplittedReportDto(item, firstReport, request);

                var childReport = _mapper.Map<CollectionSplittedReport>(childReportDto);
                await _context.CollectionSplittedReport.AddAsync(childReport, cancellationToken);
            }
        }

        /// <summary>
        /// Builds the split-table copy of the parent payment under its own reference number, with
        /// no ParentPaymentRefNumber set. PayerID is filled from PayerUtin rather than from the
        /// report's PayerID. SplittedOn and SplittedBy record the approval from the request.
        /// </summary>
        private CollectionSplittedReportDto CreateSplittedReportDto(CollectionReport report, PaymentSplittingCommand request)
        {
            return new CollectionSplittedReportDto
            {
                PayerName = report.PayerName,
                Amount = report.Amount,
                PayerUtin = report.PayerUtin,
                PayerID = report.PayerUtin,
                PayerAddress = report.PayerAddress,
                MerchantCode = report.MerchantCode,
                ColProviderCode = report.ColProviderCode,
                ChannelCode = report.ChannelCode,
                PaymentRefNumber = report.PaymentRefNumber,
                PaymentDate = report.PaymentDate,
                DepositSlipNumber = report.DepositSlipNumber,
                TelephoneNumber = report.TelephoneNumber,
                PaymentMethodCode = report.PaymentMethodCode,
                PaymentValueStatusCode = report.PaymentValueStatusCode,
                ValueStatus = report.ValueStatus,
                ValueDate = report.ValueDate,
                ReceiptNo = report.ReceiptNo,
                ReceiptDate = report.ReceiptDate,
                IcmaReceipt = report.IcmaReceipt,
                IcmaReceiptDate = report.IcmaReceiptDate,
                RevenueCode = report.RevenueCode,
                RevenueName = report.RevenueName,
                AgencyCode = report.AgencyCode,
                AgencyName = report.AgencyName,
                BankCode = report.BankCode,
                BankName = report.BankName,
                BranchCode = report.BranchCode,
                BranchName = report.BranchName,
                ChequeNumber = report.ChequeNumber,
                ChequeBankCode = report.ChequeBankCode,
                ChequeBankName = report.ChequeBankName,
                PostedBy = report.PostedBy,
                CreatedDate = report.CreatedDate,
                IsReversed = report.IsReversed,
                ReversedDate = report.ReversedDate,
                ReversalId = report.ReversalId,
                SplittedOn = request.ApprovedOn,
                SplittedBy = request.ApprovedBy,
                AssessmentNo = report.AssessmentNo,
                ControlNumber = report.ControlNumber,
                PaymentPeriod = report.PaymentPeriod,
                PlatformCode = report.PlatformCode,
                CurrencyCode = report.CurrencyCode
            };
        }

        /// <summary>
        /// Builds one child row. Its PaymentRefNumber is the child's own SplitedPaymentRefNumber,
        /// which PrintReceiptLocalAsync later looks up, and ParentPaymentRefNumber links it back to
        /// the original payment. Payment, bank and cheque data are inherited from the parent.
        /// Receipt and ICMA receipt dates both take the approval date. AssessmentNo and
        /// ControlNumber are not copied to children.
        /// </summary>
        private CollectionSplittedReportDto CreateChildSplittedReportDto(
            PaymentSplittedDetails item,
            CollectionReport parentReport,
            PaymentSplittingCommand request)
        {
            return new CollectionSplittedReportDto
            {
                PayerName = item.PayerName,
                Amount = item.SplitedAmount ?? decimal.Zero,
                PayerUtin = SessionNullChecker.ObjectToString(item.PayerUtin),
                PayerID = SessionNullChecker.ObjectToString(item.PayerUtin),
                PayerAddress = SessionNullChecker.ObjectToString(item.PayerAddress),
                MerchantCode = parentReport.MerchantCode,
                ColProviderCode = parentReport.ColProviderCode,
                ChannelCode = parentReport.ChannelCode,
                PaymentRefNumber = item.SplitedPaymentRefNumber,
                ParentPaymentRefNumber = parentReport.PaymentRefNumber,
                PaymentDate = parentReport.PaymentDate,
                DepositSlipNumber = parentReport.DepositSlipNumber,
                TelephoneNumber = parentReport.TelephoneNumber,
                PaymentMethodCode = parentReport.PaymentMethodCode,
                PaymentValueStatusCode = parentReport.PaymentValueStatusCode,
                ValueStatus = parentReport.ValueStatus,
                ValueDate = parentReport.ValueDate,
                ReceiptNo = item.SplittedReceiptNo,
                ReceiptDate = request.ApprovedOn,
                IcmaReceipt = item.SplittedIcmaReceipt,
                IcmaReceiptDate = request.ApprovedOn,
                RevenueCode = parentReport.RevenueCode,
                RevenueName = parentReport.RevenueName,
                AgencyCode = parentReport.AgencyCode,
                AgencyName = parentReport.AgencyName,
                BankCode = parentReport.BankCode,
                BankName = parentReport.BankName,
                BranchCode = parentReport.BranchCode,
                BranchName = parentReport.BranchName,
                ChequeNumber = parentReport.ChequeNumber,
                ChequeBankCode = parentReport.ChequeBankCode,
                ChequeBankName = parentReport.ChequeBankName,
                PostedBy = parentReport.PostedBy,
                CreatedDate = parentReport.CreatedDate,
                IsReversed = parentReport.IsReversed,
                ReversedDate = parentReport.ReversedDate,
                ReversalId = parentReport.ReversalId,
                SplittedOn = request.ApprovedOn,
                SplittedBy = request.ApprovedBy,
                PaymentPeriod = parentReport.PaymentPeriod,
                PlatformCode = parentReport.PlatformCode,
                CurrencyCode = parentReport.CurrencyCode
            };
        }

    }
}
