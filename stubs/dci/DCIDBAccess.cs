// Stand-in for the platform's database access (IDCIDBAccess) over ADO.NET: SQLite through Mono.Data.Sqlite,
// MySQL/MariaDB through MySqlConnector. Not the platform's own code.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using MySqlConnector;
using vs.com.dalbero.evdalor.telrerel.dci.ped.itf;

namespace DCIHost
{
    public class DCIDBAccess : IDCIDBAccess
    {
        /// <summary>:name outside of a '::' and not after a word character.</summary>
        private static readonly Regex s_ParameterName = new Regex(@"(?<![:\w]):(\w+)");

        private readonly DbProviderFactory m_factory;
        private readonly DbConnection m_connection;
        private readonly List<Tuple<string, DbType, object>> m_parameters = new List<Tuple<string, DbType, object>>();

        public DCIDBAccess(DCIDBConnInfo info)
        {
            m_factory = info.Provider == "mysql" ? (DbProviderFactory)MySqlConnectorFactory.Instance : SqliteFactory.Instance;
            m_connection = m_factory.CreateConnection();
            m_connection.ConnectionString = info.ConnectionString;
        }

        public void clearParameters()
        {
            m_parameters.Clear();
        }

        public void addParameter(string sName, DbType dbType, object oValue)
        {
            m_parameters.Add(Tuple.Create(sName, dbType, oValue));
        }

        /// <summary>The given SQL names parameters :name.</summary>
        private DbCommand createCommand(string sSql, IDbTransaction transaction)
        {
            if (m_connection.State != ConnectionState.Open) m_connection.Open();
            DbCommand command = m_connection.CreateCommand();
            command.CommandText = s_ParameterName.Replace(sSql, "@$1");
            command.Transaction = (DbTransaction)transaction;
            foreach (Tuple<string, DbType, object> p in m_parameters)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@" + p.Item1;
                parameter.DbType = p.Item2;
                parameter.Value = p.Item3 ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        public DataSet executeQuery(string sSql, IDbTransaction transaction)
        {
            using (DbCommand command = createCommand(sSql, transaction))
            using (DbDataAdapter adapter = m_factory.CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }

        public object executeScalar(string sSql, IDbTransaction transaction)
        {
            using (DbCommand command = createCommand(sSql, transaction))
                return command.ExecuteScalar();
        }

        public int executeUpdate(string sSql, IDbTransaction transaction)
        {
            using (DbCommand command = createCommand(sSql, transaction))
                return command.ExecuteNonQuery();
        }

        public void release()
        {
            m_connection.Close();
        }
    }
}
