/*
 * Wraps ADO.NET access to one SQL Server database in static helpers that all share a single
 * SqlConnection, opened on first use. Each helper builds a SqlCommand on the Connection property,
 * attaches any caller-built parameters, runs it and disposes the command. Results come back as an
 * affected-row count, an int scalar, a fully buffered DataTable, or a live SqlDataReader that the
 * caller must close before the shared connection runs another command.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlClient;
using System.Data;


namespace ServerTestDAL
{
    public static class DBHelper
    {

        /// <summary>
        /// Read once, when the class is first used, from the SERVERTEST_CONNSTR environment
        /// variable; the built-in fallback is used only when that variable is unset, and changing
        /// the variable later has no effect on a running process.
        /// </summary>
        private static string connStr=Environment.GetEnvironmentVariable("SERVERTEST_CONNSTR") ?? "server=203.0.113.37,2424;database=ServerTest;uid=sa;pwd=YOUR_PASSWORD;";
        /// <summary>
        /// Single connection shared by every caller; no code here ever closes it for good, so it
        /// stays open between calls.
        /// </summary>
        private static SqlConnection connection = null;
        public static SqlConnection Connection
        {
            get
            {
                // First access creates and opens the connection. If Open throws, the field is
                // already assigned, so the next access takes the else branch and retries Open on
                // the same object.
                if (connection == null)
                {
                    //实例化connection
                    connection = new SqlConnection(connStr);
                    //启动连接
                    connection.Open();
                }
                else
                {
                    // Closed and Broken connections are reopened, and a Connecting one is closed
                    // and reopened; Broken is closed first because Open is only allowed on a
                    // closed connection. Any other state, such as Open, returns the existing
                    // object unchanged.
                    if (connection.State == ConnectionState.Closed)
                    {
                        //启动连接
                        connection.Open();
                    }
                    else if (connection.State == ConnectionState.Broken)
                    {
                        //断开连接
                        connection.Close();
                        //启动连接
                        connection.Open();
                    }
                    else if (connection.State == ConnectionState.Connecting)
                    {
                        //断开连接
                        connection.Close();
                        //启动连接
                        connection.Open();
                    }
                }
                return connection;
            }
        }

        #region 执行增、删除、改DML语句
        /// <summary>
        /// 执行增、删除、改DML语句
        /// </summary>
        /// <param name="sql">语句</param>
        /// <returns>影响的行数</returns>
        public static int ExecuteCommand(string sql)
        {
            // Runs the text as is and returns the count from ExecuteNonQuery, for example 1 after
            // deleting one row; statements that are not insert, update or delete report -1.
            int result = 0;
            //调用异常处理代码
            try
            {
                //声明SqlCommand
                SqlCommand command = null;
                using (command = new SqlCommand(sql, Connection))
                {
                    result = command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Errors from opening the connection or running the statement reach the caller, so
                // any returned value always comes from ExecuteNonQuery.
                throw ex;
            }
            return result;
        }
        #endregion

        #region 执行带参数的增、删除、改DML语句
        /// <summary>
        /// 执行带参数的增、删除、改DML语句
        /// </summary>
        /// <param name="sql">语句</param>
        /// <param name="paras">参数集合</param>
        /// <returns>影响的行数</returns>
        public static int ExecuteCommand(string sql, params SqlParameter[] paras)
        {
            int result = 0;
            try
            {
                SqlCommand command = null;
                using (command = new SqlCommand(sql, Connection))
                {
                    // A SqlParameter can belong to only one command's collection, so callers must
                    // build fresh parameter objects for every call; a null array makes AddRange
                    // throw.
                    command.Parameters.AddRange(paras);
                    result = command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }
        #endregion

        #region 执行查询结果是一个值的语句
        /// <summary>
        /// 执行查询结果是一个值的语句
        /// </summary>
        /// <param name="sql">语句</param>
        /// <returns>结果</returns>
        public static int GetScalar(string sql)
        {
            int result = 0;
            try
            {
                SqlCommand command = null;
                using (command = new SqlCommand(sql, Connection))
                {
                    // ExecuteScalar yields the first column of the first row. No row gives null,
                    // which Convert.ToInt32 turns into 0, while DBNull throws. An @@identity value
                    // of 15 arrives as a decimal and converts to 15.
                    result = Convert.ToInt32(command.ExecuteScalar());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }
        #endregion

        #region 执行带参数的查询结果是一个值的语句
        /// <summary>
        /// 执行带参数的查询结果是一个值的语句
        /// </summary>
        /// <param name="sql">语句</param>
        /// <param name="paras">参数集合</param>
        /// <returns>结果</returns>
        public static int GetScalar(string sql, params SqlParameter[] paras)
        {
            int result = 0;
            try
            {
                SqlCommand command = null;
                using (command = new SqlCommand(sql, Connection))
                {
                    command.Parameters.AddRange(paras);
                    // Same conversion as the parameterless overload, so an empty result also gives
                    // 0 here.
                    result = Convert.ToInt32(command.ExecuteScalar());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }
        #endregion

        #region 执行查询结果是DataTable的语句
        /// <summary>
        /// 执行查询结果是DataTable的语句
        /// </summary>
        /// <param name="sql">语句</param>
        /// <returns>结果</returns>
        public static DataTable GetDataSet(string sql)
        {
            DataSet ds = new DataSet();
            try
            {
                SqlCommand command = null;
                using (command = new SqlCommand(sql, Connection))
                {
                    // The adapter opens the connection only if it is closed; Connection has
                    // already opened it, so it stays open after Fill. A query with no rows still
                    // yields a table with its columns, never null.
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    adapter.Fill(ds);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // Only the first result set is returned; a statement that produces none leaves the set
            // empty, and this index throws.
            return ds.Tables[0];
        }
        #endregion

        #region 执行带参数的查询结果是DataTable的语句
        /// <summary>
        /// 执行带参数的查询结果是DataTable的语句
        /// </summary>
        /// <param name="sql">语句</param>
        /// <param name="paras">参数集合</param>
        /// <returns>结果</returns>
        public static DataTable GetDataSet(string sql, params SqlParameter[] paras)
        {
            DataSet ds = new DataSet();
            try
            {
                SqlCommand command = null;
                using (command = new SqlCommand(sql, Connection))
                {
                    command.Parameters.AddRange(paras);
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    adapter.Fill(ds);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return ds.Tables[0];
        }
        #endregion

        #region 执行查询结果是SqlDataReader语句
        /// <summary>
        /// 执行查询结果是SqlDataReader语句
        /// </summary>
        /// <param name="sql">语句</param>
        /// <returns>结果</returns>
        public static SqlDataReader GetReader(string sql)
        {
            SqlDataReader reader = null;
            try
            {
                SqlCommand command = null;
                using (command = new SqlCommand(sql, Connection))
                {
                    // The reader stays open on the shared connection after the command is
                    // disposed. The caller owns it and must close it before the next helper call,
                    // or that command fails while the reader is active unless the connection
                    // allows multiple active result sets.
                    reader = command.ExecuteReader();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return reader;
        }
        #endregion

        #region 执行带参数的查询结果是SqlDataReader语句
        /// <summary>
        /// 执行带参数的查询结果是SqlDataReader语句
        /// </summary>
        /// <param name="sql">语句</param>
        /// <param name="paras">参数集合</param>
        /// <returns>结果</returns>
        public static SqlDataReader GetReader(string sql, params SqlParameter[] paras)
        {
            SqlDataReader reader = null;
            try
            {
                SqlCommand command = null;
                using (command = new SqlCommand(sql, Connection))
                {
                    command.Parameters.AddRange(paras);
                    // Same ownership rule as the parameterless overload.
                    reader = command.ExecuteReader();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return reader;
        }
        #endregion
    }



}
