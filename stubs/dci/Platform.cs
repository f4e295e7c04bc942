// Stand-in for the types of the host platform ("DCI"/DDS system) that loads the applications:
// only the members that the applications call. Not the platform's own code.
using System;
using System.Collections.Generic;
using System.Data;
using Spring.Context;
using vs.com.dalbero.evdalor.telrerel.dci.ped.itf;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;

namespace vs.com.dalbero.quabenex.telrerel.dci.ped.itf
{
    public enum DCILogLevel
    {
        LOG_DEBUG = 1,
        INFO = 2,
        info = 2,
        operational = 3,
        failure = 4,
        ERROR = 5
    }

    public interface IDCILog
    {
        void write(int iLevel, string sMsg, object oValue);
    }
}

namespace vs.com.dalbero.evdalor.telrerel.dci.ped.itf
{
    public class DCIDBConnInfo
    {
        /// <summary>"sqlite" or "mysql"</summary>
        public string Provider { get; set; }
        public string ConnectionString { get; set; }
    }

    public interface IDCIConfiguration
    {
        IDictionary<string, DCIDBConnInfo> DBConnInfoMap { get; }
        IDictionary<string, object> GlobalParamMap { get; }
    }

    public interface IDCIDBAccess
    {
        void clearParameters();
        void addParameter(string sName, DbType dbType, object oValue);
        DataSet executeQuery(string sSql, IDbTransaction transaction);
        object executeScalar(string sSql, IDbTransaction transaction);
        int executeUpdate(string sSql, IDbTransaction transaction);
        void release();
    }

    public interface IDCITask
    {
        IDCITask ParentApplication { get; }
        void stop();
    }

    public interface IDCIApplication
    {
        IDCIConfiguration ConfigInfo { get; }
    }
}

namespace vs.com.dalbero.evdalor.telrerel.dci.ped.impl
{
    public class DCIProcessLife
    {
        private readonly IDCILog m_log;
        private readonly string m_sName;

        public DCIProcessLife(IDCILog log, string sName)
        {
            m_log = log;
            m_sName = sName;
        }

        /// <summary>The platform's heartbeat table is the log here.</summary>
        public void onHeartBeating()
        {
            m_log.write((int)DCILogLevel.LOG_DEBUG, "heartbeat " + m_sName, DateTime.Now);
        }
    }

    public abstract class DCIApplicationBase : IDCIApplication, IDCITask
    {
        private readonly IDCILog m_log;
        private volatile bool m_IsStopped = false;

        protected DCIApplicationBase(IDCIConfiguration idcic, IDCILog idcil)
        {
            ConfigInfo = idcic;
            m_log = idcil;
            DCIProcessLife = new DCIProcessLife(idcil, GetType().FullName);
        }

        public IDCIConfiguration ConfigInfo { get; private set; }
        public IDCITask ParentApplication { get; set; }
        public DCIProcessLife DCIProcessLife { get; private set; }
        public bool IsStopped { get { return m_IsStopped; } }

        public virtual bool init()
        {
            log(DCILogLevel.info, GetType().FullName + " init");
            return true;
        }

        public virtual bool start()
        {
            log(DCILogLevel.info, GetType().FullName + " start");
            return true;
        }

        public virtual void stop()
        {
            log(DCILogLevel.info, GetType().FullName + " stop");
            m_IsStopped = true;
        }

        public void log(int iLevel, string sMsg)
        {
            m_log.write(iLevel, sMsg, null);
        }

        public void log(DCILogLevel level, string sMsg)
        {
            log((int)level, sMsg);
        }
    }
}

namespace vs.com.dalbero.evdalor.telrerel.dci.wse
{
    public static class HttpListenerWrapper
    {
        /// <summary>No web listener runs here: it stays null.</summary>
        public static IApplicationContext SpringContext { get; set; }
    }
}
