// Stand-in for Microsoft SQL Server Compact (System.Data.SqlServerCe).
//
// It keeps the data in a SQLite file through Mono.Data.Sqlite and offers only the members this
// SDK calls. Helpers stay internal, so no extra public name can collide with project types. SQL
// text is translated to SQLite where the dialects differ (CREATE TABLE column types,
// CONVERT(int, x)).
//
// The password is NOT encryption: the file stays a plain, readable SQLite database. The password
// given to SqlCeEngine.CreateDatabase or Compact is recorded inside the file (its SHA-256 hash in
// the private table __StandInPassword) and checked on Open, which refuses a wrong or missing
// password with NativeError 25028.
//
// Storage: DATETIME as text "yyyy-MM-dd HH:mm:ss.fff" (sortable; bound DateTime parameters use
// the same text), MONEY as invariant decimal text (declared "money text", so it reads back
// unchanged), BIT as 0/1, text columns COLLATE NOCASE (compared without case, like the original).
// Each connection uses the default rollback journal and no pooling, so once it is disposed the
// database is one self-contained file.
namespace System.Data.SqlServerCe
{
    using System.Collections.Generic;
    using System.Data.SqlTypes;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using Mono.Data.Sqlite;

    using Args = System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, object>>;

    /// <summary>Options of <see cref="SqlCeCommand.ExecuteResultSet"/>; this stand-in's resultsets are always both.</summary>
    [Flags]
    public enum ResultSetOptions
    {
        /// <summary>No option.</summary>
        None = 0,
        /// <summary>Rows can be inserted, updated and deleted.</summary>
        Updatable = 1,
        /// <summary>The cursor can move in both directions.</summary>
        Scrollable = 2,
    }

    /// <summary>How <see cref="SqlCeResultSet.Seek"/> matches the index key.</summary>
    public enum DbSeekOptions
    {
        /// <summary>The first row whose key equals the given values.</summary>
        FirstEqual = 1,
    }

    /// <summary>An error reported by the database engine.</summary>
    public class SqlCeException : Exception
    {
        /// <summary>Creates the exception with a message and an engine error number.</summary>
        public SqlCeException(string message, int nativeError) : base(message)
        {
            NativeError = nativeError;
        }

        /// <summary>The engine error number (25028: wrong database password).</summary>
        public int NativeError { get; private set; }
    }

    /// <summary>A transaction; never created by this stand-in (every write is final at once).</summary>
    public sealed class SqlCeTransaction
    {
        private SqlCeTransaction() { }
    }

    /// <summary>A connection to one database file.</summary>
    public sealed class SqlCeConnection : IDisposable
    {
        private string connectionString = string.Empty;
        private SqliteConnection sqlite;
        internal readonly List<SqlCeResultSet> ResultSets = new List<SqlCeResultSet>();

        /// <summary>The connection string exactly as it was set.</summary>
        public string ConnectionString
        {
            get { return connectionString; }
            set
            {
                if (sqlite != null)
                {
                    throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
                }
                connectionString = value ?? string.Empty;
            }
        }

        /// <summary>The database file path as written in the connection string.</summary>
        public string Database => CeSql.Parse(connectionString).Key;

        /// <summary>The database file path as written in the connection string.</summary>
        public string DataSource => Database;

        /// <summary>Open or Closed.</summary>
        public ConnectionState State => sqlite == null ? ConnectionState.Closed : ConnectionState.Open;

        /// <summary>Opens the existing file (never creates it) and checks its password.</summary>
        public void Open()
        {
            if (sqlite != null)
            {
                throw new InvalidOperationException("The connection is already open.");
            }
            sqlite = CeSql.OpenFile(connectionString);
        }

        /// <summary>Closes every resultset opened on the connection, then the file.</summary>
        public void Dispose()
        {
            foreach (SqlCeResultSet resultSet in ResultSets.ToArray())
            {
                resultSet.Close();
            }
            sqlite?.Dispose();
            sqlite = null;
        }

