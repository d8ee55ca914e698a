// Stand-in for SQL Server, the server of the repository database, which these machines lack.
// It listens on 127.0.0.1 at the port given on its command line and speaks enough TDS (MS-TDS)
// for Mono's System.Data.SqlClient: PRELOGIN (no encryption), LOGIN7, SQL batches and RPC
// requests (sp_executesql and stored procedures by name). The statements run in Database.cs.
// Usage: mono SqlServer.exe <port> <datafile>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// Accepts connections on a loopback listener and gives each one its own background thread and
    /// Session, all sharing one Database. A Session loops: it reads one client message, joining
    /// packets until the end-of-message bit, and dispatches on the message type. The handlers
    /// append tokens to the _out buffer through _w, and Send then splits that buffer into reply
    /// packets of the negotiated size. Batches and RPC calls run through Database, whose results
    /// become metadata, row and DONE tokens. A thrown SqlError becomes an ERROR token followed by a
    /// DONE with the error bit.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: SqlServer.exe <port> <datafile>");
                return 2;
            }
            var db = new Database(args[1]);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new Session(client, db).Run()) { IsBackground = true }.Start();
            }
        }
    }

    class Session
    {
        const byte Tabular = 0x04;
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS

        readonly TcpClient _client;
        readonly Stream _stream;
        readonly Database _db;
        readonly MemoryStream _out = new MemoryStream();
        readonly BinaryWriter _w;
        int _packetSize = 4096;

        public Session(TcpClient client, Database db)
        {
            _client = client;
            _stream = client.GetStream();
            _db = db;
            _w = new BinaryWriter(_out, Encoding.Unicode);
        }

        public void Run()
        {
            try
            {
                while (ReadMessage(out byte type, out byte status, out byte[] payload))
                {
                    if (type == 0x06) { Done(0xFD, DoneAttn, 0); Send(); continue; } // ATTENTION
                    if ((status & 0x18) != 0) EnvChange(18, new byte[0], new byte[0]); // reset connection: nothing to reset
                    var r = new BinaryReader(new MemoryStream(payload), Encoding.Unicode);
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: Login(payload); break;
                        case 0x01: SkipHeaders(r); Batch(Encoding.Unicode.GetString(r.ReadBytes(payload.Length))); break;
                        case 0x03: SkipHeaders(r); Rpc(r); break;
                        // Any other message type, such as a transaction manager request, is
                        // answered with an error here, where a real SQL Server would carry it out.
                        default: Error(new SqlError(50000, "The SQL Server stand-in does not handle TDS message type 0x" + type.ToString("X2") + "."), 0xFD); break;
                    }
                    Send();
                }
            }
            catch (Exception e) { Console.Error.WriteLine("connection closed: " + e.Message); } // a broken connection ends only itself
            finally { _client.Close(); }
        }

        bool ReadMessage(out byte type, out byte status, out byte[] payload)
        {
            var body = new MemoryStream();
            type = status = 0;
            var header = new byte[8];
            bool first = true;
            while (true)
            {
                if (!ReadFull(header, 8)) { payload = null; return false; }
                if (first) { type = header[0]; status = header[1]; first = false; }
                int len = (header[2] << 8) | header[3];
                var data = new byte[Math.Max(0, len - 8)];
                if (!ReadFull(data, data.Length)) { payload = null; return false; }
                body.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0) break;
            }
            payload = body.ToArray();
            return true;
        }

        bool ReadFull(byte[] buf, int count)
        {
            for (int got = 0; got < count;)
            {
                int n = _stream.Read(buf, got, count - got);
                if (n <= 0) return false;
                got += n;
            }
            return true;
        }

        void Send()
        {
            byte[] data = _out.ToArray();
            _out.SetLength(0);
            int chunk = _packetSize - 8, id = 1;
            for (int pos = 0; pos < data.Length || pos == 0; pos += chunk, id++)
            {
                int n = Math.Min(chunk, data.Length - pos);
                bool last = pos + n >= data.Length;
                var packet = new byte[n + 8];
                packet[0] = Tabular;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                // Every packet carries session id 51 whatever the connection, where a real SQL
                // Server puts in the id of that session.
                packet[5] = 51; // SPID
                packet[6] = (byte)id;
                Array.Copy(data, pos, packet, 8, n);
                _stream.Write(packet, 0, packet.Length);
                if (last) break;
            }
            _stream.Flush();
        }

        void PreLogin()
        {
            // Options: VERSION, ENCRYPTION (2 = not supported), INSTOPT (0 = matches), MARS (0 = off).
            byte[] table = { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF };
            _w.Write(table);
            _w.Write(new byte[] { 11, 0, 0x0B, 0xB8, 0, 0 }); // 11.0.3000
            _w.Write(new byte[] { 2, 0, 0 });
        }

        /// <summary>
        /// Login always succeeds: the user name and password are never read and the database named
        /// is not checked, whereas a real SQL Server refuses bad credentials or an unknown database
        /// with an error.
        /// </summary>
        void Login(byte[] p)
        {
            uint version = BitConverter.ToUInt32(p, 4);
            int requested = BitConverter.ToInt32(p, 8);
            int dbOffset = BitConverter.ToUInt16(p, 68), dbLength = BitConverter.ToUInt16(p, 70);
            string database = dbLength > 0 ? Encoding.Unicode.GetString(p, dbOffset, dbLength * 2) : "master";
            if (requested >= 512 && requested <= 32767) _packetSize = requested;

            EnvChange(1, database, "master");
            EnvChange(7, Collation, new byte[0]);
            var ack = new MemoryStream();
            var a = new BinaryWriter(ack, Encoding.Unicode);
            a.Write((byte)1); // SQL_TSQL
            a.Write(new[] { (byte)(version >> 24), (byte)(version >> 16), (byte)(version >> 8), (byte)version }); // the version asked for
            BVarchar(a, "Microsoft SQL Server");
            a.Write(new byte[] { 11, 0, 0x0B, 0xB8 });
            _w.Write((byte)0xAD);
            _w.Write((ushort)ack.Length);
            _w.Write(ack.ToArray());
            EnvChange(4, _packetSize.ToString(), "4096");
            Done(0xFD, 0, 0);
        }

        static void SkipHeaders(BinaryReader r)
        {
            int total = r.ReadInt32(); // ALL_HEADERS, TDS 7.2 and later
            r.BaseStream.Position = total;
        }

        void Batch(string sql)
        {
            try
            {
                List<Result> results = _db.Execute(sql, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
                for (int i = 0; i < results.Count; i++)
                    Output(results[i], 0xFD, i < results.Count - 1);
                if (results.Count == 0) Done(0xFD, 0, 0);
            }
            catch (SqlError e) { Error(e, 0xFD); }
        }

        void Rpc(BinaryReader r)
        {
            try
            {
                int nameLength = r.ReadUInt16();
                string proc = nameLength == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "(procedure id)")
                    : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
                r.ReadUInt16(); // option flags
                var names = new List<string>();
                var values = new List<object>();
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                    r.ReadByte(); // status flags
                    names.Add(name.StartsWith("@") || name == "" ? name : "@" + name);
                    values.Add(ReadValue(r));
                }
                List<Result> results;
                if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    if (values.Count == 0 || !(values[0] is string sql))
                        throw new SqlError(201, "Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.");
                    var prm = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 2; i < names.Count; i++) prm[names[i]] = values[i];
                    results = _db.Execute(sql, prm);
                }
                else
                {
                    var prm = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < names.Count; i++) prm[names[i]] = values[i];
                    results = _db.Call(proc, prm);
                }
                foreach (Result res in results) Output(res, 0xFF, true);
                _w.Write((byte)0x79); // RETURNSTATUS
                // The return status is always 0 here, where a real SQL Server sends the value the
                // procedure returned.
                _w.Write(0);
                Done(0xFE, 0, 0);
            }
            catch (SqlError e) { Error(e, 0xFE); }
        }

        // A parameter's TYPE_INFO and value: the types the client sends for string, int and byte[].
        static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0x26: // INTN
                    r.ReadByte();
                    int len = r.ReadByte();
                    return len == 0 ? null : len == 1 ? r.ReadByte() : len == 2 ? r.ReadInt16() : len == 4 ? r.ReadInt32() : (object)r.ReadInt64();
                case 0xE7: // NVARCHAR
                    {
                        int max = r.ReadUInt16();
                        r.ReadBytes(5); // collation
                        byte[] b = ReadBytes(r, max);
                        return b == null ? null : Encoding.Unicode.GetString(b);
                    }
                case 0xA5: // BIGVARBINARY
                    return ReadBytes(r, r.ReadUInt16());
                default:
                    throw new SqlError(8009, "The SQL Server stand-in does not handle parameters of TDS type 0x" + type.ToString("X2") + ".");
            }
        }

        static byte[] ReadBytes(BinaryReader r, int max)
        {
            if (max != 0xFFFF)
            {
                int len = r.ReadUInt16();
                return len == 0xFFFF ? null : r.ReadBytes(len);
            }
            if (r.ReadUInt64() == ulong.MaxValue) return null; // PLP null
            var ms = new MemoryStream();
            for (int chunk; (chunk = r.ReadInt32()) != 0;) ms.Write(r.ReadBytes(chunk), 0, chunk);
            return ms.ToArray();
        }

        void Output(Result res, byte doneToken, bool more)
        {
            if (res.Columns != null)
            {
                _w.Write((byte)0x81); // COLMETADATA
                _w.Write((ushort)res.Columns.Length);
                foreach (int c in res.Columns)
                {
                    _w.Write(0); // user type
                    _w.Write((ushort)0x0001); // nullable
                    Type t = Database.ColumnTypes[c];
                    if (t == typeof(int)) _w.Write(new byte[] { 0x26, 4 });
                    else if (t == typeof(byte[])) _w.Write(new byte[] { 0xA5, 0xFF, 0xFF });
                    else { _w.Write(new byte[] { 0xE7, 0xFF, 0xFF }); _w.Write(Collation); }
                    BVarchar(_w, Database.ColumnNames[c]);
                }
                foreach (object[] row in res.Rows)
                {
                    _w.Write((byte)0xD1); // ROW
                    foreach (int c in res.Columns)
                    {
                        object v = row[c];
                        if (Database.ColumnTypes[c] == typeof(int))
                        {
                            if (v == null) _w.Write((byte)0);
                            else { _w.Write((byte)4); _w.Write((int)v); }
                        }
                        else if (v == null) _w.Write(ulong.MaxValue);
                        else
                        {
                            byte[] b = v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                            _w.Write((ulong)b.Length);
                            if (b.Length > 0) { _w.Write(b.Length); _w.Write(b); }
                            _w.Write(0);
                        }
                    }
                }
            }
            Done(doneToken, (ushort)(DoneCount | (more ? DoneMore : 0)), res.Count);
        }

        void Error(SqlError e, byte doneToken)
        {
            var body = new MemoryStream();
            var b = new BinaryWriter(body, Encoding.Unicode);
            // State, severity and line number are fixed at 1, 16 and 1 for every error, where a
            // real SQL Server reports those of the actual failure.
            b.Write(e.Number);
            b.Write((byte)1); // state
            b.Write((byte)16); // class
            b.Write((ushort)e.Message.Length);
            b.Write(Encoding.Unicode.GetBytes(e.Message));
            BVarchar(b, "SqlServerStandIn");
            BVarchar(b, "");
            b.Write(1); // line number
            _w.Write((byte)0xAA);
            _w.Write((ushort)body.Length);
            _w.Write(body.ToArray());
            Done(doneToken, DoneError, 0);
        }

        void Done(byte token, ushort status, long count)
        {
            _w.Write(token);
            _w.Write(status);
            _w.Write((ushort)0);
            _w.Write(count);
        }

        void EnvChange(byte type, string newValue, string oldValue)
        {
            _w.Write((byte)0xE3);
            _w.Write((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
            _w.Write(type);
            BVarchar(_w, newValue);
            BVarchar(_w, oldValue);
        }

        void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            _w.Write((byte)0xE3);
            _w.Write((ushort)(3 + newValue.Length + oldValue.Length));
            _w.Write(type);
            _w.Write((byte)newValue.Length);
            _w.Write(newValue);
            _w.Write((byte)oldValue.Length);
            _w.Write(oldValue);
        }

        static void BVarchar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }
    }
}
