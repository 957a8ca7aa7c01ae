/*
 * Registers the AutoMapper maps between request DTOs, domain entities and log records. IMapper
 * converts matching member names on its own, so explicit rules appear only where names differ or a
 * value must be derived.
 */
using System;
using Application.Commands;
using Application.Dtos;
using Application.Models.Collections;
using AutoMapper;
using Domain.Entities;

namespace Application.MappingProfiles
{
    /// <summary>
    /// The object maps the repositories use through IMapper.
    /// </summary>
    public class GeneralProfile : Profile
    {
        public GeneralProfile()
        {
            CreateMap<CollectionAgency, CollectionAgencyDto>();
            CreateMap<CollectionRevenue, CollectionRevenueDto>();
            CreateMap<CollectionRevenue, CollectionRevenuePaymentsDto>()
                .ForMember(d => d.MaximumAmountAllowed, o => o.MapFrom(s => s.MinimunAmount));
            CreateMap<CollectionBankBranch, CollectionBankBranchDto>();
            CreateMap<CollectionProvider, CollectionProviderDto>();

            // A missing AmountPaid becomes 0 rather than null, so a request with no amount maps to
            // Amount 0. ProviderCode fills ColProviderCode because the two names differ.
            CreateMap<CollectionReportsRequest, CollectionReportsDto>()
                .ForMember(d => d.Amount, o => o.MapFrom(s => s.AmountPaid ?? 0))
                .ForMember(d => d.ColProviderCode, o => o.MapFrom(s => s.ProviderCode));
            // Uses the same two rules as the DTO map, so an entity and a DTO built from one
            // request agree on Amount and ColProviderCode.
            CreateMap<CollectionReportsRequest, CollectionReport>()
                .ForMember(d => d.Amount, o => o.MapFrom(s => s.AmountPaid ?? 0))
                .ForMember(d => d.ColProviderCode, o => o.MapFrom(s => s.ProviderCode));
            // ReverseMap also adds the DTO-to-entity direction, so a CollectionReportsDto can be
            // mapped back into a CollectionReport.
            CreateMap<CollectionReport, CollectionReportsDto>().ReverseMap();
            CreateMap<CollectionReportsDto, CollectionRestrictionValidationLog>();
            CreateMap<CollectionRestrictionValidationLogDto, CollectionRestrictionValidationLog>().ReverseMap();
            // Maps the type onto itself, which lets a mapper copy one instance's values onto
            // another.
            CreateMap<CollectionReportModification, CollectionReportModification>();
            CreateMap<CollectionSplittedReportDto, CollectionSplittedReport>();
            CreateMap<TblCollectionReportDto, TblCollectionReport>();
            CreateMap<PaymentSplittingCommand, PaymentSplittingDto>();

            CreateMap<RoadTaxesDto, RoadTaxesRecord>()
                .ForMember(d => d.Address, o => o.MapFrom(s => s.PayerAddress));
            CreateMap<RoadTaxesTransactionsDetailDto, RoadTaxesTransactionDetails>();
            CreateMap<RoadTaxesTransactionDetailsDto, RoadTaxesTransactionDetails>();
            // ReceivedOn comes from the local clock at mapping time, not from the request, so two
            // maps of one DTO get different stamps.
            CreateMap<VehicleOwnershipRequestDto, FRSCVehicleOwnership>()
                .ForMember(d => d.ReceivedOn, o => o.MapFrom(_ => DateTime.Now));
        }
    }
}
