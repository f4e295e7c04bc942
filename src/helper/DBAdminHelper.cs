/*
 * Runs schema checks and changes on a database reached through the platform's IDCIDBAccess,
 * fetched fresh for each call from the Spring context with the connection info as its constructor
 * argument. Each public method takes its own access object, clears leftover parameters and runs
 * its SQL. It then releases the access in a finally block, even when a statement throws.
 */
using System;
using System.Data;
using Spring.Context.Support;
using vs.com.dalbero.evdalor.telrerel.dci.ped.itf;

namespace vs.com.dalbero.gardenor.helper
{
    /// <summary>
    /// 本地數據庫(SQLite)管理
    /// </summary>
    class DBAdminHelper
    {
        /// <summary>
        /// 判断数据库(faces表)是否存在
        /// </summary>
        public static bool IsExisted(DCIDBConnInfo dbInfo)
        {
            IDCIDBAccess idcidba = getDBAccess(dbInfo);
            try
            {
                idcidba.clearParameters();
                idcidba.addParameter("name", DbType.String, "faces");
                // sqlite_master lists the schema, so count(*) is 1 when a faces table exists and 0
                // otherwise; :name is bound to the parameter added above.
                return Convert.ToInt32(idcidba.executeScalar("SELECT count(*) FROM sqlite_master WHERE type='table' AND name=:name", null)) > 0;
            }
            finally
            {
                idcidba.release();
            }
        }

        /// <summary>
        /// 创建数据库(SQLite打开时建立文件)并执行建表语句
        /// </summary>
        public static void createDB(DCIDBConnInfo dbInfo, string[] sqls)
        {
            // Identical to alterDB: the statements run in order on the connection that the access
            // opens.
            alterDB(dbInfo, sqls);
        }

        /// <summary>
        /// 执行修改数据库结构的语句
        /// </summary>
        public static void alterDB(DCIDBConnInfo dbInfo, string[] sqls)
        {
            IDCIDBAccess idcidba = getDBAccess(dbInfo);
            try
            {
                idcidba.clearParameters();
                // Statements run one by one with no transaction, so a failure midway leaves the
                // earlier ones applied.
                foreach (string sql in sqls)
                    idcidba.executeUpdate(sql, null);
            }
            finally
            {
                idcidba.release();
            }
        }

        private static IDCIDBAccess getDBAccess(DCIDBConnInfo dbInfo)
        {
            // The as cast yields null if the context object is not an IDCIDBAccess, and the
            // callers' first call on it then throws NullReferenceException.
            return ContextRegistry.GetContext().GetObject("IDCIDBAccess", new object[] { dbInfo }) as IDCIDBAccess;
        }
    }
}
