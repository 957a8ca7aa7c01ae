/*
 * Answers read-only collection queries (payments, receipts, agencies, banks, branches, revenue
 * heads, vehicle ownership) by handing each query to one method of the injected IEntityManager and
 * wrapping the result in a Response. Each handler implements IHandlerWrapper for one query type;
 * the only state it keeps is what its constructor injects, so no call order is needed beyond
 * construction. Some handlers first check one key field and return a failed Response without
 * calling the entity manager. Most rewrite the entity manager's outcome into fixed texts: a
 * "Transaction Unsuccessful : " prefix before the entity manager's message on failure, and a plain
 * "Transaction Successful." on success. A few pass the entity manager's flag and message through,
 * and the revenue-code handler uses its own wording.
 */
using Application.Dtos;
using Application.Exceptions;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;




namespace Application.Handlers.QueryHandlers
{
    /// <summary>
    /// Serves the automatic-payment report query by passing the whole query object to the entity
    /// manager. It validates none of the query's fields, so any filtering by those fields happens
    /// in the entity manager.
    /// </summary>
    public class CollectionReportAutoQueryHandler : IHandlerWrapper<GetPaymentsAutomaticQuery, List<GetPaymentAutomaticForCMBSDto>>
    {
        private readonly IEntityManager _entityManager;
        /// <summary>
        /// Construction only stores the injected entity manager; the handler keeps no other state
        /// between calls.
        /// </summary>
        public CollectionReportAutoQueryHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }
        public async Task<Response<List<GetPaymentAutomaticForCMBSDto>>> Handle(GetPaymentsAutomaticQuery request, CancellationToken cancellationToken)
        {
            // The cancellation token is forwarded unchanged, so the entity manager can observe
            // cancellation of the request.
            var payments = await _entityManager.GetPaymentDetailsAutoForCMBS(request, cancellationToken);
            if (!payments.Succeeded)
            {
                // On failure Data is set to default, which is null for this list type. The entity
                // manager's message follows a fixed prefix; for example, a message of "timeout"
                // becomes "Transaction Unsuccessful : timeout".
                return new Response<List<GetPaymentAutomaticForCMBSDto>>(default, false, "Transaction Unsuccessful : " + payments.Message);                
            }

            // On success the entity manager's own message is discarded in favour of a fixed text,
            // so callers learn the outcome only through the flag and the list.
            return new Response<List<GetPaymentAutomaticForCMBSDto>>(payments.Data, true, "Transaction Successful.");
        }
    }


    /// <summary>
    /// Builds an online receipt. Unlike most handlers here, both branches keep the entity manager's
    /// own flag and message and add no prefix.
    /// </summary>
    public class GenerateOnlineReceiptHandler : IHandlerWrapper<GenerateOnlineReceiptQuery, OnlinePaymentDetails>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        /// <summary>
        /// The mapper and the entity manager are stored for the lifetime of the handler instance.
        /// </summary>
        public GenerateOnlineReceiptHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }
        public async Task<Response<OnlinePaymentDetails>> Handle(GenerateOnlineReceiptQuery request, CancellationToken cancellationToken)
        {
            var receipt = await _entityManager.GenerateOnlineReceiptAsync(request, cancellationToken);
            if (!receipt.Succeeded)
            {
                // Inside this branch receipt.Succeeded is false, so the response is a failure.
                // Data is forced to default, so any Data the entity manager attached to the
                // failure is not returned.
                return new Response<OnlinePaymentDetails>(default, receipt.Succeeded, receipt.Message);
            }
            return new Response<OnlinePaymentDetails>(receipt.Data, receipt.Succeeded, receipt.Message);
        }
    }
    /// <summary>
    /// Lists agencies for a merchant code, and refuses to call the entity manager when the code is
    /// missing.
    /// </summary>
    public class GetAllAgenciesForPaymentCodeHandler : IHandlerWrapper<GetAllAgenciesForPaymentCodeQuery, List<CollectionAgencyDto>>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        public GetAllAgenciesForPaymentCodeHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }
        public async Task<Response<List<CollectionAgencyDto>>> Handle(GetAllAgenciesForPaymentCodeQuery request, CancellationToken cancellationToken)
        {
			// Null, empty and whitespace-only codes such as "  " are rejected here. The caller
			// gets a failed Response with null Data, and no lookup runs.
			if(string.IsNullOrWhiteSpace(request.MerchantCode))
			{
				return new Response<List<CollectionAgencyDto>>(default, false, "The request does not contain any valid Merchant Code. Kindly check and try again.");
			}
            // Only a code that passed the check above reaches this call.
            var agency = await _entityManager.GetAllAgenciesForPaymentCode(request, cancellationToken);
            if (!agency.Succeeded)
            {
                return new Response<List<CollectionAgencyDto>>(default, false, "Transaction Unsuccessful : " + agency.Message);
            }

            return new Response<List<CollectionAgencyDto>>(agency.Data, true, "Transaction Successful.");
        }
    }



	/// <summary>
	/// Returns revenue totals per agency. There is no input check, so the query's fields reach the
	/// entity manager exactly as received.
	/// </summary>
	public class GetAllAgenciesRevenueHandler : IHandlerWrapper<GetAllAgenciesRevenueQuery, List<AgenciesRevenueDto>>
	{
		private readonly IEntityManager _entityManager;
		private readonly IMapper _mapper;
		public GetAllAgenciesRevenueHandler(IEntityManager entityManager, IMapper mapper)
		{
			_mapper = mapper;
			_entityManager = entityManager;
		}
		public async Task<Response<List<AgenciesRevenueDto>>> Handle(GetAllAgenciesRevenueQuery request, CancellationToken cancellationToken)
		{
			var agency = await _entityManager.GetAllAgenciesRevenueAsync(request, cancellationToken);
			if (!agency.Succeeded)
			{
				return new Response<List<AgenciesRevenueDto>>(default, false, "Transaction Unsuccessful : " + agency.Message);
			}

			return new Response<List<AgenciesRevenueDto>>(agency.Data, true, "Transaction Successful.");
		}
	}


	/// <summary>
	/// Uses the same merchant-code guard and message shaping as the agencies-for-payment-code
	/// handler, but calls a different entity manager method.
	/// </summary>
	public class GetAllAgencyByMerchantCodeHandler : IHandlerWrapper<GetAllAgencyByMerchantCodeQuery, List<CollectionAgencyDto>>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        public GetAllAgencyByMerchantCodeHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }
        public async Task<Response<List<CollectionAgencyDto>>> Handle(GetAllAgencyByMerchantCodeQuery request, CancellationToken cancellationToken)
        {
            // A blank merchant code fails early with the same wording as the other merchant-code
            // handlers, so callers cannot tell from the message which of them rejected it.
            if (string.IsNullOrWhiteSpace(request.MerchantCode))
            {
                return new Response<List<CollectionAgencyDto>>(default, false, "The request does not contain any valid Merchant Code. Kindly check and try again.");
            }
            var agency = await _entityManager.GetAllAgencyByMerchantCode(request, cancellationToken);
            if (!agency.Succeeded)
            {
                return new Response<List<CollectionAgencyDto>>(default, false, "Transaction Unsuccessful : " + agency.Message);
            }

            return new Response<List<CollectionAgencyDto>>(agency.Data, true, "Transaction Successful.");
        }
    }
    /// <summary>
    /// Takes only the entity manager. Its guard and message shaping match the other merchant-code
    /// handlers.
    /// </summary>
    public class GetAllAgencyForPaymentHandler : IHandlerWrapper<GetAllAgencyForPaymentQuery, List<CollectionAgencyDto>>
    {
        private readonly IEntityManager _entityManager;
        public GetAllAgencyForPaymentHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }
        public async Task<Response<List<CollectionAgencyDto>>> Handle(GetAllAgencyForPaymentQuery request, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(request.MerchantCode))
            {
                return new Response<List<CollectionAgencyDto>>(default, false, "The request does not contain any valid Merchant Code. Kindly check and try again.");
            }
            var agency = await _entityManager.GetAllAgencyForPaymentAsync(request, cancellationToken);
            if (!agency.Succeeded)
            {
                return new Response<List<CollectionAgencyDto>>(default, false, "Transaction Unsuccessful : " + agency.Message);
            }
            return new Response<List<CollectionAgencyDto>>(agency.Data, true, "Transaction Successful.");
        }
    }

    /// <summary>
    /// Returns one ownership DTO rather than a list.
    /// </summary>
    public class GetAllFRSCVehicleOwnershipForPdmsHandler : IHandlerWrapper<GetAllFRSCVehicleOwnershipForPdmsQuery, FRSCVehicleOwnershipDto>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        public GetAllFRSCVehicleOwnershipForPdmsHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }
        public async Task<Response<FRSCVehicleOwnershipDto>> Handle(GetAllFRSCVehicleOwnershipForPdmsQuery request, CancellationToken cancellationToken)
        {
            var payments = await _entityManager.GetAllFRSCVehicleOwnershipForPdmsAsync(request, cancellationToken);
            if (!payments.Succeeded)
            {
                // Unlike the list handlers, the failure response keeps payments.Data rather than
                // default. Whatever object the entity manager returned with the failure therefore
                // reaches the caller next to the false flag.
                return new Response<FRSCVehicleOwnershipDto>(payments.Data, false, "Transaction Unsuccessful : " + payments.Message);
            }

            return new Response<FRSCVehicleOwnershipDto>(payments.Data, true, "Transaction Successful.");
        }
    }

    /// <summary>
    /// Lists banks together with their branches. The query is not checked before the entity manager
    /// call.
    /// </summary>
    public class GetAllIGRBanksAndBranchesHandler : IHandlerWrapper<GetAllIGRBanksAndBranchesQuery, List<CollectionBankAndBranchDto>>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        public GetAllIGRBanksAndBranchesHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }
        public async Task<Response<List<CollectionBankAndBranchDto>>> Handle(GetAllIGRBanksAndBranchesQuery request, CancellationToken cancellationToken)
        {
            var banks = await _entityManager.GetAllIGRBanksAndBranches(request, cancellationToken);
            if (!banks.Succeeded)
            {
                return new Response<List<CollectionBankAndBranchDto>>(default, false, "Transaction Unsuccessful : " + banks.Message);
            }
            return new Response<List<CollectionBankAndBranchDto>>(banks.Data, true, "Transaction Successful.");
        }
    }
    /// <summary>
    /// Lists the branches of one bank and needs the bank code before calling the entity manager.
    /// </summary>
    public class GetAllIGRBanksBranchHandler : IHandlerWrapper<GetAllIGRBanksBranchQuery, List<CollectionBankBranchDto>>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        public GetAllIGRBanksBranchHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }
        public async Task<Response<List<CollectionBankBranchDto>>> Handle(GetAllIGRBanksBranchQuery request, CancellationToken cancellationToken)
        {
			// Null, empty or whitespace-only bank codes return a failed Response with null Data,
			// and no lookup runs.
			if(string.IsNullOrWhiteSpace(request.BankCode))
			{
				return new Response<List<CollectionBankBranchDto>>(default, false, "The request does not contain any valid Bank Code. Kindly check and try again.");
			}
            var banks = await _entityManager.GetAllIGRBanksBranch(request, cancellationToken);
            if (!banks.Succeeded)
            {
                return new Response<List<CollectionBankBranchDto>>(default, false, "Transaction Unsuccessful : " + banks.Message);
            }
            return new Response<List<CollectionBankBranchDto>>(banks.Data, true, "Transaction Successful.");
        }
    }

    /// <summary>
    /// Lists banks through a separate entity manager method from the general bank list, with
    /// identical message shaping.
    /// </summary>
    public class GetAllIGRBanksForInterUseHandler : IHandlerWrapper<GetAllIGRBanksForInterUseQuery, List<CollectionBankDto>>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        public GetAllIGRBanksForInterUseHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }
        public async Task<Response<List<CollectionBankDto>>> Handle(GetAllIGRBanksForInterUseQuery request, CancellationToken cancellationToken)
        {
            var banks = await _entityManager.GetAllIGRBanksForInterNalUse(request, cancellationToken);
            if (!banks.Succeeded)
            {
                return new Response<List<CollectionBankDto>>(default, false, "Transaction Unsuccessful : " + banks.Message);
            }
            return new Response<List<CollectionBankDto>>(banks.Data, true, "Transaction Successful.");
        }
    }

    /// <summary>
    /// Has the same shape as the internal-use bank handler, but calls the general bank list method.
    /// </summary>
    public class GetAllIGRBanksHandler : IHandlerWrapper<GetAllIGRBanksQuery, List<CollectionBankDto>>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        public GetAllIGRBanksHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }
        public async Task<Response<List<CollectionBankDto>>> Handle(GetAllIGRBanksQuery request, CancellationToken cancellationToken)
        {
            var banks = await _entityManager.GetAllIGRBanks(request, cancellationToken);
            if (!banks.Succeeded)
            {
                return new Response<List<CollectionBankDto>>(default, false, "Transaction Unsuccessful : " + banks.Message);
            }
            return new Response<List<CollectionBankDto>>(banks.Data, true, "Transaction Successful.");
        }
    }

    /// <summary>
    /// Returns a single PDMS report DTO. As in the vehicle-ownership handler, a failure keeps the
    /// entity manager's Data instead of replacing it with default.
    /// </summary>
    public class GetAllPaymentsForPdmsHandler : IHandlerWrapper<GetAllPaymentsForPdmsQuery, PDMSCollectionReportDto>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        public GetAllPaymentsForPdmsHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }
        public async Task<Response<PDMSCollectionReportDto>> Handle(GetAllPaymentsForPdmsQuery request, CancellationToken cancellationToken)
        {
                var payments = await _entityManager.GetAllPaymentsForPdmsAsync(request, cancellationToken);
                if (!payments.Succeeded)
                {
                    return new Response<PDMSCollectionReportDto>(payments.Data, false, "Transaction Unsuccessful : " + payments.Message);
                }

                return new Response<PDMSCollectionReportDto>(payments.Data, true, "Transaction Successful.");
        }
    }

    /// <summary>
    /// Lists payments that the entity manager reports as pending a payer-ledger push. On failure
    /// the caller gets null Data and the prefixed message.
    /// </summary>
    public class GetAllPaymentsPendingPayersLedgerPushHandler : IHandlerWrapper<GetAllPaymentsPendingPayersLedgerPushQuery, List<CollectionReportDto>>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        public GetAllPaymentsPendingPayersLedgerPushHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }
        public async Task<Response<List<CollectionReportDto>>> Handle(GetAllPaymentsPendingPayersLedgerPushQuery request, CancellationToken cancellationToken)
        {
            var payments = await _entityManager.GetAllPaymentsPendingPayersLedgerPushAsync(request, cancellationToken);
            if (!payments.Succeeded)
            {
                return new Response<List<CollectionReportDto>>(default, false, "Transaction Unsuccessful : " + payments.Message);
            }

            return new Response<List<CollectionReportDto>>(payments.Data, true, "Transaction Successful.");
        }
    }
    /// <summary>
    /// Shares the report DTO type with the PDMS payments handler. No field of the query is checked
    /// here, and a failure likewise keeps the returned Data.
    /// </summary>
    public class GetAllPaymentsWithPaginationHandler : IHandlerWrapper<GetAllPaymentsWithPaginationQuery, PDMSCollectionReportDto>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        public GetAllPaymentsWithPaginationHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }
        public async Task<Response<PDMSCollectionReportDto>> Handle(GetAllPaymentsWithPaginationQuery request, CancellationToken cancellationToken)
        {
            var payments = await _entityManager.GetAllPaymentsWithPaginationAsync(request, cancellationToken);
            if (!payments.Succeeded)
            {
                return new Response<PDMSCollectionReportDto>(payments.Data, false, "Transaction Unsuccessful : " + payments.Message);
            }
            return new Response<PDMSCollectionReportDto>(payments.Data, true, "Transaction Successful.");
        }
    }

    /// <summary>
    /// Lists revenue heads for an agency and payment code. The agency id is the only field checked
    /// before the lookup.
    /// </summary>
    public class GetAllRevenueByAgencyForPaymentCodeHandler : IHandlerWrapper<GetAllRevenueByAgencyForPaymentCodeQuery, List<CollectionRevenueDto>>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        public GetAllRevenueByAgencyForPaymentCodeHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }
        public async Task<Response<List<CollectionRevenueDto>>> Handle(GetAllRevenueByAgencyForPaymentCodeQuery request, CancellationToken cancellationToken)
        {
			// Only a value of exactly zero is rejected here. Every other value goes to the entity
			// manager, which decides whether it matches an agency.
			if (request.AgencyId == 0) 
			{ 
				return new Response<List<CollectionRevenueDto>>(default, false, "The request does not contain any valid Agency Id. Kindly check and try again."); 
			}
            // The call is reached only when AgencyId is non-zero.
            var revenue = await _entityManager.GetAllRevenueByAgencyForPaymentCode(request, cancellationToken);
            if (!revenue.Succeeded)
            {
                return new Response<List<CollectionRevenueDto>>(default, false, "Transaction Unsuccessful : " + revenue.Message);
            }
            return new Response<List<CollectionRevenueDto>>(revenue.Data, true, "Transaction Successful.");
        }
    }

    /// <summary>
    /// Lists revenue heads for an agency for payments.
    /// </summary>
    public class GetAllRevenueByAgencyIdForPaymentsHandler : IHandlerWrapper<GetAllRevenueByAgencyIdForPaymentsQuery, List<CollectionRevenueDto>>
    {
        private readonly IEntityManager _entityManager;
        public GetAllRevenueByAgencyIdForPaymentsHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }
        /// <summary>
        /// No separate failure branch exists. Data is returned even when Succeeded is false, and no
        /// AgencyId check runs, unlike the two neighbouring revenue handlers.
        /// </summary>
        public async Task<Response<List<CollectionRevenueDto>>> Handle(GetAllRevenueByAgencyIdForPaymentsQuery request, CancellationToken cancellationToken)
        {
            var revenue = await _entityManager.GetAllRevenueByAgencyIdForPaymentsAsync(request, cancellationToken);
            // The entity manager's flag and message are passed through unprefixed.
            return new Response<List<CollectionRevenueDto>>(revenue.Data, revenue.Succeeded, revenue.Message);
        }
    }


    /// <summary>
    /// Lists revenue heads by agency id. Its zero-id guard and message shaping match the
    /// payment-code variant, but it calls a different entity manager method.
    /// </summary>
    public class GetAllRevenueByAgencyIdHandler : IHandlerWrapper<GetAllRevenueByAgencyIdQuery, List<CollectionRevenueDto>>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        public GetAllRevenueByAgencyIdHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }
        public async Task<Response<List<CollectionRevenueDto>>> Handle(GetAllRevenueByAgencyIdQuery request, CancellationToken cancellationToken)
        {
			// A zero agency id fails here before any entity manager call, with a null list and a
			// fixed message.
			if (request.AgencyId == 0) 
			{ 
				return new Response<List<CollectionRevenueDto>>(default, false, "The request does not contain any valid Agency Id. Kindly check and try again."); 
			}
            var revenue = await _entityManager.GetAllRevenueByAgencyId(request, cancellationToken);
            if (!revenue.Succeeded)
            {
                return new Response<List<CollectionRevenueDto>>(default, false, "Transaction Unsuccessful : " + revenue.Message);
            }
            return new Response<List<CollectionRevenueDto>>(revenue.Data, true, "Transaction Successful.");
        }
    }


	/// <summary>
	/// Lists payments made under one revenue code. It uses "Record not found" and "Record Found"
	/// wording instead of the transaction texts the other handlers use.
	/// </summary>
	public class GetAllRevenuePaymentsByRevenueCodeHandler : IHandlerWrapper<GetAllRevenuePaymentsByRevenueCodeQuery, List<CollectionRevenuePaymentsDto>>
	{
		private readonly IEntityManager _entityManager;
		private readonly IMapper _mapper;
		public GetAllRevenuePaymentsByRevenueCodeHandler(IEntityManager entityManager, IMapper mapper)
		{
			_mapper = mapper;
			_entityManager = entityManager;
		}
		public async Task<Response<List<CollectionRevenuePaymentsDto>>> Handle(GetAllRevenuePaymentsByRevenueCodeQuery request, CancellationToken cancellationToken)
		{
			// Null, empty and whitespace-only revenue codes are rejected before the lookup, and
			// return a failed Response with null Data.
			if (string.IsNullOrWhiteSpace(request.RevenueCode))
			{
				return new Response<List<CollectionRevenuePaymentsDto>>(default, false, "The request does not contain any valid Revenue Code. Kindly check and try again.");
			}
			var revenue = await _entityManager.GetAllRevenuePaymentsByRevenueCode(request, cancellationToken);
			if (!revenue.Succeeded)
			{
				// Every failure from the entity manager is labelled "Record not found : ",
				// whatever its actual reason, followed by the entity manager's message.
				return new Response<List<CollectionRevenuePaymentsDto>>(default, false, "Record not found : " + revenue.Message);
			}
			// Unlike most handlers here, success keeps the entity manager's message after a fixed
			// label; for example, a message of "ok" becomes "Record Found : ok".
			return new Response<List<CollectionRevenuePaymentsDto>>(revenue.Data, true, "Record Found : " + revenue.Message);
		}
	}
}
