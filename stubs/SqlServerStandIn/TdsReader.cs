// Part of the SQL Server stand-in (see README): reads the client's TDS 7.4 messages (MS-TDS):
// the packet framing, and the type info and values of RPC parameters.
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// Reads little-endian fields from one reassembled message payload at a movable Position, which
/// TdsSession also sets directly for the fixed LOGIN7 offsets. Parameter reads a TYPE_INFO, maps
/// its type byte to a SqlType and decodes the value, joining PLP chunks for max-length types. Any
/// other type byte throws NotSupportedException, whereas SQL Server also accepts parameter types
/// such as xml, sql_variant and table-valued parameters.
/// </summary>
public sealed class TdsReader
{
    private readonly byte[] _data;

    public int Position { get; set; }
    public bool AtEnd => Position >= _data.Length;

    public TdsReader(byte[] data) => _data = data;

    public byte Byte() => _data[Position++];
    public byte Peek() => _data[Position];
    public ushort UShort() { var v = BitConverter.ToUInt16(_data, Position); Position += 2; return v; }
    public uint UInt() { var v = BitConverter.ToUInt32(_data, Position); Position += 4; return v; }
    public ulong ULong() { var v = BitConverter.ToUInt64(_data, Position); Position += 8; return v; }
    public byte[] Bytes(int count) { var v = _data[Position..(Position + count)]; Position += count; return v; }
    public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string BVarChar() => Unicode(Byte());

    public void SkipAllHeaders() => Position += (int)BitConverter.ToUInt32(_data, Position);

    public string RemainingUnicode() => Encoding.Unicode.GetString(_data, Position, _data.Length - Position);

    private sealed record TypeInfo(byte Type, int MaxLength, byte Precision, byte Scale);

    /// <summary>
    /// One RPC parameter value with the T-SQL type it was sent as.
    /// </summary>
    public (SqlType Type, object Value) Parameter()
    {
        var info = ReadTypeInfo();
        return (ToSqlType(info), ReadValue(info));
    }

    private TypeInfo ReadTypeInfo()
    {
        var type = Byte();
        switch (type)
        {
            case 0x30: return new TypeInfo(type, 1, 0, 0);
            case 0x34: return new TypeInfo(type, 2, 0, 0);
            case 0x38: return new TypeInfo(type, 4, 0, 0);
            case 0x7F: return new TypeInfo(type, 8, 0, 0);
            case 0x32: return new TypeInfo(type, 1, 0, 0);
            case 0x3B: return new TypeInfo(type, 4, 0, 0);
            case 0x3E: return new TypeInfo(type, 8, 0, 0);
            case 0x3D: return new TypeInfo(type, 8, 0, 0);
            case 0x3A: return new TypeInfo(type, 4, 0, 0);
            case 0x3C: return new TypeInfo(type, 8, 0, 0);
            case 0x7A: return new TypeInfo(type, 4, 0, 0);
            case 0x1F: return new TypeInfo(type, 0, 0, 0);
            case 0x26 or 0x68 or 0x6D or 0x6E or 0x6F or 0x24: return new TypeInfo(type, Byte(), 0, 0);
            case 0x6A or 0x6C: return new TypeInfo(type, Byte(), Byte(), Byte());
            case 0x28: return new TypeInfo(type, 3, 0, 0);
            case 0x29 or 0x2A or 0x2B: return new TypeInfo(type, 0, 0, Byte());
            case 0xA7 or 0xAF or 0xE7 or 0xEF:
                var length = UShort();
                // The five collation bytes are skipped, so varchar and text values are always
                // decoded as Latin1 whatever collation the client sent, unlike SQL Server, which
                // decodes them with the collation's code page.
                Position += 5;
                return new TypeInfo(type, length == 0xFFFF ? -1 : length, 0, 0);
            case 0xA5 or 0xAD:
                var binaryLength = UShort();
                return new TypeInfo(type, binaryLength == 0xFFFF ? -1 : binaryLength, 0, 0);
            case 0x23 or 0x63:
                var textLength = (int)UInt();
                Position += 5;
                return new TypeInfo(type, textLength, 0, 0);
            case 0x22:
                return new TypeInfo(type, (int)UInt(), 0, 0);
        }
        throw new NotSupportedException($"The SQL Server stand-in does not read TDS type 0x{type:X2}.");
    }

    private static SqlType ToSqlType(TypeInfo info) => info.Type switch
    {
        0x30 => new SqlType("tinyint"),
        0x34 => new SqlType("smallint"),
        0x38 => SqlType.Int,
        0x7F => SqlType.BigInt,
        0x26 => info.MaxLength switch { 1 => new SqlType("tinyint"), 2 => new SqlType("smallint"), 4 => SqlType.Int, _ => SqlType.BigInt },
        0x32 or 0x68 => SqlType.Bit,
        0x3B => new SqlType("real"),
        0x3E => SqlType.Float,
        0x6D => info.MaxLength == 4 ? new SqlType("real") : SqlType.Float,
        0x3C or 0x7A or 0x6E => SqlType.Decimal(19, 4),
        0x6A or 0x6C => SqlType.Decimal(info.Precision, info.Scale),
        0x3D or 0x3A or 0x6F => new SqlType("datetime"),
        0x28 => new SqlType("date"),
        0x29 => new SqlType("time"),
        0x2A => SqlType.DateTime2,
        0x2B => new SqlType("datetimeoffset"),
        0x24 => SqlType.UniqueIdentifier,
        0xA7 or 0xAF => new SqlType("varchar", info.MaxLength),
        0xE7 or 0xEF => new SqlType("nvarchar", info.MaxLength < 0 ? -1 : info.MaxLength / 2),
        0x23 => new SqlType("text", -1),
        0x63 => new SqlType("ntext", -1),
        0xA5 or 0xAD or 0x22 => SqlType.VarBinaryMax,
        _ => SqlType.NVarCharMax
    };

