// SQL Server stand-in: the TDS side. Reads the client's packets (pre-login, LOGIN7, SQL batch,
// RPC, transaction manager requests, attention) and writes the tokens SqlClient reads.
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

/// <summary>A column of a result set, with the TDS type it is sent as.</summary>
public enum TdsType { Bit, Int, BigInt, Decimal, Float, DateTime, NVarChar, VarBinary }

public class ResultColumn
{
    public string Name;
    public TdsType Type;
    public byte Precision = 38, Scale;
}

public class ResultSet
{
    public List<ResultColumn> Columns = new();
    public List<object[]> Rows = new();
}

/// <summary>What a batch sends back, in order: result sets, row counts, messages.</summary>
public interface IResultSink
{
    void Result(ResultSet result);
    void RowCount(long count);
    void Message(int number, byte severity, byte state, string text, string procedure, int line);
    void DatabaseChanged(string oldName, string newName);
}

public class TdsWriter
{
    readonly Stream stream;
    readonly MemoryStream buffer = new();
    public int PacketSize = 4096;
    byte packetId = 1;

    public TdsWriter(Stream stream) { this.stream = stream; }

    public void Byte(byte b) => buffer.WriteByte(b);
    public void Bytes(byte[] b) => buffer.Write(b, 0, b.Length);
    public void UShort(int v) { Span<byte> s = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(s, (ushort)v); buffer.Write(s); }
    public void Int(int v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(s, v); buffer.Write(s); }
    public void Long(long v) { Span<byte> s = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(s, v); buffer.Write(s); }
    public void BVarChar(string s) { s ??= ""; Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { s ??= ""; UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    /// <summary>Sends what was written as packets of the given type, the last one marked end of message.</summary>
    public void Flush(byte type)
    {
        byte[] data = buffer.ToArray();
        buffer.SetLength(0);
        int max = PacketSize - 8, offset = 0;
        do
        {
            int n = Math.Min(max, data.Length - offset);
            bool last = offset + n >= data.Length;
            // The two header bytes after the length are always zero here, whereas SQL Server puts
            // the session's SPID there.
            byte[] header = { type, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)((n + 8) & 0xFF), 0, 0, packetId++, 0 };
            stream.Write(header, 0, 8);
            stream.Write(data, offset, n);
            offset += n;
        } while (offset < data.Length);
        stream.Flush();
    }

    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        byte[] n = Encoding.Unicode.GetBytes(newValue ?? ""), o = Encoding.Unicode.GetBytes(oldValue ?? "");
        Byte(0xE3); UShort(3 + n.Length + o.Length); Byte(type);
        Byte((byte)(n.Length / 2)); Bytes(n); Byte((byte)(o.Length / 2)); Bytes(o);
    }

    public void TransactionEnvChange(byte type, long descriptor)
    {
        Byte(0xE3);
        if (type == 8) { UShort(11); Byte(8); Byte(8); Long(descriptor); Byte(0); }
        else { UShort(11); Byte(type); Byte(0); Byte(8); Long(descriptor); }
    }

    public void Message(bool error, int number, byte state, byte severity, string text, string server, string procedure, int line)
    {
        byte[] t = Encoding.Unicode.GetBytes(text ?? ""), s = Encoding.Unicode.GetBytes(server ?? ""), p = Encoding.Unicode.GetBytes(procedure ?? "");
        Byte(error ? (byte)0xAA : (byte)0xAB);
        UShort(4 + 1 + 1 + 2 + t.Length + 1 + s.Length + 1 + p.Length + 4);
        Int(number); Byte(state); Byte(severity);
        UShort(t.Length / 2); Bytes(t);
        Byte((byte)(s.Length / 2)); Bytes(s);
        Byte((byte)(p.Length / 2)); Bytes(p);
        Int(line);
    }

    public void LoginAck(string programName)
    {
        byte[] p = Encoding.Unicode.GetBytes(programName);
        Byte(0xAD); UShort(1 + 4 + 1 + p.Length + 4);
        Byte(1); Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        Byte((byte)(p.Length / 2)); Bytes(p);
        Bytes(new byte[] { 14, 0, 0, 0 });
    }

    public const int DoneMore = 0x1, DoneError = 0x2, DoneCount = 0x10;

    public void Done(byte token, int status, long rowCount)
    {
        // The current-command field is the same value for every done token written here, whereas
        // SQL Server sets it from the kind of statement that finished.
        Byte(token); UShort(status); UShort(0xC1); Long(rowCount);
    }

