/*
 * Wraps one SQLite connection that is opened in the constructor and kept until CloseSqlConnection.
 * Every statement, table creation included, goes through ExecuteQuery, which runs it on that
 * connection and hands the reader to the caller. After closing, any query throws
 * InvalidOperationException.
 */
using System;
using Mono.Data.SqliteClient;

/// <summary>
/// 本地聊天数据库 (gd.db) 的操作，HWChatMain.db 持有唯一实例
/// </summary>
public class SQLite
{
    private SqliteConnection dbConnection;

    /// <summary>
    /// 打开数据库，connectionString 形如 "URI=file:路径"
    /// </summary>
    public SQLite(string connectionString)
    {
        dbConnection = new SqliteConnection(connectionString);
        dbConnection.Open();
    }

    /// <summary>
    /// 关闭数据库连接
    /// </summary>
    public void CloseSqlConnection()
    {
        // The field is set to null after disposing, so a second call does nothing.
        if (dbConnection != null)
        {
            dbConnection.Close();
            dbConnection.Dispose();
            dbConnection = null;
        }
    }

    /// <summary>
    /// 执行一条SQL语句，返回其结果 (INSERT/UPDATE/DELETE 没有行)
    /// </summary>
    public SqliteDataReader ExecuteQuery(string sqlQuery)
    {
        if (dbConnection == null)
        {
            throw new InvalidOperationException("The database connection is closed.");
        }
        SqliteCommand dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = sqlQuery;
        SqliteDataReader reader = dbCommand.ExecuteReader();
        dbCommand.Dispose();
        return reader;
    }

    /// <summary>
    /// 创建表；表已存在时抛出异常 (HWChatMain 以此判断)
    /// </summary>
    public SqliteDataReader CreateTable(string name, string[] col, string[] colType)
    {
        if (col.Length != colType.Length)
        {
            throw new ArgumentException("columns.Length != colType.Length");
        }
        // col[0] is read unconditionally, so empty arrays throw. For name t, col {id, msg} and
        // types {INTEGER, TEXT}, the statement is CREATE TABLE t (id INTEGER, msg TEXT).
        string query = "CREATE TABLE " + name + " (" + col[0] + " " + colType[0];
        for (int i = 1; i < col.Length; ++i)
        {
            query += ", " + col[i] + " " + colType[i];
        }
        query += ")";
        return ExecuteQuery(query);
    }

    /// <summary>
    /// 执行查询语句
    /// </summary>
    public SqliteDataReader SelectWithStr(string query)
    {
        return ExecuteQuery(query);
    }
}
