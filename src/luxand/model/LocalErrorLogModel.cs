/*
 * Carries one row of the local errorlog table: getErrorLogRecords fills it, saveSystemErrorLog
 * sends its deviceip and errormsg to the remote errorlog, and id identifies the local row for
 * deleteErrorLogByID.
 */
using System;

namespace vs.com.dalbero.gardenor.fdr.luxand.model
{
    class LocalErrorLogModel
    {
        private Int32 m_id;
        private string m_errormsg;
        private string m_deviceip;
        private DateTime m_createtime;

        public Int32 id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public string errormsg
        {
            get { return m_errormsg; }
            set { m_errormsg = value; }
        }

        public string deviceip
        {
            get { return m_deviceip; }
            set { m_deviceip = value; }
        }

        public DateTime createtime
        {
            get { return m_createtime; }
            set { m_createtime = value; }
        }
    }
}
