// Part of the SQL Server stand-in (see README): writes the TDS 7.4 token stream (MS-TDS) that the
// stand-in answers with, and sends it in packets of the negotiated size.
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

public sealed class TdsWriter
{
    private readonly MemoryStream _buffer = new();

    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public void Byte(byte value) => _buffer.WriteByte(value);
    public void Bytes(byte[] value) => _buffer.Write(value);
    public void UShort(int value) => Bytes(BitConverter.GetBytes((ushort)value));
    public void Int(int value) => Bytes(BitConverter.GetBytes(value));
    public void UInt(uint value) => Bytes(BitConverter.GetBytes(value));
    public void ULong(ulong value) => Bytes(BitConverter.GetBytes(value));

    public void BVarChar(string value)
    {
        value ??= "";
        Byte((byte)value.Length);
        Bytes(Encoding.Unicode.GetBytes(value));
    }

    public void UsVarChar(string value)
    {
        value ??= "";
        UShort(value.Length);
        Bytes(Encoding.Unicode.GetBytes(value));
    }

    /// <summary>
    /// A token whose body is written by the callback and prefixed with its two-byte length.
    /// </summary>
    public void Token(byte token, Action<TdsWriter> body)
    {
        var inner = new TdsWriter();
        body(inner);
        Byte(token);
        UShort((int)inner._buffer.Length);
        Bytes(inner._buffer.ToArray());
    }

    public void Done(byte token, ushort status, ushort command, long rowCount)
    {
        Byte(token);
        UShort(status);
        UShort(command);
        ULong((ulong)Math.Max(rowCount, 0));
    }

    public void Error(SqlError error, byte state = 1, byte severity = 16) => Token(0xAA, t =>
    {
        t.Int(error.Number);
        t.Byte(state);
        t.Byte(severity);
        t.UsVarChar(error.Message);
        // Server name, procedure name and line number are fixed here, unlike SQL Server, which
        // reports its own server name and the procedure and line where the error arose.
        t.BVarChar("SQLSTANDIN");
        t.BVarChar("");
        t.Int(1);
    });

