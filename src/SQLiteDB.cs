/*
 * Wraps SQLite access in a class that holds one connection string and opens a new connection
 * inside each method, disposing it before return; the two ExecuteReader overloads instead leave it
 * to the returned reader. GetRecordCount, GetMaxID and Exists are built on ExecuteReader and
 * ExecuteScalar. The parameterized overloads share PrepareCommand, which opens the connection,
 * attaches an optional transaction and adds the parameters. Once SetPassword has run, the
 * _usePassword flag makes every method that creates a connection apply PASSWORD to it before
 * opening. Call SetPassword first if later calls should use the key. Exceptions from the driver
 * are rethrown to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Data;
using System.Data.SQLite;

namespace Melrovik.Client.AutoUpdater
{
    public class SQLiteDB
    {
        /// <summary>
        /// Key passed to SQLiteConnection.SetPassword on each new connection once _usePassword is
        /// true.
        /// </summary>
        private const string PASSWORD = "DB_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// Read each time a connection is built. Because it is public, changing it sends all later
        /// calls to another database.
        /// </summary>
        public string _connStr;
        /// <summary>
        /// Starts false and is set only by SetPassword, never reset, so it decides for the life of
        /// the instance whether connections get the key.
        /// </summary>
        private bool _usePassword = false;

        public SQLiteDB(string connStr)
        {
            _connStr = connStr;
        }

        /// <summary>
        /// Same as calling the constructor. Each call gives a separate instance with its own
        /// _usePassword flag.
        /// </summary>
        public static SQLiteDB GetDatabase(string connStr)
        {
            return new SQLiteDB(connStr);
        }

        /// <summary>
        /// The connection here is created and disposed without being opened. What carries over to
        /// later calls is _usePassword, which makes every later method set the same key on its own
        /// connection.
        /// </summary>
        public void SetPassword()
        {
            using (SQLiteConnection connection = new SQLiteConnection(_connStr))
            {
                connection.SetPassword(PASSWORD);
            }
            _usePassword = true;
        }

        /// <summary>
        /// 取记录总数
        /// </summary>
        public int GetRecordCount(string TableName)
        {
            // An aggregate without GROUP BY yields exactly one row, so the else branch is a
            // fallback. TableName is inserted into the text as is and must name a real table. The
            // count is parsed from text with int.Parse.
            string strsql = "select count(1) from " + TableName;
            // Disposing the reader also closes its connection, because ExecuteReader opens it with
            // CommandBehavior.CloseConnection.
            using (SQLiteDataReader rdr = ExecuteReader(strsql))
            {
                if (rdr.Read())
                    return int.Parse(rdr[0].ToString());
                else
                    return 0;
            }
        }

        /// <summary>
        /// 取字段最大值
        /// </summary>
        public int GetMaxID(string FieldName, string TableName)
        {
            // max over an empty table is NULL, which ExecuteScalar maps to default(int). So an
            // empty table and a largest value of 0 both return 0. A real maximum is converted by
            // Convert.ChangeType, e.g. 7.6 becomes 8.
            string strsql = "select max(" + FieldName + ") from " + TableName;
            return ExecuteScalar<int>(strsql);
        }

        #region 存在
        /// <summary>
        /// 是否存在
        /// </summary>
        public bool Exists(string sql)
        {
            // The query's first column must hold a number, such as a count. No row or NULL gives
            // 0, and only a value above 0 returns true.
            return (ExecuteScalar<int>(sql) > 0);

        }

        /// <summary>
        /// 是否存在
        /// </summary>
        public bool Exists(string sql, params SQLiteParameter[] parms)
        {
            // Same test with bound parameters. PrepareCommand turns their null values into DBNull
            // before binding.
            return (ExecuteScalar<int>(sql, parms) > 0);
        }
        #endregion
        #region 增删改
        /// <summary>
        /// 执行增删改
        /// </summary>
        public int ExecuteNonQuery(string sql)
        {
            // Defaults the command timeout to 30 seconds.
            return this.ExecuteNonQuery(sql, 30);
        }

        /// <summary>
        /// Returns the number of rows changed, as reported by the driver. The command and
        /// connection are disposed by the using blocks on return.
        /// </summary>
        public int ExecuteNonQuery(string sql, int timeout)
        {
            using (SQLiteConnection conn = new SQLiteConnection(_connStr))
            {
                if (_usePassword)
                {
                    // The key is set before conn.Open so that the connection opens with it.
                    conn.SetPassword(PASSWORD);
                }

                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {

                        try
                        {
                            conn.Open();
                            // CommandTimeout is in seconds.
                            cmd.CommandTimeout = timeout;
                            return cmd.ExecuteNonQuery();
                        }
                        catch (System.Exception ex)
                        {
                            throw ex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 执行事物操作
        /// </summary>
        public void ExecuteTrans(List<string> sqllist)
        {
            // Runs the list in order on one connection inside one transaction and commits only
            // after every statement succeeds. Any exception rolls back all earlier statements of
            // the list and is rethrown. An empty list commits an empty transaction.
            using (SQLiteConnection conn = new SQLiteConnection(_connStr))
            {
                if (_usePassword)
                {
                    conn.SetPassword(PASSWORD);
                }

                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                // The transaction is begun after Open and assigned to the command, so every
                // statement run through cmd joins it.
                SQLiteTransaction trans = conn.BeginTransaction();
                cmd.Transaction = trans;
                try
                {
                    for (int i = 0; i < sqllist.Count; i++)
                    {
                        // Skips entries that trim to one character or fewer, such as empty
                        // strings, whitespace or a lone ';'.
                        if (sqllist[i].Trim().Length > 1)
                        {
                            cmd.CommandText = sqllist[i];
                            cmd.ExecuteNonQuery();
                        }
                    }

                    trans.Commit();
                }
                catch (System.Exception e)
                {
                    trans.Rollback();
                    throw e;
                }
            }
        }

        /// <summary>
        /// 图片入库
        /// </summary>
        public int ExecuteInsertImg(string sql, byte[] fs)
        {
            // The SQL must refer to the binary value as @fs. The bytes are bound as a
            // DbType.Binary parameter instead of being written into the text. Returns the rows
            // affected.
            using (SQLiteConnection conn = new SQLiteConnection(_connStr))
            {
                if (_usePassword)
                {
                    conn.SetPassword(PASSWORD);
                }

                SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                SQLiteParameter parm = new SQLiteParameter("@fs", DbType.Binary);
                parm.Value = fs;
                cmd.Parameters.Add(parm);
                try
                {
                    conn.Open();
                    return cmd.ExecuteNonQuery();
                }
                catch (System.Exception e)
                {
                    throw e;
                }
                finally
                {
                    // The command is not in a using block, so it is disposed here. The connection
                    // is disposed by the outer using.
                    cmd.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads the first column of the first row. No row (null) or SQL NULL (DBNull) gives
        /// default(T), e.g. 0 for int or null for string. Otherwise Convert.ChangeType converts the
        /// value, so a stored 42 read with T as int gives 42, and an unconvertible value throws.
        /// </summary>
        public T ExecuteScalar<T>(string sql)
        {
            using (SQLiteConnection conn = new SQLiteConnection(_connStr))
            {
                if (_usePassword)
                {
                    conn.SetPassword(PASSWORD);
                }

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    try
                    {
                        conn.Open();
                        object obj = cmd.ExecuteScalar();
                        if ((Object.Equals(obj, null)) || (Object.Equals(obj, System.DBNull.Value)))
                        {
                            return default(T);
                        }
                        else
                        {
                            return (T)Convert.ChangeType(obj, typeof(T));
                        }
                    }
                    catch (System.Exception e)
                    {
                        throw e;
                    }
                }
            }
        }

        /// <summary>
        /// 执行查询，返回SQLiteDataReader
        /// </summary>
        public SQLiteDataReader ExecuteReader(string sql)
        {
            // The connection is not disposed here, because the returned reader still needs it.
            // CommandBehavior.CloseConnection closes it when the caller disposes the reader, so
            // callers must dispose it. On failure the connection is closed before rethrowing.
            SQLiteConnection conn = new SQLiteConnection(_connStr);
            if (_usePassword)
            {
                conn.SetPassword(PASSWORD);
            }

            SQLiteCommand cmd = new SQLiteCommand(sql, conn);
            try
            {
                conn.Open();
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (System.Exception e)
            {
                conn.Close();
                throw e;
            }
            finally
            {
                cmd.Dispose();
            }
        }
        /// <summary>
        /// 执行查询，返回DataTable
        /// </summary>
        public DataTable ExecuteTable(string sql)
        {
            // Defaults the command timeout to 30 seconds.
            return ExecuteTable(sql, 30);
        }

        /// <summary>
        /// The table is filled while the connection is open and returned after the using closes it,
        /// so its rows stay usable without a connection.
        /// </summary>
        public DataTable ExecuteTable(string sql, int timeout)
        {
            using (SQLiteConnection conn = new SQLiteConnection(_connStr))
            {
                if (_usePassword)
                {
                    conn.SetPassword(PASSWORD);
                }

                DataTable dt = new DataTable();
                try
                {
                    conn.Open();
                    SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, conn);
                    // Timeout in seconds for the adapter's select command.
                    adapter.SelectCommand.CommandTimeout = timeout;
                    adapter.Fill(dt);
                }
                catch (System.Exception e)
                {
                    throw e;
                }

                return dt;
            }
        }
        /// <summary>
        /// 执行查询，返回DataSet
        /// </summary>
        public DataSet ExecuteDataSet(string sql)
        {
            // Defaults the command timeout to 30 seconds.
            return ExecuteDataSet(sql, 30);
        }

        public DataSet ExecuteDataSet(string sql, int timeout)
        {
            using (SQLiteConnection conn = new SQLiteConnection(_connStr))
            {
                if (_usePassword)
                {
                    conn.SetPassword(PASSWORD);
                }

                DataSet ds = new DataSet();
                try
                {
                    conn.Open();
                    SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, conn);
                    adapter.SelectCommand.CommandTimeout = timeout;
                    // The first result set becomes a table named "ds". Further result sets from a
                    // multi-statement query get the names ds1, ds2 and so on.
                    adapter.Fill(ds, "ds");
                }
                catch (System.Exception e)
                {
                    throw e;
                }

                return ds;
            }
        }

        #endregion

        #region 增删改
        /// <summary>
        /// 执行增删改
        /// </summary>
        public int ExecuteNonQuery(string sql, params SQLiteParameter[] parms)
        {
            // No explicit Open is needed here, because PrepareCommand opens the connection.
            using (SQLiteConnection conn = new SQLiteConnection(_connStr))
            {
                if (_usePassword)
                {
                    conn.SetPassword(PASSWORD);
                }

                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    try
                    {
                        PrepareCommand(cmd, conn, null, sql, parms);
                        int result = cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                        return result;
                    }
                    catch (System.Exception e)
                    {
                        throw e;
                    }
                }
            }
        }
        /// <summary>
        /// 执行事物操作
        /// </summary>
        public void ExecuteTrans(Hashtable sqlList)
        {
            // Each key is the SQL text and each value its SQLiteParameter[] or null. Hashtable
            // keeps no order, so statements may run in any order, and one SQL text cannot appear
            // twice. A value of another type throws InvalidCastException, and the whole
            // transaction is rolled back.
            using (SQLiteConnection conn = new SQLiteConnection(_connStr))
            {
                if (_usePassword)
                {
                    conn.SetPassword(PASSWORD);
                }

                conn.Open();
                // The using disposes the transaction after Commit or Rollback.
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    // One command object is reused for every entry, and PrepareCommand rebinds its
                    // text and transaction each time.
                    SQLiteCommand cmd = new SQLiteCommand();
                    try
                    {
                        foreach (DictionaryEntry item in sqlList)
                        {
                            string sql = item.Key.ToString();
                            SQLiteParameter[] cmdParms = (SQLiteParameter[])item.Value;
                            PrepareCommand(cmd, conn, trans, sql, cmdParms);
                            cmd.ExecuteNonQuery();
                            // Needed because cmd is reused: without clearing, the next statement
                            // would also carry this entry's parameters.
                            cmd.Parameters.Clear();
                        }

                        trans.Commit();
                    }
                    catch (System.Exception e)
                    {
                        trans.Rollback();
                        throw e;
                    }
                }
            }
        }
        #endregion

        #region 查询
        /// <summary>
        /// Works like ExecuteScalar&lt;T&gt;(string) with bound parameters: null or DBNull gives
        /// default(T), and any other value goes through Convert.ChangeType.
        /// </summary>
        public T ExecuteScalar<T>(string sql, params SQLiteParameter[] parms)
        {
            using (SQLiteConnection conn = new SQLiteConnection(_connStr))
            {
                if (_usePassword)
                {
                    conn.SetPassword(PASSWORD);
                }

                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    try
                    {
                        PrepareCommand(cmd, conn, null, sql, parms);
                        object obj = cmd.ExecuteScalar();
                        cmd.Parameters.Clear();
                        if ((Object.Equals(obj, null)) || (Object.Equals(obj, System.DBNull.Value)))
                        {
                            return default(T);
                        }
                        else
                        {
                            return (T)Convert.ChangeType(obj, typeof(T));
                        }
                    }
                    catch (System.Exception e)
                    {
                        throw e;
                    }
                }
            }
        }

        /// <summary>
        /// 执行查询，返回SQLiteDataReader
        /// </summary>
        public SQLiteDataReader ExecuteReader(string sql, params SQLiteParameter[] parms)
        {
            // PrepareCommand opens the connection. Through CloseConnection the returned reader
            // then owns it and closes it when disposed. On failure the connection is closed here
            // before rethrowing.
            SQLiteConnection conn = new SQLiteConnection(_connStr);
            if (_usePassword)
            {
                conn.SetPassword(PASSWORD);
            }
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                PrepareCommand(cmd, conn, null, sql, parms);
                SQLiteDataReader myReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                cmd.Parameters.Clear();
                return myReader;
            }
            catch (System.Exception e)
            {
                conn.Close();
                throw e;
            }

        }

        /// <summary>
        /// 执行查询，返回DataTable
        /// </summary>
        public DataTable ExecuteDataTable(string sql, params SQLiteParameter[] parms)
        {
            // PrepareCommand has already opened the connection, so Fill leaves it open after
            // reading. The using on conn closes it afterwards.
            using (SQLiteConnection conn = new SQLiteConnection(_connStr))
            {
                if (_usePassword)
                {
                    conn.SetPassword(PASSWORD);
                }

                SQLiteCommand cmd = new SQLiteCommand();
                PrepareCommand(cmd, conn, null, sql, parms);
                using (var adapter = new SQLiteDataAdapter(cmd))
                {
                    DataTable dt = new DataTable();
                    try
                    {
                        adapter.Fill(dt);
                        cmd.Parameters.Clear();
                    }
                    catch (System.Exception e)
                    {
                        throw e;
                    }

                    return dt;
                }
            }
        }
        /// <summary>
        /// 执行查询，返回DataSet
        /// </summary>
        public DataSet ExecuteDataSet(string sql, params SQLiteParameter[] parms)
        {
            using (SQLiteConnection conn = new SQLiteConnection(_connStr))
            {
                if (_usePassword)
                {
                    conn.SetPassword(PASSWORD);
                }

                SQLiteCommand cmd = new SQLiteCommand();
                PrepareCommand(cmd, conn, null, sql, parms);
                using (var adapter = new SQLiteDataAdapter(cmd))
                {
                    DataSet ds = new DataSet();
                    try
                    {
                        // As in the other DataSet overload, the first result set goes into a table
                        // named "ds".
                        adapter.Fill(ds, "ds");
                        cmd.Parameters.Clear();
                    }
                    catch (System.Exception e)
                    {
                        throw e;
                    }

                    return ds;
                }
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Opens the connection only if it is not already open, so ExecuteTrans can call it many
        /// times on one connection. It attaches the transaction only when one is given, and handles
        /// a null parms array as no parameters. The caller's parameter objects are added directly
        /// and changed in place.
        /// </summary>
        public void PrepareCommand(SQLiteCommand cmd, SQLiteConnection conn, SQLiteTransaction trans, string cmdText, SQLiteParameter[] parms)
        {
            if (conn.State != System.Data.ConnectionState.Open)
                conn.Open();
            cmd.Connection = conn;
            cmd.CommandText = cmdText;
            if (trans != null)
                cmd.Transaction = trans;
            cmd.CommandType = CommandType.Text;

            if (parms != null)
            {
                foreach (SQLiteParameter parm in parms)
                {
                    if ((parm.Direction == ParameterDirection.InputOutput || parm.Direction == ParameterDirection.Input) &&
                        (parm.Value == null))
                    {
                        // A null Value on an Input or InputOutput parameter is replaced by
                        // DBNull.Value, so the statement binds SQL NULL.
                        parm.Value = DBNull.Value;
                    }
                    cmd.Parameters.Add(parm);
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds a parameter and sets its Value in one expression, ready for the params overloads.
        /// This overload also passes a size to the SQLiteParameter constructor.
        /// </summary>
        public SQLiteParameter MakeSQLiteParameter(string name, DbType type, int size, object value)
        {
            return new SQLiteParameter(name, type, size) { Value = value };
        }

        /// <summary>
        /// Same as above but without a size.
        /// </summary>
        public SQLiteParameter MakeSQLiteParameter(string name, DbType type, object value)
        {
            return new SQLiteParameter(name, type) { Value = value };
        }

    }
}
