// Stand-in for DBLib of the maker's data layer cz.ctgroup.db, which cannot be had here.
// Runs the services' Oracle SQL unchanged on MariaDB in its Oracle mode (through MySqlConnector),
// supplying only what that mode lacks: TO_DATE with 'DD.MM.YYYY' and TO_CHAR of a number.
using System;
using System.Data;
using MySqlConnector;

namespace cz.ctgroup.db
{
    public class DBLib
    {
        private readonly string mConnectionString;
        private readonly bool mOracle;
        private MySqlConnection mConnection;
        private MySqlTransaction mTransaction;

        private DBLib(string connectionString, bool oracle)
        {
            mConnectionString = connectionString;
            mOracle = oracle;
        }

        public static DBLib CreateDBLib(string type, string name, string connectionString)
        {
            return new DBLib(connectionString, type == "Oracle");
        }

        public void BeginTransaction()
        {
            mConnection = Open();
            mTransaction = mConnection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            mTransaction.Commit();
            EndTransaction();
        }

        public void RollbackTransaction()
        {
            mTransaction.Rollback();
            EndTransaction();
        }

        public int ExecuteNonQuery(string sql, ParameterCollection pc)
        {
            return Run(sql, pc, cmd => cmd.ExecuteNonQuery());
        }

        public DataTable GetDataTable(string sql, ParameterCollection pc)
        {
            return GetDataTable("Table", sql, pc);
        }

        public DataTable GetDataTable(string tableName, string sql, ParameterCollection pc)
        {
            return Run(sql, pc, cmd =>
            {
                DataTable dt = new DataTable(tableName);
                new MySqlDataAdapter(cmd).Fill(dt);
                return dt;
            });
        }

        public object GetObject(string sql, ParameterCollection pc)
        {
            return Run(sql, pc, cmd => cmd.ExecuteScalar());
        }

        public long GetLongResult(string sql, ParameterCollection pc)
        {
            return Convert.ToInt64(GetObject(sql, pc));
        }

        public DateTime GetDatabaseTime()
        {
            return Convert.ToDateTime(GetObject("select sysdate from dual", new ParameterCollection(this)));
        }

        private MySqlConnection Open()
        {
            MySqlConnection connection = new MySqlConnection(mConnectionString);
            connection.Open();
            if (mOracle)
            {
                new MySqlCommand("set sql_mode = 'ORACLE'", connection).ExecuteNonQuery();
            }
            return connection;
        }

        private void EndTransaction()
        {
            mConnection.Dispose();
            mConnection = null;
            mTransaction = null;
        }

        private T Run<T>(string sql, ParameterCollection pc, Func<MySqlCommand, T> action)
        {
            if (mOracle)
            {
                sql = sql.Replace("TO_DATE(", "STR_TO_DATE(").Replace("'DD.MM.YYYY'", "'%d.%m.%Y'").Replace("TO_CHAR(", "CONCAT(");
            }

            MySqlConnection connection = mConnection ?? Open();
            try
            {
                MySqlCommand cmd = new MySqlCommand(sql, connection, mTransaction);
                cmd.Parameters.AddRange(pc.Parameters.ToArray());
                return action(cmd);
            }
            finally
            {
                if (connection != mConnection) connection.Dispose();
            }
        }
    }
}
