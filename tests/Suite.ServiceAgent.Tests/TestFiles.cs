/*
 * Gives each test a temporary folder in which it makes fresh copies of database templates. It also
 * has small SQLite helpers to run a statement, read one value or list a schema, and it deletes the
 * folder on Dispose.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Text;

namespace Suite.ServiceAgent.Tests
{
    /// <summary>
    /// A temporary folder for the database files of one test class, removed afterwards.
    /// </summary>
    public abstract class TestFiles : IDisposable
    {
        /// <summary>
        /// The GUID makes the folder unique for each instance, and xUnit creates a new instance for
        /// every test.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "Suite.ServiceAgent.Tests." + Guid.NewGuid().ToString("N"));

        protected TestFiles()
        {
            Directory.CreateDirectory(_folder);
        }

        protected string NewFile(string template)
        {
            // Each copy gets its own GUID name, so the template file itself is never changed.
            var path = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".s3db");
            File.Copy(template, path);
            return path;
        }

        protected static void Execute(string path, string sql)
        {
            // Each helper opens its own connection and closes it before returning, so no
            // connection stays open between calls.
            using (var connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                new SQLiteCommand(sql, connection).ExecuteNonQuery();
            }
        }

        protected static string Scalar(string path, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                return Convert.ToString(new SQLiteCommand(sql, connection).ExecuteScalar());
            }
        }

        /// <summary>
        /// Every column of every table, with its type, null rule and key position.
        /// </summary>
        protected static string Schema(string path)
        {
            var schema = new StringBuilder();
            using (var connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                var reader = new SQLiteCommand("SELECT m.name, p.name, p.type, p.\"notnull\", p.pk FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' ORDER BY 1, 2", connection).ExecuteReader();
                while (reader.Read())
                {
                    schema.AppendLine(string.Join(" ", reader[0], reader[1], reader[2], reader[3], reader[4]));
                }
            }
            return schema.ToString();
        }

        public void Dispose()
        {
            // Clearing the connection pools and running the finalizers releases the SQLite handles
            // still held on the copies. Directory.Delete can then remove files that would
            // otherwise still be in use.
            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Directory.Delete(_folder, true);
        }
    }
}
