// Stand-in for SQL Server, part 1 of 3: a small TDS 7.4 server (MS-TDS) for System.Data.SqlClient.
// It listens on 127.0.0.1, answers pre-login (encryption not supported), accepts any login, runs SQL
// batches and RPC sp_executesql with parameters, begins/commits/rolls back transactions, and sends
// result sets, row counts and errors. The SQL itself runs in SQLite (Mono.Data.Sqlite) after
// SqlTranslator; stored procedures and bulk insert are answered with an error.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace Landeria.Stubs.SqlServer
{
    public class TdsServer
    {
        const int PacketSize = 4096;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly Encoding Ucs2 = Encoding.Unicode;

        readonly string _dbFile;
        readonly Dictionary<string, SqlFunction> _functions = new Dictionary<string, SqlFunction>(StringComparer.OrdinalIgnoreCase);
        TcpListener _listener;

        public int Port { get; private set; }

        /// <summary>Opens the SQLite file; an empty one gets the schema file first.</summary>
        public TdsServer(string dbFile, string schemaFile)
        {
            _dbFile = dbFile;
            using (SqliteConnection db = Open())
            {
                Exec(db, "CREATE TABLE IF NOT EXISTS StandIn_Function(fName TEXT PRIMARY KEY, fParams TEXT, fBody TEXT)");
                using (SqliteCommand cmd = new SqliteCommand("SELECT fName, fParams, fBody FROM StandIn_Function", db))
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        _functions[r.GetString(0)] = new SqlFunction { Name = r.GetString(0), Params = r.GetString(1).Split(','), Body = r.GetString(2) };
                    }
                }
                object tables = new SqliteCommand("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name <> 'StandIn_Function'", db).ExecuteScalar();
                if (Convert.ToInt64(tables) == 0 && schemaFile != null)
                {
                    LoadSchema(db, File.ReadAllText(schemaFile));
                }
            }
        }

        SqliteConnection Open()
        {
            SqliteConnection db = new SqliteConnection("Data Source=" + _dbFile + ";Version=3;Default Timeout=30");
            db.Open();
            return db;
        }

        static void Exec(SqliteConnection db, string sql)
        {
            using (SqliteCommand cmd = new SqliteCommand(sql, db)) cmd.ExecuteNonQuery();
        }

        void LoadSchema(SqliteConnection db, string text)
        {
            foreach (string batch in System.Text.RegularExpressions.Regex.Split(text, @"^\s*GO\s*$",
                System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                foreach (string statement in SqlTranslator.SplitStatements(batch))
                {
                    if (!DefineFunction(db, statement)) Exec(db, SqlTranslator.Translate(statement, _functions));
                }
            }
        }

        bool DefineFunction(SqliteConnection db, string statement)
        {
            SqlFunction f = SqlTranslator.ParseFunction(statement);
            if (f == null) return false;
            using (SqliteCommand cmd = new SqliteCommand("INSERT OR REPLACE INTO StandIn_Function VALUES(@n, @p, @b)", db))
            {
                cmd.Parameters.Add(new SqliteParameter("@n", f.Name));
                cmd.Parameters.Add(new SqliteParameter("@p", string.Join(",", f.Params)));
                cmd.Parameters.Add(new SqliteParameter("@b", f.Body));
                cmd.ExecuteNonQuery();
            }
            lock (_functions) _functions[f.Name] = f;
            return true;
        }

        /// <summary>Starts listening on 127.0.0.1; port 0 picks a free one (see Port).</summary>
        public void Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Thread t = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = _listener.AcceptTcpClient();
                        Thread session = new Thread(() => Serve(client));
                        session.IsBackground = true;
                        session.Start();
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            });
            t.IsBackground = true;
            t.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        #region one client session

        class Session
        {
            public NetworkStream Stream;
            public SqliteConnection Db;
            public long TranId;
            public bool InTran;
        }

        void Serve(TcpClient client)
        {
            Session s = new Session { Stream = client.GetStream() };
            try
            {
                s.Db = Open();
                byte status;
                byte[] msg;
                byte type;
                while ((msg = ReadMessage(s.Stream, out type, out status)) != null)
                {
                    MemoryStream outBuf = new MemoryStream();
                    BinaryWriter w = new BinaryWriter(outBuf, Ucs2);
                    // Both reset bits roll back an open transaction here, although bit 0x10 asks
                    // SQL Server to reset the session but keep its transaction open. The SQLite
                    // connection itself is kept, so nothing else of the session is reset.
                    if ((status & 0x18) != 0)
                    {
                        // Reset of a pooled connection: what it had open is dropped.
                        if (s.InTran) { Exec(s.Db, "ROLLBACK"); s.InTran = false; }
                        EnvChange(w, 18, new byte[0], new byte[0]);
                    }
                    switch (type)
                    {
                        case 0x12: Send(s.Stream, PreLoginReply()); continue;
                        case 0x10: Login(w); break;
                        case 0x01: Batch(s, w, Ucs2.GetString(msg, SkipHeaders(msg), msg.Length - SkipHeaders(msg))); break;
                        case 0x03: Rpc(s, w, msg); break;
                        case 0x0E: Transaction(s, w, msg); break;
                        // An attention is only acknowledged and nothing is cancelled, because each
                        // request here has already run to completion before the next message is
                        // read.
                        case 0x06: Done(w, 0xFD, 0x20, 0, 0); break;
                        default:
                            Error(w, 50000, "The SQL Server stand-in does not handle TDS packet type " + type + ".");
                            Done(w, 0xFD, 0x02, 0, 0);
                            break;
                    }
                    Send(s.Stream, outBuf.ToArray());
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            finally
            {
                if (s.Db != null) s.Db.Dispose();
                client.Close();
            }
        }

        static byte[] ReadMessage(Stream stream, out byte type, out byte status)
        {
            MemoryStream msg = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            status = 0;
            byte first = 0;
            do
            {
                if (!ReadFully(stream, header, 8)) return null;
                if (msg.Length == 0) first = header[1];
                type = header[0];
                status = header[1];
                int length = (header[2] << 8) | header[3];
                byte[] body = new byte[length - 8];
                if (!ReadFully(stream, body, body.Length)) return null;
                msg.Write(body, 0, body.Length);
            } while ((status & 0x01) == 0);
            status = first;
            return msg.ToArray();
        }

        static bool ReadFully(Stream stream, byte[] buf, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buf, read, count - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        static void Send(Stream stream, byte[] data)
        {
            int offset = 0;
            byte id = 1;
            do
            {
                int len = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + len >= data.Length;
                byte[] packet = new byte[len + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((len + 8) >> 8);
                packet[3] = (byte)(len + 8);
                packet[5] = 0x34;
                packet[6] = id++;
                Buffer.BlockCopy(data, offset, packet, 8, len);
                stream.Write(packet, 0, packet.Length);
                offset += len;
            } while (offset < data.Length);
            stream.Flush();
        }

        static int SkipHeaders(byte[] msg)
        {
            // ALL_HEADERS: a DWORD total length that counts itself.
            return msg.Length >= 4 ? BitConverter.ToInt32(msg, 0) : 0;
        }

        #endregion

        #region login and transactions

        /// <summary>
        /// MARS is answered as off, unlike a SQL Server that offers it.
        /// </summary>
        static byte[] PreLoginReply()
        {
            // Options: VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS, terminator.
            byte[][] data = { new byte[] { 11, 0, 0x08, 0x34, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            MemoryStream ms = new MemoryStream();
            int offset = data.Length * 5 + 1;
            for (int i = 0; i < data.Length; i++)
            {
                ms.WriteByte((byte)i);
                ms.WriteByte((byte)(offset >> 8)); ms.WriteByte((byte)offset);
                ms.WriteByte(0); ms.WriteByte((byte)data[i].Length);
                offset += data[i].Length;
            }
            ms.WriteByte(0xFF);
            foreach (byte[] d in data) ms.Write(d, 0, d.Length);
            return ms.ToArray();
        }

        /// <summary>
        /// The LOGIN7 message is not read at all: any user, password or requested database is
        /// accepted, and the session always reports database Landeria. SQL Server, by contrast,
        /// authenticates the login and opens the requested database.
        /// </summary>
        static void Login(BinaryWriter w)
        {
            EnvChange(w, 1, "Landeria", "master");
            EnvChange(w, 7, Collation, new byte[0]);
            // LOGINACK: interface SQL_TSQL, TDS 7.4 (sent big-endian), server name, version 11.0.
            byte[] name = Ucs2.GetBytes("Landeria SQL Server stand-in");
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + name.Length + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Write((byte)(name.Length / 2));
            w.Write(name);
            w.Write(new byte[] { 11, 0, 0x08, 0x34 });
            // The packet size the client asked for is ignored, and 4096 is always reported back.
            EnvChange(w, 4, PacketSize.ToString(), "4096");
            Done(w, 0xFD, 0, 0, 0);
        }

        void Transaction(Session s, BinaryWriter w, byte[] msg)
        {
            int pos = SkipHeaders(msg);
            int request = BitConverter.ToUInt16(msg, pos);
            try
            {
                switch (request)
                {
                    case 5: // TM_BEGIN_XACT
                        // The isolation level and name in the begin request are ignored and
                        // SQLite's plain BEGIN is used, unlike SQL Server, which applies the
                        // requested isolation level.
                        Begin(s, w);
                        break;
                    case 7: // TM_COMMIT_XACT
                    case 8: // TM_ROLLBACK_XACT
                        if (s.InTran) Exec(s.Db, request == 7 ? "COMMIT" : "ROLLBACK");
                        s.InTran = false;
                        EnvChange(w, (byte)(request == 7 ? 9 : 10), new byte[0], BitConverter.GetBytes(s.TranId));
                        pos += 2;
                        int nameLen = pos < msg.Length ? msg[pos] * 2 : 0;
                        // A trailing flag 1 asks for a new transaction right away.
                        if (pos + 1 + nameLen < msg.Length && (msg[pos + 1 + nameLen] & 1) != 0) Begin(s, w);
                        break;
                    // Save points and the other transaction manager requests, which SQL Server
                    // handles, are answered with an error here.
                    default:
                        throw new NotSupportedException("The SQL Server stand-in does not handle transaction request " + request + ".");
                }
                Done(w, 0xFD, 0, 0, 0);
            }
            catch (Exception ex)
            {
                Error(w, 50000, ex.Message);
                Done(w, 0xFD, 0x02, 0, 0);
            }
        }

        static void Begin(Session s, BinaryWriter w)
        {
            Exec(s.Db, "BEGIN");
            s.InTran = true;
            s.TranId++;
            EnvChange(w, 8, BitConverter.GetBytes(s.TranId), new byte[0]);
        }

        #endregion

        #region batches and RPC

        void Batch(Session s, BinaryWriter w, string sql)
        {
            string unsupported = Unsupported(sql);
            if (unsupported != null)
            {
                Error(w, 50000, unsupported);
                Done(w, 0xFD, 0x02, 0, 0);
                return;
            }
            List<string> statements = SqlTranslator.SplitStatements(sql);
            if (statements.Count == 0) statements.Add("");
            for (int i = 0; i < statements.Count; i++)
            {
                bool last = i == statements.Count - 1;
                if (!Run(s, w, statements[i], null, 0xFD, last)) return;
            }
        }

        static string Unsupported(string sql)
        {
            string u = sql.ToUpperInvariant();
            // SET FMTONLY is refused as well, although SQL Server would run it.
            if (u.Contains("INSERT BULK") || u.Contains("SET FMTONLY"))
                return "The SQL Server stand-in does not support bulk insert (INSERT BULK, SqlBulkCopy).";
            return null;
        }

        void Rpc(Session s, BinaryWriter w, byte[] msg)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(msg), Ucs2);
            r.BaseStream.Position = SkipHeaders(msg);
            ushort nameLen = r.ReadUInt16();
            string proc = nameLen == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "procedure id") : Ucs2.GetString(r.ReadBytes(nameLen * 2));
            r.ReadUInt16(); // option flags
            List<KeyValuePair<string, object>> args = new List<KeyValuePair<string, object>>();
            try
            {
                while (r.BaseStream.Position < msg.Length)
                {
                    string name = Ucs2.GetString(r.ReadBytes(r.ReadByte() * 2));
                    // Output parameters never get a value back, because no RETURNVALUE tokens are
                    // sent, unlike SQL Server.
                    r.ReadByte(); // status flags
                    args.Add(new KeyValuePair<string, object>(name, TdsValues.ReadParam(r)));
                }
            }
            catch (Exception ex)
            {
                Error(w, 50000, "The SQL Server stand-in could not read the RPC parameters: " + ex.Message);
                Done(w, 0xFE, 0x02, 0, 0);
                return;
            }
            string p = proc.ToLowerInvariant();
            // Only sp_executesql runs here. Any other procedure name or id gives error 2812,
            // whereas SQL Server would execute it.
            if (p != "sp_executesql" && p != "sys.sp_executesql")
            {
                Error(w, 2812, "The SQL Server stand-in does not run stored procedures: '" + proc + "'.");
                Done(w, 0xFE, 0x02, 0, 0);
                return;
            }
            string sql = Convert.ToString(args[0].Value);
            string unsupported = Unsupported(sql);
            if (unsupported != null)
            {
                Error(w, 50000, unsupported);
                Done(w, 0xFE, 0x02, 0, 0);
                return;
            }
            args.RemoveRange(0, Math.Min(2, args.Count));
            bool ok = true;
            List<string> statements = SqlTranslator.SplitStatements(sql);
            foreach (string statement in statements)
            {
                if (!(ok = Run(s, w, statement, args, 0xFF, false))) break;
            }
            w.Write((byte)0x79); // RETURNSTATUS
            w.Write(ok ? 0 : 1);
            Done(w, 0xFE, (ushort)(ok ? 0 : 0x02), 0, 0);
        }

        /// <summary>Runs one statement and writes its result set or row count; false after an error.</summary>
        bool Run(Session s, BinaryWriter w, string statement, List<KeyValuePair<string, object>> args, byte doneToken, bool last)
        {
            ushort more = (ushort)(last ? 0 : 0x01);
            if (statement.Trim().Length == 0)
            {
                Done(w, doneToken, more, 0, 0);
                return true;
            }
            try
            {
                if (DefineFunction(s.Db, statement))
                {
                    Done(w, doneToken, more, 0, 0);
                    return true;
                }
                Dictionary<string, SqlFunction> functions;
                lock (_functions) functions = new Dictionary<string, SqlFunction>(_functions);
                using (SqliteCommand cmd = new SqliteCommand(SqlTranslator.Translate(statement, functions), s.Db))
                {
                    if (args != null)
                    {
                        foreach (KeyValuePair<string, object> a in args)
                        {
                            // DateTime parameters are bound as text in this fixed format, not kept
                            // as typed values as in SQL Server.
                            object v = a.Value is DateTime ? ((DateTime)a.Value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) : a.Value;
                            cmd.Parameters.Add(new SqliteParameter(a.Key, v ?? DBNull.Value));
                        }
                    }
                    using (SqliteDataReader r = cmd.ExecuteReader())
                    {
                        if (r.FieldCount == 0)
                        {
                            Done(w, doneToken, (ushort)(more | 0x10), 0, Math.Max(0, r.RecordsAffected));
                            return true;
                        }
                        int rows = TdsValues.WriteResultSet(w, r);
                        Done(w, doneToken, (ushort)(more | 0x10), 0xC1, rows);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is SQLite's own text and the number is always 50000, unlike the
                // specific numbers and texts SQL Server reports.
                Error(w, 50000, ex.Message.Replace("\r", "").Replace("\n", " "));
                Done(w, doneToken, 0x02, 0, 0);
                return false;
            }
        }

        #endregion

        #region tokens

        static void Done(BinaryWriter w, byte token, ushort status, ushort curCmd, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write(curCmd);
            w.Write(count);
        }

        /// <summary>
        /// State, class, procedure name and line are the same for every error, and the server name
        /// is always StandIn, whereas SQL Server reports the real values.
        /// </summary>
        static void Error(BinaryWriter w, int number, string message)
        {
            byte[] msg = Ucs2.GetBytes(message.Length > 4000 ? message.Substring(0, 4000) : message);
            byte[] server = Ucs2.GetBytes("StandIn");
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + msg.Length + 1 + server.Length + 1 + 4));
            w.Write(number);
            w.Write((byte)1);  // state
            w.Write((byte)16); // class: user error, raised as SqlException
            w.Write((ushort)(msg.Length / 2));
            w.Write(msg);
            w.Write((byte)(server.Length / 2));
            w.Write(server);
            w.Write((byte)0);
            w.Write(1);
        }

        static void EnvChange(BinaryWriter w, byte type, string newValue, string oldValue)
        {
            byte[] n = Ucs2.GetBytes(newValue), o = Ucs2.GetBytes(oldValue);
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + 1 + n.Length + 1 + o.Length));
            w.Write(type);
            w.Write((byte)(n.Length / 2)); w.Write(n);
            w.Write((byte)(o.Length / 2)); w.Write(o);
        }

        static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + 1 + newValue.Length + 1 + oldValue.Length));
            w.Write(type);
            w.Write((byte)newValue.Length); w.Write(newValue);
            w.Write((byte)oldValue.Length); w.Write(oldValue);
        }

        #endregion
    }
}
