// Stand-in for Microsoft SQL Server: listens on 127.0.0.1, speaks enough of TDS 7.4 for System.Data.SqlClient,
// and hands each statement on to one in-memory SQLite database. It is not SQL Server and takes any login.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    /// <summary>
    /// SQL Server 的替身：启动与 SQL 转换
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// 运行给定的脚本，在 127.0.0.1:2424 上监听，直到被停止
        /// </summary>
        /// <param name="args">建库脚本</param>
        public static void Main(string[] args)
        {
            int port = Start(2424, args);
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// 把脚本运行进一个内存中的 SQLite 数据库，并在 127.0.0.1 上开始监听
        /// </summary>
        /// <param name="port">端口，0 表示任取一个空闲端口</param>
        /// <param name="scripts">建库脚本</param>
        /// <returns>绑定的端口</returns>
        public static int Start(int port, params string[] scripts)
        {
            SqliteConnection db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            foreach (string script in scripts)
            {
                foreach (string statement in Split(File.ReadAllText(script)))
                {
                    using (SqliteCommand command = new SqliteCommand(Translate(statement), db))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread accept = new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    // Every client thread shares this one SQLite connection, unlike SQL Server,
                    // where each login gets its own session; @@identity, rewritten to
                    // last_insert_rowid(), therefore reflects whichever client inserted last.
                    new Thread(() => new TdsConnection(client, db).Run()) { IsBackground = true }.Start();
                }
            });
            accept.IsBackground = true;
            accept.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// 按引号外的分号把批处理拆成语句
        /// </summary>
        public static List<string> Split(string sql)
        {
            List<string> statements = new List<string>();
            StringBuilder current = new StringBuilder();
            bool quoted = false;
            foreach (char c in sql + ";")
            {
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                if (c == ';' && !quoted)
                {
                    if (current.ToString().Trim() != "")
                    {
                        statements.Add(current.ToString());
                    }
                    current.Clear();
                }
                else
                {
                    current.Append(c);
                }
            }
            return statements;
        }

        /// <summary>
        /// 把 SQLite 不认的 T-SQL 写法转成 SQLite 的写法
        /// </summary>
        public static string Translate(string statement)
        {
            string sql = Regex.Replace(statement, @"@@identity", "last_insert_rowid()", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bint\s+identity\s*\(\s*1\s*,\s*1\s*\)\s+primary\s+key", "integer primary key", RegexOptions.IgnoreCase);
            // Only a leading SELECT TOP n is rewritten here. TOP (n) in parentheses, TOP in a
            // subquery and TOP ... PERCENT are passed on unchanged, though SQL Server accepts
            // them.
            Match top = Regex.Match(sql, @"^(\s*select\s+)top\s+(\d+)\s", RegexOptions.IgnoreCase);
            if (top.Success)
            {
                sql = top.Groups[1].Value + sql.Substring(top.Length) + " limit " + top.Groups[2].Value;
            }
            return sql;
        }
    }
}
