// Stand-in for Mono's Mono.Data.SqliteClient, handing on to Microsoft.Data.Sqlite.
// Written from its callers in src/ (SQLite, HWChatMain, HWRecent, MsgBoxMgr): the "URI=file:PATH"
// connection string, commands, and a SqliteDataReader with Read, GetOrdinal, GetInt32, GetInt64,
// GetString and GetDateTime. The reader takes in all rows of the result when the command runs, so
// the callers, which never close their readers, leave no statement open on the connection.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MS = Microsoft.Data.Sqlite;

namespace Mono.Data.SqliteClient
{
    /// <summary>
    /// A connection to one database file. The connection string is Mono's form:
    /// "URI=file:PATH" with optional ",key=value" settings (such as version=3), which have no
    /// counterpart and are ignored.
    /// </summary>
    public class SqliteConnection : IDisposable
    {
        private readonly MS.SqliteConnection connection;

        static SqliteConnection()
        {
            SQLitePCL.Batteries_V2.Init();
        }

        public SqliteConnection(string connectionString)
        {
            connection = new MS.SqliteConnection(Translate(connectionString));
        }

        public void Open()
        {
            connection.Open();
        }

        public void Close()
        {
            connection.Close();
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        public SqliteCommand CreateCommand()
        {
            return new SqliteCommand(this);
        }

        internal MS.SqliteConnection Inner
        {
            get { return connection; }
        }

        /// <summary>
        /// "URI=file:PATH[,version=3]" -> "Data Source=PATH". A comma that does not start a
        /// "key=value" setting belongs to the path.
        /// </summary>
        private static string Translate(string connectionString)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }
            string uri = null;
            List<string> parts = new List<string>(connectionString.Split(','));
            for (int i = 0; i < parts.Count; i++)
            {
                string part = parts[i];
                int eq = part.IndexOf('=');
                if (eq < 0)
                {
                    continue;
                }
                string key = part.Substring(0, eq).Trim();
                if (!key.Equals("URI", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                StringBuilder value = new StringBuilder(part.Substring(eq + 1));
                while (i + 1 < parts.Count && parts[i + 1].IndexOf('=') < 0)
                {
                    i++;
                    value.Append(',').Append(parts[i]);
                }
                uri = value.ToString().Trim();
            }
            if (uri == null)
            {
                throw new ArgumentException("No URI=file:... in the connection string: " + connectionString);
            }
            string path = uri;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring("file://".Length);
            }
            else if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring("file:".Length);
            }

            MS.SqliteConnectionStringBuilder builder = new MS.SqliteConnectionStringBuilder();
            builder.DataSource = path;
            builder.Mode = MS.SqliteOpenMode.ReadWriteCreate;
            // Closing really closes the file, as Mono's connection did.
            builder.Pooling = false;
            return builder.ToString();
        }
    }

    /// <summary>
    /// One SQL text run on a connection.
    /// </summary>
    public class SqliteCommand : IDisposable
    {
        private readonly SqliteConnection connection;

        public SqliteCommand(SqliteConnection connection)
        {
            this.connection = connection;
        }

        public string CommandText { get; set; }

        /// <summary>
        /// Runs the text and gives the rows of its first result (none for INSERT, UPDATE, CREATE
        /// and the like). Errors, such as CREATE TABLE on an existing table, are thrown here.
        /// </summary>
        public SqliteDataReader ExecuteReader()
        {
            using (MS.SqliteCommand command = CreateInner())
            using (MS.SqliteDataReader reader = command.ExecuteReader())
            {
                return new SqliteDataReader(reader);
            }
        }

        public void Dispose()
        {
        }

        private MS.SqliteCommand CreateInner()
        {
            MS.SqliteCommand command = connection.Inner.CreateCommand();
            command.CommandText = CommandText;
            return command;
        }
    }

    /// <summary>
    /// The rows of a query, read forward with Read. A NULL column reads as null from GetString.
    /// </summary>
    public class SqliteDataReader : IDisposable
    {
        private readonly string[] names;
        private readonly List<object[]> rows = new List<object[]>();
        private int current = -1;
        private bool closed;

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

        /// <summary>
        /// Moves to the next row; false when there is none left.
        /// </summary>
        public bool Read()
        {
            if (closed)
            {
                throw new InvalidOperationException("The reader is closed.");
            }
            if (current < rows.Count)
            {
                current++;
            }
            return current < rows.Count;
        }

        public void Close()
        {
            closed = true;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The index of the column with this name (the exact name first, then ignoring case).
        /// </summary>
        public int GetOrdinal(string name)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == name)
                {
                    return i;
                }
            }
            for (int i = 0; i < names.Length; i++)
            {
                if (string.Equals(names[i], name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            throw new IndexOutOfRangeException("No column named " + name);
        }

        public int GetInt32(int i)
        {
            return Convert.ToInt32(NotNull(i), CultureInfo.InvariantCulture);
        }

        public long GetInt64(int i)
        {
            return Convert.ToInt64(NotNull(i), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The column as text: numbers in their plain form, null for NULL.
        /// </summary>
        public string GetString(int i)
        {
            object value = Value(i);
            if (value == null)
            {
                return null;
            }
            byte[] blob = value as byte[];
            if (blob != null)
            {
                return Encoding.UTF8.GetString(blob);
            }
            if (value is double)
            {
                return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A datetime column as written by the callers: the text of DateTime.ToString, such as
        /// "yyyy/MM/dd HH:mm:ss" (HWChatTool.GetDateTime), read back as the same local time.
        /// </summary>
        public DateTime GetDateTime(int i)
        {
            object value = NotNull(i);
            string text = value as string;
            if (text == null)
            {
                throw new InvalidCastException("Column " + names[i] + " holds " + value.GetType().Name + ", not a date text.");
            }
            text = text.Trim();
            string[] formats = {
                "yyyy/MM/dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss", "yyyy/MM/dd HH:mm:ss.FFFFFFF",
                "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy/MM/dd", "yyyy-MM-dd"
            };
            DateTime result;
            if (DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            // The writer used the current culture's date separator.
            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        private object Value(int i)
        {
            if (closed)
            {
                throw new InvalidOperationException("The reader is closed.");
            }
            if (current < 0 || current >= rows.Count)
            {
                throw new InvalidOperationException("No current row: call Read first.");
            }
            object value = rows[current][i];
            return value is DBNull ? null : value;
        }

        private object NotNull(int i)
        {
            object value = Value(i);
            if (value == null)
            {
                throw new InvalidCastException("Column " + names[i] + " is NULL.");
            }
            return value;
        }
    }
}