    public void ReturnStatus(int value) { Byte(0x79); Int(value); }

    public void ColMetadata(List<ResultColumn> columns)
    {
        Byte(0x81); UShort(columns.Count);
        foreach (var c in columns)
        {
            // Every column gets the same user type and flag values here, whereas SQL Server
            // derives them from each column's definition.
            Int(0); UShort(0x0001 | 0x0008);
            switch (c.Type)
            {
                case TdsType.Bit: Byte(0x68); Byte(1); break;
                case TdsType.Int: Byte(0x26); Byte(4); break;
                case TdsType.BigInt: Byte(0x26); Byte(8); break;
                case TdsType.Decimal: Byte(0x6A); Byte(17); Byte(c.Precision); Byte(c.Scale); break;
                case TdsType.Float: Byte(0x6D); Byte(8); break;
                case TdsType.DateTime: Byte(0x6F); Byte(8); break;
                // Every string column is described as nvarchar(max) with one fixed collation, and
                // every binary column as varbinary(max), so their values always go as PLP chunks,
                // whereas SQL Server describes each column with its declared type, length and
                // collation.
                case TdsType.NVarChar: Byte(0xE7); UShort(0xFFFF); Bytes(Collation); break;
                case TdsType.VarBinary: Byte(0xA5); UShort(0xFFFF); break;
            }
            BVarChar(c.Name);
        }
    }

    public void Row(List<ResultColumn> columns, object[] values)
    {
        Byte(0xD1);
        for (int i = 0; i < columns.Count; i++)
        {
            object v = values[i];
            if (v is DBNull) v = null;
            var c = columns[i];
            switch (c.Type)
            {
                case TdsType.Bit:
                    if (v == null) Byte(0); else { Byte(1); Byte(Convert.ToBoolean(v) ? (byte)1 : (byte)0); }
                    break;
                case TdsType.Int:
                    if (v == null) Byte(0); else { Byte(4); Int(Convert.ToInt32(v)); }
                    break;
                case TdsType.BigInt:
                    if (v == null) Byte(0); else { Byte(8); Long(Convert.ToInt64(v)); }
                    break;
                case TdsType.Decimal:
                    if (v == null) { Byte(0); break; }
                    decimal d = Math.Round(Convert.ToDecimal(v), c.Scale, MidpointRounding.AwayFromZero);
                    var magnitude = new System.Numerics.BigInteger(Math.Abs(d) * Pow10(c.Scale));
                    Byte(17); Byte(d < 0 ? (byte)0 : (byte)1);
                    byte[] m = magnitude.ToByteArray(); byte[] b16 = new byte[16];
                    Array.Copy(m, b16, Math.Min(16, m.Length)); Bytes(b16);
                    break;
                case TdsType.Float:
                    if (v == null) Byte(0); else { Byte(8); Long(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v))); }
                    break;
                case TdsType.DateTime:
                    if (v == null) { Byte(0); break; }
                    DateTime t = Convert.ToDateTime(v);
                    Byte(8); Int((t.Date - new DateTime(1900, 1, 1)).Days);
                    Int((int)Math.Round(t.TimeOfDay.Ticks / (TimeSpan.TicksPerMillisecond * 10 / 3.0)));
                    break;
                case TdsType.NVarChar:
                    Plp(v == null ? null : Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                case TdsType.VarBinary:
                    Plp((byte[])v);
                    break;
            }
        }
    }

    static decimal Pow10(int n) { decimal r = 1; while (n-- > 0) r *= 10; return r; }

    void Plp(byte[] data)
    {
        if (data == null) { Long(-1); return; }
        Long(data.Length);
        if (data.Length > 0) { Int(data.Length); Bytes(data); }
        Int(0);
    }
}

/// <summary>Reads one client message: the packets up to the end-of-message flag.</summary>
public class TdsReader
{
    readonly Stream stream;
    public TdsReader(Stream stream) { this.stream = stream; }

    public (byte type, byte[] data) ReadMessage()
    {
        var data = new MemoryStream();
        byte type = 0;
        byte[] header = new byte[8];
        while (true)
        {
            if (!ReadExactly(header, 8)) return (0, null);
            type = header[0];
            int length = (header[2] << 8) | header[3];
            byte[] payload = new byte[length - 8];
            if (!ReadExactly(payload, payload.Length)) return (0, null);
            data.Write(payload, 0, payload.Length);
            if ((header[1] & 1) != 0) break;
        }
        return (type, data.ToArray());
    }

