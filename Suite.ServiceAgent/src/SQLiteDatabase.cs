using System.Data.Common;
using System.Data.SQLite;

using log4net;
using log4net.Config;

namespace Suite.ServiceAgent
{
    /// <summary>
    /// Runs plain SQL statements against one SQLite file through a single lazily created
    /// connection.
    /// </summary>
    public class SQLiteDatabase
    {
        private readonly string dbConnection;

        private SQLiteConnection connection;
        /// <summary>
        /// Created on first use and then reused; each call opens and closes this same connection.
        /// </summary>
        private SQLiteConnection Connection { get { return connection ?? (connection = new SQLiteConnection(dbConnection)); } }
               
        public SQLiteDatabase(string inputFile)
        {
            // Only the data source is set, unlike the creater services which also add Version=3.
            dbConnection = string.Format("Data Source={0}", inputFile);
        }

        //---------------------------------------------------------------------
        // Execute SQL NonQuery
        //---------------------------------------------------------------------
        public void ExecuteNonQuery(string sql)
        {
            // The connection is opened per call, so it must be closed before the next call can
            // open it again.
            Connection.Open(); // Open the Database connection
            try
            {
                using (DbCommand command = new SQLiteCommand(Connection))
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
            finally
            {
                // Runs even when the statement throws, so the shared connection is not left open
                // for the next call.
                Connection.Close(); // Close the connection
            }
        }
    }
}
