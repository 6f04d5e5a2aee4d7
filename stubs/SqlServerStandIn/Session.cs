// Stand-in for SQL Server's network side (TDS) that hands every call to PostgreSQL;
// used because SQL Server cannot be had here.
// Session.cs: one client connection; maps logins, batches and RPC calls onto PostgreSQL statements.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Npgsql;
using NpgsqlTypes;
using Npgsql.PostgresTypes;
using Npgsql.Schema;

namespace SqlServerStandIn
{
    /// <summary>An error reported to the client with a SQL Server error number.</summary>
    sealed class StandInException : Exception
    {
        public readonly int Number;
        public StandInException(int number, string message) : base(message) { Number = number; }
    }

    /// <summary>One TDS client connection and its own PostgreSQL connection.</summary>
    sealed class Session
    {
        const byte ColMetadata = 0x81, Error = 0xAA, LoginAck = 0xAD, Row = 0xD1, ReturnStatus = 0x79,
            ReturnValue = 0xAC, EnvChange = 0xE3, Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20, CmdSelect = 0xC1;

        // Cyrillic_General_CI_AS: LCID 0x0419 (code page 1251), ignore case / kana / width.
        static readonly byte[] Collation = { 0x19, 0x04, 0xD0, 0x00, 0x00 };
        static readonly string ServerName = Environment.MachineName;

        const string LookupSql = @"select p.proargnames, p.proargmodes::text[],
    array(select format_type(a.t, null) from unnest(coalesce(p.proallargtypes, p.proargtypes::oid[])) with ordinality a(t, i) order by a.i),
    p.prorettype = 'void'::regtype, p.proretset
from pg_proc p join pg_namespace n on n.oid = p.pronamespace
where n.nspname = 'dbo' and p.proname = $1
order by p.oid limit 1";

        readonly Stream _net;
        readonly PacketStream _packets;
        readonly TdsWriter _w;
        readonly string _pgHost;
        readonly int _pgPort;
        NpgsqlConnection _pg;
        int _newPacketSize;

        sealed class Param
        {
            public string Name;
            public bool Output;
            public TdsType Type;
            public string Value;
        }

        public Session(Stream net, string pgHost, int pgPort)
        {
            _net = net;
            _packets = new PacketStream(net);
            _w = new TdsWriter(_packets);
            _pgHost = pgHost;
            _pgPort = pgPort;
        }

        /// <summary>Serves requests until the client disconnects; closes the PostgreSQL connection then.</summary>
        public void Run()
        {
            try
            {
                while (true)
                {
                    var msg = _packets.ReadMessage(out byte type);
                    if (msg == null) return;
                    bool keep = true;
                    switch (type)
                    {
                        // The client's PRELOGIN options are not read: every client gets the same
                        // reply, where a real server answers according to what the client sent.
                        case PacketStream.PreLogin: PreLogin(); break;
                        case PacketStream.Login7: keep = Login(msg); break;
                        case PacketStream.SqlBatch: keep = Respond("", Done, () => Batch(msg)); break;
                        case PacketStream.Rpc: keep = Rpc(msg); break;
                        // Each request runs to its end before the next message is read, so an
                        // attention stops nothing; it only gets a DONE with the attention flag,
                        // where a real server cancels the running request.
                        case PacketStream.Attention: DoneToken(Done, DoneAttn, 0, 0); break;
                        default: throw new InvalidDataException($"unsupported TDS message type 0x{type:X2}");
                    }
                    _w.Flush();
                    _packets.EndMessage();
                    if (_newPacketSize > 0) { _packets.PacketSize = _newPacketSize; _newPacketSize = 0; }
                    if (!keep) return;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"session ended: {e.GetType().Name}: {e.Message}");
            }
            finally
            {
                _pg?.Dispose();
                _net.Dispose();
            }
        }

