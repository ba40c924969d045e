// Stand-in for Mono's Mono.Data.SqliteClient, handing on to Microsoft.Data.Sqlite. Written from its
// callers in src/ (SQLite, HWChatMain, HWRecent, MsgBoxMgr): the "URI=file:PATH" connection string,
// commands, and a SqliteDataReader. The reader takes in all rows when the command runs, so the
// callers, which never close their readers, leave no statement open on the connection.
using System;
using System.Collections.Generic;
using System.Globalization;
using MS = Microsoft.Data.Sqlite;

namespace Mono.Data.SqliteClient
{
    public class SqliteConnection : IDisposable
    {
        internal readonly MS.SqliteConnection Inner;

        static SqliteConnection()
        {
            SQLitePCL.Batteries_V2.Init();
        }

        /// <summary>"URI=file:PATH[,version=3]"; closing really closes the file.</summary>
        public SqliteConnection(string connectionString)
        {
            string path = connectionString.Split(',')[0].Trim();
            path = path.Substring(path.IndexOf("file:", StringComparison.OrdinalIgnoreCase) + "file:".Length);
            Inner = new MS.SqliteConnection(new MS.SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
        }

        public void Open() { Inner.Open(); }
        public void Close() { Inner.Close(); }
        public void Dispose() { Inner.Dispose(); }
        public SqliteCommand CreateCommand() { return new SqliteCommand(this); }
    }

    public class SqliteCommand : IDisposable
    {
        private readonly SqliteConnection connection;

        public SqliteCommand(SqliteConnection connection) { this.connection = connection; }

        public string CommandText { get; set; }

        /// <summary>The rows of the first result (none for INSERT, CREATE ...); errors are thrown here.</summary>
        public SqliteDataReader ExecuteReader()
        {
            using (MS.SqliteCommand command = connection.Inner.CreateCommand())
            {
                command.CommandText = CommandText;
                using (MS.SqliteDataReader reader = command.ExecuteReader())
                {
                    return new SqliteDataReader(reader);
                }
            }
        }

        public void Dispose() { }
    }

    /// <summary>The rows of a query, read forward with Read. A NULL column reads as null from GetString.</summary>
    public class SqliteDataReader : IDisposable
    {
        private readonly string[] names;
        private readonly List<object[]> rows = new List<object[]>();
        private int current = -1;

        internal SqliteDataReader(MS.SqliteDataReader reader)
        {
            names = new string[reader.FieldCount];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = reader.GetName(i);
            }
            while (reader.Read())
            {
                object[] row = new object[names.Length];
                reader.GetValues(row);
                rows.Add(row);
            }
        }

        public bool Read()
        {
            if (current < rows.Count)
            {
                current++;
            }
            return current < rows.Count;
        }

        public void Close() { }
        public void Dispose() { }

        public int GetOrdinal(string name)
        {
            int i = Array.FindIndex(names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0)
            {
                throw new IndexOutOfRangeException("No column named " + name);
            }
            return i;
        }

        public int GetInt32(int i) { return Convert.ToInt32(rows[current][i], CultureInfo.InvariantCulture); }
        public long GetInt64(int i) { return Convert.ToInt64(rows[current][i], CultureInfo.InvariantCulture); }

        /// <summary>The column as text: numbers in their plain form, null for NULL.</summary>
        public string GetString(int i)
        {
            object value = rows[current][i];
            return value is DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>A datetime column as the callers write it: DateTime's text in the current culture.</summary>
        public DateTime GetDateTime(int i)
        {
            return DateTime.Parse((string)rows[current][i], CultureInfo.CurrentCulture);
        }
    }
}
