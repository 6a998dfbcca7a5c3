/*
 * Stand-in für den Jet OLE DB Provider (System.Data.OleDb mit Microsoft.Jet.OLEDB.4.0).
 * Mono hat kein OleDb und Jet gibt es nur unter Windows: diese Klassen haben nur die Member,
 * die Access_Class aufruft, und reichen alles an SQLite weiter (Mono.Data.Sqlite).
 * Die Datei unter "Data Source=" ist die Datenbankdatei (sie wird angelegt, wenn es sie
 * nicht gibt). Es gibt keine Datenbankpasswörter: "Jet OLEDB:Database Password=..." wird
 * angenommen und nicht geprüft.
 * Wie Jet: count(...) und ganze Zahlen kommen als Int32, MEMO ist Text beliebiger Länge,
 * ein fehlerhaftes Statement wirft eine Exception.
 * Wird nur gebaut, wenn nicht unter Windows gebaut wird (AccessDLL.csproj).
 */
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal SqliteConnection sqlite;

        public OleDbConnection(string connectionString)
        {
            string datei = null;
            foreach (string teil in connectionString.Split(';'))
            {
                int gleich = teil.IndexOf('=');
                if (gleich > 0 && teil.Substring(0, gleich).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                {
                    datei = teil.Substring(gleich + 1).Trim().Replace('\\', Path.DirectorySeparatorChar);
                }
            }
            sqlite = new SqliteConnection("Data Source=" + datei);
        }

        public ConnectionState State { get { return sqlite.State; } }

        public void Open()
        {
            sqlite.Open();
        }

        public void Close()
        {
            sqlite.Close();
        }
    }

    public class OleDbCommand
    {
        private SqliteCommand command;

        public OleDbCommand(string sql, OleDbConnection connection)
        {
            // Jet-Typ MEMO ist in SQLite TEXT (sonst würde "7" als Zahl gespeichert)
            command = new SqliteCommand(Regex.Replace(sql, @"\bMEMO\b", "TEXT", RegexOptions.IgnoreCase), connection.sqlite);
            Parameters = new OleDbParameterCollection(command);
        }

        public OleDbParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            return command.ExecuteNonQuery();
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(command.ExecuteReader());
        }

        public object ExecuteScalar()
        {
            return OleDbDataReader.AlsJet(command.ExecuteScalar());
        }

        public void Cancel()
        {
            command.Cancel();
        }
    }

    public class OleDbParameterCollection
    {
        private SqliteCommand command;

        internal OleDbParameterCollection(SqliteCommand command)
        {
            this.command = command;
        }

        /* OLE DB bindet ? Parameter nach ihrer Reihenfolge, der Name zählt nicht */
        public void AddWithValue(string name, object value)
        {
            SqliteParameter p = new SqliteParameter();
            p.Value = value;
            command.Parameters.Add(p);
        }
    }

    public class OleDbDataReader
    {
        private DbDataReader reader;

        internal OleDbDataReader(DbDataReader reader)
        {
            this.reader = reader;
        }

        public int FieldCount { get { return reader.FieldCount; } }

        public object this[int i] { get { return AlsJet(reader[i]); } }

        public bool Read()
        {
            return reader.Read();
        }

        public void Close()
        {
            reader.Close();
        }

        /* SQLite liefert ganze Zahlen als Int64, Jet als Int32 */
        internal static object AlsJet(object wert)
        {
            if (wert is long)
            {
                return (int)(long)wert;
            }
            return wert;
        }
    }
}
