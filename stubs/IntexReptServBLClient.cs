// Stand-in for the report service's client and its Oracle database, which cannot be had here: an
// in-memory SQLite database (Mono.Data.Sqlite) built from stubs/intex.sql, that runs the SQL and
// parameters it is given, one call at a time.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace ReflectionStudio.Core.Database
{
    public class IntexReptServBLClient
    {
        private SqliteConnection db = new SqliteConnection("Data Source=:memory:");

        public IntexReptServBLClient(string sqlFile)
        {
            db.Open();
            using (SqliteCommand command = db.CreateCommand())
            {
                command.CommandText = File.ReadAllText(sqlFile);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs the SQL with its parameters, bound by name as Oracle's ":name", and returns the
        /// result as a DataSet.
        /// </summary>
        public DataSet ExecuteQuery(string sql, Dictionary<string, Object> parameters)
        {
            lock (db)
            {
                using (SqliteCommand command = db.CreateCommand())
                {
                    command.CommandText = sql;
                    foreach (KeyValuePair<string, Object> parameter in parameters)
                        command.Parameters.AddWithValue(":" + parameter.Key, parameter.Value);
                    DataSet result = new DataSet();
                    new SqliteDataAdapter(command).Fill(result);
                    return result;
                }
            }
        }
    }
}
