// Stand-in for SQL Server's network side (TDS) that hands every call to PostgreSQL;
// used because SQL Server cannot be had here.
// Tds.cs: TDS packets, the message reader/writer and the data types the stand-in reads and writes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>TDS packet layer: reassembles client messages, splits server replies into packets.</summary>
    sealed class PacketStream : Stream
    {
        public const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, Login7 = 0x10, PreLogin = 0x12;

        readonly Stream _net;
        byte[] _out = new byte[4096];
        int _outLen = 8;
        byte _packetId = 1;

        public PacketStream(Stream net) { _net = net; }

        /// <summary>Size of outgoing packets, header included (negotiated at login).</summary>
        public int PacketSize
        {
            get => _out.Length;
            set => _out = new byte[value];
        }

        /// <summary>Reads one whole client message (all packets up to EOM); null when the client is gone.</summary>
        public byte[] ReadMessage(out byte type)
        {
            var body = new MemoryStream();
            var header = new byte[8];
            type = 0;
            while (true)
            {
                if (!Fill(header, 8)) return null;
                type = header[0];
                int length = (header[2] << 8) | header[3];
                if (length < 8) throw new InvalidDataException("bad TDS packet length " + length);
                var data = new byte[length - 8];
                if (!Fill(data, data.Length)) return null;
                body.Write(data, 0, data.Length);
                // Only the end-of-message bit of the status byte is looked at here; other status
                // bits, such as the reset-connection flag (0x08), are ignored. SQL Server resets
                // the session state when that flag is set.
                if ((header[1] & 0x01) != 0) return body.ToArray(); // EOM
            }
        }

        bool Fill(byte[] buf, int count)
        {
            for (int got = 0; got < count;)
            {
                int n = _net.Read(buf, got, count - got);
                if (n <= 0) return false;
                got += n;
            }
            return true;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                if (_outLen == _out.Length) SendPacket(false);
                int n = Math.Min(count, _out.Length - _outLen);
                Buffer.BlockCopy(buffer, offset, _out, _outLen, n);
                _outLen += n;
                offset += n;
                count -= n;
            }
        }

        /// <summary>Sends the last packet of the current reply.</summary>
        public void EndMessage()
        {
            SendPacket(true);
            _packetId = 1;
        }

        void SendPacket(bool last)
        {
            _out[0] = Reply;
            _out[1] = (byte)(last ? 0x01 : 0x00);
            _out[2] = (byte)(_outLen >> 8);
            _out[3] = (byte)_outLen;
            _out[4] = _out[5] = 0; // SPID
            _out[6] = _packetId++;
            _out[7] = 0;
            _net.Write(_out, 0, _outLen);
            _outLen = 8;
        }

        public override void Flush() => _net.Flush();
        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }

    /// <summary>Little-endian reader over one client message.</summary>
    sealed class TdsReader : BinaryReader
    {
        public TdsReader(byte[] message) : base(new MemoryStream(message)) { }

        public long Position { get => BaseStream.Position; set => BaseStream.Position = value; }
        public bool AtEnd => BaseStream.Position >= BaseStream.Length;
        public int Peek() { int b = BaseStream.ReadByte(); BaseStream.Position--; return b; }
        public string Chars(int count) => Encoding.Unicode.GetString(ReadBytes(count * 2));
        public string BVarChar() => Chars(ReadByte());
        public string USVarChar() => Chars(ReadUInt16());

        /// <summary>Skips the ALL_HEADERS block of SQLBatch and RPC requests.</summary>
        public void SkipAllHeaders() => Position += ReadUInt32();

        /// <summary>Reads a PLP value (partially length-prefixed): null for PLP NULL.</summary>
        public byte[] Plp()
        {
            if (ReadUInt64() == ulong.MaxValue) return null;
            var data = new MemoryStream();
            for (uint chunk; (chunk = ReadUInt32()) != 0;) data.Write(ReadBytes((int)chunk));
            return data.ToArray();
        }
    }

    /// <summary>Little-endian writer of TDS tokens.</summary>
    sealed class TdsWriter : BinaryWriter
    {
        public TdsWriter(Stream s) : base(s) { }

        public void Chars(string s) => Write(Encoding.Unicode.GetBytes(s));
        public void BVarChar(string s) { Write((byte)s.Length); Chars(s); }
        public void USVarChar(string s) { Write((ushort)s.Length); Chars(s); }

        /// <summary>Writes a token whose body is preceded by its USHORT length.</summary>
        public void Token(byte token, Action<TdsWriter> body)
        {
            var ms = new MemoryStream();
            using (var w = new TdsWriter(ms)) body(w);
            var bytes = ms.ToArray();
            Write(token);
            Write((ushort)bytes.Length);
            Write(bytes);
        }

        public void Plp(byte[] data)
        {
            if (data == null) { Write(ulong.MaxValue); return; }
            Write((ulong)data.Length);
            if (data.Length > 0) { Write((uint)data.Length); Write(data); }
            Write(0u); // terminator
        }
    }

    /// <summary>A TDS TYPE_INFO: reads request values as PostgreSQL text, writes CLR values as TDS values.</summary>
    sealed class TdsType
    {
        public const byte Image = 0x22, IntN = 0x26, Date = 0x28, Time = 0x29, DateTime2 = 0x2A, BitN = 0x68,
            DecimalN = 0x6A, NumericN = 0x6C, FltN = 0x6D, DateTimeN = 0x6F, BigVarBin = 0xA5, BigVarChar = 0xA7,
            NVarChar = 0xE7, Xml = 0xF1, Tvp = 0xF3;

        static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);

        public byte Type;
        public int MaxLen;
        public byte Precision, Scale;
        public byte[] Collation;
        public List<TdsType> TvpColumns;

        public TdsType(byte type, int maxLen = 0, byte precision = 0, byte scale = 0, byte[] collation = null)
        {
            Type = type; MaxLen = maxLen; Precision = precision; Scale = scale; Collation = collation;
        }

        bool IsPlp => Type == Xml || (Type == NVarChar || Type == BigVarChar || Type == BigVarBin) && MaxLen == 0xFFFF;

        /// <summary>Code page of a collation, from its LCID: 1251 for Russian (0x0419).</summary>
        public static Encoding EncodingOf(byte[] collation)
        {
            int lcid = collation[0] | collation[1] << 8 | (collation[2] & 0x0F) << 16;
            int codePage = 1252;
            // The code page comes from the LCID alone, and the sort ID in the fifth collation byte
            // is never read. For SQL collations with a nonzero sort ID, SQL Server takes the code
            // page from the sort ID instead.
            if (lcid == 0x0419) codePage = 1251;
            else try { codePage = CultureInfo.GetCultureInfo(lcid).TextInfo.ANSICodePage; } catch (CultureNotFoundException) { }
            return Encoding.GetEncoding(codePage);
        }

        public static TdsType Read(TdsReader r)
        {
            var t = new TdsType(r.ReadByte());
            switch (t.Type)
            {
                case IntN: case FltN: case BitN: case DateTimeN:
                    t.MaxLen = r.ReadByte(); break;
                case Date:
                    break;
                case Time: case DateTime2:
                    t.Scale = r.ReadByte(); break;
                case DecimalN: case NumericN:
                    t.MaxLen = r.ReadByte(); t.Precision = r.ReadByte(); t.Scale = r.ReadByte(); break;
                case BigVarChar: case NVarChar:
                    t.MaxLen = r.ReadUInt16(); t.Collation = r.ReadBytes(5); break;
                case BigVarBin:
                    t.MaxLen = r.ReadUInt16(); break;
                case Image:
                    t.MaxLen = r.ReadInt32(); break;
                case Xml:
                    // SQL Server validates typed XML parameters against the named schema
                    // collection. Here the collection's names are read and discarded, so any XML
                    // is passed through unchecked.
                    if (r.ReadByte() != 0) { r.BVarChar(); r.BVarChar(); r.USVarChar(); } // schema collection: ignored
                    break;
                case Tvp:
                    r.BVarChar(); r.BVarChar(); r.BVarChar(); // db.schema.type: the function's declared type is used instead
                    t.TvpColumns = new List<TdsType>();
                    int count = r.ReadUInt16();
                    for (int i = 0; count != 0xFFFF && i < count; i++)
                    {
                        r.ReadUInt32(); // user type
                        ushort flags = r.ReadUInt16();
                        var col = Read(r);
                        r.BVarChar(); // column name (always empty)
                        if ((flags & 0x0200) != 0) col.Type = 0; // default column: no value sent
                        t.TvpColumns.Add(col);
                    }
                    for (byte token; (token = r.ReadByte()) != 0;) // optional ORDER_UNIQUE / COLUMN_ORDERING, then TVP_END
                    {
                        int n = r.ReadUInt16();
                        r.Position += token == 0x10 ? n * 3 : n * 2;
                    }
                    break;
                default:
                    // Any TYPE_INFO not listed above, such as the fixed-length integer types, GUID
                    // or money, throws here. SQL Server accepts those types as RPC parameters.
                    throw new NotSupportedException($"TDS parameter type 0x{t.Type:X2} is not supported by the stand-in");
            }
            return t;
        }

        public void Write(TdsWriter w)
        {
            w.Write(Type);
            switch (Type)
            {
                case IntN: case FltN: case BitN: case DateTimeN: w.Write((byte)MaxLen); break;
                case Time: case DateTime2: w.Write(Scale); break;
                case DecimalN: case NumericN: w.Write((byte)MaxLen); w.Write(Precision); w.Write(Scale); break;
                case BigVarChar: case NVarChar: w.Write((ushort)MaxLen); w.Write(Collation); break;
                case BigVarBin: w.Write((ushort)MaxLen); break;
                case Image: w.Write(MaxLen); break;
                // Reply metadata for xml always says no schema collection is present, even when
                // the column in SQL Server would be typed XML.
                case Xml: w.Write((byte)0); break;
            }
        }

        /// <summary>Reads a request value and returns it in PostgreSQL's text form (null for NULL).</summary>
        public string ReadPgText(TdsReader r)
        {
            switch (Type)
            {
                case 0:
                    return null; // TVP default column
                case BigVarChar: case NVarChar: case BigVarBin: case Image: case Xml:
                    byte[] data;
                    if (IsPlp) data = r.Plp();
                    else if (Type == Image) { int n = r.ReadInt32(); data = n < 0 ? null : r.ReadBytes(n); }
                    else { int n = r.ReadUInt16(); data = n == 0xFFFF ? null : r.ReadBytes(n); }
                    if (data == null) return null;
                    if (Type == BigVarChar) return EncodingOf(Collation).GetString(data);
                    if (Type == NVarChar) return Encoding.Unicode.GetString(data);
                    if (Type == Xml) return Encoding.Unicode.GetString(data).TrimStart('\uFEFF');
                    return "\\x" + Convert.ToHexString(data);
                case Tvp:
                    return ReadTvp(r);
            }
            int len = r.ReadByte();
            if (len == 0) return null;
            var b = r.ReadBytes(len);
            var inv = CultureInfo.InvariantCulture;
            switch (Type)
            {
                case IntN:
                    return len switch
                    {
                        1 => b[0].ToString(inv),
                        2 => BitConverter.ToInt16(b).ToString(inv),
                        4 => BitConverter.ToInt32(b).ToString(inv),
                        _ => BitConverter.ToInt64(b).ToString(inv),
                    };
                case FltN:
                    return len == 4 ? BitConverter.ToSingle(b).ToString("R", inv) : BitConverter.ToDouble(b).ToString("R", inv);
                case BitN:
                    return b[0] != 0 ? "true" : "false";
                case DateTimeN:
                    var dt = len == 4
                        ? Epoch1900.AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                        : Epoch1900.AddDays(BitConverter.ToInt32(b)).AddMilliseconds((long)(BitConverter.ToUInt32(b, 4) / 0.3 + 0.5)); // as SqlDateTime
                    return dt.ToString("yyyy-MM-dd HH:mm:ss.fffffff", inv);
                case Date:
                    return DateTime.MinValue.AddDays(UInt(b, 0, 3)).ToString("yyyy-MM-dd", inv);
                case Time:
                    return TimeOf(b, len).ToString("hh\\:mm\\:ss\\.fffffff", inv);
                case DateTime2:
                    return DateTime.MinValue.AddDays(UInt(b, len - 3, 3)).Add(TimeOf(b, len - 3)).ToString("yyyy-MM-dd HH:mm:ss.fffffff", inv);
                case DecimalN: case NumericN:
                    var digits = BigInteger.Abs(new BigInteger(b.AsSpan(1), isUnsigned: true)).ToString(inv).PadLeft(Scale + 1, '0');
                    var text = Scale == 0 ? digits : digits.Insert(digits.Length - Scale, ".");
                    return b[0] == 1 ? text : "-" + text;
            }
            throw new NotSupportedException($"TDS type 0x{Type:X2}");
        }

        TimeSpan TimeOf(byte[] b, int len)
        {
            long units = (long)UInt(b, 0, len);
            for (int i = Scale; i < 7; i++) units *= 10;
            return new TimeSpan(units);
        }

        static ulong UInt(byte[] b, int offset, int count)
        {
            ulong v = 0;
            for (int i = count - 1; i >= 0; i--) v = v << 8 | b[offset + i];
            return v;
        }

        /// <summary>Reads TVP rows as the text form of an array of composites: {"(a,b)","(c,)"}.</summary>
        string ReadTvp(TdsReader r)
        {
            var array = new StringBuilder("{");
            while (r.ReadByte() == 0x01) // TVP_ROW; 0x00 is TVP_END
            {
                var row = new StringBuilder("(");
                for (int i = 0; i < TvpColumns.Count; i++)
                {
                    if (i > 0) row.Append(',');
                    var v = TvpColumns[i].ReadPgText(r);
                    if (v != null) row.Append(Quote(v));
                }
                row.Append(')');
                if (array.Length > 1) array.Append(',');
                array.Append(Quote(row.ToString()));
            }
            return array.Append('}').ToString();
        }

        static string Quote(string s) => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        /// <summary>Writes a CLR value (as Npgsql returns it; null for NULL) as a value of this type.</summary>
        public void WriteValue(TdsWriter w, object v)
        {
            var inv = CultureInfo.InvariantCulture;
            if (IsPlp || Type == BigVarChar || Type == NVarChar || Type == BigVarBin || Type == Image)
            {
                byte[] data = v switch
                {
                    null => null,
                    byte[] bytes => bytes,
                    _ when Type == BigVarChar => EncodingOf(Collation).GetBytes(Convert.ToString(v, inv)),
                    _ => Encoding.Unicode.GetBytes(Convert.ToString(v, inv)), // nvarchar, xml (SqlClient adds the BOM itself)
                };
                if (IsPlp) w.Plp(data);
                else if (Type == Image) { w.Write(data == null ? -1 : data.Length); if (data != null) w.Write(data); }
                else { w.Write((ushort)(data == null ? 0xFFFF : data.Length)); if (data != null) w.Write(data); }
                return;
            }
            if (v == null) { w.Write((byte)0); return; }
            switch (Type)
            {
                case IntN:
                    w.Write((byte)MaxLen);
                    long l = Convert.ToInt64(v, inv);
                    if (MaxLen == 1) w.Write((byte)l);
                    else if (MaxLen == 2) w.Write((short)l);
                    else if (MaxLen == 4) w.Write((int)l);
                    else w.Write(l);
                    break;
                case FltN:
                    w.Write((byte)MaxLen);
                    if (MaxLen == 4) w.Write(Convert.ToSingle(v, inv)); else w.Write(Convert.ToDouble(v, inv));
                    break;
                case BitN:
                    w.Write((byte)1);
                    w.Write((byte)(Convert.ToBoolean(v, inv) ? 1 : 0));
                    break;
                case DateTimeN:
                    var dt = ToDateTime(v);
                    w.Write((byte)MaxLen);
                    if (MaxLen == 4) { w.Write((ushort)(dt - Epoch1900).Days); w.Write((ushort)dt.TimeOfDay.TotalMinutes); }
                    else { w.Write((dt - Epoch1900).Days); w.Write((uint)Math.Round(dt.TimeOfDay.Ticks * 3 / 100000.0)); }
                    break;
                case Date:
                    w.Write((byte)3);
                    WriteUInt(w, (ulong)(ToDateTime(v) - DateTime.MinValue).Days, 3);
                    break;
                case Time:
                    w.Write((byte)TimeLength);
                    WriteTime(w, v is TimeOnly to ? to.ToTimeSpan() : (TimeSpan)v);
                    break;
                case DateTime2:
                    var d2 = ToDateTime(v);
                    w.Write((byte)(TimeLength + 3));
                    WriteTime(w, d2.TimeOfDay);
                    WriteUInt(w, (ulong)(d2.Date - DateTime.MinValue).Days, 3);
                    break;
                case DecimalN: case NumericN:
                    var dec = Math.Round(Convert.ToDecimal(v, inv), Scale, MidpointRounding.AwayFromZero);
                    var bits = decimal.GetBits(dec);
                    var mantissa = (new BigInteger((uint)bits[2]) << 64) | (new BigInteger((uint)bits[1]) << 32) | (uint)bits[0];
                    mantissa *= BigInteger.Pow(10, Scale - ((bits[3] >> 16) & 0xFF));
                    var mag = new byte[16];
                    mantissa.TryWriteBytes(mag, out _, isUnsigned: true);
                    w.Write((byte)17);
                    w.Write((byte)(dec < 0 ? 0 : 1));
                    w.Write(mag);
                    break;
                default:
                    throw new NotSupportedException($"TDS type 0x{Type:X2}");
            }
        }

        int TimeLength => Scale <= 2 ? 3 : Scale <= 4 ? 4 : 5;

        void WriteTime(TdsWriter w, TimeSpan t)
        {
            long units = t.Ticks;
            for (int i = Scale; i < 7; i++) units /= 10;
            WriteUInt(w, (ulong)units, TimeLength);
        }

        static void WriteUInt(TdsWriter w, ulong v, int count)
        {
            for (int i = 0; i < count; i++, v >>= 8) w.Write((byte)v);
        }

        static DateTime ToDateTime(object v) => v switch
        {
            DateOnly d => d.ToDateTime(TimeOnly.MinValue),
            DateTime { Kind: DateTimeKind.Utc } dt => dt.ToLocalTime(),
            DateTimeOffset dto => dto.LocalDateTime,
            _ => Convert.ToDateTime(v, CultureInfo.InvariantCulture),
        };
    }
}