        /// <summary>Runs a query and reads all of its rows, with the raw values of Mono.Data.Sqlite.</summary>
        internal QueryResult Query(string sql, Args args) => CeSql.Guard(() =>
        {
            using (SqliteCommand command = Make(sql, args))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                QueryResult result = new QueryResult(reader.FieldCount);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    result.Names[i] = reader.GetName(i);
                    result.Kinds[i] = CeSql.KindOf(reader.GetDataTypeName(i));
                }
                while (reader.Read())
                {
                    result.Rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? DBNull.Value : reader.GetValue(i)).ToArray());
                }
                return result;
            }
        });

        /// <summary>Runs a statement and returns the number of rows it changed.</summary>
        internal int Execute(string sql, Args args) => CeSql.Guard(() =>
        {
            using (SqliteCommand command = Make(sql, args))
            {
                return command.ExecuteNonQuery();
            }
        });

        private SqliteCommand Make(string sql, Args args)
        {
            SqliteCommand command = new SqliteCommand(sql, sqlite ?? throw new InvalidOperationException("The connection is not open."));
            foreach (KeyValuePair<string, object> arg in args ?? Enumerable.Empty<KeyValuePair<string, object>>())
            {
                command.Parameters.Add(new SqliteParameter(arg.Key.StartsWith("@") ? arg.Key : "@" + arg.Key, CeSql.ToStorage(arg.Value)));
            }
            return command;
        }
    }

    /// <summary>Creates and compacts database files.</summary>
    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string connectionString;

        /// <summary>Creates an engine for the database named by the connection string.</summary>
        public SqlCeEngine(string connectionString)
        {
            this.connectionString = connectionString ?? string.Empty;
        }

        /// <summary>Creates a new empty file, protected by the connection string's password if it has one.</summary>
        public void CreateDatabase()
        {
            KeyValuePair<string, string> cs = CeSql.Parse(connectionString);
            CeSql.RequireNew(cs.Key);
            CeSql.Guard(() => CeSql.SetPassword(cs.Key, false, cs.Value));
        }

        /// <summary>
        /// Writes a complete compacted copy of the source file to the destination, which must not
        /// exist, protected by the destination's password (none without a Password key).
        /// </summary>
        public void Compact(string destinationConnectionString)
        {
            KeyValuePair<string, string> dest = CeSql.Parse(destinationConnectionString);
            CeSql.RequireNew(dest.Key);
            try
            {
                using (SqliteConnection source = CeSql.OpenFile(connectionString))
                {
                    CeSql.Guard(() => CeSql.Exec(source, "VACUUM INTO '" + dest.Key.Replace("'", "''") + "'"));
                }
                CeSql.Guard(() => CeSql.SetPassword(dest.Key, true, dest.Value));
            }
            catch
            {
                File.Delete(dest.Key);
                throw;
            }
        }

        /// <summary>Nothing to release.</summary>
        public void Dispose() { }
    }

    /// <summary>A named parameter of a command.</summary>
    public sealed class SqlCeParameter
    {
        internal SqlCeParameter(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        /// <summary>The bound value; null, DBNull and an INullable that IsNull bind NULL.</summary>
        public object Value { get; set; }
    }

    /// <summary>The parameters of a command, found by name without case (the @ is optional).</summary>
    public sealed class SqlCeParameterCollection
    {
        private readonly List<SqlCeParameter> items = new List<SqlCeParameter>();

        internal SqlCeParameterCollection() { }

        /// <summary>Whether a parameter with this name exists.</summary>
        public bool Contains(string parameterName) => Find(parameterName) != null;

        /// <summary>The parameter with this name.</summary>
        public SqlCeParameter this[string parameterName] => Find(parameterName) ?? throw new IndexOutOfRangeException("No parameter named " + parameterName + ".");

        /// <summary>Adds a parameter (the type is not needed: values are stored by their CLR type).</summary>
        public SqlCeParameter Add(string parameterName, SqlDbType type) => Add(parameterName, type, 0);

        /// <summary>Adds a parameter; the size is not needed either.</summary>
        public SqlCeParameter Add(string parameterName, SqlDbType type, int size)
        {
            SqlCeParameter parameter = new SqlCeParameter(parameterName);
            items.Add(parameter);
            return parameter;
        }

        internal Args Pairs => items.Select(p => new KeyValuePair<string, object>(p.Name, p.Value)).ToList();

        private SqlCeParameter Find(string name) =>
            items.FirstOrDefault(p => string.Equals(p.Name.TrimStart('@'), (name ?? string.Empty).TrimStart('@'), StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>A SQL statement, or with CommandType.TableDirect a table opened through an index.</summary>
    public sealed class SqlCeCommand : IDisposable
    {
        /// <summary>Creates a command on a connection.</summary>
        public SqlCeCommand(string commandText, SqlCeConnection connection) : this(commandText, connection, null) { }

        /// <summary>Creates a command on a connection and transaction.</summary>
        public SqlCeCommand(string commandText, SqlCeConnection connection, SqlCeTransaction transaction)
        {
            CommandText = commandText;
            Connection = connection;
            Transaction = transaction;
        }

        /// <summary>SQL text, or the table name for TableDirect.</summary>
        public string CommandText { get; set; }

        /// <summary>Text (the default) or TableDirect.</summary>
        public CommandType CommandType { get; set; } = CommandType.Text;

        /// <summary>The index that orders and seeks a TableDirect resultset.</summary>
        public string IndexName { get; set; }

        /// <summary>The named parameters (@name in the SQL text).</summary>
        public SqlCeParameterCollection Parameters { get; } = new SqlCeParameterCollection();

        /// <summary>The connection the command runs on.</summary>
        public SqlCeConnection Connection { get; }

        /// <summary>The transaction given at construction.</summary>
        public SqlCeTransaction Transaction { get; }

        /// <summary>Always 0: no timeout.</summary>
        public int CommandTimeout => 0;

        /// <summary>Runs the statement; returns the number of rows changed.</summary>
        public int ExecuteNonQuery() => Connection.Execute(CeSql.Translate(CommandText), Parameters.Pairs);

        /// <summary>The first column of the first row, or null when there is no row.</summary>
        public object ExecuteScalar()
        {
            QueryResult result = Query();
            return result.Rows.Count == 0 ? null : CeSql.Coerce(result.Rows[0][0], result.Kinds[0]);
        }

        /// <summary>Opens the table named by CommandText in the order of IndexName (TableDirect only).</summary>
        public SqlCeResultSet ExecuteResultSet(ResultSetOptions options)
        {
            if (CommandType != CommandType.TableDirect)
            {
                throw new InvalidOperationException("This stand-in opens resultsets with CommandType.TableDirect only.");
            }
            return new SqlCeResultSet(Connection, CommandText, IndexName);
        }

        /// <summary>Nothing to release.</summary>
        public void Dispose() { }

        internal QueryResult Query() => Connection.Query(CeSql.Translate(CommandText), Parameters.Pairs);
    }

    /// <summary>Fills a DataSet from a command.</summary>
    public sealed class SqlCeDataAdapter : IDisposable
    {
        private readonly SqlCeCommand command;

        /// <summary>Creates an adapter for a select command.</summary>
        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            command = selectCommand;
        }

        /// <summary>Adds the rows of the query to the table "Table" of the DataSet (created, also for no rows); returns the row count.</summary>
        public int Fill(DataSet dataSet)
        {
            QueryResult result = command.Query();
            return CeSql.Guard(() =>
            {
                DataTable table = dataSet.Tables.Contains("Table") ? dataSet.Tables["Table"] : dataSet.Tables.Add("Table");
                string[] names = new string[result.Names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    names[i] = result.Names[i];
                    for (int n = 1; names.Take(i).Contains(names[i], StringComparer.OrdinalIgnoreCase); n++)
                    {
                        names[i] = result.Names[i] + n;
                    }
                    if (!table.Columns.Contains(names[i]))
                    {
                        int column = i;
                        object sample = result.Rows.Select(r => CeSql.Coerce(r[column], result.Kinds[column])).FirstOrDefault(v => v != DBNull.Value);
                        table.Columns.Add(names[i], CeSql.ClrType(result.Kinds[i]) ?? sample?.GetType() ?? typeof(int));
                    }
                }
                foreach (object[] raw in result.Rows)
                {
                    DataRow row = table.NewRow();
                    for (int i = 0; i < names.Length; i++)
                    {
                        row[names[i]] = CeSql.Coerce(raw[i], result.Kinds[i]);
                    }
                    table.Rows.Add(row);
                }
                table.AcceptChanges();
                return result.Rows.Count;
            });
        }

        /// <summary>Nothing to release.</summary>
        public void Dispose() { }
    }

    /// <summary>A row of values: a pending new row, or (as the base of SqlCeResultSet) the current row.</summary>
    public class SqlCeUpdatableRecord
    {
        internal string[] Names;
        internal Kind[] Kinds;
        internal object[] Values;
        internal bool[] Changed;

        internal SqlCeUpdatableRecord(string[] names, Kind[] kinds)
        {
            Names = names;
            Kinds = kinds;
            Values = Enumerable.Repeat<object>(DBNull.Value, names.Length).ToArray();
            Changed = new bool[names.Length];
        }

        /// <summary>The value in the CLR type of its column; NULL is DBNull.Value.</summary>
        public object GetValue(int ordinal) => CeSql.Coerce(Cell(ordinal), Kinds[ordinal]);

        /// <summary>Sets a value; null, DBNull and an INullable that IsNull store NULL. The typed setters below do the same.</summary>
        public void SetValue(int ordinal, object value)
        {
            Values[ordinal] = CeSql.ToStorage(value);
            Changed[ordinal] = true;
        }
        // Typed setters and getters; a getter casts the value GetValue gives.
        public void SetString(int ordinal, string value) => SetValue(ordinal, value);
        public void SetBoolean(int ordinal, bool value) => SetValue(ordinal, value);
        public void SetDouble(int ordinal, double value) => SetValue(ordinal, value);
        public void SetInt16(int ordinal, short value) => SetValue(ordinal, value);
        public void SetInt32(int ordinal, int value) => SetValue(ordinal, value);
        public void SetInt64(int ordinal, long value) => SetValue(ordinal, value);
        public void SetDecimal(int ordinal, decimal value) => SetValue(ordinal, value);
        public void SetDateTime(int ordinal, DateTime value) => SetValue(ordinal, value);

        /// <summary>Writes length bytes of buffer, from bufferOffset, into the value at fieldOffset.</summary>
        public void SetBytes(int ordinal, long fieldOffset, byte[] buffer, int bufferOffset, int length)
        {
            byte[] old = fieldOffset > 0 ? Values[ordinal] as byte[] ?? new byte[0] : new byte[0];
            byte[] bytes = new byte[Math.Max(old.Length, fieldOffset + length)];
            Array.Copy(old, bytes, old.Length);
            Array.Copy(buffer, bufferOffset, bytes, fieldOffset, length);
            SetValue(ordinal, bytes);
        }

        public string GetString(int ordinal) => (string)GetValue(ordinal);
        public bool GetBoolean(int ordinal) => (bool)GetValue(ordinal);
        public double GetDouble(int ordinal) => (double)GetValue(ordinal);
        public short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal));
        public int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal));
        public long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal));
        public decimal GetDecimal(int ordinal) => (decimal)GetValue(ordinal);
        public DateTime GetDateTime(int ordinal) => (DateTime)GetValue(ordinal);

        /// <summary>Copies the value's bytes from dataIndex into buffer; returns the count copied (the whole length when buffer is null).</summary>
        public long GetBytes(int ordinal, long dataIndex, byte[] buffer, int bufferIndex, int length)
        {
            byte[] bytes = (byte[])GetValue(ordinal);
            if (buffer == null)
            {
                return bytes.Length;
            }
            int count = (int)Math.Max(0, Math.Min(length, bytes.Length - dataIndex));
            Array.Copy(bytes, dataIndex, buffer, bufferIndex, count);
            return count;
        }

        internal virtual object Cell(int ordinal) => Values[ordinal];
    }

    /// <summary>
    /// A live, scrollable, updatable view of one table in index order. It keeps the key of the
    /// current row and queries the table again at every move, so rows written by other commands or
    /// resultsets of the connection are seen.
    /// </summary>
    public sealed class SqlCeResultSet : SqlCeUpdatableRecord, IDisposable
    {
        private readonly SqlCeConnection connection;
        private readonly string table;
        private readonly string[] keys;
        private object[] position;
        private long rowid;
        private bool hasRow;
        private bool afterSeek;

        internal SqlCeResultSet(SqlCeConnection connection, string tableName, string indexName)
            : this(connection, CeSql.Quote(tableName), connection.Query("PRAGMA table_info(" + CeSql.Quote(tableName) + ")", null))
        {
            if (Names.Length == 0)
            {
                throw new SqlCeException("The specified table does not exist. [ " + tableName + " ]", 25060);
            }
            // The key columns of the index, if the index belongs to this table.
            keys = !connection.Query("PRAGMA index_list(" + table + ")", null).Rows.Any(r => string.Equals((string)r[1], indexName, StringComparison.OrdinalIgnoreCase)) ? new string[0]
                : connection.Query("PRAGMA index_info(" + CeSql.Quote(indexName) + ")", null).Rows.OrderBy(r => Convert.ToInt32(r[0])).Select(r => (string)r[2]).ToArray();
            if (keys.Length == 0)
            {
                throw new SqlCeException("The specified index does not exist. [ " + indexName + " ]", 25061);
            }
            connection.ResultSets.Add(this);
        }

        private SqlCeResultSet(SqlCeConnection connection, string table, QueryResult columns)
            : base(columns.Rows.Select(r => (string)r[1]).ToArray(), columns.Rows.Select(r => CeSql.KindOf(r[2] as string)).ToArray())
        {
            this.connection = connection;
            this.table = table;
        }

        /// <summary>True after Close, Dispose or disposal of the connection.</summary>
        public bool IsClosed { get; private set; }

        /// <summary>The value of a column of the current row (see GetValue).</summary>
        public object this[int ordinal] => GetValue(ordinal);

        /// <summary>The ordinal of a column, found without case.</summary>
        public int GetOrdinal(string name)
        {
            int ordinal = Array.FindIndex(Names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            return ordinal >= 0 ? ordinal : throw new IndexOutOfRangeException("No column named " + name + ".");
        }

        /// <summary>Moves to the first row; false on an empty table.</summary>
        public bool ReadFirst() => Fetch(null, null, false, 0);

        /// <summary>Moves to the last row; false on an empty table.</summary>
        public bool ReadLast() => Fetch(null, null, true, 0);

        /// <summary>Moves count rows forward (back when negative); false when there is no such row.</summary>
        public bool ReadRelative(int count)
        {
            if (position == null)
            {
                afterSeek = false;
                return count > 0 && Fetch(null, null, false, count - 1);
            }
            string where = "(" + string.Join(", ", keys.Select(CeSql.Quote)) + (count > 0 ? ") > (" : count < 0 ? ") < (" : ") = (")
                + string.Join(", ", keys.Select((k, i) => "@k" + i)) + ")";
            return Fetch(where, position, count < 0, Math.Max(0, Math.Abs(count) - 1));
        }

        /// <summary>Right after a Seek, makes the found row current (false when none was found); otherwise moves to the next row.</summary>
        public bool Read()
        {
            if (!afterSeek)
            {
                return ReadRelative(1);
            }
            afterSeek = false;
            return hasRow;
        }

        /// <summary>Positions on the first row whose index key equals the values; returns whether one exists.</summary>
        public bool Seek(DbSeekOptions dbSeekOptions, params object[] index)
        {
            bool found = Fetch(string.Join(" AND ", keys.Take(index.Length).Select((k, i) => CeSql.Quote(k) + " = @k" + i)), index, false, 0);
            afterSeek = true;
            return found;
        }

        /// <summary>A new pending row with every column NULL.</summary>
        public SqlCeUpdatableRecord CreateRecord()
        {
            CheckOpen();
            return new SqlCeUpdatableRecord(Names, Kinds);
        }

        /// <summary>Inserts the columns set on the record (the others get NULL or the identity value).</summary>
        public void Insert(SqlCeUpdatableRecord record)
        {
            CheckOpen();
            int[] set = Enumerable.Range(0, Names.Length).Where(i => record.Changed[i]).ToArray();
            connection.Execute(set.Length == 0 ? "INSERT INTO " + table + " DEFAULT VALUES"
                : "INSERT INTO " + table + " (" + string.Join(", ", set.Select(i => CeSql.Quote(Names[i]))) + ") VALUES (" + string.Join(", ", set.Select(i => "@v" + i)) + ")",
                set.Select(i => new KeyValuePair<string, object>("@v" + i, record.Values[i])));
        }

        /// <summary>Stores the values set on the current row (nothing to do when none was set).</summary>
        public void Update()
        {
            CheckRow();
            int[] set = Enumerable.Range(0, Names.Length).Where(i => Changed[i]).ToArray();
            if (set.Length > 0)
            {
                connection.Execute("UPDATE " + table + " SET " + string.Join(", ", set.Select(i => CeSql.Quote(Names[i]) + " = @v" + i)) + " WHERE rowid = @k0",
                    set.Select(i => new KeyValuePair<string, object>("@v" + i, Values[i])).Concat(new[] { new KeyValuePair<string, object>("@k0", rowid) }));
                Fetch("rowid = @k0", new object[] { rowid }, false, 0);
            }
        }

        /// <summary>Deletes the current row; its key stays the position for ReadRelative.</summary>
        public void Delete()
        {
            CheckRow();
            connection.Execute("DELETE FROM " + table + " WHERE rowid = @k0", new[] { new KeyValuePair<string, object>("@k0", rowid) });
            hasRow = false;
        }

        /// <summary>Closes the resultset; closing again does nothing.</summary>
        public void Close()
        {
            IsClosed = true;
            hasRow = false;
            connection.ResultSets.Remove(this);
        }

        /// <summary>Same as Close.</summary>
        public void Dispose() => Close();

        internal override object Cell(int ordinal) => hasRow ? Values[ordinal] : throw new InvalidOperationException("There is no current row.");

        /// <summary>Loads the first row, in key order, that matches the condition after skipping offset rows.</summary>
        private bool Fetch(string where, object[] args, bool descending, int offset)
        {
            CheckOpen();
            afterSeek = false;
            string sql = "SELECT rowid, " + string.Join(", ", Names.Select(CeSql.Quote)) + " FROM " + table + (string.IsNullOrEmpty(where) ? string.Empty : " WHERE " + where)
                + " ORDER BY " + string.Join(", ", keys.Select(k => CeSql.Quote(k) + (descending ? " DESC" : string.Empty))) + " LIMIT 1 OFFSET " + offset;
            QueryResult result = connection.Query(sql, (args ?? new object[0]).Select((a, i) => new KeyValuePair<string, object>("@k" + i, a)));
            hasRow = result.Rows.Count > 0;
            Changed = new bool[Names.Length];
            if (hasRow)
            {
                object[] row = result.Rows[0];
                rowid = Convert.ToInt64(row[0]);
                Array.Copy(row, 1, Values, 0, Values.Length);
                position = keys.Select(k => row[1 + GetOrdinal(k)]).ToArray();
            }
            return hasRow;
        }

        private void CheckOpen()
        {
            if (IsClosed)
            {
                throw new InvalidOperationException("The resultset is closed.");
            }
        }

        private void CheckRow()
        {
            CheckOpen();
            if (!hasRow)
            {
                throw new SqlCeException("There is no current row.", 25073);
            }
        }
    }

    /// <summary>How the values of a column are read back.</summary>
    internal enum Kind
    {
        Other, Int, Long, Bool, Double, Money, Date, Text, Blob,
    }

    /// <summary>The rows of a query, with raw values as Mono.Data.Sqlite returns them.</summary>
    internal sealed class QueryResult
    {
        internal readonly string[] Names;
        internal readonly Kind[] Kinds;
        internal readonly List<object[]> Rows = new List<object[]>();

        internal QueryResult(int count)
        {
            Names = new string[count];
            Kinds = new Kind[count];
        }
    }

    /// <summary>Files, passwords, SQL translation and value conversion.</summary>
    internal static class CeSql
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        private const string PasswordTable = "__StandInPassword";
        private const RegexOptions Ci = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Data Source (Key) and Password (Value) of a connection string; keys are matched without case.</summary>
        internal static KeyValuePair<string, string> Parse(string connectionString)
        {
            string path = string.Empty, password = string.Empty;
            foreach (string part in (connectionString ?? string.Empty).Split(';').Where(p => p.Contains("=")))
            {
                string key = Regex.Replace(part.Substring(0, part.IndexOf('=')).Trim(), @"\s+", " ").ToLowerInvariant();
                string value = part.Substring(part.IndexOf('=') + 1).Trim();
                if (key == "data source" || key == "datasource")
                {
                    path = value;
                }
                else if (key == "password" || key == "pwd" || key == "ssce:database password")
                {
                    password = value;
                }
            }
            return new KeyValuePair<string, string>(path, password);
        }

        /// <summary>Opens an existing file and checks the password recorded in it.</summary>
        internal static SqliteConnection OpenFile(string connectionString)
        {
            KeyValuePair<string, string> cs = Parse(connectionString);
            if (cs.Key.Length == 0 || !File.Exists(cs.Key))
            {
                throw new SqlCeException("The database file cannot be found. Check the path to the database. [ Data Source = " + cs.Key + " ]", 25046);
            }
            SqliteConnection file = null;
            try
            {
                string stored = Guard(() =>
                {
                    file = Connect(cs.Key, true);
                    using (SqliteCommand command = new SqliteCommand("SELECT COUNT(*) FROM sqlite_master WHERE name = '" + PasswordTable + "'", file))
                    using (SqliteCommand select = new SqliteCommand("SELECT Hash FROM " + PasswordTable, file))
                    {
                        return Convert.ToInt64(command.ExecuteScalar()) == 0 ? null : select.ExecuteScalar() as string;
                    }
                });
                if (!string.IsNullOrEmpty(stored) && stored != Hash(cs.Value))
                {
                    throw new SqlCeException("The specified password does not match the database password. [ Data Source = " + cs.Key + " ]", 25028);
                }
                return file;
            }
            catch
            {
                file?.Dispose();
                throw;
            }
        }

        /// <summary>An open SQLite connection: default rollback journal, no pooling.</summary>
        private static SqliteConnection Connect(string path, bool mustExist)
        {
            SqliteConnection file = new SqliteConnection("Data Source=" + path + ";Version=3;Pooling=False;FailIfMissing=" + mustExist);
            file.Open();
            return file;
        }

        internal static void RequireNew(string path)
        {
            if (path.Length == 0 || File.Exists(path))
            {
                throw new SqlCeException("The database file already exists, or no Data Source was given. [ Data Source = " + path + " ]", 25114);
            }
        }

        /// <summary>Records the password (its SHA-256 hash; nothing when empty) in the private table of the file.</summary>
        internal static int SetPassword(string path, bool mustExist, string password)
        {
            using (SqliteConnection file = Connect(path, mustExist))
            {
                Exec(file, "CREATE TABLE IF NOT EXISTS " + PasswordTable + " (Hash TEXT)");
                Exec(file, "DELETE FROM " + PasswordTable);
                return password.Length == 0 ? 0 : Exec(file, "INSERT INTO " + PasswordTable + " (Hash) VALUES ('" + Hash(password) + "')");
            }
        }

        internal static int Exec(SqliteConnection file, string sql)
        {
            using (SqliteCommand command = new SqliteCommand(sql, file))
            {
                return command.ExecuteNonQuery();
            }
        }

        private static string Hash(string password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(password)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>Runs the action, turning SQLite and data conversion errors into SqlCeException with the same message.</summary>
        internal static T Guard<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (SqliteException e)
            {
                throw new SqlCeException(e.Message, e.ErrorCode == SQLiteErrorCode.NotADatabase ? 25017 : (int)e.ErrorCode);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                throw new SqlCeException(e.Message, 25000);
            }
        }

        /// <summary>Quotes an identifier (a name in [] or "" is unwrapped first).</summary>
        internal static string Quote(string name) => "\"" + (name ?? string.Empty).Trim().Trim('[', ']', '"').Replace("\"", "\"\"") + "\"";

        /// <summary>Translates SQL Server Compact SQL to SQLite: CREATE TABLE columns and CONVERT(int, x).</summary>
        internal static string Translate(string sql)
        {
            string text = (sql ?? string.Empty).Trim();
            Match create = Regex.Match(text, @"^CREATE\s+TABLE\s+([\w\[\]""]+)\s*\((.*)\)\s*;?$", Ci);
            if (create.Success)
            {
                List<string> parts = SplitTop(create.Groups[2].Value);
                bool identity = parts.Any(p => Regex.IsMatch(p, @"\bIDENTITY\b", Ci));
                IEnumerable<string> columns = parts.Where(p => !(identity && Regex.IsMatch(p, @"^\s*(CONSTRAINT\b.*)?PRIMARY\s+KEY", Ci))).Select(Column);
                text = "CREATE TABLE " + create.Groups[1].Value + " (" + string.Join(",", columns) + "\n)";
            }
            const string Convert = @"\bCONVERT\s*\(\s*int\s*,";
            for (Match m = Regex.Match(text, Convert, Ci); m.Success; m = Regex.Match(text, Convert, Ci))
            {
                int end = m.Index + m.Length, depth = 1;
                for (; end < text.Length && depth > 0; end++)
                {
                    depth += text[end] == '(' ? 1 : text[end] == ')' ? -1 : 0;
                }
                if (depth != 0)
                {
                    break;
                }
                text = text.Substring(0, m.Index) + "CAST(" + text.Substring(m.Index + m.Length, end - 1 - m.Index - m.Length) + " AS INTEGER)" + text.Substring(end);
            }
            return text;
        }

        /// <summary>A column of CREATE TABLE: IDENTITY becomes the autoincrement key, money is stored as text, text columns get NOCASE.</summary>
        private static string Column(string definition)
        {
            Match m = Regex.Match(definition.Trim(), @"^([\w\[\]""]+)\s+(\w+)(\s*\([\s\w,]*\))?(.*)$", Ci);
            if (!m.Success || Regex.IsMatch(m.Groups[1].Value, @"^(CONSTRAINT|PRIMARY|UNIQUE|FOREIGN|CHECK)$", Ci))
            {
                return definition;
            }
            string name = m.Groups[1].Value, type = m.Groups[2].Value.ToLowerInvariant(), size = m.Groups[3].Value, rest = m.Groups[4].Value;
            if (Regex.IsMatch(rest, @"\bIDENTITY\b", Ci))
            {
                return "\n    " + name + " INTEGER PRIMARY KEY AUTOINCREMENT" + Regex.Replace(rest, @"\bIDENTITY\s*(\([^)]*\))?|\bPRIMARY\s+KEY\b", string.Empty, Ci);
            }
            string collate = type.Contains("char") || type.EndsWith("text") ? " COLLATE NOCASE" : string.Empty;
            return "\n    " + name + " " + (type == "money" ? "money text" : type) + size + collate + rest;
        }

        /// <summary>Splits on the commas outside parentheses and string literals.</summary>
        private static List<string> SplitTop(string body)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i < body.Length; i++)
            {
                quoted ^= body[i] == '\'';
                depth += quoted ? 0 : body[i] == '(' ? 1 : body[i] == ')' ? -1 : 0;
                if (!quoted && depth == 0 && body[i] == ',')
                {
                    parts.Add(body.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(body.Substring(start));
            return parts;
        }

        /// <summary>The kind of a declared column type (Other for expressions, which have none).</summary>
        internal static Kind KindOf(string declared)
        {
            string t = (declared ?? string.Empty).Trim().ToLowerInvariant();
            return t.StartsWith("bigint") ? Kind.Long
                : t.StartsWith("int") || t.StartsWith("smallint") ? Kind.Int
                : t.StartsWith("bit") ? Kind.Bool
                : t.StartsWith("float") || t.StartsWith("real") || t.StartsWith("double") ? Kind.Double
                : t.StartsWith("money") ? Kind.Money
                : t.StartsWith("datetime") ? Kind.Date
                : t.Contains("char") || t.Contains("text") ? Kind.Text
                : t.StartsWith("image") || t.Contains("binary") || t == "blob" ? Kind.Blob
                : Kind.Other;
        }

        /// <summary>The CLR type of a kind (null for Other).</summary>
        internal static Type ClrType(Kind kind)
        {
            Type[] types = { null, typeof(int), typeof(long), typeof(bool), typeof(double), typeof(decimal), typeof(DateTime), typeof(string), typeof(byte[]) };
            return types[(int)kind];
        }

        /// <summary>A stored value in the CLR type of its kind; NULL gives DBNull.Value, an integer expression Int32 when it fits.</summary>
        internal static object Coerce(object raw, Kind kind)
        {
            string s = raw as string;
            switch (raw == null || raw is DBNull ? (Kind)(-1) : kind)
            {
                case Kind.Int: return Convert.ToInt32(raw, Inv);
                case Kind.Long: return Convert.ToInt64(raw, Inv);
                case Kind.Bool: return s != null ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(raw, Inv);
                case Kind.Double: return Convert.ToDouble(raw, Inv);
                case Kind.Money: return s != null ? decimal.Parse(s, NumberStyles.Float, Inv) : Convert.ToDecimal(raw, Inv);
                case Kind.Date: return s != null ? DateTime.ParseExact(s, new[] { DateFormat, "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd" }, Inv, DateTimeStyles.None) : Convert.ToDateTime(raw, Inv);
                case Kind.Text: return raw is byte[] bytes ? Encoding.UTF8.GetString(bytes) : Convert.ToString(raw, Inv);
                case Kind.Blob: return s != null ? Encoding.UTF8.GetBytes(s) : raw;
                case Kind.Other: return raw is long l && l >= int.MinValue && l <= int.MaxValue ? (int)l : raw;
                default: return DBNull.Value;
            }
        }

        /// <summary>A value as stored: dates as sortable text, money as invariant text, bit as 0/1, integers as Int64.</summary>
        internal static object ToStorage(object value)
        {
            INullable nullable = value as INullable;
            if (value == null || value is DBNull || (nullable != null && nullable.IsNull))
            {
                return DBNull.Value;
            }
            if (nullable != null)
            {
                return ToStorage(value.GetType().GetProperty("Value").GetValue(value, null));
            }
            switch (value)
            {
                case DateTime d: return d.ToString(DateFormat, Inv);
                case bool b: return b ? 1L : 0L;
                case decimal m: return m.ToString(Inv);
                case int _: case short _: case byte _: return Convert.ToInt64(value, Inv);
                case float f: return (double)f;
                default: return value;
            }
        }
    }
}
