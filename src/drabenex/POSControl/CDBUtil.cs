/*
 * Opens MySQL connections from the ConnectionString app setting and runs parameterized SQL on
 * them. List fills a DataTable and sqlExecute returns the affected row count, and both build their
 * command through Command.
 */
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    public class CDBUtil
    {
        public MySqlConnection EstablishConnection()
        {
            MySqlConnection conn = new MySqlConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            // Returned open; nothing here closes or disposes it, so the caller owns it.
            conn.Open();
            return conn;
        }

        // Runs a query whose parameters are named @p0, @p1, ... after their place in values.
        public DataTable List(string sql, MySqlConnection conn, params object[] values)
        {
            DataTable table = new DataTable();
            new MySqlDataAdapter(Command(sql, conn, null, values)).Fill(table);
            return table;
        }

        public int sqlExecute(string sql, MySqlConnection conn, MySqlTransaction trans, params object[] values)
        {
            return Command(sql, conn, trans, values).ExecuteNonQuery();
        }

        private MySqlCommand Command(string sql, MySqlConnection conn, MySqlTransaction trans, object[] values)
        {
            MySqlCommand cmd = new MySqlCommand(sql, conn, trans);
            // Example: values (5, 2) bind @p0 = 5 and @p1 = 2. A name used twice in the SQL takes
            // the same value, and AddWithValue infers the MySQL type from the .NET value.
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return cmd;
        }
    }
}
