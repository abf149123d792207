// Stand-in for the SQL Server behind SMO: a TDS listener on 127.0.0.1 that lets any login in and
// answers SELECT COUNT(*) FROM [db].[schema].[table] with the number of rows the catalog holds.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Microsoft.SqlServer.Management.Smo
{
    internal class TdsListener
    {
        private static readonly Regex CountQuery = new Regex(@"^\s*SELECT\s+COUNT\(\*\)\s+FROM\s+\[((?:[^\]]|\]\])*)\]\.\[((?:[^\]]|\]\])*)\]\.\[((?:[^\]]|\]\])*)\]\s*$", RegexOptions.IgnoreCase);

        private TcpListener listener;
        private DatabaseCollection databases;

        /// <summary>
        /// Starts answering for these databases on a port the system picks, and returns the port.
        /// </summary>
        internal static int Start(DatabaseCollection databases)
        {
            TdsListener tds = new TdsListener();
            tds.databases = databases;
            tds.listener = new TcpListener(IPAddress.Loopback, 0);
            tds.listener.Start();
            Thread thread = new Thread(tds.Accept);
            thread.IsBackground = true;
            thread.Start();
            return ((IPEndPoint)tds.listener.LocalEndpoint).Port;
        }

        private void Accept()
        {
            while (true)
            {
                ThreadPool.QueueUserWorkItem(Serve, listener.AcceptTcpClient());
            }
        }

        private void Serve(object state)
        {
            using (TcpClient client = (TcpClient)state)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte type;
                    byte[] message = ReadMessage(stream, out type);
                    while (message != null)
                    {
                        if (type == 0x12)
                        {
                            // PRELOGIN: VERSION and ENCRYPTION, which is not supported.
                            Send(stream, new byte[] { 0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF, 0x0F, 0x00, 0x00, 0x00, 0x00, 0x00, 0x02 });
                        }
                        else if (type == 0x10)
                        {
                            Send(stream, LoginAck());
                        }
                        else if (type == 0x01)
                        {
                            Send(stream, Answer(message));
                        }
                        // Messages of any other type, such as RPC requests, are read but get no
                        // reply here, whereas SQL Server answers them.
                        message = ReadMessage(stream, out type);
                    }
                }
                catch (IOException)
                {
                    // The client went away.
                }
            }
        }

        /// <summary>
        /// Reads the packets of one message and returns their data, or null at the end of the stream.
        /// </summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFull(stream, header))
                {
                    return null;
                }
                type = header[0];
                byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFull(stream, data))
                {
                    return null;
                }
                message.Write(data, 0, data.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static bool ReadFull(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int count = stream.Read(buffer, read, buffer.Length - read);
                if (count == 0)
                {
                    return false;
                }
                read += count;
            }
            return true;
        }

        /// <summary>
        /// Sends a reply as one packet marked last.
        /// </summary>
        private static void Send(Stream stream, byte[] data)
        {
            byte[] packet = new byte[data.Length + 8];
            packet[0] = 0x04;
            packet[1] = 0x01;
            packet[2] = (byte)(packet.Length >> 8);
            packet[3] = (byte)packet.Length;
            packet[6] = 1;
            Array.Copy(data, 0, packet, 8, data.Length);
            stream.Write(packet, 0, packet.Length);
        }

        /// <summary>
        /// The login reply holds only LOGINACK and DONE. SQL Server also sends ENVCHANGE tokens at
        /// login, for example for the database and the packet size, which this stub leaves out.
        /// </summary>
        private static byte[] LoginAck()
        {
            MemoryStream buffer = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(buffer);
            byte[] program = Encoding.Unicode.GetBytes("SMO stand-in");
            writer.Write((byte)0xAD);
            writer.Write((ushort)(program.Length + 10));
            writer.Write((byte)1);
            writer.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            writer.Write((byte)(program.Length / 2));
            writer.Write(program);
            writer.Write(new byte[] { 15, 0, 0, 0 });
            WriteDone(writer, 0, 0);
            return buffer.ToArray();
        }

        /// <summary>
        /// Answers a SQL batch: the row count of the table it names as one INT column, or an error
        /// where it is no count query or names no table of the catalog.
        /// </summary>
        private byte[] Answer(byte[] batch)
        {
            int headersLength = BitConverter.ToInt32(batch, 0);
            string sql = Encoding.Unicode.GetString(batch, headersLength, batch.Length - headersLength);
            MemoryStream buffer = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(buffer);
            Table tbl = null;
            Match match = CountQuery.Match(sql);
            Database db = match.Success ? databases[Unquote(match.Groups[1])] : null;
            if (db != null)
            {
                tbl = db.FindTable(Unquote(match.Groups[2]), Unquote(match.Groups[3]));
            }
            if (tbl == null)
            {
                byte[] text = Encoding.Unicode.GetBytes("Invalid object name or statement: " + sql);
                writer.Write((byte)0xAA);
                writer.Write((ushort)(text.Length + 14));
                writer.Write(208);
                writer.Write((byte)1);
                writer.Write((byte)16);
                writer.Write((ushort)(text.Length / 2));
                writer.Write(text);
                writer.Write((ushort)0);
                writer.Write(1);
                WriteDone(writer, 0x02, 0);
            }
            else
            {
                // COLMETADATA: one nullable INTN column with no name; then the ROW.
                writer.Write(new byte[] { 0x81, 1, 0, 0, 0, 0, 0, 0x01, 0x00, 0x26, 4, 0 });
                writer.Write((byte)0xD1);
                writer.Write((byte)4);
                writer.Write(tbl.Rows.Count);
                WriteDone(writer, 0x10, 1);
            }
            return buffer.ToArray();
        }

        private static string Unquote(Group name)
        {
            return name.Value.Replace("]]", "]");
        }

        private static void WriteDone(BinaryWriter writer, ushort status, long count)
        {
            writer.Write((byte)0xFD);
            writer.Write(status);
            writer.Write((ushort)0);
            writer.Write(count);
        }
    }
}
