/*
 * Static entry point for database access: it keeps the connection string for new Entities
 * contexts, starts the schema update check and offers small helpers for SQL, transactions and null
 * strings.
 */
using System.Data.SqlClient;
using System.Data.Common;
using XTDatabase.DBUpdate;
using FirebirdSql.Data.FirebirdClient;
using System.Data;
using XTModel;


namespace XTDatabase
{
    public class XTDatabase
    {

      
        public static string ProviderConnStr { get; set; }

        /// <summary>
        /// initialize the database connection
        /// </summary>
        /// <param name="connectionString">the firebird connection string</param>
        public static void Init(string connectionString)
        {
            // Must be stored before CheckDBUpdate runs, because the update opens its connection
            // through GetContext, which reads _connectionString.
            _connectionString = connectionString;
            XTDbUpdate.CheckDBUpdate();
        }

        /// <summary>
        /// set the conn string for the xtmodel entities
        /// </summary>
        /// <param name="connectionString">the firebird connection string</param>
        public static void SetConnectionString(string connectionString)
        {
            // Only swaps the connection string; no schema update check runs.
            _connectionString = connectionString;
        }

        public static void ExecuteSQL(string SQL, Entities ent)
        {
            // Sends the SQL straight through the given context's Database, outside any change
            // tracking of that context.
            ent.Database.ExecuteSqlCommand(SQL);
        }


        public FbConnection GetFirebirdConnection(string connectionString)
        {
            // Returns a new, unopened connection; the caller opens and disposes it.
            FbConnection fb = new FirebirdSql.Data.FirebirdClient.FbConnection(connectionString);
            return (fb);
        }


        /// <summary>
        /// returns the XTModel Entity Class
        /// </summary>
        /// <returns></returns>
        public static Entities GetContext()
        {
            Entities ent = null;
            // A null or empty string, the initial value, picks the parameterless Entities
            // constructor.
            if (string.IsNullOrEmpty(_connectionString))
            {
                ent = new Entities();
            }
            else
            {
                ent = new Entities(_connectionString);
            }
            return ent;
        }
        protected static string _connectionString = string.Empty;

        public static DbTransaction StartTrans(DbConnection connection)
        {
            // Uses ReadCommitted isolation; the connection must already be open.
            return (connection.BeginTransaction(IsolationLevel.ReadCommitted));
        }

        /// <summary>
        /// Turns null into string.Empty and returns any other value unchanged, including an empty
        /// string.
        /// </summary>
        public static string ConvertNullToEmpty(string value)
        {
            if (value != null)
                return value;
            else
                return string.Empty;
        }


    }
}
