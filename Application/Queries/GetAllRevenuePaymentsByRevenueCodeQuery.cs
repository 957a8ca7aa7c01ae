/*
 * Request for a CollectionRevenuePaymentsDto list, keyed by a revenue code marked mandatory with
 * the Required attribute.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;
using MediatR;
using System.ComponentModel.DataAnnotations;
namespace Application.Queries
{
    public class GetAllRevenuePaymentsByRevenueCodeQuery : IRequestWrapper<List<CollectionRevenuePaymentsDto>>
    {
        [Required]
        public string RevenueCode { get; set; }

    }
}