    public void EnvChange(byte type, string newValue, string oldValue) => Token(0xE3, t =>
    {
        t.Byte(type);
        t.BVarChar(newValue);
        t.BVarChar(oldValue);
    });

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue) => Token(0xE3, t =>
    {
        t.Byte(type);
        t.Byte((byte)newValue.Length);
        t.Bytes(newValue);
        t.Byte((byte)oldValue.Length);
        t.Bytes(oldValue);
    });

    public void ColumnMetadata(IReadOnlyList<ResultColumn> columns)
    {
        Byte(0x81);
        UShort(columns.Count);
        foreach (var column in columns)
        {
            // User type and flags are the same for every column here, unlike SQL Server, which
            // sets the flags per column from its nullability, identity and updatability.
            UInt(0);
            UShort(0x0009);
            TypeInfo(column.Type);
            BVarChar(column.Name);
        }
    }

    public void Row(IReadOnlyList<ResultColumn> columns, object[] values)
    {
        Byte(0xD1);
        for (var i = 0; i < columns.Count; i++)
            Value(columns[i].Type, values[i]);
    }

    public void TypeInfo(SqlType type)
    {
        switch (type.Name)
        {
            case "int": Byte(0x26); Byte(4); break;
            case "bigint": Byte(0x26); Byte(8); break;
            case "smallint": Byte(0x26); Byte(2); break;
            case "tinyint": Byte(0x26); Byte(1); break;
            case "bit": Byte(0x68); Byte(1); break;
            // money and smallmoney go out as decimal, unlike SQL Server, which sends them under
            // the TDS money type.
            case "decimal" or "numeric" or "money" or "smallmoney":
                Byte(0x6A); Byte(17); Byte(Math.Clamp(type.Precision, (byte)1, (byte)38)); Byte(type.Scale); break;
            case "float": Byte(0x6D); Byte(8); break;
            case "real": Byte(0x6D); Byte(4); break;
            case "date": Byte(0x28); break;
            case "time": Byte(0x29); Byte(7); break;
            case "datetimeoffset": Byte(0x2B); Byte(7); break;
            // datetime and smalldatetime go out as datetime2, unlike SQL Server, which sends them
            // under the TDS datetime type.
            case "datetime" or "datetime2" or "smalldatetime": Byte(0x2A); Byte(7); break;
            case "uniqueidentifier": Byte(0x24); Byte(16); break;
            default:
                if (type.IsBinary)
                {
                    Byte(0xA5); UShort(0xFFFF);
                }
                else
                {
                    // Every non-binary column of another type goes out as nvarchar(max) with one
                    // fixed collation, unlike SQL Server, which keeps varchar, fixed lengths and
                    // each column's own collation.
                    Byte(0xE7); UShort(0xFFFF); Bytes(Collation);
                }
                break;
        }
    }

    public void Value(SqlType type, object value)
    {
        switch (type.Name)
        {
            case "int" or "bigint" or "smallint" or "tinyint":
                var size = type.Name switch { "int" => 4, "bigint" => 8, "smallint" => 2, _ => 1 };
                if (value == null) { Byte(0); return; }
                Byte((byte)size);
                var number = Convert.ToInt64(value);
                Bytes(BitConverter.GetBytes(number)[..size]);
                return;
            case "bit":
                if (value == null) { Byte(0); return; }
                Byte(1); Byte((bool)value ? (byte)1 : (byte)0);
                return;
            case "decimal" or "numeric" or "money" or "smallmoney":
                if (value == null) { Byte(0); return; }
                var scaled = Math.Round(Convert.ToDecimal(value), type.Scale, MidpointRounding.AwayFromZero);
                var unscaled = Math.Abs(scaled) * Pow10(type.Scale);
                var bits = decimal.GetBits(decimal.Truncate(unscaled));
                Byte(17); Byte(scaled < 0 ? (byte)0 : (byte)1);
                Int(bits[0]); Int(bits[1]); Int(bits[2]); Int(0);
                return;
            case "float":
                if (value == null) { Byte(0); return; }
                Byte(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(value)));
                return;
            case "real":
                if (value == null) { Byte(0); return; }
                Byte(4); Bytes(BitConverter.GetBytes(Convert.ToSingle(value)));
                return;
            case "date":
                if (value == null) { Byte(0); return; }
                Byte(3); Days((DateTime)value);
                return;
            case "time":
                if (value == null) { Byte(0); return; }
                Byte(5); Bytes(BitConverter.GetBytes(((TimeSpan)value).Ticks)[..5]);
                return;
            case "datetime" or "datetime2" or "smalldatetime":
                if (value == null) { Byte(0); return; }
                var dateTime = (DateTime)value;
                Byte(8); Bytes(BitConverter.GetBytes(dateTime.TimeOfDay.Ticks)[..5]); Days(dateTime);
                return;
            case "datetimeoffset":
                if (value == null) { Byte(0); return; }
                var offset = (DateTimeOffset)value;
                Byte(10); Bytes(BitConverter.GetBytes(offset.UtcDateTime.TimeOfDay.Ticks)[..5]); Days(offset.UtcDateTime);
                Bytes(BitConverter.GetBytes((short)offset.Offset.TotalMinutes));
                return;
            case "uniqueidentifier":
                if (value == null) { Byte(0); return; }
                Byte(16); Bytes(((Guid)value).ToByteArray());
                return;
        }
        if (value == null)
        {
            ULong(ulong.MaxValue);
            return;
        }
        var data = type.IsBinary ? (byte[])value : Encoding.Unicode.GetBytes((string)value);
        ULong((ulong)data.Length);
        if (data.Length > 0)
        {
            UInt((uint)data.Length);
            Bytes(data);
        }
        UInt(0);
    }

    private void Days(DateTime value) => Bytes(BitConverter.GetBytes((int)(value.Date.Ticks / TimeSpan.TicksPerDay))[..3]);

    private static decimal Pow10(int n)
    {
        decimal result = 1;
        for (var i = 0; i < n; i++)
            result *= 10;
        return result;
    }

    /// <summary>
    /// Sends the written stream as one TDS message of tabular-result packets.
    /// </summary>
    public async Task SendAsync(NetworkStream stream, int packetSize, CancellationToken cancellationToken)
    {
        var payload = _buffer.ToArray();
        var chunk = packetSize - 8;
        var offset = 0;
        byte packetId = 1;
        do
        {
            var length = Math.Min(chunk, payload.Length - offset);
            var last = offset + length >= payload.Length;
            var packet = new byte[length + 8];
            packet[0] = 0x04;
            packet[1] = last ? (byte)0x01 : (byte)0x00;
            packet[2] = (byte)((length + 8) >> 8);
            packet[3] = (byte)(length + 8);
            // The header's SPID bytes stay zero, unlike SQL Server, which puts the session's
            // process id there.
            packet[6] = packetId++;
            Array.Copy(payload, offset, packet, 8, length);
            await stream.WriteAsync(packet, cancellationToken);
            offset += length;
        } while (offset < payload.Length);
        await stream.FlushAsync(cancellationToken);
    }
}
