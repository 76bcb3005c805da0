// Stand-in for Microsoft SQL Server, which can't be had here: a small TDS listener that hands each
// login and SQL batch on to PostgreSQL and sends back what PostgreSQL answers.
// Settings (environment): SQLSERVER_PORT (1433), PGHOST (localhost), PGPORT (5432).
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Npgsql;

// Serves each TDS connection on the thread pool: a Session reads whole client messages, answers
// PRELOGIN itself, and passes the login and each SQL batch to PostgreSQL. It then sends the built
// Tokens reply back, and stops after a refused login or when the client goes away.
int port = int.Parse(Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433");
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on port {port}");
while (true)
{
    TcpClient client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => new Session(client).Run());
}

/// <summary>
/// One client connection: its TDS messages in, and one PostgreSQL connection behind it.
/// </summary>
class Session(TcpClient client)
{
    /// <summary>
    /// The packet size the client asks for in LOGIN7 is never read, and no packet-size change is
    /// sent, so replies always go out in 4096-byte packets; SQL Server instead agrees on a size
    /// with each client.
    /// </summary>
    const int PacketSize = 4096;
    readonly NetworkStream stream = client.GetStream();
    NpgsqlConnection? pg;

    public void Run()
    {
        try
        {
            for (var message = Read(); message != null; message = Read())
            {
                var (type, body) = message.Value;
                var reply = new Tokens();
                switch (type)
                {
                    case 0x12:
                        reply.PreLogin();
                        break;
                    case 0x10:
                        Login(body, reply);
                        break;
                    case 0x01:
                        int headers = BitConverter.ToInt32(body, 0);
                        Batch(Encoding.Unicode.GetString(body, headers, body.Length - headers), reply);
                        break;
                    default:
                        // RPC requests and attention signals fall here and get an error, whereas
                        // SQL Server runs remote procedure calls and cancels the running batch on
                        // attention.
                        reply.Error(50000, 16, $"Request type 0x{type:X2} is not supported.").Done(0x02, 0, 0);
                        break;
                }
                Send(reply);
                if (type == 0x10 && pg == null)
                    break;
            }
        }
        catch (IOException)
        {
        }
        finally
        {
            pg?.Dispose();
            client.Dispose();
        }
    }

    /// <summary>
    /// LOGIN7: PostgreSQL decides whether the login's user name and password open its database.
    /// </summary>
    void Login(byte[] body, Tokens reply)
    {
        string user = Field(body, 40), database = Field(body, 68);
        byte[] password = body.AsSpan(BitConverter.ToUInt16(body, 44), 2 * BitConverter.ToUInt16(body, 46)).ToArray();
        for (int i = 0; i < password.Length; i++)
        {
            int b = password[i] ^ 0xA5;
            password[i] = (byte)((b << 4 | b >> 4) & 0xFF);
        }
        var builder = new NpgsqlConnectionStringBuilder
        {
            Host = Environment.GetEnvironmentVariable("PGHOST") ?? "localhost",
            Port = int.Parse(Environment.GetEnvironmentVariable("PGPORT") ?? "5432"),
            Username = user,
            Password = Encoding.Unicode.GetString(password),
            Database = database == "" ? "postgres" : database,
            Pooling = false,
        };
        var connection = new NpgsqlConnection(builder.ConnectionString);
        try
        {
            connection.Open();
        }
        catch (Exception)
        {
            connection.Dispose();
            reply.Error(18456, 14, $"Login failed for user '{user}'.").Done(0x02, 0, 0);
            return;
        }
        pg = connection;
        reply.LoginAck().DatabaseChange(pg.Database).Done(0, 0, 0);
    }

    static string Field(byte[] body, int at) =>
        Encoding.Unicode.GetString(body, BitConverter.ToUInt16(body, at), 2 * BitConverter.ToUInt16(body, at + 2));

    /// <summary>
    /// SQL_BATCH: runs the text as it is, and answers each result's columns and rows, the row
    /// count, or PostgreSQL's error.
    /// </summary>
    void Batch(string sql, Tokens reply)
    {
        try
        {
            using var command = new NpgsqlCommand(sql, pg);
            using var reader = command.ExecuteReader();
            do
            {
                if (reader.FieldCount == 0)
                    continue;
                var columns = Enumerable.Range(0, reader.FieldCount).Select(i => (reader.GetName(i), reader.GetFieldType(i))).ToArray();
                reply.ColumnMetadata(columns);
                ulong rows = 0;
                for (; reader.Read(); rows++)
                    reply.Row(columns, Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue).ToArray());
                reply.Done(0x11, 0xC1, rows);
            } while (reader.NextResult());
            reply.Done(reader.RecordsAffected >= 0 ? 0x10 : 0, 0, (ulong)Math.Max(reader.RecordsAffected, 0));
        }
        catch (Exception e)
        {
            // Every failed batch is reported as error 50000 at severity 16 with PostgreSQL's
            // message text, whereas SQL Server sends each error's own number, severity and state.
            reply.Error(50000, 16, (e as PostgresException)?.MessageText ?? e.Message).Done(0x02, 0, 0);
        }
    }

    (byte, byte[])? Read()
    {
        var body = new MemoryStream();
        byte[] header = new byte[8];
        do
        {
            if (!Fill(header))
                return null;
            byte[] data = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
            if (!Fill(data))
                return null;
            body.Write(data);
        } while ((header[1] & 0x01) == 0);
        return (header[0], body.ToArray());
    }

    bool Fill(byte[] buffer)
    {
        try
        {
            stream.ReadExactly(buffer);
            return true;
        }
        catch (EndOfStreamException)
        {
            return false;
        }
    }

    /// <summary>
    /// Sends the tokens as one tabular result message, in packets of the default size.
    /// </summary>
    void Send(Tokens reply)
    {
        byte[] data = reply.ToArray();
        byte packet = 1;
        for (int at = 0; at < data.Length || at == 0; at += PacketSize - 8)
        {
            int length = Math.Min(PacketSize - 8, data.Length - at);
            byte[] header = [0x04, (byte)(at + length == data.Length ? 0x01 : 0x00), 0, 0, 0, 0, packet++, 0];
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(2), (ushort)(length + 8));
            stream.Write(header);
            stream.Write(data, at, length);
        }
    }
}

