// Stand-in for the client of the report service, which runs the reports' queries on the ERP's
// Oracle database; neither can be had here. It runs the SQL that it is given, unchanged, on a
// SQLite database file, with the Oracle functions that the SQL uses and SQLite lacks.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace ProcessDomain
{
    public class IntexReptServBLClient
    {
        private string databaseFile;

        public IntexReptServBLClient(string databaseFile)
        {
            this.databaseFile = databaseFile;
        }

        /// <summary>
        /// Runs sql with the named parameters and returns its rows as one table. The values come as
        /// text, as the reports read them (FENDARAReport merges them into text columns).
        /// </summary>
        public DataSet GetData(string sql, Dictionary<string, object> parameters)
        {
            DataSet dsResult = new DataSet();
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + databaseFile))
            {
                connection.Open();
                // DECODE(x, search1, result1, ..., default): the result of the first search equal to x.
                connection.CreateFunction("DECODE", (object[] args) =>
                {
                    for (int i = 1; i + 1 < args.Length; i += 2)
                    {
                        if (Text(args[0]) == Text(args[i]))
                        {
                            return args[i + 1];
                        }
                    }
                    return args.Length % 2 == 0 ? args[args.Length - 1] : DBNull.Value;
                });
                connection.CreateFunction("TO_NUMBER", (string value) => value == null ? (double?)null : double.Parse(value, CultureInfo.InvariantCulture));
                SqliteCommand command = connection.CreateCommand();
                command.CommandText =
                    "CREATE TABLE IF NOT EXISTS WBBEW (WBEWMANDANT TEXT, WBEWLB TEXT, WBEWLP TEXT, WBEWBS TEXT, " +
                    "WBEWBUCHDAT NUMERIC, WBEWART TEXT, WBEWFARBE TEXT, WBEWMTR NUMERIC);" +
                    "CREATE TABLE IF NOT EXISTS KSTSTELL (KSTMANDANT TEXT, KSTKSTKRS TEXT, KSTKST TEXT, KSTBEZ TEXT);" +
                    "CREATE TABLE IF NOT EXISTS KUNDVER (KDVVB TEXT, KDVKUNDNR TEXT);";
                command.ExecuteNonQuery();

                command.CommandText = sql;
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                }
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    DataTable table = dsResult.Tables.Add();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        table.Columns.Add(reader.GetName(i), typeof(string));
                    }
                    while (reader.Read())
                    {
                        DataRow row = table.NewRow();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            row[i] = reader.IsDBNull(i) ? (object)DBNull.Value : Text(reader.GetValue(i));
                        }
                        table.Rows.Add(row);
                    }
                }
            }
            return dsResult;
        }

        private static string Text(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
