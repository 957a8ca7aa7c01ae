/*
 * Gives callers Dapper execute and query calls, where GetConnection builds a fresh SqlConnection
 * from configuration for each call and that call disposes it when done. ExecuteAsync and
 * GetAllAsync default to stored procedures, while GetAsync and QuerySingleAsync default to plain
 * text, so a caller passing raw SQL to the first pair must set the command type.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;

namespace Infrastructure.Shared.DapperHelper
{
    /// <summary>
    /// Runs each call on its own SqlConnection. The connectionString argument is the name of a
    /// connection string in the ConnectionStrings section, as DatabaseService resolves it.
    /// </summary>
    public class DapperService : IDapper
    {
        private readonly IConfiguration _configuration;

        public DapperService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public async Task ExecuteAsync(string sp, DynamicParameters parms, CommandType commandType = CommandType.StoredProcedure, string connectionString = null)
        {
            // Dapper opens the closed connection itself for the command, and the using declaration
            // disposes it once the awaited call ends.
            using var connection = GetConnection(connectionString);
            await connection.ExecuteAsync(sp, parms, commandType: commandType);
        }

        /// <summary>
        /// The number of rows the command changed, as T.
        /// </summary>
        public async Task<T> ExecuteAsync<T>(string sp, DynamicParameters parms, CommandType commandType = CommandType.StoredProcedure, string connectionString = null)
        {
            using var connection = GetConnection(connectionString);
            var rows = await connection.ExecuteAsync(sp, parms, commandType: commandType);
            // Dapper returns the count of affected rows, which ChangeType turns into T, so 3 rows
            // gives true as bool and 3 as long; a procedure under SET NOCOUNT ON reports -1, which
            // also becomes true as a bool.
            return (T)System.Convert.ChangeType(rows, typeof(T));
        }

        public async Task<T> GetAsync<T>(string sp, DynamicParameters parms, CommandType commandType = CommandType.Text, string connectionString = null)
        {
            using var connection = GetConnection(connectionString);
            // The first row mapped to T with any further rows ignored, or default(T) when no row
            // comes back.
            return await connection.QueryFirstOrDefaultAsync<T>(sp, parms, commandType: commandType);
        }

        public async Task<List<T>> GetAllAsync<T>(string sp, DynamicParameters parms, CommandType commandType = CommandType.StoredProcedure, string connectionString = null)
        {
            using var connection = GetConnection(connectionString);
            return (await connection.QueryAsync<T>(sp, parms, commandType: commandType)).ToList();
        }

        public async Task<T> QuerySingleAsync<T>(string sp, DynamicParameters parms, CommandType commandType = CommandType.Text, string connectionString = null)
        {
            using var connection = GetConnection(connectionString);
            // Unlike GetAsync, more than one row makes Dapper throw; no row gives default(T).
            return await connection.QuerySingleOrDefaultAsync<T>(sp, parms, commandType: commandType);
        }

        private SqlConnection GetConnection(string connectionString) =>
            new SqlConnection(_configuration.GetConnectionString(connectionString));
    }
}
