/*
 * Records duplicate payment lines found in a merchant's batch as posting errors. Lines are grouped
 * by reference number or receipt number, depending on the indicator. Each distinct key becomes one
 * PostedTransactionError, and each line sharing that key becomes a CollectionReportException
 * beneath it. Each child also gets revenue and agency ids looked up through the shared _context.
 * Everything is written with one SaveChanges call, and the outcome is reported as a
 * ResponseStatusEntity built from CollectionErrorCodes rather than as an exception.
 */
using Application;
using Application.Dtos;
using Application.Enums;
using Application.Interfaces;
using Application.PaymentNotificationResponses;
using AutoMapper;
using Dapper;
using Domain.Entities;
using Domain.Settings;
using Hangfire.Storage;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.Helpers;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Polly;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http.Json;
using System.Net.Mime;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        /// <summary>
        /// Returns CollectionPostedSuccessfully when the input is null, empty or saved without
        /// error, and returns ErrorCodeEnum.Error when the lookup or save throws. The indicator
        /// must be exactly "REF" or "REC"; the comparison is case-sensitive.
        /// </summary>
        public ResponseStatusEntity InsertDuplicateReceiptValidationErrors(List<CollectionReportsDto> dupRecord, string indicator,
            string merchantcode)
        {
            // Created outside the try so the catch block can fill in and return the same object.
            ResponseStatusEntity responseStatus = new();
            try
            {
                // Collects one parent error per distinct duplicate key; these are added to the
                // context together after both loops.
                List<PostedTransactionError> errors = new();

                PostedTransactionError error = new();
                List<CollectionReportException> Rerror = new();
                CollectionReportException Reerror = new();
                List<CollectionReportException> ReceiptErrors = new();

                // A null or empty list skips all database work yet still falls through to the
                // success response below.
                if ((dupRecord != null) && (dupRecord.Count > 0))
                {
                    // Any indicator other than "REF" or "REC" adds nothing to errors, though
                    // SaveChanges below still runs.
                    if (indicator == "REF")
                    {
                        // For example, lines with references A, A and B give two parent errors: A
                        // with two child exceptions and B with one.
                        foreach (var item in dupRecord.Select(d => d.PaymentRefNumber).Distinct().ToList())
                        {
                            // A fresh parent per key keeps each group's children in its own
                            // CollectionReportExceptions collection.
                            error = new PostedTransactionError();
                            // With reference X1 and merchant M9 this reads "Duplicate Reference
                            // Number ( X1 )in batch from this Merchant Code M9"; the same text is
                            // copied onto every child row.
                            error.ExceptionMessage = @"Duplicate Reference Number ( " + item + " )in batch from this Merchant Code " + merchantcode;
                            error.PostDetails = true;
                            // DateTime.Now is local server time, as is CreatedDate on the
                            // children.
                            error.PostedDate = DateTime.Now;

                            // The whole list is rescanned for each distinct key, so work grows
                            // with keys times lines, plus one database query per line.
                            foreach (var itemDetails in dupRecord.Where(d => d.PaymentRefNumber == item).ToList())
                            {
                                // The revenue/agency lookup runs one query per line, filtered by
                                // merchant, agency code and revenue code. SingleOrDefault throws
                                // if more than one distinct (RevenueId, AgencyId) pair matches,
                                // and the catch then turns that into the Error status with nothing
                                // saved. With no configured pair both ids are stored as 0.
                                var revCode = _context.CollectionRevenues.Join(_context.CollectionAgencys, a => a.AgencyId, b => b.AgencyId, (a, b) => new { a, b })
                                    .Where(b => b.b.MerchantCode == merchantcode && b.b.AgencyCode == itemDetails.AgencyCode && b.a.RevenueCode == itemDetails.RevenueCode)
                                    .Select(b => new { b.a.RevenueId, b.b.AgencyId }).Distinct().SingleOrDefault();

                                // Nearly every field is copied from the incoming line, but
                                // MerchantCode comes from the method parameter, and the ids come
                                // from the lookup rather than from the DTO.
                                Reerror = new CollectionReportException()
                                {
                                    MerchantCode = merchantcode,
                                    ColProviderCode = itemDetails.ColProviderCode,
                                    ChannelCode = itemDetails.ChannelCode,
                                    PaymentRefNumber = itemDetails.PaymentRefNumber,
                                    PaymentDate = itemDetails.PaymentDate,
                                    Amount = itemDetails.Amount,
                                    PayerName = itemDetails.PayerName,
                                    PayerID = itemDetails.PayerID,
                                    DepositSlipNumber = itemDetails.DepositSlipNumber,
                                    TelephoneNumber = itemDetails.TelephoneNumber,
                                    PaymentMethodCode = itemDetails.PaymentMethodCode,
                                    PaymentValueStatusCode = itemDetails.PaymentValueStatusCode,
                                    ValueStatus = itemDetails.ValueStatus,
                                    ValueDate = itemDetails.ValueDate,
                                    ReceiptNo = itemDetails.ReceiptNo,
                                    IcmaReceipt = itemDetails.IcmaReceipt,
                                    RevenueId = revCode?.RevenueId ?? 0,
                                    RevenueCode = itemDetails.RevenueCode,
                                    RevenueName = itemDetails.RevenueName,
                                    AgencyId = revCode?.AgencyId ?? 0,
                                    AgencyCode = itemDetails.AgencyCode,
                                    AgencyName = itemDetails.AgencyName,
                                    BankCode = itemDetails.BankCode,
                                    BankName = itemDetails.BankName,
                                    BranchId = itemDetails.BranchId,
                                    BranchCode = itemDetails.BranchCode,
                                    BranchName = itemDetails.BranchName,
                                    ChequeNumber = itemDetails.ChequeNumber,
                                    ChequeBankCode = itemDetails.ChequeBankCode,
                                    ChequeBankName = itemDetails.ChequeBankName,
                                    PostedBy = itemDetails.PostedBy,
                                    CreatedDate = DateTime.Now,
                                    IsReversed = itemDetails.IsReversed,
                                    TransactionReference = itemDetails.TransactionReference,
                                    ExceptionMessage = error.ExceptionMessage
                                };
                                // Attaching the child to the parent's navigation collection lets
                                // EF Core insert it along with the parent when the parent is added
                                // to the context.
                                error.CollectionReportExceptions.Add(Reerror);
                            }


                            // The parent is only queued in the local list here; nothing reaches
                            // the context until AddRange below.
                            errors.Add(error);
                        }
                    }
                    else if (indicator == "REC")
                    {
                        // This branch mirrors the reference branch, but groups by ReceiptNo. Lines
                        // with the same receipt but different reference numbers therefore land
                        // under one parent.
                        foreach (var item in dupRecord.Select(d => d.ReceiptNo).Distinct().ToList())
                        {
                            // A new parent per receipt number, for the same reason as in the
                            // reference branch.
                            error = new PostedTransactionError();
                            error.ExceptionMessage = @"Duplicate Receipt Number ( " + item + " )in batch from this Merchant Code " + merchantcode;
                            error.PostDetails = true;
                            error.PostedDate = DateTime.Now;

                            foreach (var itemDetails in dupRecord.Where(d => d.ReceiptNo == item).ToList())
                            {
                                // This is the same merchant, agency and revenue lookup as in the
                                // reference branch, with the same single-match rule and fallback
                                // to 0.
                                var revCode = _context.CollectionRevenues.Join(_context.CollectionAgencys, a => a.AgencyId, b => b.AgencyId, (a, b) => new { a, b })
                                    .Where(b => b.b.MerchantCode == merchantcode && b.b.AgencyCode == itemDetails.AgencyCode && b.a.RevenueCode == itemDetails.RevenueCode)
                                    .Select(b => new { b.a.RevenueId, b.b.AgencyId }).Distinct().SingleOrDefault();

                                // The field mapping is identical to the reference branch, so a
                                // field added to one must be added to the other.
                                Reerror = new CollectionReportException()
                                {
                                    MerchantCode = merchantcode,
                                    ColProviderCode = itemDetails.ColProviderCode,
                                    ChannelCode = itemDetails.ChannelCode,
                                    PaymentRefNumber = itemDetails.PaymentRefNumber,
                                    PaymentDate = itemDetails.PaymentDate,
                                    Amount = itemDetails.Amount,
                                    PayerName = itemDetails.PayerName,
                                    PayerID = itemDetails.PayerID,
                                    DepositSlipNumber = itemDetails.DepositSlipNumber,
                                    TelephoneNumber = itemDetails.TelephoneNumber,
                                    PaymentMethodCode = itemDetails.PaymentMethodCode,
                                    PaymentValueStatusCode = itemDetails.PaymentValueStatusCode,
                                    ValueStatus = itemDetails.ValueStatus,
                                    ValueDate = itemDetails.ValueDate,
                                    ReceiptNo = itemDetails.ReceiptNo,
                                    IcmaReceipt = itemDetails.IcmaReceipt,
                                    RevenueId = revCode?.RevenueId ?? 0,
                                    RevenueCode = itemDetails.RevenueCode,
                                    RevenueName = itemDetails.RevenueName,
                                    AgencyId = revCode?.AgencyId ?? 0,
                                    AgencyCode = itemDetails.AgencyCode,
                                    AgencyName = itemDetails.AgencyName,
                                    BankCode = itemDetails.BankCode,
                                    BankName = itemDetails.BankName,
                                    BranchId = itemDetails.BranchId,
                                    BranchCode = itemDetails.BranchCode,
                                    BranchName = itemDetails.BranchName,
                                    ChequeNumber = itemDetails.ChequeNumber,
                                    ChequeBankCode = itemDetails.ChequeBankCode,
                                    ChequeBankName = itemDetails.ChequeBankName,
                                    PostedBy = itemDetails.PostedBy,
                                    CreatedDate = DateTime.Now,
                                    IsReversed = itemDetails.IsReversed,
                                    TransactionReference = itemDetails.TransactionReference,
                                    ExceptionMessage = error.ExceptionMessage
                                };

                                // The child is linked through the parent's collection so that
                                // saving the parent saves it too.
                                error.CollectionReportExceptions.Add(Reerror);
                            }

                            // The parent is queued for the single AddRange call below.
                            errors.Add(error);
                        }
                    }

                    if (error != null)
                    {
                        // Marks every parent and, through their collections, every child as Added;
                        // no SQL is issued yet.
                        _context.PostedTransactionErrors.AddRange(errors);
                    }


                    // Writes all queued rows in one call. Any other changes already tracked by the
                    // shared _context are saved with them. If the save throws, the catch returns
                    // the Error status.
                    _context.SaveChanges();

                }
                // Reached after the errors are saved, or when there was nothing to record.
                var err = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.CollectionPostedSuccessfully);

                // Status is set to true only on this path; the catch below leaves it as
                // constructed.
                responseStatus.Status = true;
                responseStatus.ErrorCodeEnum = ErrorCodeEnum.CollectionPostedSuccessfully;
                // The message and code come from the CollectionErrorCodes table, so callers get
                // its text rather than a literal written here.
                responseStatus.StatusMessage = err.StatusDescription;
                responseStatus.StatusCode = err.StatusCode;

                return responseStatus;
            }
            catch (Exception ex)
            {
                // Any failure, whether from the lookup's SingleOrDefault or from SaveChanges, ends
                // here. The exception is neither rethrown nor logged, so callers see only the
                // Error code.
                ErrorCode err = CollectionErrorCodes.GetErrorCode(ErrorCodeEnum.Error);

                // Only ErrorCodeEnum, StatusMessage and StatusCode are filled in, which mirrors
                // the success path apart from Status.
                responseStatus.ErrorCodeEnum = ErrorCodeEnum.Error;
                responseStatus.StatusMessage = err.StatusDescription;
                responseStatus.StatusCode = err.StatusCode;

                return responseStatus;
            }
        }
    }
}