        void PreLogin()
        {
            // VERSION 15.0.2000, ENCRYPTION = ENCRYPT_NOT_SUP, INSTOPT = 0, MARS = off.
            var options = new (byte Token, byte[] Data)[]
            {
                (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (4, new byte[] { 0 }),
            };
            int offset = options.Length * 5 + 1;
            foreach (var (token, data) in options)
            {
                _w.Write(token);
                _w.Write(new[] { (byte)(offset >> 8), (byte)offset, (byte)0, (byte)data.Length });
                offset += data.Length;
            }
            _w.Write((byte)0xFF);
            foreach (var option in options) _w.Write(option.Data);
        }

        bool Login(byte[] msg)
        {
            var r = new TdsReader(msg);
            r.Position = 8;
            int packetSize = r.ReadInt32();
            byte[] Field(int at)
            {
                r.Position = at;
                int offset = r.ReadUInt16(), length = r.ReadUInt16();
                r.Position = offset;
                return r.ReadBytes(length * 2);
            }
            string user = Encoding.Unicode.GetString(Field(40));
            var pass = Field(44);
            for (int i = 0; i < pass.Length; i++) // XOR 0xA5, then swap the nibbles
            {
                int b = pass[i] ^ 0xA5;
                pass[i] = (byte)(b >> 4 | (b & 0x0F) << 4);
            }
            string database = Encoding.Unicode.GetString(Field(68));
            try
            {
                // The login name and password go to PostgreSQL as they are, and an empty database
                // name falls back to the user name, where SQL Server would open the login's
                // default database.
                var csb = new NpgsqlConnectionStringBuilder
                {
                    Host = _pgHost, Port = _pgPort, Username = user, Password = Encoding.Unicode.GetString(pass),
                    Database = database.Length > 0 ? database : user, Pooling = false, CommandTimeout = 0,
                };
                _pg = new NpgsqlConnection(csb.ConnectionString);
                _pg.Open();
                using (var cmd = Command("set search_path = dbo, public")) cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"login of '{user}' to '{database}' failed: {e.Message}");
                ErrorToken(18456, 1, 14, (e as PostgresException)?.MessageText ?? e.Message, "");
                DoneToken(Done, DoneError, 0, 0);
                return false;
            }

            _newPacketSize = Math.Clamp(packetSize == 0 ? 4096 : packetSize, 512, 32767);
            _w.Token(EnvChange, w => { w.Write((byte)1); w.BVarChar(_pg.Database); w.BVarChar("master"); });
            // Every login is told the same collation, whatever database it opened; a real server
            // reports the database's own collation.
            _w.Token(EnvChange, w => { w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0); });
            _w.Token(LoginAck, w =>
            {
                w.Write((byte)1); // SQL_TSQL
                // TDS 7.4 is acknowledged whatever version the client asked for, where a real
                // server answers with the version both sides support.
                w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
                w.BVarChar("Microsoft SQL Server");
                w.Write(new byte[] { 15, 0, 0x07, 0xD0 }); // 15.0.2000
            });
            _w.Token(EnvChange, w => { w.Write((byte)4); w.BVarChar(_newPacketSize.ToString()); w.BVarChar("4096"); });
            DoneToken(Done, 0, 0, 0);
            return true;
        }

        /// <summary>Runs a request; any failure becomes an ERROR token and a DONE with the error flag.</summary>
        bool Respond(string proc, byte doneToken, Action body)
        {
            try
            {
                body();
                return true;
            }
            catch (Exception e) when (e is not IOException)
            {
                string message = (e as PostgresException)?.MessageText ?? e.Message;
                bool expected = e is PostgresException || e is StandInException;
                Console.Error.WriteLine($"error in {(proc.Length > 0 ? proc : "batch")}: {(expected ? message : e.ToString())}");
                // Every failure other than a StandInException goes out as number 50000, state 1,
                // severity 16, not with the number a real server would give that error.
                ErrorToken((e as StandInException)?.Number ?? 50000, 1, 16, message, proc);
                DoneToken(doneToken, DoneError, 0, 0);
                return _pg?.State == ConnectionState.Open; // a broken PostgreSQL connection ends the session
            }
        }

