// Stand-in for the host program of the platform ("DCI"/DDS system): loads conf/DCIConfig.xml, creates the
// application named on the command line (or, given none, the one that the configuration names) and runs
// init() and start() until the application stops (or Ctrl+C stops it). Not the platform's own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;
using Mono.Unix;
using Mono.Unix.Native;
using Spring.Context;
using Spring.Context.Support;
using vs.com.dalbero.evdalor.telrerel.dci.ped.impl;
using vs.com.dalbero.evdalor.telrerel.dci.ped.itf;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;

namespace DCIHost
{
    public static class Program
    {
        public static IApplicationContext LoadContext(string sConfigFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(sConfigFile);
            Dictionary<string, object> singletons = new Dictionary<string, object>
            {
                { "DCIConfiguration", new DCIConfiguration(doc.DocumentElement) },
                { "DCILog", new DCILog(Path.Combine("log", "dci.log")) }
            };
            IApplicationContext context = new XmlApplicationContext((XmlElement)doc.DocumentElement.SelectSingleNode("objects"), singletons);
            ContextRegistry.RegisterContext(context);
            return context;
        }

        public static int Main(string[] args)
        {
            // ProcessHelper.StartProcessByPro starts the host by a Windows path ("folder\\DCIHost.exe"): its folder
            // is then the one before the last '\\', and the assemblies beside it are looked up there
            string sFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location.Replace('\\', '/'));
            AppDomain.CurrentDomain.AssemblyResolve += delegate(object sender, ResolveEventArgs e)
            {
                string sAssembly = Path.Combine(sFolder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(sAssembly) ? Assembly.LoadFrom(sAssembly) : null;
            };
            Environment.CurrentDirectory = sFolder;
            string sConfigFile = Path.Combine("conf", "DCIConfig.xml");
            IApplicationContext context = LoadContext(sConfigFile);

            string sApplication = args.Length > 0 ? args[0] : ((DCIConfiguration)context["DCIConfiguration"]).Application;
            DCIApplicationBase application = (DCIApplicationBase)context.GetObject(sApplication);
            // Ctrl+C
            Thread signals = new Thread(delegate()
            {
                UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
                application.stop();
            });
            signals.IsBackground = true;
            signals.Start();

            if (application.init()) application.start();
            Environment.Exit(0);
            return 0;
        }
    }

    /// <summary>The &lt;dbconn&gt; and &lt;param&gt; elements of the configuration.</summary>
    public class DCIConfiguration : IDCIConfiguration
    {
        public DCIConfiguration(XmlElement root)
        {
            Application = root.GetAttribute("application");
            DBConnInfoMap = new Dictionary<string, DCIDBConnInfo>();
            foreach (XmlElement e in root.SelectNodes("dbconn"))
                DBConnInfoMap[e.GetAttribute("id")] = new DCIDBConnInfo { Provider = e.GetAttribute("provider"), ConnectionString = e.GetAttribute("connectionString") };
            GlobalParamMap = new Dictionary<string, object>();
            foreach (XmlElement e in root.SelectNodes("param"))
                GlobalParamMap[e.GetAttribute("name")] = e.GetAttribute("value");
        }

        public string Application { get; private set; }
        public IDictionary<string, DCIDBConnInfo> DBConnInfoMap { get; private set; }
        public IDictionary<string, object> GlobalParamMap { get; private set; }
    }

    /// <summary>Appends each entry to a log file.</summary>
    public class DCILog : IDCILog
    {
        private readonly string m_sFile;

        public DCILog(string sFile)
        {
            m_sFile = Path.GetFullPath(sFile);
            Directory.CreateDirectory(Path.GetDirectoryName(m_sFile));
        }

        public void write(int iLevel, string sMsg, object oValue)
        {
            string sLine = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}{4}", DateTime.Now, (DCILogLevel)iLevel, sMsg,
                oValue == null ? "" : " | ", oValue) + Environment.NewLine;
            lock (this) File.AppendAllText(m_sFile, sLine);
        }
    }
}
