// Stand-in for Microsoft SQL Server: one client's TDS 7.4 conversation (PRELOGIN, LOGIN7, SQL batch, RPC sp_executesql),
// each statement run against the shared SQLite database and answered with SQL Server's tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    /// <summary>
    /// 一个客户端连接上的 TDS 会话
    /// </summary>
    class TdsConnection
    {
        const int PacketSize = 4096;
        // SQL_Latin1_General_CP1_CI_AS
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly SqliteConnection db;

        public TdsConnection(TcpClient client, SqliteConnection db)
        {
            this.client = client;
            this.stream = client.GetStream();
            this.db = db;
        }

        /// <summary>
        /// 逐条读取客户端的消息并应答，直到连接关闭
        /// </summary>
        public void Run()
        {
            using (client)
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = Read(out type)) != null)
                    {
                        switch (type)
                        {
                            case 0x12: Send(PreLogin()); break;
                            // The requested database is echoed as the current one without any
                            // check, and no password is verified. SQL Server fails the login for a
                            // wrong password or for a database it cannot open.
                            case 0x10: Send(Login(message)); break;
                            case 0x01: Send(Batch(message)); break;
                            case 0x03: Send(Rpc(message)); break;
                            case 0x06: Send(Done(Writer(), 0xFD, 0x20, 0, 0)); break;
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        #region 包的读写
        /// <summary>
        /// 读一条消息（一个或多个包，最后一个包的状态带 0x01）
        /// </summary>
        private byte[] Read(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            do
            {
                if (stream.ReadAtLeast(header, 8, false) < 8)
                {
                    type = 0;
                    return null;
                }
                byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(body);
                message.Write(body, 0, body.Length);
            } while ((header[1] & 0x01) == 0);
            type = header[0];
            return message.ToArray();
        }

        /// <summary>
        /// 把应答按包大小分包发出
        /// </summary>
        private void Send(byte[] data)
        {
            int offset = 0;
            byte id = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, data.Length - offset);
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(offset + length == data.Length ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = id++;
                Buffer.BlockCopy(data, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < data.Length);
        }
        #endregion

        #region 登录
        /// <summary>
        /// PRELOGIN 的应答：VERSION、ENCRYPTION（不支持）、INSTOPT、THREADID（空）、MARS
        /// </summary>
        private static byte[] PreLogin()
        {
            // ENCRYPTION is always answered as not supported, so a client that requires encryption
            // cannot connect. SQL Server can negotiate TLS.
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            MemoryStream data = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                data.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length }, 0, 5);
                offset += options[i].Length;
            }
            data.WriteByte(0xFF);
            foreach (byte[] option in options)
            {
                data.Write(option, 0, option.Length);
            }
            return data.ToArray();
        }

        /// <summary>
        /// LOGIN7 的应答：接受任何登录
        /// </summary>
        private static byte[] Login(byte[] login)
        {
            string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), BitConverter.ToUInt16(login, 70) * 2);
            BinaryWriter w = Writer();
            EnvChange(w, 1, Name(database), Name("master"));
            byte[] collation = new byte[Collation.Length + 1];
            collation[0] = (byte)Collation.Length;
            Collation.CopyTo(collation, 1);
            EnvChange(w, 7, collation, new byte[] { 0 });
            EnvChange(w, 4, Name(PacketSize.ToString()), Name(PacketSize.ToString()));
            byte[] program = Name("SQL Server stand-in");
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + program.Length + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Write(program);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            return Done(w, 0xFD, 0, 0, 0);
        }

        private static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + newValue.Length + oldValue.Length));
            w.Write(type);
            w.Write(newValue);
            w.Write(oldValue);
        }
        #endregion

        #region 请求
        /// <summary>
        /// SQL 批处理：ALL_HEADERS 之后是 UTF-16LE 的语句
        /// </summary>
        private byte[] Batch(byte[] message)
        {
            int headers = BitConverter.ToInt32(message, 0);
            string sql = Encoding.Unicode.GetString(message, headers, message.Length - headers);
            return Execute(sql, new Dictionary<string, object>(), false);
        }

        /// <summary>
        /// RPC sp_executesql：语句、参数声明（跳过），然后是各个参数
        /// </summary>
        private byte[] Rpc(byte[] message)
        {
            // ALL_HEADERS，0xFFFF 与过程号 10，两个选项字节
            int p = BitConverter.ToInt32(message, 0) + 6;
            string sql = null;
            Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int index = 0; p < message.Length; index++)
            {
                string name = Encoding.Unicode.GetString(message, p + 1, message[p] * 2);
                p += 1 + message[p] * 2 + 1;
                object value = ReadValue(message, ref p);
                if (index == 0)
                {
                    sql = (string)value;
                }
                else if (index > 1)
                {
                    parameters[name.StartsWith("@") ? name : "@" + name] = value;
                }
            }
            return Execute(sql, parameters, true);
        }

        /// <summary>
        /// 读一个参数的类型信息与值
        /// </summary>
        private static object ReadValue(byte[] m, ref int p)
        {
            byte type = m[p++];
            if (type == 0xE7)
            {
                int max = BitConverter.ToUInt16(m, p);
                p += 2 + 5;
                if (max == 0xFFFF)
                {
                    long total = BitConverter.ToInt64(m, p);
                    p += 8;
                    if (total == -1)
                    {
                        return DBNull.Value;
                    }
                    MemoryStream plp = new MemoryStream();
                    for (int chunk; (chunk = BitConverter.ToInt32(m, p)) != 0; p += 4 + chunk)
                    {
                        plp.Write(m, p + 4, chunk);
                    }
                    p += 4;
                    return Encoding.Unicode.GetString(plp.ToArray());
                }
                int length = BitConverter.ToUInt16(m, p);
                p += 2;
                if (length == 0xFFFF)
                {
                    return DBNull.Value;
                }
                p += length;
                return Encoding.Unicode.GetString(m, p - length, length);
            }
            int size = m[p + 1];
            int at = p + 2;
            p = at + size;
            if (size == 0)
            {
                return DBNull.Value;
            }
            switch (type)
            {
                case 0x26: return BitConverter.ToInt32(m, at);
                case 0x68: return m[at] != 0;
                case 0x6D: return BitConverter.ToDouble(m, at);
                case 0x6F: return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(m, at)).AddMilliseconds(BitConverter.ToUInt32(m, at + 4) * 10 / 3.0);
            }
            // Only string, int, bit, float and datetime parameters are read; SQL Server accepts
            // parameters of any type.
            throw new NotSupportedException("parameter type 0x" + type.ToString("X2") + " is not supported");
        }
        #endregion

        #region 执行与应答
        /// <summary>
        /// 逐条执行语句；出错时回 ERROR 与带 0x02 的 DONE，连接继续
        /// </summary>
        private byte[] Execute(string sql, Dictionary<string, object> parameters, bool rpc)
        {
            BinaryWriter reply = Writer();
            List<string> statements = Program.Split(sql);
            for (int i = 0; i < statements.Count; i++)
            {
                try
                {
                    reply.Write(Statement(statements[i], parameters, rpc ? (byte)0xFF : (byte)0xFD, rpc || i < statements.Count - 1));
                }
                catch (Exception e)
                {
                    Error(reply, e.Message);
                    // The first error stops the remaining statements of the batch, whereas SQL
                    // Server goes on after many statement-level errors.
                    return Done(reply, rpc ? (byte)0xFE : (byte)0xFD, 0x02, 0, 0);
                }
            }
            if (rpc)
            {
                reply.Write((byte)0x79);
                reply.Write(0);
                return Done(reply, 0xFE, 0, 0xE0, 0);
            }
            return statements.Count == 0 ? Done(reply, 0xFD, 0, 0, 0) : ((MemoryStream)reply.BaseStream).ToArray();
        }

        /// <summary>
        /// 在 SQLite 上执行一条语句，写出它的结果集（如有）与 DONE
        /// </summary>
        private byte[] Statement(string statement, Dictionary<string, object> parameters, byte done, bool more)
        {
            string sql = Program.Translate(statement);
            BinaryWriter w = Writer();
            ushort status = (ushort)((more ? 0x01 : 0x00) | 0x10);
            // All clients share one SQLite connection under this lock, so statements from
            // different connections run strictly one at a time, unlike SQL Server.
            lock (db)
            {
                using (SqliteCommand command = new SqliteCommand(sql, db))
                {
                    foreach (Match name in Regex.Matches(sql, @"(?<!@)@\w+"))
                    {
                        object value;
                        if (parameters.TryGetValue(name.Value, out value) && !command.Parameters.Contains(name.Value))
                        {
                            command.Parameters.AddWithValue(name.Value, value);
                        }
                    }
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.FieldCount == 0)
                        {
                            bool count = Regex.IsMatch(sql, @"^\s*(insert|update|delete)\b", RegexOptions.IgnoreCase);
                            return Done(w, done, count ? status : (ushort)(status & 0x01), (ushort)(count ? 0xC3 : 0), count ? reader.RecordsAffected : 0);
                        }
                        char[] kinds = new char[reader.FieldCount];
                        w.Write((byte)0x81);
                        w.Write((ushort)kinds.Length);
                        for (int i = 0; i < kinds.Length; i++)
                        {
                            kinds[i] = Kind(reader.GetDataTypeName(i));
                            w.Write(0);
                            w.Write((ushort)0x01);
                            switch (kinds[i])
                            {
                                case 'i': w.Write(new byte[] { 0x26, 4 }); break;
                                case 'b': w.Write(new byte[] { 0x68, 1 }); break;
                                case 'f': w.Write(new byte[] { 0x6D, 8 }); break;
                                case 'd': w.Write(new byte[] { 0x6F, 8 }); break;
                                // Every column not recognised as integer, bit, float or datetime
                                // is sent as a string. Types such as decimal or binary therefore
                                // do not keep the type SQL Server would report.
                                default: w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(Collation); break;
                            }
                            w.Write(Name(reader.GetName(i)));
                        }
                        int rows = 0;
                        for (; reader.Read(); rows++)
                        {
                            w.Write((byte)0xD1);
                            for (int i = 0; i < kinds.Length; i++)
                            {
                                WriteValue(w, kinds[i], reader.GetValue(i));
                            }
                        }
                        return Done(w, done, status, 0xC1, rows);
                    }
                }
            }
        }

        /// <summary>
        /// 由列的声明类型（计算列则由值的类型）定出 TDS 类型
        /// </summary>
        private static char Kind(string type)
        {
            type = type.ToLowerInvariant();
            if (type.Contains("int")) return 'i';
            if (type == "bit") return 'b';
            if (type == "float" || type == "real") return 'f';
            if (type == "datetime") return 'd';
            return 's';
        }

        private static void WriteValue(BinaryWriter w, char kind, object value)
        {
            if (value is DBNull)
            {
                if (kind == 's') w.Write((ushort)0xFFFF); else w.Write((byte)0);
                return;
            }
            switch (kind)
            {
                case 'i': w.Write((byte)4); w.Write(Convert.ToInt32(value)); break;
                case 'b': w.Write((byte)1); w.Write(Convert.ToBoolean(value)); break;
                case 'f': w.Write((byte)8); w.Write(Convert.ToDouble(value)); break;
                case 'd':
                    DateTime time = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    w.Write((byte)8);
                    w.Write((time.Date - new DateTime(1900, 1, 1)).Days);
                    w.Write((uint)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                default:
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    w.Write((ushort)text.Length);
                    w.Write(text);
                    break;
            }
        }

        /// <summary>
        /// ERROR 令牌：号、状态、级别 16、消息、服务器名、过程名、行号
        /// </summary>
        private static void Error(BinaryWriter w, string message)
        {
            byte[] text = Encoding.Unicode.GetBytes(message);
            byte[] server = Name("SqlServerStandIn");
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + server.Length + 1 + 4));
            // The error number is always 50000 and the state always 1, whereas SQL Server sends
            // the number and state of the actual error.
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)message.Length);
            w.Write(text);
            w.Write(server);
            w.Write((byte)0);
            w.Write(1);
        }

        private static byte[] Done(BinaryWriter w, byte token, ushort status, ushort command, long rows)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(rows);
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        private static BinaryWriter Writer()
        {
            return new BinaryWriter(new MemoryStream());
        }

        /// <summary>
        /// B_VARCHAR：一个字节的字符数，然后是 UTF-16LE
        /// </summary>
        private static byte[] Name(string name)
        {
            byte[] text = Encoding.Unicode.GetBytes(name);
            byte[] result = new byte[text.Length + 1];
            result[0] = (byte)name.Length;
            text.CopyTo(result, 1);
            return result;
        }
        #endregion
    }
}
