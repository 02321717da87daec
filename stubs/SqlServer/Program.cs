// Stand-in for SQL Server: a small TDS server on loopback for RegStrInfo.GetDataInfo(connectionString)
// and its tests. It speaks as much TDS as SqlClient uses (PRELOGIN without encryption, LOGIN7, SQL
// batches, sp_executesql RPCs with NVARCHAR and INT parameters) and hands every statement, with its
// parameters, on to a SQLite database file. Rows go back as NVARCHAR(MAX) columns, SQLite errors as
// TDS ERROR tokens. Usage: SqlServer <port, 0 for any free one> <database file>
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

// Accepts loopback clients for as long as the process runs, each on its own background thread with
// its own TdsSession, and prints the port actually bound, which matters when 0 asks for any free
// one.
var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
string connectionString = new SqliteConnectionStringBuilder { DataSource = args[1] }.ToString();
Console.WriteLine("Listening on 127.0.0.1," + ((IPEndPoint)listener.LocalEndpoint).Port);
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    new Thread(() => new TdsSession(client, connectionString).Run()) { IsBackground = true }.Start();
}

/// <summary>
/// One client connection, on its own thread, with its own SQLite connection.
/// </summary>
sealed class TdsSession(TcpClient client, string connectionString)
{
    const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly NetworkStream stream = client.GetStream();
    int packetSize = 4096;
    byte packetId;

    public void Run()
    {
        using (client)
        using (var db = new SqliteConnection(connectionString))
        {
            db.Open();
            try
            {
                while (ReadMessage(out byte type, out byte[] body))
                {
                    using var reply = new MemoryStream();
                    var w = new BinaryWriter(reply, Encoding.Unicode);
                    // Message types other than PRELOGIN, LOGIN7, SQL batch and RPC get no reply
                    // here, unlike SQL Server, which answers an attention signal with a DONE token
                    // carrying the attention bit.
                    if (type == 0x12)
                        PreLogin(w);
                    else if (type == 0x10)
                        Login(body, w);
                    else if (type == 0x01 || type == 0x03)
                        Request(db, type == 0x03, body, w);
                    else
                        continue;
                    w.Flush();
                    Send(reply.ToArray());
                }
            }
            catch (IOException) { }
        }
    }

