/*
 * Lists the outcomes of the collection checks, running from success values through validation,
 * duplicate and limit failures to generic errors.
 */
namespace Application.Enums
{
    /// <summary>
    /// Outcomes of the collection checks; CollectionErrorCodes gives each its status code and text.
    /// </summary>
    public enum ErrorCodeEnum
    {
        /// <summary>
        /// The members carry no explicit numbers, so NoError is 0 and is the enum's default value,
        /// and Error is 37. Inserting a member shifts the number of every member after it.
        /// </summary>
        NoError,
        Successful,
        OperationSuccessful,
        MS_GENERIC_SUCCESS,
        CollectionPostedSuccessfully,
        CollectionObjectNull,
        CollectionObjectPropertyNull,
        CollectionPaymentRefNoNull,
        CollectionRecordExist,
        DuplicateFuzzyRecords,
        DuplicateReceiptErrorCode,
        DuplicateRequestBatch,
        InvalidDataEntry,
        InvalidParameter,
        InvalidRequestFormat,
        InvalidUserCredentials,
        INVALID_RECORD_FORMAT,
        INVALID_MERCHANT,
        INVALID_MERCHANT_CODE,
        ItemCountIsDifferent,
        PAYMENT_COUNT_ERROR,
        PROVIDER_NOT_FOUND,
        COL_COLLECTIONPROVINVALID,
        COL_MERCHANTINVALID,
        COL_PROVIDERVALIDERROR,
        COL_ERRORLOG,
        COL_ERRORLOGFAILED,
        RecordNotSaved,
        OperationFailed,
        /// <summary>
        /// These four limit outcomes map to codes "25" to "28" in CollectionErrorCodes.
        /// </summary>
        GlobalLimitError,
        IndividualLimitError,
        TransactionLimitError,
        MinimumAmountError,
        TaxpayerValidationError,
        SystemIssue,
        GenericError,
        GENERAL_ERROR,
        Error
    }
}
