/*
 * Reads payment and collection records through the EF Core `_context` and wraps each result in a
 * `Response` carrying `Succeeded`, `Message` and `Data`. The bank methods list active,
 * non-internal collection banks, either alone or joined with their branches. The collection search
 * runs in two steps. It starts from a `PayTransactionId` and finds that payment transaction, then
 * gathers payment references from payment search rows that share its payer, channel and service
 * fields. Finally it loads the paid, unreversed serial-number rows for those references. An empty
 * result gives `Succeeded` false with "Record not found."
 */
using Application;
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Queries.Collection;
using Domain.Entities;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Dapper;

namespace Infrastructure.Persistence.Repositories
{
    public partial class EntityManagerAsync : IEntityManager
    {
        #region--Fetch Online Payment Info--
        /// <summary>
        /// Only rows with `PaymentCompleted` true can match, so a reference that exists but is not
        /// completed reads the same as a missing one. If several completed rows share the
        /// reference, `FirstOrDefaultAsync` returns one of them with no ordering applied.
        /// </summary>
        public async Task<Response<OnlinePaymentDetails>> FetchOnlinePaymentInfo(string paymentReference, CancellationToken cancellationToken)
        {
            var response = new Response<OnlinePaymentDetails>();
            var query = await (from onp in _context.OnlinePaymentDetails where
                                onp.PaymentReference == paymentReference
                                && onp.PaymentCompleted == true
                            
                                select onp).FirstOrDefaultAsync(cancellationToken).ConfigureAwait(false);
            if (query == null)
            {
                response.Succeeded = false;
                response.Message = "Record not found.";
                // Callers must test `Succeeded` before using `Data`, since no record is attached
                // on this path.
                response.Data = default;
                return response;
            }
            response.Succeeded = true;
            response.Message = "Transaction Successful.";
            response.Data = query;
            return response;
        }
        #endregion


        #region--Read Collection Bank--
        public async Task<Response<List<CollectionBankDto>>> GetAllIGRBanks(GetAllIGRBanksQuery request, CancellationToken cancellationToken)
        {
            var collectionBanks = new List<CollectionBankDto>();
            var response = new Response<List<CollectionBankDto>>();

            // `OrderBy` sits on the query before `ToListAsync`, so the sorting by bank name runs
            // in the database. `AsNoTracking` keeps the read from registering entities with the
            // context.
            var query = await (from song in _context.CollectionBanks.AsNoTracking()
                               where song.IsActive == true
                               && song.IsInternal == false
                               select new CollectionBankDto()
                               {
                                   BankCode = song.BankCode,
                                   BankName = song.BankName
                               }
                              ).OrderBy(x => x.BankName).ToListAsync(cancellationToken).ConfigureAwait(false);

            if (!query.Any())
            {
                response.Succeeded = false;
                response.Message = "Record not found.";
                // An empty list is returned rather than no list, so callers can enumerate `Data`
                // on failure without a null check.
                response.Data = collectionBanks;
                return response;
            }
            response.Succeeded = true;
            response.Message = "Transaction Successful.";
            response.Data = query;

            return response;
        }
        #endregion


        #region--Read Collection Bank with branch--
        public async Task<Response<List<CollectionBankAndBranchDto>>> GetAllIGRBanksAndBranches(GetAllIGRBanksAndBranchesQuery request, CancellationToken cancellationToken)
        {
            var collectionBanks = new List<CollectionBankAndBranchDto>();
            var response = new Response<List<CollectionBankAndBranchDto>>();
            // An inner join is used, so a bank with no branch rows is left out entirely. A bank
            // with three branches yields three rows that repeat its code and name. The rows are
            // ordered by branch name, so branches of different banks interleave.
            var query = await (from c in _context.CollectionBanks
                               join d in _context.CollectionBankBranchs
                               on c.BankCode equals d.BankCode
                               where c.IsActive == true && c.IsInternal == false
                               select new CollectionBankAndBranchDto()
                               {
                                   BankCode = c.BankCode,
                                   BankName = c.BankName,
                                   BranchCode = d.BranchCode,
                                   BranchName = d.BranchName,
                                   CbnBankCode = c.CbnCode
                               }
                              ).OrderBy(x => x.BranchName).ToListAsync(cancellationToken).ConfigureAwait(false);

            if (!query.Any())
            {
                response.Succeeded = false;
                response.Message = "Record not found.";
                response.Data = collectionBanks;
                return response;
            }

            response.Succeeded = true;
            response.Message = "Transaction Successful.";
            response.Data = query;

            return response;
        }
        #endregion


