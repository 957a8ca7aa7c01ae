/*
 * Settings for a collection provider: activity state, restriction switches and amount limits for
 * individual monthly, global and single-transaction caps.
 */
using Domain.Entities;

namespace Application.Dtos
{
    public class CollectionProviderDto 
    {

        public string ColProviderCode { get; set; }

        public string ProviderName { get; set; }

        /// <summary>
        /// Nullable, so an unset state is distinct from inactive.
        /// </summary>
        public bool? IsActive { get; set; }

        public bool RestrictionRequired { get; set; }

        public bool RevenueRestrictionRequired { get; set; }

        public bool IndividualRestriction { get; set; }

        /// <summary>
        /// These limits are decimals with no stated unit or range.
        /// </summary>
        public decimal IndividualMonthlyRestrictionAmount { get; set; }

        public decimal GlobalRestrictionAmount { get; set; }

        public decimal OneTimeTransactionLimitAmount { get; set; }

        public bool PayerIdAssessmentValidationRequired { get; set; }





    }
}
