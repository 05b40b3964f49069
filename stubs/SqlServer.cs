// Stand-in for SQL Server, for DatabaseManager.ConnectToDatabase: it speaks enough of TDS 7.4 for
// System.Data.SqlClient to log in and send SQL batches, runs each batch on an in-memory SQLite
// database and answers every value as text. Not Microsoft's code; see README.md.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

public class SqlServer
{
    readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");

    // Listens on a free loopback port, serves each connection on a thread of its own and returns the port.
    public static int Start()
    {
        SqlServer server = new SqlServer();
        server.db.Open();
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => server.Serve(client)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    void Serve(TcpClient client)
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            byte type;
            byte[] body;
            while (Receive(stream, out type, out body))
            {
                MemoryStream reply = new MemoryStream();
                BinaryWriter w = new BinaryWriter(reply, Encoding.Unicode);
                if (type == 0x12)
                {
                    // VERSION, ENCRYPTION (not supported), INSTOPT and MARS, then their data.
                    byte[] table = { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF };
                    w.Write(table);
                    w.Write(new byte[] { 15, 0, 0, 0, 0, 0, 0x02, 0x00, 0x00 });
                }
                else if (type == 0x10)
                {
                    // Any login gets this acknowledgement and DONE, whatever user name and
                    // password the client sent, while SQL Server checks the credentials and
                    // refuses a login it cannot match.
                    byte[] program = Encoding.Unicode.GetBytes("SqlServer");
                    w.Write((byte)0xAD);
                    w.Write((ushort)(1 + 4 + 1 + program.Length + 4));
                    w.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04, (byte)(program.Length / 2) });
                    w.Write(program);
                    w.Write(new byte[] { 1, 0, 0, 0 });
                    Done(w, 0x0000, 0);
                }
                else if (type == 0x01)
                {
                    int headers = BitConverter.ToInt32(body, 0);
                    Run(w, Encoding.Unicode.GetString(body, headers, body.Length - headers));
                }
                else if (type == 0x06)
                {
                    Done(w, 0x0020, 0);
                }
                Send(stream, reply.ToArray());
            }
        }
    }

    void Run(BinaryWriter w, string sql)
    {
        lock (db)
        {
            try
            {
                using (SqliteCommand c = new SqliteCommand(sql, db))
                using (SqliteDataReader r = c.ExecuteReader())
                {
                    if (r.FieldCount == 0)
                    {
                        Done(w, 0x0010, Math.Max(r.RecordsAffected, 0));
                        return;
                    }
                    w.Write((byte)0x81);
                    w.Write((ushort)r.FieldCount);
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        w.Write(0u);
                        w.Write((ushort)0x0001);
                        w.Write((byte)0xE7);
                        w.Write((ushort)8000);
                        w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 });
                        w.Write((byte)r.GetName(i).Length);
                        w.Write(Encoding.Unicode.GetBytes(r.GetName(i)));
                    }
                    int rows = 0;
                    while (r.Read())
                    {
                        w.Write((byte)0xD1);
                        for (int i = 0; i < r.FieldCount; i++)
                        {
                            if (r.IsDBNull(i))
                            {
                                w.Write((ushort)0xFFFF);
                                continue;
                            }
                            byte[] value = Encoding.Unicode.GetBytes(Convert.ToString(r.GetValue(i), CultureInfo.InvariantCulture));
                            w.Write((ushort)value.Length);
                            w.Write(value);
                        }
                        rows++;
                    }
                    Done(w, 0x0010, rows);
                }
            }
            catch (SqliteException e)
            {
                byte[] message = Encoding.Unicode.GetBytes(e.Message);
                w.Write((byte)0xAA);
                w.Write((ushort)(4 + 1 + 1 + 2 + message.Length + 1 + 1 + 4));
                // The error number sent is SQLite's result code, while SQL Server sends one of its
                // own error numbers for a failed batch.
                w.Write((int)e.ErrorCode);
                w.Write(new byte[] { 1, 16 });
                w.Write((ushort)(message.Length / 2));
                w.Write(message);
                w.Write(new byte[] { 0, 0 });
                w.Write(0);
                Done(w, 0x0002, 0);
            }
        }
    }

    static void Done(BinaryWriter w, ushort status, long rows)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(rows);
    }

    // Reads one message, packet by packet, up to the packet whose status marks its end.
    static bool Receive(Stream stream, out byte type, out byte[] body)
    {
        MemoryStream message = new MemoryStream();
        byte[] header = new byte[8];
        type = 0;
        do
        {
            if (!ReadAll(stream, header))
            {
                body = null;
                return false;
            }
            type = header[0];
            byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
            if (!ReadAll(stream, data))
            {
                body = null;
                return false;
            }
            message.Write(data, 0, data.Length);
        } while ((header[1] & 0x01) == 0);
        body = message.ToArray();
        return true;
    }

    static bool ReadAll(Stream stream, byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
        {
            n = stream.Read(buffer, read, buffer.Length - read);
            if (n == 0)
            {
                return false;
            }
        }
        return true;
    }

    // Sends a reply in packets of at most 4,096 bytes.
    static void Send(Stream stream, byte[] body)
    {
        byte id = 1;
        int offset = 0;
        do
        {
            int size = Math.Min(4096 - 8, body.Length - offset);
            bool last = offset + size == body.Length;
            byte[] packet = new byte[8 + size];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)(packet.Length >> 8);
            packet[3] = (byte)packet.Length;
            packet[6] = id++;
            Array.Copy(body, offset, packet, 8, size);
            stream.Write(packet, 0, packet.Length);
            offset += size;
        } while (offset < body.Length);
    }
}