        #region--Read Collections using search--
        public async Task<Response<List<CollectionSearchResponseDto>>> ReadCollectionUsingSearchAsync(GetCollectionSearchQuery input, CancellationToken cancellationToken)
        {
            var response = new Response<List<CollectionSearchResponseDto>>();

            //Obtain all the transaction references for the specified customer
            var paymentReferenceList = await GetTransactionReferences(input, cancellationToken);

            var query = await GetSerialNumbers(paymentReferenceList);
            if (!query.Any())
            {
                response.Succeeded = false;
                response.Message = "Record not found.";
                // `query` is already the empty list here, so `Data` is an empty list rather than
                // absent.
                response.Data = query;
                return response;
            }
            response.Succeeded = true;
            response.Message = "Transaction Successful.";
            response.Data = query;
            return response;
            
        }


        private async Task<List<string>> GetTransactionReferences(GetCollectionSearchQuery input, CancellationToken cancellationToken)
        {
            // Only the first transaction with this `PayTransactionId` is used as the template for
            // the search below.
            var paymentTransaction = await _context.PaymentTransactions.FirstOrDefaultAsync(x => x.PayTransactionId == input.PayTransactionId, cancellationToken);
            if (paymentTransaction == null)
            {
                return new List<string>();
            }
            // A payment search row counts only when it equals the transaction on every listed
            // field. Differing on any single one, for example `PhoneNumber`, drops it. Only the
            // payment references are selected.
            return await _context.PaymentSearches.Where(x => x.PayerCode == paymentTransaction.PayerCode && x.ChannelCode == paymentTransaction.ChannelCode && x.PayerId == paymentTransaction.PayerId
            && x.PayerTransactionId == paymentTransaction.PayerTransactionId && x.PayerTransactionRef == paymentTransaction.PayerTransactionRef && x.PayerTransactionRef == paymentTransaction.PayerTransactionRef
            && x.PhoneNumber == paymentTransaction.PhoneNumber && x.ServiceCode == paymentTransaction.ServiceCode && x.ServiceIdType == paymentTransaction.ServiceIdType && x.ServiceType == paymentTransaction.ServiceType
            && x.SubmissionChannelCode == paymentTransaction.SubmissionChannelCode && x.SubmissionUserRef == paymentTransaction.SubmissionUserRef)
                    .Select(x => x.PaymentReference)
                    .ToListAsync(cancellationToken);
        }

        private async Task<List<CollectionSearchResponseDto>> GetSerialNumbers(List<string> paymentRefs)
        {
            // The `Contains` over the in-memory list becomes an SQL IN filter over the gathered
            // references. A row is kept only when it is paid, its transaction succeeded, and it is
            // neither reversed nor reversal-verified. For example, a row with both statuses true
            // but `Reversed` true is excluded.
            return await (from cp in _context.CollectionSerialNumbers
                          where
                                paymentRefs.Contains(cp.PaymentReference)
                                && cp.PaymentStatus == true &&
                                cp.TransactionStatus == true &&
                                cp.Reversed == false &&
                                cp.ReversedVerified == false
                          select new CollectionSearchResponseDto()
                          {
                              PayerId = cp.PayerId,
                              ItemReference = cp.PALRefNo!,
                              ItemName = cp.ItemName,
                              AccountNumber = cp.AccountNumber,
                              Amount = cp.Amount!.Value,
                              PaymentReference = cp.PaymentReference,
                              BankCode = cp.BankCode,
                              BranchCode = cp.BranchCode,
                              SerialNumber = cp.SerialNumber!,
                              TransactionDate = cp.RequestTime,
                              AlternateCustomerCode = cp.AlternateCustomerCode,
                              CustomerEmail = cp.CustomerEmail,
                              CustomerName = cp.CustomerName,
                              CustomerPhone = cp.CustomerPhone,
                              PayerTransactionId = cp.PayerTransactionId!,
                              PaymentDate = cp.PaymentDate,
                              ReceiptNo = cp.ReceiptNo,
                          })
                              .ToListAsync();
        }

        #endregion
    }
}