    /// <summary>
    /// Reads one message, joined from its packets; false when the client has gone.
    /// </summary>
    bool ReadMessage(out byte type, out byte[] body)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        do
        {
            if (stream.ReadAtLeast(header, 8, false) < 8)
            {
                body = null;
                return false;
            }
            type = header[0];
            var data = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(data);
            message.Write(data);
        } while ((header[1] & 0x01) == 0);
        body = message.ToArray();
        return true;
    }

    /// <summary>
    /// Sends a reply in packets of the negotiated size.
    /// </summary>
    void Send(byte[] reply)
    {
        int offset = 0;
        do
        {
            int n = Math.Min(packetSize - 8, reply.Length - offset);
            bool last = offset + n == reply.Length;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, ++packetId, 0 });
            stream.Write(reply, offset, n);
            offset += n;
        } while (offset < reply.Length);
    }

    static void PreLogin(BinaryWriter w)
    {
        // VERSION, ENCRYPTION (0x02: not supported), INSTOPT, MARS; each offset counts from the start.
        byte[][] options = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[] { 0 } };
        int offset = options.Length * 5 + 1;
        byte[] ids = { 0x00, 0x01, 0x02, 0x04 };
        for (int i = 0; i < options.Length; i++)
        {
            w.Write(new byte[] { ids[i], (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length });
            offset += options[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (byte[] option in options)
            w.Write(option);
    }

    /// <summary>
    /// Only the packet size at offset 8 is read: user name, password and database are ignored and
    /// every login succeeds, where SQL Server checks them and answers a failed login with an error
    /// token.
    /// </summary>
    void Login(byte[] login7, BinaryWriter w)
    {
        int asked = BitConverter.ToInt32(login7, 8);
        string old = packetSize.ToString();
        if (asked >= 512)
            packetSize = asked;
        Token(w, 0xE3, t => { t.Write((byte)4); BVarChar(t, packetSize.ToString()); BVarChar(t, old); });
        Token(w, 0xE3, t => { t.Write((byte)7); t.Write((byte)Collation.Length); t.Write(Collation); t.Write((byte)0); });
        Token(w, 0xAD, t =>
        {
            t.Write((byte)1);
            t.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(t, "SqlServer stand-in");
            t.Write(new byte[] { 16, 0, 0, 0 });
        });
        DoneToken(w, Done, 0, 0, 0);
    }

    /// <summary>
    /// A SQL batch, or an sp_executesql RPC with its statement and named parameters.
    /// </summary>
    static void Request(SqliteConnection db, bool rpc, byte[] body, BinaryWriter w)
    {
        int pos = BitConverter.ToInt32(body, 0); // ALL_HEADERS
        ushort status = 0;
        try
        {
            string sql;
            IEnumerable<(string Name, object Value)> parameters = [];
            if (!rpc)
                sql = Encoding.Unicode.GetString(body, pos, body.Length - pos);
            else
            {
                int nameLength = BitConverter.ToUInt16(body, pos);
                pos += 2;
                string proc = nameLength == 0xFFFF ? (BitConverter.ToUInt16(body, pos) == 10 ? "sp_executesql" : "") : Encoding.Unicode.GetString(body, pos, nameLength * 2);
                pos += (nameLength == 0xFFFF ? 2 : nameLength * 2) + 2; // and the option flags
                if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                    throw new NotSupportedException("Only sp_executesql is supported, not " + proc);
                var values = new List<(string Name, object Value)>();
                while (pos < body.Length)
                    values.Add(ReadParameter(body, ref pos));
                sql = (string)values[0].Value; // then @params, then the named parameters
                parameters = values.Skip(2);
            }
            Execute(db, sql, parameters, rpc ? DoneInProc : Done, w);
        }
        catch (Exception e) when (e is SqliteException || e is NotSupportedException)
        {
            // The error number is SQLite's result code or 50000, with state 1 and class 16 fixed,
            // where SQL Server sends its own message numbers and each error's own severity.
            int number = e is SqliteException se ? se.SqliteErrorCode : 50000;
            Token(w, 0xAA, t =>
            {
                t.Write(number);
                t.Write((byte)1);
                t.Write((byte)16);
                t.Write((ushort)e.Message.Length);
                t.Write(e.Message.ToCharArray());
                BVarChar(t, "SqlServer stand-in");
                BVarChar(t, "");
                t.Write(1);
            });
            status = DoneError;
        }
        DoneToken(w, rpc ? DoneProc : Done, status, 0, 0);
    }

    static (string, object) ReadParameter(byte[] body, ref int pos)
    {
        string name = Encoding.Unicode.GetString(body, pos + 1, body[pos] * 2);
        pos += 1 + body[pos] * 2 + 1; // and the status flags
        byte type = body[pos++];
        if (type == 0x26) // INTN
        {
            int length = body[pos + 1];
            pos += 2 + length;
            return (name, length switch
            {
                0 => null,
                1 => (long)body[pos - 1],
                2 => BitConverter.ToInt16(body, pos - 2),
                4 => BitConverter.ToInt32(body, pos - 4),
                _ => BitConverter.ToInt64(body, pos - 8),
            });
        }
        if (type != 0xE7) // NVARCHAR
            throw new NotSupportedException($"Parameter {name} has TDS type 0x{type:X2}; only NVARCHAR and INT are supported");
        bool max = BitConverter.ToUInt16(body, pos) == 0xFFFF;
        pos += 2 + Collation.Length;
        if (!max)
        {
            int length = BitConverter.ToUInt16(body, pos);
            pos += 2;
            if (length == 0xFFFF)
                return (name, null);
            pos += length;
            return (name, Encoding.Unicode.GetString(body, pos - length, length));
        }
        ulong total = BitConverter.ToUInt64(body, pos);
        pos += 8;
        if (total == ulong.MaxValue)
            return (name, null);
        var text = new MemoryStream();
        for (int chunk; (chunk = BitConverter.ToInt32(body, pos)) != 0; pos += chunk)
            text.Write(body, pos += 4, chunk);
        pos += 4;
        return (name, Encoding.Unicode.GetString(text.ToArray()));
    }

    /// <summary>
    /// Runs the statements on SQLite: result sets as COLMETADATA and ROW tokens, then a DONE
    /// token with the row count of each result set and of the other statements.
    /// </summary>
    static void Execute(SqliteConnection db, string sql, IEnumerable<(string Name, object Value)> parameters, byte doneToken, BinaryWriter w)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (name, value) in parameters)
            cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        using var reader = cmd.ExecuteReader();
        do
        {
            if (reader.FieldCount == 0)
                continue;
            w.Write((byte)0x81);
            w.Write((ushort)reader.FieldCount);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                w.Write(0); // user type
                w.Write((ushort)0x0001); // nullable
                w.Write((byte)0xE7);
                w.Write((ushort)0xFFFF); // NVARCHAR(MAX)
                w.Write(Collation);
                BVarChar(w, reader.GetName(i));
            }
            long rows = 0;
            for (; reader.Read(); rows++)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    if (reader.IsDBNull(i))
                    {
                        w.Write(ulong.MaxValue);
                        continue;
                    }
                    byte[] value = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                    w.Write((ulong)value.Length);
                    if (value.Length > 0)
                    {
                        w.Write(value.Length);
                        w.Write(value);
                    }
                    w.Write(0);
                }
            }
            DoneToken(w, doneToken, DoneMore | DoneCount, 0xC1, rows); // 0xC1: SELECT
        } while (reader.NextResult());
        if (reader.RecordsAffected >= 0)
            DoneToken(w, doneToken, DoneMore | DoneCount, 0, reader.RecordsAffected);
    }

    static void DoneToken(BinaryWriter w, byte token, ushort status, ushort command, long rows)
    {
        w.Write(token);
        w.Write(status);
        w.Write(command);
        w.Write(rows);
    }

    static void Token(BinaryWriter w, byte token, Action<BinaryWriter> write)
    {
        using var body = new MemoryStream();
        var t = new BinaryWriter(body, Encoding.Unicode);
        write(t);
        t.Flush();
        w.Write(token);
        w.Write((ushort)body.Length);
        w.Write(body.ToArray());
    }

    static void BVarChar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length);
        w.Write(s.ToCharArray());
    }
}
