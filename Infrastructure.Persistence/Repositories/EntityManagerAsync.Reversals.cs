/*
 * Records payment reversals for a merchant in the ReversedCollections table through the shared
 * _context. ProcessReversedTransaction and UpdateReversedTransaction are thin wrappers that return
 * the merchant code with the status code and message from InsertReversedTransactions and
 * UpdateReversedTransactions. Insert copies an incoming reversal DTO into a new
 * ReversedCollection. Update finds the original CollectionReports row named by the DTO's
 * ReversalID, copies it into ReversedCollections, and removes it and its normalisation row. Each
 * worker resolves RevenueId and AgencyId by joining revenues to agencies on merchant, agency and
 * revenue codes, calls SaveChanges at most once, and turns any exception into a SystemIssue status
 * instead of throwing.
 */
using Application.Dtos;
using Application.Enums;
using Application.Interfaces;
using Application.PaymentNotificationResponses;
using AutoMapper;
using Domain.Entities;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.Helpers;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// A null colReport returns a freshly constructed response with no ResponseObject and no
        /// status copied in. Otherwise the response carries the merchant code and the insert's
        /// status code and message.
        /// </summary>
        public GalriNoResponseStatusEntity<Application.Models.Collections.CollectionReportOutput> ProcessReversedTransaction(CollectionReportsDto colReport, string merchantcode, string reversalMessage = null)
        {
            var res = new GalriNoResponseStatusEntity<Application.Models.Collections.CollectionReportOutput>();

            if (colReport != null)
            {
                res = new GalriNoResponseStatusEntity<Application.Models.Collections.CollectionReportOutput>()
                {
                    ResponseObject = new Application.Models.Collections.CollectionReportOutput
                    {
                        MerchantCode = merchantcode
                    }
                };

                var status = InsertReversedTransactions(colReport, merchantcode, reversalMessage);

                // The RecordNotSaved error code object only carries the value, because its
                // StatusCode is overwritten. For example, a SystemIssue code from a failed insert
                // passes straight through to res.StatusCode.
                ErrorCode errCd = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.RecordNotSaved);
                errCd.StatusCode = status.StatusCode;

                res.StatusCode = errCd.StatusCode;
                res.StatusMessage = status.StatusMessage;
            }

            return res;
        }

        /// <summary>
        /// Same shape as ProcessReversedTransaction, but it delegates to
        /// UpdateReversedTransactions, so a null colReport again yields an empty response.
        /// </summary>
        public GalriNoResponseStatusEntity<Application.Models.Collections.CollectionReportOutput> UpdateReversedTransaction(CollectionReportsDto colReport, string merchantcode, string reversalMessage = null)
        {
            var res = new GalriNoResponseStatusEntity<Application.Models.Collections.CollectionReportOutput>();

            if (colReport != null)
            {
                res = new GalriNoResponseStatusEntity<Application.Models.Collections.CollectionReportOutput>()
                {
                    ResponseObject = new Application.Models.Collections.CollectionReportOutput
                    {
                        MerchantCode = merchantcode
                    }
                };

                var status = UpdateReversedTransactions(colReport, merchantcode, reversalMessage);

                // As in ProcessReversedTransaction, only the update's status code ends up in
                // res.StatusCode.
                ErrorCode errCd = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.RecordNotSaved);
                errCd.StatusCode = status.StatusCode;

                res.StatusCode = errCd.StatusCode;
                res.StatusMessage = status.StatusMessage;
            }

            return res;
        }

        /// <summary>
        /// On success rs is returned as constructed, with no status fields set. Only the null-input
        /// path and the exception path fill it in.
        /// </summary>
        public ResponseStatusEntity InsertReversedTransactions(CollectionReportsDto reversedRecord, string merchantcode, string reversalMessage = null)
        {
            ResponseStatusEntity rs = new();
            try
            {
                ReversedCollection newRecord = new();
                if (reversedRecord != null)
                {
                    // Resolves the internal ids for the DTO's agency and revenue codes under this
                    // merchant. Distinct collapses duplicate join rows. If two different pairs
                    // remain, SingleOrDefault throws; if none match, rec is null and reading
                    // rec.RevenueId throws. Both cases end in the SystemIssue catch with nothing
                    // saved.
                    var rec = (from a in _context.CollectionRevenues
                               join b in _context.CollectionAgencys
                               on a.AgencyId equals b.AgencyId
                               where b.MerchantCode == merchantcode
                               && b.AgencyCode == reversedRecord.AgencyCode
                               && a.RevenueCode == reversedRecord.RevenueCode
                               select new
                               {
                                   a.RevenueId,
                                   b.AgencyId
                               }).Distinct().SingleOrDefault();

                    // Every payment field is copied from the incoming DTO. CreatedDate and
                    // ReversedDate are both stamped with local DateTime.Now, and ReversalComment
                    // comes from the caller's message rather than from the DTO.
                    newRecord = new ReversedCollection()
                    {
                        MerchantCode = merchantcode,
                        ColProviderCode = reversedRecord.ColProviderCode,
                        ChannelCode = reversedRecord.ChannelCode,
                        PaymentRefNumber = reversedRecord.PaymentRefNumber,
                        PaymentDate = reversedRecord.PaymentDate,
                        Amount = reversedRecord.Amount,
                        PayerName = reversedRecord.PayerName,
                        PayerID = reversedRecord.PayerID,
                        DepositSlipNumber = reversedRecord.DepositSlipNumber,
                        TelephoneNumber = reversedRecord.TelephoneNumber,
                        PaymentMethodCode = reversedRecord.PaymentMethodCode,
                        PaymentValueStatusCode = reversedRecord.PaymentValueStatusCode,
                        ValueStatus = reversedRecord.ValueStatus,
                        ValueDate = reversedRecord.ValueDate,
                        ReceiptNo = reversedRecord.ReceiptNo,
                        IcmaReceipt = reversedRecord.IcmaReceipt,
                        RevenueId = rec.RevenueId,
                        RevenueCode = reversedRecord.RevenueCode,
                        RevenueName = reversedRecord.RevenueName,
                        AgencyId = rec.AgencyId,
                        AgencyCode = reversedRecord.AgencyCode,
                        AgencyName = reversedRecord.AgencyName,
                        BankCode = reversedRecord.BankCode,
                        BankName = reversedRecord.BankName,
                        BranchId = reversedRecord.BranchId,
                        BranchCode = reversedRecord.BranchCode,
                        BranchName = reversedRecord.BranchName,
                        ChequeNumber = reversedRecord.ChequeNumber,
                        ChequeBankCode = reversedRecord.ChequeBankCode,
                        ChequeBankName = reversedRecord.ChequeBankName,
                        PostedBy = reversedRecord.PostedBy,
                        CreatedDate = DateTime.Now,
                        IsReversed = reversedRecord.IsReversed,
                        ReversalComment = reversalMessage,
                        ReversedDate = DateTime.Now,
                        ReversalId = reversedRecord.ReversalID,
                        TransactionReference = reversedRecord.TransactionReference
                    };

                    if (newRecord != null)
                    {
                        _context.ReversedCollections.Add(newRecord);
                    }

                    // Persists the new reversal row. A database failure here is also reported as
                    // SystemIssue.
                    _context.SaveChanges();
                }
                else
                {
                    var err1 = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.RecordNotSaved);
                    // A null DTO is reported with the RecordNotSaved code and description, and
                    // Status is set to true on this path.
                    rs.Status = true;
                    rs.ErrorCodeEnum = ErrorCodeEnum.RecordNotSaved;
                    rs.StatusMessage = err1.StatusDescription;
                    rs.StatusCode = err1.StatusCode;
                }
            }
            catch (Exception ex)
            {
                var err = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.SystemIssue);
                rs.ErrorCodeEnum = ErrorCodeEnum.SystemIssue;
                // The exception text is used only when the SystemIssue entry has no description.
                rs.StatusMessage = err.StatusDescription ?? ex.Message;
                rs.StatusCode = err.StatusCode;
            }

            return rs;
        }

        /// <summary>
        /// Handles two cases, depending on whether the original payment still exists in
        /// CollectionReports. If it is found, it is moved into ReversedCollections; if not, an
        /// existing reversal row only gets its comment updated. When neither is found, nothing is
        /// saved and rs is returned as constructed, without an error code.
        /// </summary>
        public ResponseStatusEntity UpdateReversedTransactions(CollectionReportsDto reversedRecord, string merchantcode, string reversalMessage = null)
        {
            ResponseStatusEntity rs = new();
            try
            {
                ReversedCollection newRecord = new();
                if (reversedRecord != null)
                {
                    // Looks up an already stored reversal by the DTO's own payment reference,
                    // provider and channel. More than one match throws into the catch.
                    var rec = _context.ReversedCollections.SingleOrDefault(x => x.PaymentRefNumber == reversedRecord.PaymentRefNumber && x.ColProviderCode == reversedRecord.ColProviderCode && x.ChannelCode == reversedRecord.ChannelCode);
                    // The original payment is found by matching its PaymentRefNumber against the
                    // DTO's ReversalID. The DTO's ReversalID must therefore hold the reference of
                    // the payment being reversed.
                    var upRec = _context.CollectionReports.SingleOrDefault(x => x.PaymentRefNumber == reversedRecord.ReversalID && x.ColProviderCode == reversedRecord.ColProviderCode && x.ChannelCode == reversedRecord.ChannelCode);
                    if (upRec != null)
                    {
                        // The ids are resolved from the DTO's agency and revenue codes, not from
                        // upRec's, under the same Distinct and SingleOrDefault rules as
                        // InsertReversedTransactions.
                        var rec1 = (from a in _context.CollectionRevenues
                                    join b in _context.CollectionAgencys
                                    on a.AgencyId equals b.AgencyId
                                    where b.MerchantCode == merchantcode
                                    && b.AgencyCode == reversedRecord.AgencyCode
                                    && a.RevenueCode == reversedRecord.RevenueCode
                                    select new
                                    {
                                        a.RevenueId,
                                        b.AgencyId
                                    }).Distinct().SingleOrDefault();

                        // Unlike InsertReversedTransactions, payment data comes from the stored
                        // upRec, so the original CreatedDate, platform, normalisation details and
                        // user id are kept. Only ReversalComment and ReversedDate are new, and
                        // ReversalId is not set.
                        newRecord = new ReversedCollection()
                        {
                            MerchantCode = merchantcode,
                            ColProviderCode = upRec.ColProviderCode,
                            ChannelCode = upRec.ChannelCode,
                            PaymentRefNumber = upRec.PaymentRefNumber,
                            PaymentDate = upRec.PaymentDate,
                            Amount = upRec.Amount,
                            PayerName = upRec.PayerName,
                            PayerID = upRec.PayerID,
                            DepositSlipNumber = upRec.DepositSlipNumber,
                            TelephoneNumber = upRec.TelephoneNumber,
                            PaymentMethodCode = upRec.PaymentMethodCode,
                            PaymentValueStatusCode = upRec.PaymentValueStatusCode,
                            ValueStatus = upRec.ValueStatus,
                            ValueDate = upRec.ValueDate,
                            ReceiptNo = upRec.ReceiptNo,
                            IcmaReceipt = upRec.IcmaReceipt,
                            RevenueId = rec1.RevenueId,
                            RevenueCode = upRec.RevenueCode,
                            RevenueName = upRec.RevenueName,
                            AgencyId = rec1.AgencyId,
                            AgencyCode = upRec.AgencyCode,
                            AgencyName = upRec.AgencyName,
                            BankCode = upRec.BankCode,
                            BankName = upRec.BankName,
                            BranchId = upRec.BranchId,
                            BranchCode = upRec.BranchCode,
                            BranchName = upRec.BranchName,
                            ChequeNumber = upRec.ChequeNumber,
                            ChequeBankCode = upRec.ChequeBankCode,
                            ChequeBankName = upRec.ChequeBankName,
                            PostedBy = upRec.PostedBy,
                            CreatedDate = upRec.CreatedDate,
                            IsReversed = upRec.IsReversed,
                            ReversalComment = reversalMessage,
                            ReversedDate = DateTime.Now,
                            TransactionReference = upRec.TransactionReference,
                            PlatformCode = upRec.PlatformCode,
                            NormalisedBy = upRec.NormalisedBy,
                            NormalisedDate = upRec.NormalisedDate,
                            UserId = upRec.UserId
                        };


                        if (newRecord != null)
                        {
                            _context.ReversedCollections.Add(newRecord);
                        }

                        // Removes the first normalisation row for the original reference, matched
                        // on PaymentRefNumber alone without provider or channel.
                        var rec3 = _context.CollectionReportNormalisations.FirstOrDefault(s => s.PaymentRefNumber == upRec.PaymentRefNumber);
                        if (rec3 != null)
                            _context.CollectionReportNormalisations.Remove(rec3);


                        // The report row is also removed by PaymentRefNumber alone. These changes
                        // are only staged and are written by the SaveChanges below.
                        var rec4 = _context.CollectionReports.FirstOrDefault(c => c.PaymentRefNumber == upRec.PaymentRefNumber);
                        if (rec4 != null)
                            _context.CollectionReports.Remove(rec4);

                        upRec.IsReversed = true;
                        upRec.ReversedDate = DateTime.Now;
                    }
                    // Reached when the original payment is no longer in CollectionReports but a
                    // reversal row already exists. Only its comment is refreshed.
                    if (upRec == null && rec != null)
                    {
                        rec.ReversalComment = reversalMessage;
                    }

                    // A single SaveChanges commits either the staged add and removals or the
                    // comment update. When neither row exists, nothing is written.
                    if (rec != null || upRec != null)
                    {
                        _context.SaveChanges();
                    }
                }
                else
                {
                    var err1 = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.RecordNotSaved);
                    rs.Status = true;
                    rs.ErrorCodeEnum = ErrorCodeEnum.RecordNotSaved;
                    rs.StatusMessage = err1.StatusDescription;
                    rs.StatusCode = err1.StatusCode;
                }
            }
            catch (Exception)
            {
                // Unlike InsertReversedTransactions, the exception message is not used as a
                // fallback description.
                var err = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.SystemIssue);
                rs.ErrorCodeEnum = ErrorCodeEnum.SystemIssue;
                rs.StatusMessage = err.StatusDescription;
                rs.StatusCode = err.StatusCode;
            }

            return rs;
        }
    }
}
