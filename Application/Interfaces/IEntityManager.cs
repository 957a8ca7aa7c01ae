/*
 * Declares each data operation the request handlers delegate to, with one method per command or
 * query, and most methods take the request object together with a CancellationToken. Most methods
 * answer with a Response<T> wrapper. The two payment notification and restriction methods instead
 * answer with GalriNoResponseStatusEntity<CollectionReportOutput>, seven methods answer with
 * MessageClass, and GetRevenueDetailsAsync returns a bare RevenueDetailsDto.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Dtos;
using Application.Models;
using Application.Models.AutoRegPaymentNotification;
using Application.Models.Collections;
using Application.Models.RoadTaxesRequests;
using Application.PaymentNotificationResponses;
using Application.Queries;
using Application.Queries.Collection;
using Domain.Entities;

namespace Application.Interfaces
{
    /// <summary>
    /// The data work behind every request handler.
    /// </summary>
    public interface IEntityManager
    {
        /// <summary>
        /// Answers with Response&lt;string&gt;, as do both ModifyPaymentDetailsAsync overloads,
        /// MoveRecordToRoadTaxesTblByCustomerId, ProcessPaymentNormalisation and
        /// UpdateCollectionAutomaticAsync.
        /// </summary>
        Task<Response<string>> CreateAgency(CreateAgencyCommand request, CancellationToken cancellationToken);
        Task<Response<RevenueResponseDto>> CreateRevenue(CreateRevenueCommand request, CancellationToken cancellationToken);
        Task<Response<List<CreateVehicleOwnershipResponse>>> CreateVehicleProofOfOwnership(CreateVehicleOwnershipCommand request, CancellationToken cancellationToken);
        /// <summary>
        /// Takes two inputs, a PaymentNotificationCommand and an
        /// ExternalPaymentNotificationCommand. It returns the same
        /// GalriNoResponseStatusEntity&lt;CollectionReportOutput&gt; type as
        /// ValidatePaymentNotificationRestriction, so a caller can pass either result back
        /// unchanged.
        /// </summary>
        Task<GalriNoResponseStatusEntity<CollectionReportOutput>> ExternalPaymentNotificationAsync(PaymentNotificationCommand request, ExternalPaymentNotificationCommand input, CancellationToken cancellationToken);
        Task<Response<OnlinePaymentDetails>> GenerateOnlineReceiptAsync(GenerateOnlineReceiptQuery request, CancellationToken cancellationToken);
        Task<Response<List<CollectionAgencyDto>>> GetAllAgenciesForPaymentCode(GetAllAgenciesForPaymentCodeQuery request, CancellationToken cancellationToken);
        Task<Response<List<AgenciesRevenueDto>>> GetAllAgenciesRevenueAsync(GetAllAgenciesRevenueQuery request, CancellationToken cancellationToken);
        Task<Response<List<CollectionAgencyDto>>> GetAllAgencyByMerchantCode(GetAllAgencyByMerchantCodeQuery request, CancellationToken cancellationToken);
        Task<Response<List<CollectionAgencyDto>>> GetAllAgencyForPaymentAsync(GetAllAgencyForPaymentQuery request, CancellationToken cancellationToken);
        Task<Response<FRSCVehicleOwnershipDto>> GetAllFRSCVehicleOwnershipForPdmsAsync(GetAllFRSCVehicleOwnershipForPdmsQuery request, CancellationToken cancellationToken);
        Task<Response<List<CollectionBankDto>>> GetAllIGRBanks(GetAllIGRBanksQuery request, CancellationToken cancellationToken);
        Task<Response<List<CollectionBankAndBranchDto>>> GetAllIGRBanksAndBranches(GetAllIGRBanksAndBranchesQuery request, CancellationToken cancellationToken);
        Task<Response<List<CollectionBankBranchDto>>> GetAllIGRBanksBranch(GetAllIGRBanksBranchQuery request, CancellationToken cancellationToken);
        Task<Response<List<CollectionBankDto>>> GetAllIGRBanksForInterNalUse(GetAllIGRBanksForInterUseQuery request, CancellationToken cancellationToken);
        Task<Response<CollectionReportTaxSmartResponseDto>> GetAllPaymentDetailsByPayerIdAsync(GetPaymentDetailsByPayerIdQuery request, CancellationToken cancellationToken);
        Task<Response<PDMSCollectionReportDto>> GetAllPaymentsForPdmsAsync(GetAllPaymentsForPdmsQuery request, CancellationToken cancellationToken);
        Task<Response<List<CollectionReportDto>>> GetAllPaymentsPendingPayersLedgerPushAsync(GetAllPaymentsPendingPayersLedgerPushQuery request, CancellationToken cancellationToken);
        Task<Response<PDMSCollectionReportDto>> GetAllPaymentsWithPaginationAsync(GetAllPaymentsWithPaginationQuery request, CancellationToken cancellationToken);
        Task<Response<List<CollectionRevenueDto>>> GetAllRevenueByAgencyForPaymentCode(GetAllRevenueByAgencyForPaymentCodeQuery request, CancellationToken cancellationToken);
        Task<Response<List<CollectionRevenueDto>>> GetAllRevenueByAgencyId(GetAllRevenueByAgencyIdQuery request, CancellationToken cancellationToken);
        Task<Response<List<CollectionRevenueDto>>> GetAllRevenueByAgencyIdForPaymentsAsync(GetAllRevenueByAgencyIdForPaymentsQuery request, CancellationToken cancellationToken);
        Task<Response<List<CollectionRevenuePaymentsDto>>> GetAllRevenuePaymentsByRevenueCode(GetAllRevenuePaymentsByRevenueCodeQuery request, CancellationToken cancellationToken);
        Task<Response<List<CollectionRevenueAgenciesDto>>> GetAllRevenuePaymentsDetails(GetAllRevenuePaymentsDetailsQuery request, CancellationToken cancellationToken);
        Task<Response<PDMSRoadTaxesDetailsReport>> GetAllRoadTaxesDetailsForPdmsAsync(DownloadAllRoadTaxesDetailsPdmsQuery request, CancellationToken cancellationToken);
        Task<Response<PDMSRoadTaxesReport>> GetAllRoadTaxesForPdmsAsync(DownloadAllRoadTaxesPdmsQuery request, CancellationToken cancellationToken);
        /// <summary>
        /// GetCollectionSearch takes a query object, while GetCollectionSearchNorm takes a plain
        /// CollectionSearchNormRequestDto, and the two answer with different DTO lists.
        /// </summary>
        Task<Response<List<CollectionSearchResponseDto>>> GetCollectionSearch(GetCollectionSearchQuery input, CancellationToken cancellationToken);
        Task<Response<List<CollectionReportNormDto>>> GetCollectionSearchNorm(CollectionSearchNormRequestDto input, CancellationToken cancellationToken);
        Task<Response<List<CollectionReportDto>>> GetPaymentDetails(GetPaymentDetailsQuery request, CancellationToken cancellationToken);
        Task<Response<List<GetPaymentAutomaticForCMBSDto>>> GetPaymentDetailsAutoForCMBS(GetPaymentsAutomaticQuery request, CancellationToken cancellationToken);
        Task<Response<PaymentsPulledDto>> GetPaymentsForExternalPartyAsync(GetPaymentsForExternalPartyQuery request, CancellationToken cancellationToken);
        /// <summary>
        /// Unlike the other methods, this one takes no CancellationToken and returns
        /// RevenueDetailsDto directly, without a Response wrapper. It therefore has no status field
        /// to carry a failure, so callers see failures only as exceptions or through the DTO's own
        /// contents.
        /// </summary>
        Task<RevenueDetailsDto> GetRevenueDetailsAsync(GetRevenueDetailsQuery request);
        /// <summary>
        /// Looks up records by a bare customer id string, as MoveRecordToRoadTaxesTblByCustomerId
        /// also does.
        /// </summary>
        Task<Response<RoadTaxesPaymentNotificationOnDemand>> GetRoadTaxesPaymentDetailsBycustomerId(string customerId, CancellationToken cancellationToken);
        /// <summary>
        /// Takes three separate strings rather than a query object, in the order tax agent UTIN,
        /// tax year, payer type. Swapping two of them still compiles.
        /// </summary>
        Task<Response<List<CollectionReportDto>>> GetTotalPaymentRemittedAsync(string taxAgentUtin, string taxYear, string payerType, CancellationToken cancellationToken);
        /// <summary>
        /// Two overloads share this name, and the compiler picks one by the argument's static type:
        /// ModifyPaymentRequestDto here and ModifyPaymentDetailsCommand on the next overload.
        /// </summary>
        Task<Response<string>> ModifyPaymentDetailsAsync(ModifyPaymentRequestDto payload, CancellationToken cancellationToken);
        Task<Response<string>> ModifyPaymentDetailsAsync(ModifyPaymentDetailsCommand request, CancellationToken cancellationToken);
        Task<Response<string>> MoveRecordToRoadTaxesTblByCustomerId(string customerId, CancellationToken cancellationToken);
        /// <summary>
        /// Answers with MessageClass rather than Response&lt;T&gt;, as do
        /// ProcessAssNormOrCreditNote, ProcessPaymentSplittingAsync,
        /// ProcessRoadTaxesRecordCollections, PushSingleAutoRegRoadWorthinessToVIS,
        /// SendSplittedRecordToCollectionReportTableAsync and UpdatePushedToPayersLedgerStatus.
        /// Code that unwraps Response&lt;T&gt; does not fit these seven.
        /// </summary>
        Task<MessageClass> PrintReceiptLocalAsync(PrintReceiptLocalCommand request, CancellationToken cancellationToken);
        Task<MessageClass> ProcessAssNormOrCreditNote(AssNormOrCreditNoteCommand request, CancellationToken cancellationToken);
        /// <summary>
        /// Takes no CancellationToken, so a cancelled request cannot be passed on to this call.
        /// </summary>
        Task<Response<string>> ProcessPaymentNormalisation(ProcessPaymentNormalisationCommand input);
        Task<MessageClass> ProcessPaymentSplittingAsync(PaymentSplittingCommand request, CancellationToken cancellationToken);
        Task<MessageClass> ProcessRoadTaxesRecordCollections(RoadTaxesRecordCollectionsCommand request, CancellationToken cancellationToken);
        Task<Response<List<PullResponseDto>>> PullCollectionReportAsync(CollectionPullRequestDto request, CancellationToken cancellationToken);
        /// <summary>
        /// Identifies the record only by a transaction reference string.
        /// </summary>
        Task<MessageClass> PushSingleAutoRegRoadWorthinessToVIS(string transactionRefNo, CancellationToken cancellationToken);
        Task<MessageClass> SendSplittedRecordToCollectionReportTableAsync(SendSplittedRecordCommand request, CancellationToken cancellationToken);
        /// <summary>
        /// The payment and vehicle-ownership download updates answer with
        /// CollectionReportUpdateResponse. The two road-tax updates answer with
        /// UpdateRoadTaxesDownloadedResponse and UpdateRoadTaxesDetailsDownloadedResponse, each
        /// holding a list of per-reference outcomes.
        /// </summary>
        Task<Response<CollectionReportUpdateResponse>> UpdateAllFRSCVehicleOwnershipDownloaded(DownloadAllFRSCVehicleOwnershipUpdateCommand request, CancellationToken cancellationToken);
        Task<Response<CollectionReportUpdateResponse>> UpdateAllPaymentsDownloaded(DownloadAllPaymentsUpdateCommand request, CancellationToken cancellationToken);
        Task<Response<UpdateRoadTaxesDetailsDownloadedResponse>> UpdateAllRoadTaxesDetailsDownloaded(UpdateAllRoadTaxesDetailsDownloadedCommand request, CancellationToken cancellationToken);
        Task<Response<UpdateRoadTaxesDownloadedResponse>> UpdateAllRoadTaxesDownloaded(UpdateAllRoadTaxesDownloadedCommand request, CancellationToken cancellationToken);
        /// <summary>
        /// Takes the DTO directly rather than a command.
        /// </summary>
        Task<Response<string>> UpdateCollectionAutomaticAsync(AutoUpdatePaymentDetailsDto request, CancellationToken cancellationToken);
        Task<MessageClass> UpdatePushedToPayersLedgerStatus(PushedToPayersLedgerStatusCommand request, CancellationToken cancellationToken);
        /// <summary>
        /// Takes a CollectionValidationRequest, the same type that
        /// IPaymentRestrictionValidationService.ValidatePaymentRestriction accepts as its optional
        /// last argument.
        /// </summary>
        Task<GalriNoResponseStatusEntity<CollectionReportOutput>> ValidatePaymentNotificationRestriction(CollectionValidationRequest request, CancellationToken cancellationToken);
        /// <summary>
        /// VerifyPaymentAsync answers with a list of PaymentDetails, while
        /// VerifyPaymentDetailsAsync and its assessment-purpose variant each answer with a single
        /// PaymentDetails.
        /// </summary>
        Task<Response<List<PaymentDetails>>> VerifyPaymentAsync(VerifyPaymentQuery request, CancellationToken cancellationToken);
        Task<Response<PaymentDetails>> VerifyPaymentDetailsAsync(VerifyPaymentDetailsQuery request, CancellationToken cancellationToken);
        Task<Response<PaymentDetails>> VerifyPaymentDetailsForAssessmentPurposeAsync(VerifyPaymentDetailsForAssessmentPurposeQuery request, CancellationToken cancellationToken);
        Task<Response<VerifyReceiptsDetailsResponse>> VerifyReceiptsDetailsAsync(VerifyReceiptsDetailsQuery request, CancellationToken cancellationToken);
        /// <summary>
        /// Returns FRSCVehicleOwnership domain entities rather than a DTO.
        /// </summary>
        Task<Response<List<FRSCVehicleOwnership>>> ViewAllFRSCVehicleOwnershipDetails(ViewAllFRSCVehicleOwnershipQuery request, CancellationToken cancellationToken);
    }
}
