/*
 * Extension methods that move incoming payment data into persisted collection records and check it
 * against the reference tables reachable through ApplicationDbContext. The Validate methods take a
 * CollectionReportsDto and replace any unknown or missing bank, branch, revenue, agency,
 * payment-method or value-status code with a default row. Each such replacement is logged by
 * appending text to the DTO's Exception field, so the record can still be saved.
 * ToCollectionReport then copies the checked DTO onto a CollectionReport entity. The Is/Exist
 * helpers answer duplicate-payment and duplicate-receipt questions by payment reference, receipt
 * number and merchant code. Because every method queries the context on demand, results reflect
 * the database at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Application.Dtos;
using Application.PaymentNotificationResponses;
using Domain.Entities;
using Infrastructure.Persistence.Contexts;
using Infrastructure.Shared.Helpers;

namespace Infrastructure.Persistence.Repositories
{
    public static class EntityManagerExtensions
    {
        /// <summary>
        /// Copies DTO values onto an existing entity and returns that same instance, so it works
        /// for both inserts and updates. isFreshPayment decides whether the identity fields
        /// PaymentRefNumber and Amount, and CreatedDate at the end, are written. An update
        /// therefore keeps the stored reference, amount and creation time. If either argument is
        /// null, the report comes back unchanged, possibly null.
        /// </summary>
        public static CollectionReport ToCollectionReport(this CollectionReport report, CollectionReportsDto reportDto, bool isFreshPayment, bool isIcmaReceiptRequired = false)
        {
            if (report == null || reportDto == null)
            {
                return report;
            }
            if (isFreshPayment)
            {
                report.PaymentRefNumber = reportDto.PaymentRefNumber;
                report.Amount = reportDto.Amount;
            }

            report.PaymentDate = reportDto.PaymentDate;
            report.ColProviderCode = reportDto.ColProviderCode;
            report.ChannelCode = reportDto.ChannelCode;
            // Optional text fields go through NullIfEmptyOrWhiteSpace before storage. Non-string
            // values such as dates, ids and IsReversed are copied as they are.
            report.PayerName = reportDto.PayerName.NullIfEmptyOrWhiteSpace();
            report.PayerAddress = reportDto.PayerAddress.NullIfEmptyOrWhiteSpace();
            report.PayerID = reportDto.PayerID.NullIfEmptyOrWhiteSpace();
            report.PayerUtin = reportDto.PayerUtin.NullIfEmptyOrWhiteSpace();
            report.DepositSlipNumber = reportDto.DepositSlipNumber.NullIfEmptyOrWhiteSpace();
            report.TelephoneNumber = reportDto.TelephoneNumber.NullIfEmptyOrWhiteSpace();
            report.PaymentMethodCode = reportDto.PaymentMethodCode.NullIfEmptyOrWhiteSpace();
            report.PaymentValueStatusCode = reportDto.PaymentValueStatusCode.NullIfEmptyOrWhiteSpace();
            report.ValueDate = reportDto.ValueDate;
            report.ValueStatus = reportDto.ValueStatus.NullIfEmptyOrWhiteSpace();
            report.ReceiptNo = reportDto.ReceiptNo.NullIfEmptyOrWhiteSpace();
            report.ReceiptDate = reportDto.ReceiptDate;
            // When the merchant/provider/channel needs an ICMA receipt, the ordinary receipt
            // number and date become the ICMA receipt. Otherwise a blank incoming IcmaReceipt is
            // skipped, so an update does not wipe a value already on the entity.
            if (isIcmaReceiptRequired)
            {
                report.IcmaReceipt = reportDto.ReceiptNo.NullIfEmptyOrWhiteSpace();
                report.IcmaReceiptDate = reportDto.ReceiptDate;
            }
            else if (!string.IsNullOrWhiteSpace(reportDto.IcmaReceipt))
            {
                report.IcmaReceipt = reportDto.IcmaReceipt.NullIfEmptyOrWhiteSpace();
                report.IcmaReceiptDate = reportDto.IcmaReceiptDate;
            }

            report.RevenueCode = reportDto.RevenueCode.NullIfEmptyOrWhiteSpace();
            report.RevenueName = reportDto.RevenueName.NullIfEmptyOrWhiteSpace();
            report.RevenueId = reportDto.RevenueId;
            report.AgencyCode = reportDto.AgencyCode.NullIfEmptyOrWhiteSpace();
            report.AgencyName = reportDto.AgencyName.NullIfEmptyOrWhiteSpace();
            report.AgencyId = reportDto.AgencyId;
            report.BankCode = reportDto.BankCode.NullIfEmptyOrWhiteSpace();
            report.BankName = reportDto.BankName.NullIfEmptyOrWhiteSpace();
            report.BranchCode = reportDto.BranchCode.NullIfEmptyOrWhiteSpace();
            report.BranchName = reportDto.BranchName.NullIfEmptyOrWhiteSpace();
            report.BranchId = reportDto.BranchId;
            report.ChequeNumber = reportDto.ChequeNumber.NullIfEmptyOrWhiteSpace();
            report.ChequeBankCode = reportDto.ChequeBankCode.NullIfEmptyOrWhiteSpace();
            report.ChequeBankName = reportDto.ChequeBankName.NullIfEmptyOrWhiteSpace();
            report.PostedBy = reportDto.PostedBy.NullIfEmptyOrWhiteSpace();
            report.TransactionReference = reportDto.TransactionReference.NullIfEmptyOrWhiteSpace();
            report.IsReversed = reportDto.IsReversed;
            report.ReversalId = reportDto.ReversalID.NullIfEmptyOrWhiteSpace();
            report.AssessmentNo = reportDto.AssessmentNo.NullIfEmptyOrWhiteSpace();
            report.ControlNumber = reportDto.ControlNumber.NullIfEmptyOrWhiteSpace();
            report.PaymentPeriod = reportDto.PaymentPeriod.NullIfEmptyOrWhiteSpace();
            report.Exception = reportDto.Exception.NullIfEmptyOrWhiteSpace();
            report.CurrencyCode = reportDto.CurrencyCode.NullIfEmptyOrWhiteSpace();
            if (isFreshPayment)
            {
                report.CreatedDate = DateTime.Now;
            }
            return report;
        }

        /// <summary>
        /// Resolves the DTO's bank and branch against CollectionBanks and CollectionBankBranchs. A
        /// missing or unknown bank is replaced by the bank with code "000" and its first branch.
        /// Each replacement adds a note to Exception, joined with " :: ". Example: Exception "X"
        /// with a null BankCode becomes "X :: Null Bank Code". When reportDto is null, the status
        /// is returned without setting Status or ResponseObject.
        /// </summary>
        public static ResponseStatusEntity<CollectionReportsDto> ValidateBanks(this ApplicationDbContext context, string merchantCode, CollectionReportsDto reportDto)
        {
            var status = new ResponseStatusEntity<CollectionReportsDto>();
            if (reportDto != null)
            {
                if (reportDto.BankCode.IsNullOrEmpty())
                {
                    // Expects a bank with code "000" and a branch under it to exist. The fields of
                    // both rows are read without a null check, so a missing row throws
                    // NullReferenceException.
                    var _defaultBank = context.CollectionBanks.FirstOrDefault(x => x.BankCode == "000");
                    reportDto.BankCode = _defaultBank.BankCode;
                    reportDto.BankName = _defaultBank.BankName;
                    reportDto.Exception = reportDto.Exception == null ? "Null Bank Code " : reportDto.Exception + " :: Null Bank Code";

                    // The original branch code is written to Exception before the default branch
                    // overwrites it, so the value that came in is not lost.
                    if (reportDto.BranchCode != null)
                    {
                        reportDto.Exception = reportDto.Exception == null ? $"Branch Code  - {reportDto.BranchCode} " : reportDto.Exception + $" :: Branch Code  - {reportDto.BranchCode}";
                    }

                    var bankBranch = context.CollectionBankBranchs.FirstOrDefault(x => x.BankCode == _defaultBank.BankCode);
                    reportDto.BranchCode = bankBranch.BranchCode;
                    reportDto.BranchName = bankBranch.BranchName;
                    reportDto.BranchId = bankBranch.BranchId;
                }
                else
                {
                    // Lookup order: active bank by BankCode, then active bank by CbnCode, then the
                    // "000" default. Example: if "044" matches only an active bank's CbnCode, the
                    // DTO ends up with that bank's own BankCode and BankName.
                    var bank = context.CollectionBanks.FirstOrDefault(x => x.BankCode == reportDto.BankCode && x.IsActive == true);
                    if (bank == null)
                    {
                        bank = context.CollectionBanks.FirstOrDefault(x => x.CbnCode == reportDto.BankCode && x.IsActive == true);
                        if (bank == null)
                        {
                            var _defaultBank = context.CollectionBanks.FirstOrDefault(x => x.BankCode == "000");
                            // The unregistered bank code is recorded before BankCode is
                            // overwritten by the default. Swapping these steps would log "000"
                            // instead of the incoming code.
                            reportDto.Exception = reportDto.Exception == null ? "Unregistered Bank Code - " + reportDto.BankCode : reportDto.Exception + " :: Unregistered Bank Code - " + reportDto.BankCode;
                            reportDto.BankCode = _defaultBank.BankCode;
                            reportDto.BankName = _defaultBank.BankName;
                            // Here the branch is always logged as unregistered, even when
                            // BranchCode is null, which gives "Unregistered Branch Code  - ". The
                            // reason is that no branch can belong to an unknown bank.
                            reportDto.Exception = reportDto.Exception == null ? $"Unregistered Branch Code  - {reportDto.BranchCode} " : reportDto.Exception + $" :: Unregistered Branch Code  - {reportDto.BranchCode}";
                            var bankBranch = context.CollectionBankBranchs.FirstOrDefault(x => x.BankCode == _defaultBank.BankCode);
                            reportDto.BranchCode = bankBranch.BranchCode;
                            reportDto.BranchName = bankBranch.BranchName;
                            reportDto.BranchId = bankBranch.BranchId;
                        }
                        else
                        {
                            reportDto.BankCode = bank.BankCode;
                            reportDto.BankName = bank.BankName;
                            // The branch must match both the resolved bank and the incoming
                            // BranchCode. If none matches, BranchId becomes null, while BranchCode
                            // and BranchName keep whatever the DTO had.
                            var branch = context.CollectionBankBranchs.FirstOrDefault(x => x.BankCode == bank.BankCode && x.BranchCode == reportDto.BranchCode);
                            reportDto.BranchId = branch?.BranchId;
                        }
                    }
                    else
                    {
                        reportDto.BankCode = bank.BankCode;
                        reportDto.BankName = bank.BankName;
                        var branch = context.CollectionBankBranchs.FirstOrDefault(x => x.BankCode == bank.BankCode && x.BranchCode == reportDto.BranchCode);
                        reportDto.BranchId = branch?.BranchId;
                    }
                }
                status.Status = true;
                status.ResponseObject = reportDto;
            }

            return status;
        }

        /// <summary>
        /// A stricter check than ValidateBanks. An unknown BankCode fails the call with "Unknown
        /// Bank Code" and no default is substituted. The lookup ignores IsActive and does not try
        /// CbnCode. reportDto must not be null, because its BankCode is read directly.
        /// </summary>
        public static ResponseStatusEntity<CollectionReportsDto> ValidateBank(this ApplicationDbContext context, string merchantCode, CollectionReportsDto reportDto)
        {
            var status = new ResponseStatusEntity<CollectionReportsDto>();
            var bank = context.CollectionBanks.FirstOrDefault(x => x.BankCode == reportDto.BankCode);
            if (bank == null)
            {
                status.StatusMessage = "Unknown Bank Code";
                return status;
            }
            var branch = context.CollectionBankBranchs.FirstOrDefault(x => x.BankCode == bank.BankCode && x.BranchCode == reportDto.BranchCode);

            reportDto.BranchId = branch?.BranchId;
            status.Status = true;
            status.ResponseObject = reportDto;
            return status;
        }

        /// <summary>
        /// Resolves revenue first and agency second, both limited to merchantCode through a join of
        /// agencies to revenues on AgencyId. Unknown or missing codes fall back to revenue "900" or
        /// agency "000" and are noted in Exception. A disabled revenue or agency returns early with
        /// its message, leaving Status and ResponseObject unset. A null reportDto skips every check
        /// and returns Status true with a null ResponseObject.
        /// </summary>
        public static ResponseStatusEntity<CollectionReportsDto> ValidatePaymentItems(this ApplicationDbContext context, string merchantCode, CollectionReportsDto reportDto)
        {
            var status = new ResponseStatusEntity<CollectionReportsDto>();
            if (reportDto != null)
            {
                if (reportDto.RevenueCode.IsNullOrEmpty())
                {
                    // The null-code path fills only the revenue fields. Agency fields stay as
                    // received and are handled by the agency step below.
                    // Distinct().SingleOrDefault() throws if the merchant has more than one
                    // distinct "900" revenue row, and the fields read next need at least one.
                    var checkSwitchparameterForRevenue = context.CollectionAgencys.Join(context.CollectionRevenues, a => a.AgencyId, b => b.AgencyId, (a, b) => new { a, b }).Where(h => h.a.MerchantCode == merchantCode && h.b.RevenueCode == "900").Select(i => new { i.b.RevenueId, i.b.RevenueCode, i.b.RevenueName }).Distinct().SingleOrDefault();
                    reportDto.Exception = reportDto.Exception == null ? "Null Revenue Code " : reportDto.Exception + " :: Null Revenue Code";
                    reportDto.RevenueCode = checkSwitchparameterForRevenue.RevenueCode;
                    reportDto.RevenueName = checkSwitchparameterForRevenue.RevenueName;
                    reportDto.RevenueId = checkSwitchparameterForRevenue.RevenueId;
                }
                else if (reportDto.RevenueCode.IsNotNullOrEmpty())
                {

                    // A matching revenue supplies its owning agency as well. That sets AgencyCode,
                    // so the agency step further down checks the agency tied to this revenue
                    // rather than one sent by the caller.
                    var checkSwitchparameterForRevenue = context.CollectionAgencys.Join(context.CollectionRevenues, a => a.AgencyId, b => b.AgencyId, (a, b) => new { a, b })
                   .Where(h => h.a.MerchantCode == merchantCode && h.b.RevenueCode == reportDto.RevenueCode).Select(i => new { i.a.AgencyId, i.a.AgencyCode, i.a.AgencyName, i.b.RevenueId, i.b.RevenueCode, i.b.RevenueName, i.b.IsActive }).Distinct().SingleOrDefault();


                    if (checkSwitchparameterForRevenue == null)
                    {
                        var dd = context.CollectionAgencys.Join(context.CollectionRevenues, a => a.AgencyId, b => b.AgencyId, (a, b) => new { a, b }).Where(h => h.a.MerchantCode == merchantCode && h.b.RevenueCode == "900").Select(i => new { i.a.AgencyId, i.a.AgencyCode, i.a.AgencyName, i.b.RevenueId, i.b.RevenueCode, i.b.RevenueName }).Distinct().SingleOrDefault();
                        reportDto.Exception = reportDto.Exception == null ? "Unregistered Revenue Code - " + reportDto.RevenueCode : reportDto.Exception + " :: Unregistered Revenue Code - " + reportDto.RevenueCode;
                        reportDto.RevenueCode = dd.RevenueCode;
                        reportDto.RevenueName = dd.RevenueName;
                        reportDto.RevenueId = dd.RevenueId;
                    }
                    else
                    {
                        reportDto.RevenueId = checkSwitchparameterForRevenue.RevenueId;
                        reportDto.RevenueName = checkSwitchparameterForRevenue.RevenueName;
                        reportDto.AgencyId = checkSwitchparameterForRevenue.AgencyId;
                        reportDto.AgencyCode = checkSwitchparameterForRevenue.AgencyCode;
                        reportDto.AgencyName = checkSwitchparameterForRevenue.AgencyName;

                        // Agency fields are copied before the IsActive check. On this early return
                        // the DTO the caller holds is already partly updated.
                        if (!checkSwitchparameterForRevenue.IsActive)
                        {
                            status.StatusMessage = "Payment Item/Revenue has been disabled";
                            return status;
                        }
                    }

                }

                // This step runs after the revenue step on purpose, because a found revenue may
                // already have filled AgencyCode. The default agency "000" is looked up through
                // the same join, so it is found only if it owns at least one revenue row.
                if (reportDto.AgencyCode.IsNullOrEmpty())
                {
                    var dd = context.CollectionAgencys.Join(context.CollectionRevenues, a => a.AgencyId, b => b.AgencyId, (a, b) => new { a, b }).Where(h => h.a.MerchantCode == merchantCode && h.a.AgencyCode == "000").Select(i => new { i.a.AgencyId, i.a.AgencyCode, i.a.AgencyName }).Distinct().SingleOrDefault();
                    reportDto.Exception = reportDto.Exception == null ? "Null Agency Code " : reportDto.Exception + " :: Null Agency Code";
                    reportDto.AgencyCode = dd.AgencyCode;
                    reportDto.AgencyName = dd.AgencyName;
                    reportDto.AgencyId = dd.AgencyId;

                }
                else
                {
                    // This lookup queries CollectionAgencys directly without the join, matching on
                    // agency code and merchant.
                    var checkSwitchparameterForAgency = context.CollectionAgencys.FirstOrDefault(x => x.AgencyCode == reportDto.AgencyCode && x.MerchantCode == merchantCode);
                    if (checkSwitchparameterForAgency == null)
                    {
                        var dd = context.CollectionAgencys.FirstOrDefault(x => x.AgencyCode == "000" && x.MerchantCode == merchantCode);
                        // The message is set, but execution continues with the "000" agency, and
                        // the method still ends with Status true.
                        status.StatusMessage = "Unknown Payment Category / Agency";
                        reportDto.Exception = reportDto.Exception == null ? "Unregistered Agency Code - " + reportDto.AgencyCode : reportDto.Exception + " :: Unregistered Agency Code - " + reportDto.AgencyCode;

                        reportDto.AgencyCode = dd.AgencyCode;
                        reportDto.AgencyName = dd.AgencyName;
                        reportDto.AgencyId = dd.AgencyId;
                    }
                    else if (checkSwitchparameterForAgency != null)
                    {
                        if (!checkSwitchparameterForAgency.IsActive)
                        {
                            status.StatusMessage = "Payment Category/Agency has been disabled";
                            return status;
                        }

                        reportDto.AgencyId = checkSwitchparameterForAgency.AgencyId;
                    }
                }


            }
            status.Status = true;
            status.ResponseObject = reportDto;
            return status;
        }
        /// <summary>
        /// True if any stored collection row has this payment reference, whatever the merchant.
        /// </summary>
        public static bool IsPaymentExist(this ApplicationDbContext context, string paymentRefNumber)
        {
            var dd = context.CollectionReports.Any(x => x.PaymentRefNumber == paymentRefNumber);

            return dd;
        }

        /// <summary>
        /// A merchant/provider/channel combination needs an ICMA receipt only when a configuration
        /// row exists with IsIcmaReceiptProvided set. A missing row means false. Query exceptions
        /// are rethrown with `throw;`, which keeps their stack trace.
        /// </summary>
        public static bool IsIcmaReceiptRequired(this ApplicationDbContext context, string providerCode, string channelCode, string merchantCode)
        {
            try
            {

                var merchantProviderChannel = context.CollectionMerchantProviderChannels.FirstOrDefault(x => x.MerchantCode == merchantCode && x.ColProviderCode == providerCode && x.ChannelCode == channelCode);
                return merchantProviderChannel != null && merchantProviderChannel.IsIcmaReceiptProvided;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                throw;
            }
        }

        /// <summary>
        /// SingleOrDefault returns null when there is no match and throws InvalidOperationException
        /// when two rows share the reference.
        /// </summary>
        public static CollectionReport PaymentExist(this ApplicationDbContext context, string paymentRefNumber)
        {
            return context.CollectionReports.SingleOrDefault(x => x.PaymentRefNumber == paymentRefNumber);
        }

        /// <summary>
        /// Same single-match rule as PaymentExist, applied to the reversed collections table.
        /// </summary>
        public static ReversedCollection IsReversedPaymentExist(this ApplicationDbContext context, string paymentRefNumber)
        {
            return context.ReversedCollections.SingleOrDefault(x => x.PaymentRefNumber == paymentRefNumber);
        }

        /// <summary>
        /// Counts this merchant's other payments whose IcmaReceipt contains receiptNo as a
        /// substring, not as an exact value. Example: receiptNo "123" also counts a row holding
        /// "A1234". The current payment is left out by its reference.
        /// </summary>
        public static Int32 ReceiptExistOccurrence(this ApplicationDbContext context, string receiptNo, string paymentRefNumber, string merchantCode)
        {
            return context.CollectionReports.Where(x => x.MerchantCode == merchantCode && x.IcmaReceipt.Contains(receiptNo) && x.PaymentRefNumber != paymentRefNumber).Count();
        }

        /// <summary>
        /// A payment counts as confirmed when its stored row has a non-blank AssessmentNo. An
        /// unknown reference gives false.
        /// </summary>
        public static bool IsAssessmentConfirmed(this ApplicationDbContext context, string paymentRefNumber)
        {
            var report = context.CollectionReports.FirstOrDefault(x => x.PaymentRefNumber == paymentRefNumber);
            return report != null && report.AssessmentNo.IsNotNullOrWhiteSpace();
        }

        /// <summary>
        /// Exact ReceiptNo match within the merchant, leaving out the payment being processed, so
        /// re-saving the same payment does not count as a duplicate. A null or empty receiptNo
        /// skips the query and returns false.
        /// </summary>
        public static bool IsReceiptExist(this ApplicationDbContext context, string receiptNo, string paymentRefNumber, string merchantCode)
        {
            bool doesReceiptExist = false;
            if (receiptNo.IsNotNullOrEmpty())
            {
                doesReceiptExist = context.CollectionReports.Any(x => x.MerchantCode == merchantCode && x.ReceiptNo == receiptNo && x.PaymentRefNumber != paymentRefNumber);
            }
            return doesReceiptExist;
        }

        /// <summary>
        /// Same as IsReceiptExist, except it compares against the IcmaReceipt column.
        /// </summary>
        public static bool IsIcmaReceiptExist(this ApplicationDbContext context, string receiptNo, string paymentRefNumber, string merchantCode)
        {
            bool doesReceiptExist = false;
            if (receiptNo.IsNotNullOrEmpty())
            {
                doesReceiptExist = context.CollectionReports.Any(x => x.MerchantCode == merchantCode && x.IcmaReceipt == receiptNo && x.PaymentRefNumber != paymentRefNumber);
            }
            return doesReceiptExist;
        }

        /// <summary>
        /// Checks the payment method and payment value status codes. Unknown codes are swapped for
        /// the "000" rows and noted in Exception. Nothing is checked unless PaymentMethodCode is
        /// non-null, and the value-status check sits inside that condition too. The method always
        /// returns Status true with the same, possibly null, DTO.
        /// </summary>
        public static ResponseStatusEntity<CollectionReportsDto> ValidateCollectionReportOtherRequirements(this ApplicationDbContext context, string merchantCode, CollectionReportsDto reportDto)
        {
            var status = new ResponseStatusEntity<CollectionReportsDto>();

            if (reportDto != null && reportDto.PaymentMethodCode != null)
            {
                if (context.PaymentMethods.Any(x => x.PaymentMethodCode == reportDto.PaymentMethodCode) == false)
                {
                    // Expects exactly one payment method with code "000". With none, reading dd
                    // throws NullReferenceException, and with several distinct rows,
                    // SingleOrDefault throws.
                    var dd = context.PaymentMethods.Where(x => x.PaymentMethodCode == "000").Distinct().SingleOrDefault();
                    reportDto.Exception = reportDto.Exception == null ? "Unregistered Payment Method - " + reportDto.PaymentMethodCode : reportDto.Exception + " :: Unregistered  Payment Method - " + reportDto.PaymentMethodCode;
                    reportDto.PaymentMethodCode = dd.PaymentMethodCode;
                    reportDto.PaymentMethodName = dd.PaymentMethodName;
                }

                if (reportDto.PaymentValueStatusCode != null)
                {
                    // Example: code "ZZ" not in PaymentValueStatus is logged, then replaced by the
                    // "000" row's code, and ValueStatus takes that row's name.
                    if (context.PaymentValueStatus.Any(x => x.PaymentValueStatusCode == reportDto.PaymentValueStatusCode) == false)
                    {
                        var dd = context.PaymentValueStatus.Where(x => x.PaymentValueStatusCode == "000").Distinct().SingleOrDefault();
                        reportDto.Exception = reportDto.Exception == null ? "Unregistered Payment Value Status - " + reportDto.PaymentValueStatusCode : reportDto.Exception + " :: Unregistered  Payment Value Status  - " + reportDto.PaymentValueStatusCode;
                        reportDto.PaymentValueStatusCode = dd.PaymentValueStatusCode;
                        reportDto.ValueStatus = dd.PaymentValueStatusName;
                    }
                }
                else
                {
                    // A null value-status code is logged as unregistered with an empty code after
                    // the dash, and the field stays null.
                    reportDto.Exception = reportDto.Exception == null ? "Unregistered Payment Value Status - " + reportDto.PaymentValueStatusCode : reportDto.Exception + " :: Unregistered  Payment Value Status  - " + reportDto.PaymentValueStatusCode;
                    reportDto.PaymentValueStatusCode = null;
                }
            }

            status.Status = true;
            status.ResponseObject = reportDto;
            return status;
        }

        /// <summary>
        /// Projects each normalisation DTO onto a new entity and copies the shared platformCode and
        /// userId onto every item. ToList runs the projection right away, so NormalisedDate is the
        /// local time at the call, read once per item. A null list makes Select throw
        /// ArgumentNullException, and an empty list gives an empty result.
        /// </summary>
        public static List<CollectionReportNormalisation> ToCollectionReportNormalisations(this List<CollectionNormaliseDto> payments, String platformCode = null, int? userId = null)
        {
            return payments.Select(x =>
            {
                return new CollectionReportNormalisation
                {
                    PaymentRefNumber = x.PaymentRefNumber,
                    PayerUtin = x.PayerUtin,
                    PayerName = x.PayerName,
                    NormalisedBy = x.NormalisedBy,
                    NormalisedDate = DateTime.Now,
                    PlatformCode = platformCode,
                    UserId = userId
                };
            }).ToList();
        }
    }
}
