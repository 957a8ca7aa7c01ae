/*
 * Deletes log rows older than 25 days from two tables and reports the outcome in a MessageClass.
 * Each method takes the local time, subtracts 25 days and formats the cutoff as an
 * invariant-culture string. It sends that string as a parameter to a DELETE run through the
 * injected IDapper against the given connection string. Exceptions are caught and logged as
 * critical rather than rethrown.
 */
using System.Globalization;
using Application;
using Application.LogsCleanUp;
using Dapper;
using Infrastructure.Shared.DapperHelper;
using Microsoft.Extensions.Logging;

namespace Infrastructure.Persistence.LogsCleanUp;

public  class CleanEventLogs : ICleanEventLogs
{
    private readonly IDapper _dapperFactory;
    private readonly ILogger<CleanEventLogs> _logger;
    public CleanEventLogs(IDapper dapperFactory, ILogger<CleanEventLogs> logger)
    {
        _dapperFactory = dapperFactory;
        _logger = logger;
    }
    /// <summary>
    /// Removes PaymentCollectionsService log rows whose TimeStamp is on or before the cutoff. For
    /// example, a call at 10:30 on the 26th of a 31-day month deletes rows up to 10:30 on the 1st.
    /// StatusId is 1 on success and 0 on failure.
    /// </summary>
    public async Task<MessageClass> DeletePreviousLogsAsync(string connectionString)
    {
        MessageClass messageClass = new MessageClass();
        try
        {
             var todayDate = DateTime.Now;
             var deleteDate = todayDate.AddDays(-25);
             // The invariant format keeps digits and separators the same under any server culture,
             // so the database receives a stable yyyy-MM-dd HH:mm:ss text.
             var formatedDate = deleteDate.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);

             var query = "DELETE FROM Logs.PaymentCollectionsService WHERE TimeStamp <= @ResultedDate";
             var parameter = new DynamicParameters();
             parameter.Add("@ResultedDate", formatedDate);

             await _dapperFactory.ExecuteAsync(query, parameter, System.Data.CommandType.Text, connectionString);
             messageClass.StatusMessage = "Record deleted successfully";
             messageClass.StatusId = 1;
        }
        catch (Exception ex)
        {
            // The inner exception's message is logged when one exists, otherwise the outer
            // message.
            _logger.LogCritical("Request in DeletePreviousLogsAsync: {@Request}", ex.InnerException?.Message ?? ex.Message);
            messageClass.StatusMessage = "Error occurred while deleting records";
            messageClass.StatusId = 0;
        }
        return messageClass;
    }

    public async Task<MessageClass> DeleteCollectionRestrictionValidationLogsAsync(string connectionString)
    {
          MessageClass messageClass = new MessageClass();
        try
        {
             var todayDate = DateTime.Now;
             var deleteDate = todayDate.AddDays(-25);
             var formatedDate = deleteDate.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);

             // Only validation rows with no NotificationDate and no UseForNotification value are
             // removed, so rows involved in notifications survive the cutoff.
             var query = "DELETE FROM Collection.CollectionRestrictionValidationLog WHERE ValidationDate <= @ResultedDate AND NotificationDate IS NULL AND UseForNotification IS NULL";
             var parameter = new DynamicParameters();
             parameter.Add("@ResultedDate", formatedDate);

             await _dapperFactory.ExecuteAsync(query, parameter, System.Data.CommandType.Text, connectionString);
             messageClass.StatusMessage = "Record deleted successfully";
             messageClass.StatusId = 1;
        }
        catch (Exception ex)
        {
            _logger.LogCritical("Request in DeleteCollectionRestrictionValidationLogsAsync: {@Request}", ex.InnerException?.Message ?? ex.Message);
        }

        return messageClass;
    }
}