/// <summary>
/// The tokens of one TDS reply.
/// </summary>
class Tokens
{
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    readonly MemoryStream buffer = new();
    readonly BinaryWriter w;

    public Tokens() => w = new BinaryWriter(buffer, Encoding.Unicode);

    public byte[] ToArray() => buffer.ToArray();

    /// <summary>
    /// PRELOGIN reply: version 15.0, encryption not supported.
    /// </summary>
    public void PreLogin() => w.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 0x02 });

    public Tokens LoginAck()
    {
        const string name = "SQL Server stand-in";
        w.Write((byte)0xAD);
        w.Write((ushort)(10 + 2 * name.Length));
        w.Write(new byte[] { 1, 0x74, 0, 0, 4 });
        BVarChar(name);
        w.Write(new byte[] { 15, 0, 0, 0 });
        return this;
    }

    public Tokens DatabaseChange(string database)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(3 + 2 * database.Length));
        w.Write((byte)1);
        BVarChar(database);
        BVarChar("");
        return this;
    }

    public Tokens Error(int number, byte severity, string message)
    {
        w.Write((byte)0xAA);
        w.Write((ushort)(14 + 2 * message.Length));
        w.Write(number);
        w.Write((byte)1);
        w.Write(severity);
        w.Write((ushort)message.Length);
        w.Write(Encoding.Unicode.GetBytes(message));
        BVarChar("");
        BVarChar("");
        w.Write(1);
        return this;
    }

    public Tokens Done(int status, ushort command, ulong rows)
    {
        w.Write((byte)0xFD);
        w.Write((ushort)status);
        w.Write(command);
        w.Write(rows);
        return this;
    }

    /// <summary>
    /// int as INTN, bool as BITN, anything else as NVARCHAR(MAX) text; every column nullable.
    /// </summary>
    public void ColumnMetadata((string Name, Type Type)[] columns)
    {
        w.Write((byte)0x81);
        w.Write((ushort)columns.Length);
        foreach (var (name, type) in columns)
        {
            w.Write(0);
            w.Write((ushort)0x0001);
            // The wire type follows the .NET type that Npgsql reports, so dates, decimals and the
            // like reach the client as text, not in the types SQL Server would send.
            byte width = Width(type);
            if (width > 1)
                w.Write(new byte[] { 0x26, width });
            else if (width == 1)
                w.Write(new byte[] { 0x68, 1 });
            else
            {
                w.Write(new byte[] { 0xE7, 0xFF, 0xFF });
                w.Write(Collation);
            }
            BVarChar(name);
        }
    }

    public void Row((string Name, Type Type)[] columns, object[] values)
    {
        w.Write((byte)0xD1);
        for (int i = 0; i < values.Length; i++)
        {
            object value = values[i];
            byte width = Width(columns[i].Type);
            if (width > 0)
                w.Write(value is DBNull ? (byte)0 : width);
            if (value is DBNull)
            {
                if (width == 0)
                    w.Write(ulong.MaxValue);
            }
            else if (width == 8)
                w.Write(Convert.ToInt64(value));
            else if (width == 4)
                w.Write(Convert.ToInt32(value));
            else if (width == 1)
                w.Write((bool)value);
            else
            {
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)!);
                w.Write((ulong)text.Length);
                if (text.Length > 0)
                {
                    w.Write(text.Length);
                    w.Write(text);
                }
                w.Write(0);
            }
        }
    }

    /// <summary>
    /// The value's byte width on the wire: 8 or 4 for INTN, 1 for BITN, 0 for NVARCHAR(MAX) text.
    /// </summary>
    static byte Width(Type type) =>
        type == typeof(long) ? (byte)8 : type == typeof(int) || type == typeof(short) ? (byte)4 : type == typeof(bool) ? (byte)1 : (byte)0;

    void BVarChar(string text)
    {
        w.Write((byte)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
    }
}