    bool ReadExactly(byte[] buffer, int count)
    {
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n <= 0) return false;
            read += n;
        }
        return true;
    }
}

/// <summary>A value of an RPC parameter, with the T-SQL type it was declared as.</summary>
public class RpcParameter
{
    public string Name;
    public object Value;
    public string SqlType;
}

/// <summary>Parses the payloads of the client's messages.</summary>
public static class TdsParse
{
    public static int SkipAllHeaders(byte[] data) => data.Length >= 4 ? BitConverter.ToInt32(data, 0) : 0;

    public static string Ucs2(byte[] data, int offset, int chars) => Encoding.Unicode.GetString(data, offset, chars * 2);

    /// <summary>LOGIN7: user name, password, database and the requested packet size.</summary>
    public static (string user, string password, string database, int packetSize) Login7(byte[] d)
    {
        int packetSize = BitConverter.ToInt32(d, 8);
        string Field(int pos) => Ucs2(d, BitConverter.ToUInt16(d, pos), BitConverter.ToUInt16(d, pos + 2));
        string user = Field(40);
        int pOff = BitConverter.ToUInt16(d, 44), pLen = BitConverter.ToUInt16(d, 46) * 2;
        byte[] pw = new byte[pLen];
        for (int i = 0; i < pLen; i++)
        {
            byte b = (byte)(d[pOff + i] ^ 0xA5);
            pw[i] = (byte)((b << 4) | (b >> 4));
        }
        string database = Field(68);
        return (user, Encoding.Unicode.GetString(pw), database, packetSize);
    }

    /// <summary>RPC: the procedure's name (or its well-known id) and its parameters.</summary>
    public static (string proc, List<RpcParameter> parameters) Rpc(byte[] d)
    {
        int p = SkipAllHeaders(d);
        string proc;
        int nameLength = BitConverter.ToUInt16(d, p); p += 2;
        if (nameLength == 0xFFFF)
        {
            int id = BitConverter.ToUInt16(d, p); p += 2;
            // Ids other than these two become a made-up name, sp_ followed by the number, rather
            // than the procedure SQL Server maps that id to.
            proc = id switch { 10 => "sp_executesql", 12 => "sp_prepexec", _ => "sp_" + id };
        }
        else { proc = Ucs2(d, p, nameLength); p += nameLength * 2; }
        p += 2; // option flags
        var list = new List<RpcParameter>();
        while (p < d.Length)
        {
            // Reading stops at the first separator, so only the first RPC of a message is parsed,
            // whereas SQL Server executes every RPC in the message.
            if (d[p] == 0xFF || d[p] == 0x80) break; // batch separator
            int nl = d[p++];
            string name = Ucs2(d, p, nl); p += nl * 2;
            p++; // status flags
            var parameter = new RpcParameter { Name = name };
            ReadTypedValue(d, ref p, parameter);
            list.Add(parameter);
        }
        return (proc, list);
    }

