// Stand-in for Dial.Data.OleDatabases, the maker's access layer to the Access 2007 catalogue
// database, which can't be had here. It runs the manager's Access SQL as written against a SQLite
// file through Mono.Data.Sqlite: the path names that SQLite file. SQLite has no password: the
// password is taken and not used.
namespace Dial.Data.OleDatabases {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Text.RegularExpressions;
    using Mono.Data.Sqlite;

    /// <summary>
    /// One connection to the database, with a transaction on it; the Execute methods open it for
    /// the call when it is closed.
    /// </summary>
    public class OleDatabaseAccess {
        private readonly string m_Path;
        private SqliteConnection m_Connection;
        private SqliteTransaction m_Transaction;

        public OleDatabaseAccess(string path, string passwd) {
            this.m_Path = path;
        }

        public ConnectionState State {
            get { return this.m_Connection == null ? ConnectionState.Closed : this.m_Connection.State; }
        }

        /// <summary>
        /// Opens the connection; a missing file leaves it closed.
        /// </summary>
        public void OpenDBConnection() {
            if (this.State != ConnectionState.Open) {
                this.m_Connection = AccessSql.Open(this.m_Path);
            }
        }

        /// <summary>
        /// Closes the connection and rolls back a transaction left open on it.
        /// </summary>
        public void CloseDBConnection() {
            this.RollBackTransaction();
            if (this.m_Connection != null) {
                this.m_Connection.Dispose();
                this.m_Connection = null;
            }
        }

        public void BeginTransaction() {
            this.m_Transaction = this.m_Connection.BeginTransaction();
        }

        public void EndTransaction() {
            this.m_Transaction.Commit();
            this.m_Transaction.Dispose();
            this.m_Transaction = null;
        }

        /// <summary>
        /// Rolls the open transaction back; without one it does nothing.
        /// </summary>
        public void RollBackTransaction() {
            if (this.m_Transaction != null) {
                this.m_Transaction.Rollback();
                this.m_Transaction.Dispose();
                this.m_Transaction = null;
            }
        }

        /// <summary>
        /// Runs a command and gives the number of rows changed.
        /// </summary>
        public int ExecuteDBNonQuery(string sql, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool useTransaction) {
            return this.Run(sql, parameters, useTransaction, command => command.ExecuteNonQuery());
        }

        /// <summary>
        /// Runs a query and gives the first value of its first row, or null without rows.
        /// </summary>
        public object ExecuteScalarDBQuery(string sql, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool useTransaction) {
            return this.Run(sql, parameters, useTransaction, command => AccessSql.AsAccessValue(command.ExecuteScalar()));
        }

        /// <summary>
        /// Runs a query and gives its rows.
        /// </summary>
        public DataTable ExecuteDBQuery(string sql, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool useTransaction) {
            return this.Run(sql, parameters, useTransaction, AccessSql.Fill);
        }

        private T Run<T>(string sql, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool useTransaction, Func<SqliteCommand, T> execute) {
            bool opened = this.State != ConnectionState.Open;
            if (opened) {
                this.OpenDBConnection();
            }

            if (this.State != ConnectionState.Open) {
                throw new InvalidOperationException("The database " + this.m_Path + " can't be opened.");
            }

            try {
                using (SqliteCommand command = AccessSql.Prepare(this.m_Connection, sql, parameters)) {
                    if (useTransaction) {
                        command.Transaction = this.m_Transaction;
                    }

                    return execute(command);
                }
            } finally {
                if (opened) {
                    this.CloseDBConnection();
                }
            }
        }
    }

    /// <summary>
    /// A connection of its own, whose open SQLite connection is handed on as Reference.
    /// </summary>
    public class OleDatabaseConnection {
        private readonly string m_Path;

        public OleDatabaseConnection(string path, string passwd) {
            this.m_Path = path;
        }

        public OleDatabaseReference Reference { get; private set; }

        public ConnectionState State {
            get { return this.Reference == null ? ConnectionState.Closed : this.Reference.Connection.State; }
        }

        /// <summary>
        /// Opens the connection; a missing file leaves it closed.
        /// </summary>
        public void Open() {
            SqliteConnection connection = AccessSql.Open(this.m_Path);
            this.Reference = connection == null ? null : new OleDatabaseReference(connection);
        }

        public void Close() {
            if (this.Reference != null) {
                this.Reference.Connection.Dispose();
                this.Reference = null;
            }
        }
    }

    /// <summary>
    /// An open connection, as handed on by OleDatabaseConnection.Reference.
    /// </summary>
    public class OleDatabaseReference {

        internal OleDatabaseReference(SqliteConnection connection) {
            this.Connection = connection;
        }

        internal SqliteConnection Connection { get; private set; }

