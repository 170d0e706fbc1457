// Stand-in for System.Data.OleDb, which Mono does not implement ("OleDb is not implemented").
// It holds only the members the site calls and hands on to SQLite through Mono.Data.Sqlite,
// keeping what the Access engine does with the site's SQL: '?' markers bind in order,
// "DELETE * FROM t" deletes every row, whole numbers (COUNT(*) included) come back as Int32,
// dates written as text read back as dates, and |DataDirectory| is the site's App_Data.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly SqliteConnection Sqlite;

        public OleDbConnection(string connectionString)
        {
            string file = Regex.Match(connectionString, @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value.Trim();
            if (file.StartsWith("|DataDirectory|", StringComparison.OrdinalIgnoreCase))
                file = Path.Combine((string)AppDomain.CurrentDomain.GetData("DataDirectory"), file.Substring("|DataDirectory|".Length));
            Sqlite = new SqliteConnection("Data Source=" + file + ";FailIfMissing=True");
        }

        public ConnectionState State { get { return Sqlite.State; } }

        public void Open() { Sqlite.Open(); }

        public void Close() { Sqlite.Close(); }
    }

    public class OleDbParameterCollection
    {
        internal readonly List<object> Values = new List<object>();

        public void Clear() { Values.Clear(); }

        // Access binds '?' markers by position, so the name only documents the value.
        public void AddWithValue(string parameterName, object value) { Values.Add(value); }
    }

    public class OleDbCommand
    {
        private readonly SqliteCommand command;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            command = connection.Sqlite.CreateCommand();
            CommandText = cmdText;
            Parameters = new OleDbParameterCollection();
        }

        public string CommandText { get; set; }

        public OleDbParameterCollection Parameters { get; private set; }

        private SqliteCommand Prepare()
        {
            command.CommandText = Regex.Replace(CommandText, @"^\s*DELETE\s+\*\s+FROM\b", "DELETE FROM", RegexOptions.IgnoreCase);
            command.Parameters.Clear();
            foreach (object value in Parameters.Values)
                command.Parameters.Add(new SqliteParameter { Value = value });
            return command;
        }

        public object ExecuteScalar()
        {
            object value = Prepare().ExecuteScalar();
            return value is long ? (object)Convert.ToInt32(value) : value;
        }

        public int ExecuteNonQuery() { return Prepare().ExecuteNonQuery(); }

        public OleDbDataReader ExecuteReader() { return new OleDbDataReader(Prepare().ExecuteReader()); }
    }

    public class OleDbDataReader
    {
        private readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader) { this.reader = reader; }

        public bool HasRows { get { return reader.HasRows; } }

        public bool Read() { return reader.Read(); }

        public void Close() { reader.Close(); }

        public int GetOrdinal(string name) { return reader.GetOrdinal(name); }

        public string GetString(int i) { return reader.GetString(i); }

        public double GetDouble(int i) { return Convert.ToDouble(reader.GetValue(i)); }

        public int GetInt32(int i) { return Convert.ToInt32(reader.GetValue(i)); }

        public DateTime GetDateTime(int i) { return DateTime.Parse(reader.GetString(i)); }
    }
}
