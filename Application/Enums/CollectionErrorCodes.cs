/*
 * Turns each ErrorCodeEnum outcome into the status code and text sent back to callers, using one
 * fixed table built when the class is first used. GetErrorCode looks a value up and returns a
 * fresh copy, so callers never change the shared table. Every success value maps to "00", the
 * specific failures take "01" to "29", and the catch-all errors take "96" to "99".
 */
using System.Collections.Generic;

namespace Application.Enums
{
    /// <summary>
    /// The status code and description returned to callers for each ErrorCodeEnum value.
    /// </summary>
    public static class CollectionErrorCodes
    {
        /// <summary>
        /// Holds one entry for every ErrorCodeEnum member, and a member added to the enum without a
        /// row here makes GetErrorCode throw. Codes are not unique: NoError, Successful,
        /// OperationSuccessful, MS_GENERIC_SUCCESS and CollectionPostedSuccessfully all give "00"
        /// and differ only in their text, so a success test should compare the code, not the
        /// description. Codes "13" and "19" also carry the same text.
        /// </summary>
        private static readonly Dictionary<ErrorCodeEnum, ErrorCode> ErrorCodes = new()
        {
            { ErrorCodeEnum.NoError, new ErrorCode { StatusCode = "00", StatusDescription = "Successful" } },
            { ErrorCodeEnum.Successful, new ErrorCode { StatusCode = "00", StatusDescription = "Successful" } },
            { ErrorCodeEnum.OperationSuccessful, new ErrorCode { StatusCode = "00", StatusDescription = "Operation Successful" } },
            { ErrorCodeEnum.MS_GENERIC_SUCCESS, new ErrorCode { StatusCode = "00", StatusDescription = "Request processed successfully" } },
            { ErrorCodeEnum.CollectionPostedSuccessfully, new ErrorCode { StatusCode = "00", StatusDescription = "Collection posted successfully" } },
            { ErrorCodeEnum.CollectionObjectNull, new ErrorCode { StatusCode = "01", StatusDescription = "Collection record is empty" } },
            { ErrorCodeEnum.CollectionObjectPropertyNull, new ErrorCode { StatusCode = "02", StatusDescription = "A required field of the collection record is empty" } },
            { ErrorCodeEnum.CollectionPaymentRefNoNull, new ErrorCode { StatusCode = "03", StatusDescription = "Payment Reference Number is empty" } },
            { ErrorCodeEnum.CollectionRecordExist, new ErrorCode { StatusCode = "04", StatusDescription = "Collection record already exists" } },
            { ErrorCodeEnum.DuplicateFuzzyRecords, new ErrorCode { StatusCode = "05", StatusDescription = "Duplicate record" } },
            { ErrorCodeEnum.DuplicateReceiptErrorCode, new ErrorCode { StatusCode = "06", StatusDescription = "Duplicate receipt" } },
            { ErrorCodeEnum.DuplicateRequestBatch, new ErrorCode { StatusCode = "07", StatusDescription = "Duplicate request batch" } },
            { ErrorCodeEnum.InvalidDataEntry, new ErrorCode { StatusCode = "08", StatusDescription = "Invalid data entry" } },
            { ErrorCodeEnum.InvalidParameter, new ErrorCode { StatusCode = "09", StatusDescription = "Invalid parameter" } },
            { ErrorCodeEnum.InvalidRequestFormat, new ErrorCode { StatusCode = "10", StatusDescription = "Invalid request format" } },
            { ErrorCodeEnum.InvalidUserCredentials, new ErrorCode { StatusCode = "11", StatusDescription = "Invalid user credentials" } },
            { ErrorCodeEnum.INVALID_RECORD_FORMAT, new ErrorCode { StatusCode = "12", StatusDescription = "Invalid record format" } },
            { ErrorCodeEnum.INVALID_MERCHANT, new ErrorCode { StatusCode = "13", StatusDescription = "Invalid merchant" } },
            { ErrorCodeEnum.INVALID_MERCHANT_CODE, new ErrorCode { StatusCode = "14", StatusDescription = "Invalid merchant code" } },
            { ErrorCodeEnum.ItemCountIsDifferent, new ErrorCode { StatusCode = "15", StatusDescription = "Item count is different from the records sent" } },
            { ErrorCodeEnum.PAYMENT_COUNT_ERROR, new ErrorCode { StatusCode = "16", StatusDescription = "Payment count is different from the records sent" } },
            { ErrorCodeEnum.PROVIDER_NOT_FOUND, new ErrorCode { StatusCode = "17", StatusDescription = "Collection provider not found" } },
            { ErrorCodeEnum.COL_COLLECTIONPROVINVALID, new ErrorCode { StatusCode = "18", StatusDescription = "Invalid collection provider" } },
            { ErrorCodeEnum.COL_MERCHANTINVALID, new ErrorCode { StatusCode = "19", StatusDescription = "Invalid merchant" } },
            { ErrorCodeEnum.COL_PROVIDERVALIDERROR, new ErrorCode { StatusCode = "20", StatusDescription = "Collection provider validation error" } },
            { ErrorCodeEnum.COL_ERRORLOG, new ErrorCode { StatusCode = "21", StatusDescription = "Error logged" } },
            { ErrorCodeEnum.COL_ERRORLOGFAILED, new ErrorCode { StatusCode = "22", StatusDescription = "Error could not be logged" } },
            { ErrorCodeEnum.RecordNotSaved, new ErrorCode { StatusCode = "23", StatusDescription = "Record not saved" } },
            { ErrorCodeEnum.OperationFailed, new ErrorCode { StatusCode = "24", StatusDescription = "Operation failed" } },
            { ErrorCodeEnum.GlobalLimitError, new ErrorCode { StatusCode = "25", StatusDescription = "Global limit exceeded" } },
            { ErrorCodeEnum.IndividualLimitError, new ErrorCode { StatusCode = "26", StatusDescription = "Individual monthly limit exceeded" } },
            { ErrorCodeEnum.TransactionLimitError, new ErrorCode { StatusCode = "27", StatusDescription = "One-time transaction limit exceeded" } },
            { ErrorCodeEnum.MinimumAmountError, new ErrorCode { StatusCode = "28", StatusDescription = "Minimum amount not met" } },
            { ErrorCodeEnum.TaxpayerValidationError, new ErrorCode { StatusCode = "29", StatusDescription = "Taxpayer validation failed" } },
            { ErrorCodeEnum.SystemIssue, new ErrorCode { StatusCode = "96", StatusDescription = "System issue" } },
            { ErrorCodeEnum.GenericError, new ErrorCode { StatusCode = "97", StatusDescription = "An error occurred" } },
            { ErrorCodeEnum.GENERAL_ERROR, new ErrorCode { StatusCode = "98", StatusDescription = "General error" } },
            { ErrorCodeEnum.Error, new ErrorCode { StatusCode = "99", StatusDescription = "Error" } }
        };

        /// <summary>
        /// Resolves an outcome to its code and text. For example, CollectionRecordExist gives
        /// StatusCode "04" with "Collection record already exists", and GlobalLimitError gives "25"
        /// with "Global limit exceeded".
        /// </summary>
        public static ErrorCode GetErrorCode(ErrorCodeEnum errorCode)
        {
            // The dictionary indexer is used rather than TryGetValue, so a value with no table row
            // raises KeyNotFoundException instead of returning null. An integer cast to
            // ErrorCodeEnum outside its range is one such value.
            var code = ErrorCodes[errorCode];
            // A new object is returned because the table's ErrorCode instances have public
            // setters. Handing out the stored instance would let a caller who edits
            // StatusDescription change the text for every later request.
            return new ErrorCode { StatusCode = code.StatusCode, StatusDescription = code.StatusDescription };
        }
    }
}