        /// <summary>
        /// Gives one row per table of the name in restrictions[2]. Under Mono every OleDbSchemaGuid
        /// is an empty Guid, so only tables can be asked for.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions) {
            using (SqliteCommand command = this.Connection.CreateCommand()) {
                command.CommandText = "SELECT name AS TABLE_NAME, 'TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type = 'table' AND name = @name COLLATE NOCASE;";
                command.Parameters.Add(new SqliteParameter("@name", restrictions[2]));
                return AccessSql.Fill(command);
            }
        }
    }

    /// <summary>
    /// A command on an open connection.
    /// </summary>
    public class OleDatabaseCommand : IDisposable {
        private readonly SqliteCommand m_Command;

        public OleDatabaseCommand(OleDatabaseReference reference, string sql) {
            this.m_Command = AccessSql.Prepare(reference.Connection, sql, null);
        }

        /// <summary>
        /// Runs the command: a query gives a DataTable, any other command the number of rows
        /// changed.
        /// </summary>
        public object Execute() {
            using (SqliteDataReader reader = this.m_Command.ExecuteReader()) {
                return reader.FieldCount > 0 ? (object)AccessSql.Fill(reader) : reader.RecordsAffected;
            }
        }

        public void Dispose() {
            this.m_Command.Dispose();
        }
    }

    /// <summary>
    /// A named parameter; its name stands in brackets in the SQL, e.g. [ArtID:].
    /// </summary>
    public class OleDatabaseCommandParameter {

        public OleDatabaseCommandParameter(string name, OleDbType type, object value) {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// The parameters of a command, found by name whatever its case.
    /// </summary>
    public class OleDatabaseCommandParameterCollection<T> : List<T> where T : OleDatabaseCommandParameter {

        public T this[string name] {
            get { return this.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    /// <summary>
    /// Turns the Access SQL and its results into SQLite's.
    /// </summary>
    internal static class AccessSql {

        /// <summary>
        /// Opens a SQLite connection with a busy timeout, so that the manager's connection and the
        /// catalogue loader's wait for each other; a missing file gives null, as no database is
        /// made.
        /// </summary>
        internal static SqliteConnection Open(string path) {
            if (!System.IO.File.Exists(path)) {
                return null;
            }

            SqliteConnection connection = new SqliteConnection("Data Source=" + path + ";Version=3;");
            connection.Open();
            using (SqliteCommand command = connection.CreateCommand()) {
                command.CommandText = "PRAGMA busy_timeout = 30000;";
                command.ExecuteNonQuery();
            }

            return connection;
        }

        /// <summary>
        /// Makes a command of the Access SQL: a bracketed name that matches a parameter, whatever
        /// its case, is that parameter; other bracketed names stay column names. "Delete * FROM"
        /// becomes "DELETE FROM", and a MEMO column a TEXT one.
        /// </summary>
        internal static SqliteCommand Prepare(SqliteConnection connection, string sql, IEnumerable<OleDatabaseCommandParameter> parameters) {
            SqliteCommand command = connection.CreateCommand();
            sql = Regex.Replace(sql, @"\bDelete\s+\*\s+FROM\b", "DELETE FROM", RegexOptions.IgnoreCase);
            // Access's MEMO is text; SQLite would give it numeric affinity and store "007" as 7.
            if (sql.TrimStart().StartsWith("CREATE TABLE", StringComparison.OrdinalIgnoreCase)) {
                sql = Regex.Replace(sql, @"\bMEMO\b", "TEXT", RegexOptions.IgnoreCase);
            }
            if (parameters != null) {
                int i = 0;
                foreach (OleDatabaseCommandParameter parameter in parameters) {
                    string name = "@p" + i++;
                    sql = Regex.Replace(sql, @"\[" + Regex.Escape(parameter.Name) + @"\]", name, RegexOptions.IgnoreCase);
                    command.Parameters.Add(new SqliteParameter(name, parameter.Value ?? DBNull.Value));
                }
            }

            command.CommandText = sql;
            return command;
        }

        internal static DataTable Fill(SqliteCommand command) {
            using (SqliteDataReader reader = command.ExecuteReader()) {
                return Fill(reader);
            }
        }

        /// <summary>
        /// Reads all rows at once; a column comes back in the type it is declared with, so a
        /// declared INT column gives Int32.
        /// </summary>
        internal static DataTable Fill(SqliteDataReader reader) {
            DataTable table = new DataTable();
            for (int i = 0; i < reader.FieldCount; i++) {
                table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
            }

            while (reader.Read()) {
                object[] values = new object[reader.FieldCount];
                reader.GetValues(values);
                table.Rows.Add(values);
            }

            return table;
        }

        /// <summary>
        /// SQLite gives a count as Int64; Access gives a Long, an Int32.
        /// </summary>
        internal static object AsAccessValue(object value) {
            return value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue ? (object)(int)(long)value : value;
        }
    }
}