    private object ReadValue(TypeInfo info)
    {
        switch (info.Type)
        {
            case 0x1F:
                return null;
            case 0x30 or 0x34 or 0x38 or 0x7F or 0x32 or 0x3B or 0x3E or 0x3D or 0x3A or 0x3C or 0x7A:
                return Fixed(info.Type, Bytes(info.MaxLength));
            case 0x26 or 0x68 or 0x6D or 0x6E or 0x6F:
                var length = Byte();
                if (length == 0)
                    return null;
                var fixedType = info.Type switch
                {
                    0x26 => length switch { 1 => (byte)0x30, 2 => (byte)0x34, 4 => (byte)0x38, _ => (byte)0x7F },
                    0x68 => (byte)0x32,
                    0x6D => length == 4 ? (byte)0x3B : (byte)0x3E,
                    0x6E => length == 4 ? (byte)0x7A : (byte)0x3C,
                    _ => length == 4 ? (byte)0x3A : (byte)0x3D
                };
                return Fixed(fixedType, Bytes(length));
            case 0x24:
                var guidLength = Byte();
                return guidLength == 0 ? null : new Guid(Bytes(16));
            case 0x6A or 0x6C:
                var decimalLength = Byte();
                if (decimalLength == 0)
                    return null;
                var positive = Byte() == 1;
                var magnitude = new byte[16];
                Array.Copy(Bytes(decimalLength - 1), magnitude, decimalLength - 1);
                var value = new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), !positive, info.Scale);
                return value;
            case 0x28:
                var dateLength = Byte();
                return dateLength == 0 ? null : new DateTime(Days(Bytes(3)));
            case 0x29 or 0x2A or 0x2B:
                var valueLength = Byte();
                if (valueLength == 0)
                    return null;
                var timeLength = info.Scale <= 2 ? 3 : info.Scale <= 4 ? 4 : 5;
                var timeBytes = new byte[8];
                Array.Copy(Bytes(timeLength), timeBytes, timeLength);
                var ticks = BitConverter.ToInt64(timeBytes) * (long)Math.Pow(10, 7 - info.Scale);
                if (info.Type == 0x29)
                    return new TimeSpan(ticks);
                var date = new DateTime(Days(Bytes(3)) + ticks);
                if (info.Type == 0x2A)
                    return date;
                var offset = TimeSpan.FromMinutes(BitConverter.ToInt16(Bytes(2)));
                return new DateTimeOffset(date, TimeSpan.Zero).ToOffset(offset);
            case 0xA7 or 0xAF or 0xE7 or 0xEF or 0xA5 or 0xAD:
                byte[] data;
                if (info.MaxLength < 0)
                    data = Plp();
                else
                {
                    var dataLength = UShort();
                    data = dataLength == 0xFFFF ? null : Bytes(dataLength);
                }
                return data == null ? null : info.Type switch
                {
                    0xE7 or 0xEF => Encoding.Unicode.GetString(data),
                    0xA7 or 0xAF => Encoding.Latin1.GetString(data),
                    _ => data
                };
            case 0x23 or 0x63 or 0x22:
                var longLength = UInt();
                if (longLength == 0xFFFFFFFF)
                    return null;
                var longData = Bytes((int)longLength);
                return info.Type switch { 0x63 => Encoding.Unicode.GetString(longData), 0x23 => Encoding.Latin1.GetString(longData), _ => longData };
        }
        throw new NotSupportedException($"The SQL Server stand-in does not read TDS type 0x{info.Type:X2}.");
    }

    private byte[] Plp()
    {
        var total = ULong();
        if (total == ulong.MaxValue)
            return null;
        var data = new MemoryStream();
        for (var chunk = UInt(); chunk > 0; chunk = UInt())
            data.Write(Bytes((int)chunk));
        return data.ToArray();
    }

    private static long Days(byte[] threeBytes) => (threeBytes[0] | threeBytes[1] << 8 | threeBytes[2] << 16) * TimeSpan.TicksPerDay;

    private static object Fixed(byte type, byte[] bytes) => type switch
    {
        0x30 => bytes[0],
        0x34 => BitConverter.ToInt16(bytes),
        0x38 => BitConverter.ToInt32(bytes),
        0x7F => BitConverter.ToInt64(bytes),
        0x32 => bytes[0] != 0,
        0x3B => BitConverter.ToSingle(bytes),
        0x3E => BitConverter.ToDouble(bytes),
        0x3C => ((long)BitConverter.ToInt32(bytes, 0) << 32 | BitConverter.ToUInt32(bytes, 4)) / 10000m,
        0x7A => BitConverter.ToInt32(bytes) / 10000m,
        0x3D => new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(bytes, 0)).AddTicks(BitConverter.ToUInt32(bytes, 4) * TimeSpan.TicksPerSecond / 300),
        0x3A => new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(bytes, 0)).AddMinutes(BitConverter.ToUInt16(bytes, 2)),
        _ => throw new NotSupportedException()
    };
}
