/*
 * Holds process-wide database settings: a fixed path to a shared SQLite file under the machine's
 * common application-data folder, Entity Framework connection strings built from that path or from
 * a given experiment file path, and one lazily created ExperimentDB. Set ConnectionString before
 * Connection is first read, because the getter builds its instance from whatever string is current
 * at that moment.
 */
using System;
using System.IO;
using Suite.ServiceAgent;

namespace Suite.Infrastructure
{
    public static class SuiteConnection
    {
        public static readonly string CommonDbPath;

        private static ExperimentDB _connection;
        private static string _connectionString;

        static SuiteConnection()
        {
            CommonDbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Cyveto", "SensorTrace Suite", "CommonDB.s3db");
            ConnectionString = null;
        }

        public static string CurrentDbPath { get; set; }

        public static string ConnectionString
        {
            get => _connectionString;
            set => _connectionString = value;
        }

        public static string CommonDbConnectionString => @"metadata=res://*/Common.csdl|res://*/Common.ssdl|res://*/Common.msl;provider=System.Data.SQLite;provider connection string=""data source=" + CommonDbPath + @""";";

        public static string CreateExpConnectionString(string experimentFilePath)
        {
            return "metadata=res://*/ExperimentDbModel.csdl|res://*/ExperimentDbModel.ssdl|res://*/ExperimentDbModel.msl;provider=System.Data.SQLite;provider connection string=\"data source=" + experimentFilePath + "\";";
        }


        public static ExperimentDB Connection
        {
            // Built only once, on the first read. Later changes to ConnectionString have no effect
            // unless the setter replaces the instance or sets it to null.
            get => _connection ?? (_connection = new ExperimentDB(ConnectionString));
            set => _connection = value;
        }
    }
}
