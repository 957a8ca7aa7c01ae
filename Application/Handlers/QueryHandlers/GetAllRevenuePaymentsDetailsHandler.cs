/*
 * Fetches revenue payment details grouped as CollectionRevenueAgenciesDto items through the entity
 * manager, but only for requests that carry a secret key. On failure, any data is dropped and the
 * manager's message follows a fixed prefix. On success, the manager's data is kept but its message
 * is replaced by a fixed text.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.QueryHandlers
{
    public class GetAllRevenuePaymentsDetailsHandler : IHandlerWrapper<GetAllRevenuePaymentsDetailsQuery, List<CollectionRevenueAgenciesDto>>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public GetAllRevenuePaymentsDetailsHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<List<CollectionRevenueAgenciesDto>>> Handle(GetAllRevenuePaymentsDetailsQuery request, CancellationToken cancellationToken)
        {
            // The null-conditional Trim means a null key, an empty key and a whitespace-only key
            // such as "   " all fail here, before the manager is reached.
            if (string.IsNullOrEmpty(request.SecretKey?.Trim()))
                return new Response<List<CollectionRevenueAgenciesDto>>(null, false, "The request does not contain any valid Secret Key. Kindly check and try again.");

            var result = await _entityManager.GetAllRevenuePaymentsDetails(request, cancellationToken);
            if (!result.Succeeded)
                return new Response<List<CollectionRevenueAgenciesDto>>(null, false, "Transaction Unsuccessful : " + result.Message);

            // The manager's own success message is not passed on; callers always see "Transaction
            // Successful." on this path.
            return new Response<List<CollectionRevenueAgenciesDto>>(result.Data, true, "Transaction Successful.");
        }

    }
}