        void Batch(byte[] msg)
        {
            var r = new TdsReader(msg);
            r.SkipAllHeaders();
            // Apart from dropping brackets around names, the batch reaches PostgreSQL as written,
            // so it must already be PostgreSQL SQL; a real server parses it as T-SQL.
            string sql = Rewrite(r.Chars((int)(msg.Length - r.Position) / 2), null);
            using var cmd = Command(sql);
            using var rd = cmd.ExecuteReader();
            do
            {
                if (rd.FieldCount > 0) SendResults(rd, Done);
            } while (rd.NextResult());
            int affected = rd.RecordsAffected;
            DoneToken(Done, affected >= 0 ? DoneCount : (ushort)0, 0, Math.Max(affected, 0));
        }

        bool Rpc(byte[] msg)
        {
            var r = new TdsReader(msg);
            r.SkipAllHeaders();
            int nameLength = r.ReadUInt16();
            int procId = nameLength == 0xFFFF ? r.ReadUInt16() : 0;
            string proc = nameLength == 0xFFFF ? (procId == 10 ? "sp_executesql" : "proc id " + procId) : r.Chars(nameLength);
            r.ReadUInt16(); // option flags
            return Respond(proc, DoneProc, () =>
            {
                var pars = new List<Param>();
                while (!r.AtEnd && r.Peek() is not (0x80 or 0xFE or 0xFF)) // stop at a batch separator
                {
                    var p = new Param { Name = r.BVarChar(), Output = (r.ReadByte() & 0x01) != 0, Type = TdsType.Read(r) };
                    p.Value = p.Type.ReadPgText(r);
                    pars.Add(p);
                }
                // Of the procedures called by id, only sp_executesql (id 10) is served; others,
                // such as sp_prepare, end in error 2812 here, while a real server runs them.
                if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) ExecuteSql(pars);
                else if (procId != 0) throw new StandInException(2812, $"RPC {proc} is not supported by the stand-in.");
                else CallFunction(proc, pars);
            });
        }

        /// <summary>sp_executesql: statement, declarations, then the values bound by name.</summary>
        void ExecuteSql(List<Param> pars)
        {
            if (pars.Count == 0 || pars[0].Value == null) throw new StandInException(201, "sp_executesql expects parameter '@statement'.");
            var values = new List<string>();
            var bound = new List<string>();
            string sql = Rewrite(pars[0].Value, name =>
            {
                var p = pars.Skip(2).FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                if (p == null) return null;
                int n = bound.IndexOf(p.Name.ToLowerInvariant());
                if (n < 0) { bound.Add(p.Name.ToLowerInvariant()); values.Add(p.Value); n = bound.Count - 1; }
                return "$" + (n + 1);
            });
            long rows = 0;
            using (var cmd = Command(sql, values))
            using (var rd = cmd.ExecuteReader())
            {
                do
                {
                    if (rd.FieldCount > 0) rows += SendResults(rd, DoneInProc);
                } while (rd.NextResult());
                if (rd.RecordsAffected > 0) rows += rd.RecordsAffected;
            }
            _w.Write(ReturnStatus);
            _w.Write(0);
            DoneToken(DoneProc, DoneCount, 0, rows);
        }

        /// <summary>A stored procedure call: runs the PostgreSQL function dbo.&lt;lower-cased name&gt; with named arguments.</summary>
        void CallFunction(string proc, List<Param> pars)
        {
            string fn = proc.Replace("[", "").Replace("]", "");
            // The schema part of the name is dropped and the rest lower-cased, so every call goes
            // to schema dbo, unlike a real server, which resolves the schema it is given.
            fn = fn.Substring(fn.LastIndexOf('.') + 1).ToLowerInvariant();

            string[] names, modes, types;
            bool isVoid, returnsSet;
            using (var cmd = Command(LookupSql, new[] { fn }))
            using (var rd = cmd.ExecuteReader())
            {
                if (!rd.Read()) throw new StandInException(2812, $"Could not find stored procedure '{proc}' (no PostgreSQL function dbo.{fn}).");
                types = rd.GetFieldValue<string[]>(2);
                names = rd.IsDBNull(0) ? new string[types.Length] : rd.GetFieldValue<string[]>(0);
                modes = rd.IsDBNull(1) ? types.Select(_ => "i").ToArray() : rd.GetFieldValue<string[]>(1);
                isVoid = rd.GetBoolean(3);
                returnsSet = rd.GetBoolean(4);
            }

            var args = new List<string>();
            var values = new List<string>();
            foreach (var p in pars)
            {
                string key = p.Name.TrimStart('@').ToLowerInvariant();
                int i = Array.IndexOf(names, key);
                if (i < 0) throw new StandInException(8145, $"{p.Name} is not a parameter for procedure {proc} (PostgreSQL function dbo.{fn}).");
                if (modes[i] == "o" || modes[i] == "t") continue; // output-only: not passed
                values.Add(p.Value);
                args.Add($"\"{key}\" => ${values.Count}::{types[i]}");
            }
            bool hasOut = modes.Any(m => m == "o" || m == "b");
            bool isTable = returnsSet || modes.Contains("t");

            long rows = 0;
            var outputs = new Dictionary<string, object>();
            using (var cmd = Command($"select * from dbo.\"{fn}\"({string.Join(", ", args)})", values))
            using (var rd = cmd.ExecuteReader())
            {
                if (isTable || !hasOut && !isVoid) rows = SendResults(rd, DoneInProc);
                else if (hasOut && rd.Read())
                    for (int i = 0; i < rd.FieldCount; i++) outputs[rd.GetName(i)] = rd.IsDBNull(i) ? null : rd.GetValue(i);
            }

            // The return status is always 0: nothing the function returns becomes the procedure's
            // RETURN value, as it would on a real server.
            _w.Write(ReturnStatus);
            _w.Write(0);
            for (int k = 0; k < pars.Count; k++)
            {
                var p = pars[k];
                if (!p.Output) continue;
                if (!outputs.TryGetValue(p.Name.TrimStart('@').ToLowerInvariant(), out var value) && outputs.Count == 1)
                    value = outputs.Values.First(); // a single OUT column may carry the function's name
                _w.Write(ReturnValue);
                _w.Write((ushort)k);
                _w.BVarChar(p.Name);
                _w.Write((byte)0x01); // output parameter
                _w.Write(0u); // user type
                _w.Write((ushort)0x0001); // flags: nullable
                p.Type.Write(_w);
                p.Type.WriteValue(_w, value);
            }
            DoneToken(DoneProc, DoneCount, 0, rows);
        }

        /// <summary>Sends the current result of the reader as COLMETADATA + ROWs + a DONE token; returns the row count.</summary>
        long SendResults(NpgsqlDataReader rd, byte doneToken)
        {
            var columns = new List<(int Ordinal, TdsType Type)>();
            var schema = rd.GetColumnSchema(); // from the row description only: no extra query without KeyInfo
            for (int i = 0; i < rd.FieldCount; i++)
            {
                var t = ColumnType(schema[i]);
                if (t != null) columns.Add((i, t));
            }
            if (columns.Count == 0) return 0; // only void columns

            _w.Write(ColMetadata);
            _w.Write((ushort)columns.Count);
            foreach (var (ordinal, type) in columns)
            {
                _w.Write(0u); // user type
                _w.Write((ushort)0x0001); // flags: nullable
                type.Write(_w);
                _w.BVarChar(rd.GetName(ordinal));
            }
            long rows = 0;
            while (rd.Read())
            {
                _w.Write(Row);
                foreach (var (ordinal, type) in columns) type.WriteValue(_w, rd.IsDBNull(ordinal) ? null : rd.GetValue(ordinal));
                rows++;
            }
            DoneToken(doneToken, DoneMore | DoneCount, CmdSelect, rows);
            return rows;
        }

        /// <summary>The SQL Server type a PostgreSQL result column is sent as; null for void columns.</summary>
        static TdsType ColumnType(NpgsqlDbColumn column)
        {
            var pgType = column.PostgresType;
            if (pgType is PostgresDomainType domain) pgType = domain.BaseType;
            switch (pgType.InternalName)
            {
                case "void": return null;
                case "int8": return new TdsType(TdsType.IntN, 8);
                case "int4": return new TdsType(TdsType.IntN, 4);
                case "int2": return new TdsType(TdsType.IntN, 2);
                case "float8": return new TdsType(TdsType.FltN, 8);
                case "float4": return new TdsType(TdsType.FltN, 4);
                case "bool": return new TdsType(TdsType.BitN, 1);
                case "timestamp": case "timestamptz": return new TdsType(TdsType.DateTime2, scale: 7);
                case "date": return new TdsType(TdsType.Date);
                case "time": return new TdsType(TdsType.Time, scale: 7);
                case "bytea": return new TdsType(TdsType.BigVarBin, 0xFFFF);
                case "xml": return new TdsType(TdsType.Xml);
                case "numeric":
                    // Declared numeric(p,s) if known, else decimal(38,10).
                    return new TdsType(TdsType.DecimalN, 17, (byte)Math.Min(column.NumericPrecision ?? 38, 38), (byte)Math.Min(column.NumericScale ?? 10, 38));
                default: return new TdsType(TdsType.NVarChar, 0xFFFF, collation: Collation);
            }
        }

        /// <summary>Rewrites T-SQL text: [X] becomes X and, if given, @name becomes what param returns (string literals untouched).</summary>
        static string Rewrite(string text, Func<string, string> param)
        {
            var sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                int end;
                if (c == '\'' || c == '"')
                {
                    end = text.IndexOf(c, i + 1);
                    if (end < 0) end = text.Length - 1;
                    sb.Append(text, i, end - i + 1); // a doubled quote reads as two adjacent literals: same text
                    i = end;
                }
                else if (c == '[' && i + 1 < text.Length && IsNameStart(text[i + 1]) && (end = text.IndexOf(']', i)) > 0)
                {
                    sb.Append(text, i + 1, end - i - 1);
                    i = end;
                }
                else if (c == '@' && param != null && i + 1 < text.Length && IsNameStart(text[i + 1]))
                {
                    end = i + 1;
                    while (end < text.Length && (IsNameStart(text[end]) || char.IsDigit(text[end]))) end++;
                    string name = text.Substring(i, end - i);
                    sb.Append(param(name) ?? name);
                    i = end - 1;
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        static bool IsNameStart(char c) => char.IsLetter(c) || c == '_';

        NpgsqlCommand Command(string sql, IEnumerable<string> values = null)
        {
            var cmd = new NpgsqlCommand(sql, _pg);
            // Values go as untyped text: PostgreSQL resolves them against the casts or the context.
            foreach (var v in values ?? Enumerable.Empty<string>())
                cmd.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = (object)v ?? DBNull.Value });
            return cmd;
        }

        void DoneToken(byte token, ushort status, ushort command, long rows)
        {
            _w.Write(token);
            _w.Write(status);
            _w.Write(command);
            _w.Write(rows);
        }

        void ErrorToken(int number, byte state, byte severity, string message, string proc)
        {
            if (message.Length > 4000) message = message.Substring(0, 4000);
            // The line number is always sent as 1, not the line of the failing statement that a
            // real server reports.
            _w.Token(Error, w =>
            {
                w.Write(number);
                w.Write(state);
                w.Write(severity);
                w.USVarChar(message);
                w.BVarChar(ServerName.Length > 128 ? ServerName.Substring(0, 128) : ServerName);
                w.BVarChar(proc.Length > 128 ? proc.Substring(0, 128) : proc);
                w.Write(1); // line number
            });
        }
    }
}