    static void ReadTypedValue(byte[] d, ref int p, RpcParameter r)
    {
        byte type = d[p++];
        switch (type)
        {
            case 0x26: // INTN
            {
                int max = d[p++]; int len = d[p++];
                r.SqlType = max switch { 1 => "tinyint", 2 => "smallint", 8 => "bigint", _ => "int" };
                r.Value = len switch { 0 => null, 1 => (object)(int)d[p], 2 => (int)BitConverter.ToInt16(d, p), 4 => BitConverter.ToInt32(d, p), _ => BitConverter.ToInt64(d, p) };
                p += len; break;
            }
            case 0x68: // BITN
            {
                p++; int len = d[p++]; r.SqlType = "bit"; r.Value = len == 0 ? null : d[p] != 0; p += len; break;
            }
            case 0x6A: case 0x6C: // DECIMALN, NUMERICN
            {
                p++; byte precision = d[p++], scale = d[p++]; int len = d[p++];
                r.SqlType = $"numeric({precision},{scale})";
                if (len == 0) { r.Value = null; break; }
                bool positive = d[p] == 1;
                var bytes = new byte[len - 1 + 1]; Array.Copy(d, p + 1, bytes, 0, len - 1);
                var magnitude = new System.Numerics.BigInteger(bytes);
                decimal v = (decimal)magnitude; for (int i = 0; i < scale; i++) v /= 10;
                r.Value = positive ? v : -v; p += len; break;
            }
            case 0x6D: // FLTN
            {
                p++; int len = d[p++]; r.SqlType = "float";
                r.Value = len == 0 ? null : len == 4 ? (object)(double)BitConverter.ToSingle(d, p) : BitConverter.ToDouble(d, p); p += len; break;
            }
            case 0x6E: // MONEYN
            {
                p++; int len = d[p++]; r.SqlType = "money";
                if (len == 8) r.Value = (decimal)(((long)BitConverter.ToInt32(d, p) << 32) | BitConverter.ToUInt32(d, p + 4)) / 10000m;
                else if (len == 4) r.Value = BitConverter.ToInt32(d, p) / 10000m;
                p += len; break;
            }
            case 0x6F: // DATETIMN
            {
                p++; int len = d[p++]; r.SqlType = "datetime";
                if (len == 8) r.Value = new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(d, p)).AddTicks((long)(BitConverter.ToUInt32(d, p + 4) * (TimeSpan.TicksPerMillisecond * 10 / 3.0)));
                p += len; break;
            }
            case 0x28: // DATEN
            {
                int len = d[p++]; r.SqlType = "date";
                if (len == 3) r.Value = new DateTime(1, 1, 1).AddDays(d[p] | (d[p + 1] << 8) | (d[p + 2] << 16));
                p += len; break;
            }
            case 0x2A: // DATETIME2N
            {
                int scale = d[p++]; int len = d[p++]; r.SqlType = "datetime2";
                if (len > 0)
                {
                    int tl = len - 3; long ticks = 0;
                    for (int i = tl - 1; i >= 0; i--) ticks = (ticks << 8) | d[p + i];
                    for (int i = scale; i < 7; i++) ticks *= 10;
                    int days = d[p + tl] | (d[p + tl + 1] << 8) | (d[p + tl + 2] << 16);
                    r.Value = new DateTime(1, 1, 1).AddDays(days).AddTicks(ticks);
                }
                p += len; break;
            }
            case 0xE7: case 0xA7: case 0xEF: case 0xAF: // NVARCHAR, VARCHAR, NCHAR, CHAR
            {
                // The five collation bytes are skipped, and VARCHAR and CHAR bytes are then always
                // decoded as Latin-1, whereas SQL Server converts them with the code page of the
                // collation that was sent.
                int max = BitConverter.ToUInt16(d, p); p += 2; p += 5;
                bool unicode = type == 0xE7 || type == 0xEF;
                r.SqlType = unicode ? "nvarchar" : "varchar";
                byte[] bytes = max == 0xFFFF ? ReadPlp(d, ref p) : ReadShortLen(d, ref p);
                r.Value = bytes == null ? null : unicode ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
                break;
            }
            case 0xA5: case 0xAD: // VARBINARY, BINARY
            {
                int max = BitConverter.ToUInt16(d, p); p += 2; r.SqlType = "varbinary";
                r.Value = max == 0xFFFF ? ReadPlp(d, ref p) : ReadShortLen(d, ref p);
                break;
            }
            case 0x63: case 0x23: // NTEXT, TEXT
            {
                p += 4; p += 5; int len = BitConverter.ToInt32(d, p); p += 4;
                r.SqlType = "nvarchar";
                r.Value = len < 0 ? null : type == 0x63 ? Encoding.Unicode.GetString(d, p, len) : Encoding.Latin1.GetString(d, p, len);
                if (len > 0) p += len; break;
            }
            case 0x24: // GUIDN
            {
                p++; int len = d[p++]; r.SqlType = "uniqueidentifier";
                if (len == 16) r.Value = new Guid(new ReadOnlySpan<byte>(d, p, 16)).ToString(); p += len; break;
            }
            default:
                // Parameter types outside this switch, such as XML, table-valued or time values,
                // raise NotSupportedException here, whereas SQL Server accepts them.
                throw new NotSupportedException($"RPC parameter type 0x{type:X2} is not supported by the stand-in.");
        }
    }

    static byte[] ReadShortLen(byte[] d, ref int p)
    {
        int len = BitConverter.ToUInt16(d, p); p += 2;
        if (len == 0xFFFF) return null;
        var b = new byte[len]; Array.Copy(d, p, b, 0, len); p += len; return b;
    }

    static byte[] ReadPlp(byte[] d, ref int p)
    {
        ulong total = BitConverter.ToUInt64(d, p); p += 8;
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        while (true)
        {
            int chunk = BitConverter.ToInt32(d, p); p += 4;
            if (chunk == 0) break;
            ms.Write(d, p, chunk); p += chunk;
        }
        return ms.ToArray();
    }
}
