/*
 * Contract that DapperService implements and Program registers as transient; each method takes the
 * SQL or procedure name, Dapper parameters, the command type and a connection-string name.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Dapper;

namespace Infrastructure.Shared.DapperHelper
{
    /// <summary>
    /// Dapper calls on a connection named by its connection-string name.
    /// </summary>
    public interface IDapper
    {
        Task ExecuteAsync(string sp, DynamicParameters parms, CommandType commandType = CommandType.StoredProcedure, string connectionString = null);
        Task<T> ExecuteAsync<T>(string sp, DynamicParameters parms, CommandType commandType = CommandType.StoredProcedure, string connectionString = null);
        /// <summary>
        /// Defaults to a text command, as QuerySingleAsync does, while the other methods default to
        /// stored procedures.
        /// </summary>
        Task<T> GetAsync<T>(string sp, DynamicParameters parms, CommandType commandType = CommandType.Text, string connectionString = null);
        Task<List<T>> GetAllAsync<T>(string sp, DynamicParameters parms, CommandType commandType = CommandType.StoredProcedure, string connectionString = null);
        Task<T> QuerySingleAsync<T>(string sp, DynamicParameters parms, CommandType commandType = CommandType.Text, string connectionString = null);
    }
}
