// Part of the SQL Server stand-in (see README): one client connection. It answers PRELOGIN
// (no encryption) and LOGIN7, then runs SQL batches, RPC calls (sp_executesql and stored
// procedures by name) and transaction-manager requests, and writes their results back as TDS.
using System.Net.Sockets;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

/// <summary>
/// Reassembles each TDS message from its packets, dispatches it on its type byte and answers with
/// one TdsWriter, sent in the packet size agreed at LOGIN7. LOGIN7 must come first, because it
/// creates the SQLite connection and the Executor that the batch, RPC and transaction requests use.
/// On disconnect or cancellation the open transaction is rolled back.
/// </summary>
public sealed class TdsSession
{
    private readonly TcpClient _client;
    private readonly Engine _engine;
    private NetworkStream _stream;
    private SqliteConnection _connection;
    private Executor _executor;
    private int _packetSize = 4096;
    private long _transactionId;

    public TdsSession(TcpClient client, Engine engine)
    {
        _client = client;
        _engine = engine;
    }

    public async Task RunAsync(CancellationToken cancellationToken)
    {
        using (_client)
        {
            _stream = _client.GetStream();
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    var message = await ReadMessageAsync(cancellationToken);
                    if (message == null)
                        break;
                    var (type, status, payload) = message.Value;
                    if ((status & 0x08) != 0)
                        _executor?.Reset();
                    var writer = new TdsWriter();
                    switch (type)
                    {
                        case 0x12: PreLogin(writer); break;
                        case 0x10: Login(new TdsReader(payload), writer); break;
                        case 0x01: Batch(new TdsReader(payload), writer); break;
                        case 0x03: Rpc(new TdsReader(payload), writer); break;
                        case 0x0E: TransactionManager(new TdsReader(payload), writer); break;
                        case 0x06: writer.Done(0xFD, 0x0020, 0, 0); break;
                        default:
                            writer.Error(new SqlError { Number = 40000, Message = $"The SQL Server stand-in does not take TDS packet type 0x{type:X2}." });
                            writer.Done(0xFD, 0x0002, 0, 0);
                            break;
                    }
                    await writer.SendAsync(_stream, _packetSize, cancellationToken);
                }
            }
            catch (Exception ex) when (ex is IOException or OperationCanceledException or ObjectDisposedException or SocketException)
            {
            }
            finally
            {
                _executor?.Rollback();
                _connection?.Dispose();
            }
        }
    }

    private async Task<(byte Type, byte Status, byte[] Payload)?> ReadMessageAsync(CancellationToken cancellationToken)
    {
        var payload = new MemoryStream();
        var header = new byte[8];
        byte type = 0, status = 0, first = 0;
        do
        {
            if (!await ReadExactlyAsync(header, cancellationToken))
                return null;
            type = header[0];
            status = header[1];
            if (payload.Length == 0)
                first = status;
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            if (!await ReadExactlyAsync(body, cancellationToken))
                return null;
            payload.Write(body);
        } while ((status & 0x01) == 0);
        return (type, first, payload.ToArray());
    }

    private async Task<bool> ReadExactlyAsync(byte[] buffer, CancellationToken cancellationToken)
    {
        try
        {
            await _stream.ReadExactlyAsync(buffer, cancellationToken);
            return true;
        }
        catch (EndOfStreamException)
        {
            return false;
        }
    }

    private static void PreLogin(TdsWriter writer)
    {
        // The encryption option is always 0x02, encryption not supported, so clients must connect
        // without TLS; SQL Server can negotiate encryption here.
        byte[][] options = { new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[] { 0x00 } };
        byte[] tokens = { 0x00, 0x01, 0x02, 0x04 };
        var offset = tokens.Length * 5 + 1;
        for (var i = 0; i < tokens.Length; i++)
        {
            writer.Byte(tokens[i]);
            writer.Byte((byte)(offset >> 8));
            writer.Byte((byte)offset);
            writer.Byte(0);
            writer.Byte((byte)options[i].Length);
            offset += options[i].Length;
        }
        writer.Byte(0xFF);
        foreach (var option in options)
            writer.Bytes(option);
    }

    private void Login(TdsReader reader, TdsWriter writer)
    {
        // Credentials are never read, so every login succeeds, unlike SQL Server, which
        // authenticates it. An empty database name gives master rather than the login's default
        // database.
        reader.Position = 8;
        var requestedPacketSize = (int)reader.UInt();
        reader.Position = 27;
        var hasExtension = (reader.Byte() & 0x10) != 0;
        reader.Position = 68;
        var databaseOffset = reader.UShort();
        var databaseLength = reader.UShort();
        reader.Position = databaseOffset;
        var database = databaseLength > 0 ? reader.Unicode(databaseLength) : "master";

        _connection = _engine.OpenDatabase(database);
        _executor = new Executor(_engine, _connection);
        _packetSize = Math.Clamp(requestedPacketSize, 512, 32767);

        writer.EnvChange(1, database, "master");
        writer.EnvChange(7, TdsWriter.Collation, Array.Empty<byte>());
        writer.EnvChange(2, "us_english", "");
        writer.Token(0xAD, t =>
        {
            t.Byte(1);
            t.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            t.BVarChar("SQL Server stand-in");
            t.Bytes(new byte[] { 16, 0, 0x07, 0xD0 });
        });
        writer.EnvChange(4, _packetSize.ToString(), "4096");
        if (hasExtension)
        {
            writer.Byte(0xAE);
            writer.Byte(0xFF);
        }
        writer.Done(0xFD, 0, 0, 0);
    }

    private void Batch(TdsReader reader, TdsWriter writer)
    {
        reader.SkipAllHeaders();
        var outcome = _executor.ExecuteBatch(reader.RemainingUnicode(), new Dictionary<string, Variable>());
        WriteResults(writer, outcome, 0xFD, true);
    }

    private void Rpc(TdsReader reader, TdsWriter writer)
    {
        reader.SkipAllHeaders();
        var nameLength = reader.UShort();
        string procedureName = null;
        var procedureId = 0;
        if (nameLength == 0xFFFF)
            procedureId = reader.UShort();
        else
            procedureName = reader.Unicode(nameLength);
        reader.UShort();

        var parameters = new List<(string Name, SqlType Type, object Value, bool Output)>();
        while (!reader.AtEnd && reader.Peek() is not (0xFF or 0x80))
        {
            var name = reader.BVarChar();
            var status = reader.Byte();
            var (type, value) = reader.Parameter();
            parameters.Add((name, type, value, (status & 0x01) != 0));
        }

        BatchOutcome outcome;
        var arguments = new Dictionary<string, Variable>();
        if (procedureId == 10 || procedureName?.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) == true)
        {
            foreach (var parameter in parameters.Skip(2))
                arguments[parameter.Name.ToLowerInvariant()] = new Variable { Type = parameter.Type, Value = parameter.Value, IsOutput = parameter.Output };
            outcome = _executor.ExecuteBatch((string)parameters[0].Value, arguments);
        }
        else
        {
            // Any procedure id other than 10, which is sp_executesql, is answered with error 2812,
            // though SQL Server also serves other special procedures such as sp_prepare and
            // sp_execute by id.
            var procedure = procedureName == null ? null : _engine.Catalog.Procedure(procedureName);
            if (procedure == null)
            {
                outcome = new BatchOutcome();
                outcome.Results.Add(new StatementResult { Error = new SqlError { Number = 2812, Message = $"Could not find stored procedure '{procedureName ?? procedureId.ToString()}'." } });
            }
            else
            {
                foreach (var parameter in parameters)
                    arguments[parameter.Name.ToLowerInvariant()] = new Variable { Type = parameter.Type, Value = parameter.Value, IsOutput = parameter.Output };
                outcome = _executor.ExecuteProcedure(procedure, arguments);
            }
        }

        WriteResults(writer, outcome, 0xFF, false);
        writer.Byte(0x79);
        writer.Int(outcome.ReturnStatus);
        var ordinal = 0;
        foreach (var parameter in parameters)
        {
            if (parameter.Output)
            {
                var variable = arguments[parameter.Name.ToLowerInvariant()];
                writer.Byte(0xAC);
                writer.UShort(ordinal);
                writer.BVarChar(parameter.Name);
                writer.Byte(0x01);
                writer.UInt(0);
                writer.UShort(0x0009);
                writer.TypeInfo(parameter.Type);
                writer.Value(parameter.Type, parameter.Type.FromSqlite(SqlType.ToSqlite(variable.Value)));
            }
            ordinal++;
        }
        writer.Done(0xFE, outcome.Failed ? (ushort)0x0002 : (ushort)0, 0, 0);
    }

    private static void WriteResults(TdsWriter writer, BatchOutcome outcome, byte doneToken, bool last)
    {
        var results = outcome.Results;
        if (results.Count == 0 && last)
            writer.Done(doneToken, 0, 0, 0);
        for (var i = 0; i < results.Count; i++)
        {
            var result = results[i];
            var more = !last || i < results.Count - 1;
            if (result.Error != null)
            {
                writer.Error(result.Error);
                writer.Done(doneToken, (ushort)(0x0002 | (more ? 0x01 : 0)), 0, 0);
                continue;
            }
            if (result.Columns != null)
            {
                writer.ColumnMetadata(result.Columns);
                foreach (var row in result.Rows)
                    writer.Row(result.Columns, row);
            }
            var status = (ushort)((more ? 0x01 : 0) | (result.HasCount || result.Columns != null ? 0x10 : 0));
            writer.Done(doneToken, status, result.Command, result.RowCount);
        }
    }

    private void TransactionManager(TdsReader reader, TdsWriter writer)
    {
        reader.SkipAllHeaders();
        var request = reader.UShort();
        var descriptor = BitConverter.GetBytes(_transactionId);
        // Only begin, commit, rollback and save requests act; any other request type gets a plain
        // DONE with nothing changed, where SQL Server handles or rejects it.
        switch (request)
        {
            case 5:
                _executor.BeginTransaction();
                writer.EnvChange(8, BitConverter.GetBytes(++_transactionId), Array.Empty<byte>());
                break;
            case 7:
                _executor.Commit();
                writer.EnvChange(9, Array.Empty<byte>(), descriptor);
                break;
            case 8:
                var savepoint = reader.BVarChar();
                _executor.RollbackTo(savepoint);
                if (savepoint.Length == 0)
                    writer.EnvChange(10, Array.Empty<byte>(), descriptor);
                break;
            case 9:
                _executor.ExecuteBatch($"SAVE TRANSACTION [{reader.BVarChar()}]", new Dictionary<string, Variable>());
                break;
        }
        writer.Done(0xFD, 0, 0, 0);
    }
}
