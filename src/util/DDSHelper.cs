/*
 * Gives static access to shared configuration, database accessors and logging. Configuration comes
 * from the Spring context held by HttpListenerWrapper when one exists, and otherwise from a value
 * stored through the property setter. The key properties and both database getters read from that
 * configuration. Each database accessor is built once from the Spring registry and cached in a
 * static field, unless a rebuild is forced. Before building the local accessor, its tables are
 * created if the database does not exist. The static IDCILog field must be assigned before Log is
 * called.
 */
using System;
using Spring.Context;
using Spring.Context.Support;
using vs.com.dalbero.evdalor.telrerel.dci.ped.itf;
using vs.com.dalbero.evdalor.telrerel.dci.wse;
using vs.com.dalbero.gardenor.fdr.util;
using vs.com.dalbero.gardenor.helper;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;
using vs.Properties;

namespace vs.com.dalbero.gardenor.fdr.util
{
  internal class DDSHelper
  {
    /// <summary>
    /// Cached accessors shared by every caller, replaced only when a forced rebuild is requested.
    /// </summary>
    private static IDCIDBAccess s_idcidbaRemote = null;
    private static IDCIDBAccess s_idcidbaLocal = null;
    private static IDCIConfiguration s_IDCIConfiguration = null;

    public static string CryptionHelperKey2
    {
      get { return IDCIConfiguration.GlobalParamMap["CryptionHelperKey2"].ToString(); }
    }

    public static string CryptionHelperKey1
    {
      get { return IDCIConfiguration.GlobalParamMap["CryptionHelperKey1"].ToString(); }
    }

    /// <summary>
    /// True only when the parameter's text is exactly "1"; a value such as "true" or "yes" gives
    /// false.
    /// </summary>
    public static bool IsDebug
    {
      get { return IDCIConfiguration.GlobalParamMap["IsDebug"].ToString() == "1"; }
    }

    // 上位机数据库系统
    public static IDCIDBAccess getRemoteDBAccess(bool IsCreateForced = false, string sDBID = "Default_Remote_MyTest")
    {
      // Forcing a rebuild replaces the shared cached instance for all later callers, not just this
      // one.
      if (!IsCreateForced && s_idcidbaRemote != null)
        return s_idcidbaRemote;

      // 创建 IDCIDBAccess
      DCIDBConnInfo rdbInfo = IDCIConfiguration.DBConnInfoMap[sDBID];

      IApplicationContext context = ContextRegistry.GetContext();
      // The connection info is passed as a constructor argument to the Spring object named
      // IDCIDBAccess. The as-cast yields null if that object is of another type.
      s_idcidbaRemote = context.GetObject("IDCIDBAccess", new object[] { rdbInfo }) as IDCIDBAccess;

      return s_idcidbaRemote;
    }

    // 客户端数据库
    public static IDCIDBAccess getLocalDBAccess(bool IsCreateForced = false, string sDBID = "Default_Local")
    {
      if (!IsCreateForced && s_idcidbaLocal != null)
        return s_idcidbaLocal;

      // 创建 IDCIDBAccess
      DCIDBConnInfo ldbInfo = IDCIConfiguration.DBConnInfoMap[sDBID];

      // 判断数据库存在
      bool bUseDBAdmin = DBAdminHelper.IsExisted(ldbInfo);

      // 不存在数据库，创建
      if (!bUseDBAdmin)
      {
        // The faces table is keyed by empNo and has one required image/feature pair and nine
        // optional ones. The other tables hold recognition logs, the white list, error logs and
        // face updates.
        String[] sqls = new String[]{@"CREATE TABLE faces ( cardNo text NOT NULL,empNo text PRIMARY KEY NOT NULL, empName text NOT NULL,
faceImage1 blob NOT NULL, faceFeature1 blob NOT NULL,
faceImage2 blob , faceFeature2 blob ,
faceImage3 blob , faceFeature3 blob ,
faceImage4 blob , faceFeature4 blob ,
faceImage5 blob , faceFeature5 blob ,
faceImage6 blob , faceFeature6 blob ,
faceImage7 blob , faceFeature7 blob ,
faceImage8 blob , faceFeature8 blob ,
faceImage9 blob , faceFeature9 blob ,
faceImage10 blob , faceFeature10 blob ,
createTime DATETIME NOT NULL)", @"CREATE INDEX idxcreateTime ON faces (createTime);"
                                       , @"CREATE TABLE recognizeLog (
id integer PRIMARY KEY  NOT NULL ,
kioskNo text NOT NULL,
empNo text NOT NULL,
cardNo text NOT NULL,
empName text NOT NULL,
result text NOT NULL,
direction text NOT NULL,
description text NOT NULL,
createTime DATETIME NOT NULL,
maxSimilarity text,
minSimilarity text)",@"CREATE TABLE face_white_list (id integer PRIMARY KEY  NOT NULL ,
cardid text NOT NULL,
cardno text NOT NULL,
updatetime DATETIME NOT NULL,
flag bit Default 0 NOT NULL)"
, @"CREATE TABLE errorlog (id integer PRIMARY KEY  NOT NULL ,
errormsg text NOT NULL,
deviceip text ,
createtime DATETIME NOT NULL)",
@"CREATE TABLE facesupdates (id integer PRIMARY KEY  NOT NULL,
empNo text NOT NULL,
position text NOT NULL,
faceFeature blob NOT NULL ,createTime DATETIME NOT NULL)"};


        // Creation runs only when the database is missing. An existing database is used as it is,
        // so edits to these statements never reach it.
        DBAdminHelper.createDB(ldbInfo, sqls);

      }
      IApplicationContext context = ContextRegistry.GetContext();
      s_idcidbaLocal = context.GetObject("IDCIDBAccess", new object[] { ldbInfo }) as IDCIDBAccess;

      return s_idcidbaLocal;
    }

    /// <summary>
    /// Climbs ParentApplication links to the topmost task and stops that task, rather than the one
    /// passed in.
    /// </summary>
    public static void terminateDDSSystem(IDCITask idcitRoot)
    {
      while (idcitRoot.ParentApplication != null)
        idcitRoot = idcitRoot.ParentApplication;

      if (idcitRoot != null)
        idcitRoot.stop();
    }
    public static IDCIConfiguration IDCIConfiguration
    {
      get
      {
        // With a Spring context present, the configuration is read from its XXX_App object and the
        // setter's value is ignored. Without one, the stored value is returned, and it is null
        // until set.
        IApplicationContext context = HttpListenerWrapper.SpringContext;
        if (context == null)
        {
            return s_IDCIConfiguration;
        }
        else
        {
            IDCIApplication idciAPP = context["XXX_App"] as IDCIApplication;
            return idciAPP.ConfigInfo;
        }
      }
      set { s_IDCIConfiguration = value; }
    }

    /// <summary>
    /// Has to be assigned before either Log overload runs.
    /// </summary>
    public static vs.com.dalbero.quabenex.telrerel.dci.ped.itf.IDCILog IDCILog;

    /// <summary>
    /// Sends the level as an integer together with oValue to IDCILog. It then prints only the
    /// message to the console, prefixed with a millisecond timestamp.
    /// </summary>
    public static void Log(DCILogLevel LogLevel, string sMsg, object oValue)
    {
      #region 将日志写入日志文件

      IDCILog.write((int)LogLevel, sMsg, oValue);

      #endregion

      #region 将日志输出到控制台

      Console.WriteLine("{0} █ {1}", DateTime.Now.ToString("HH:mm:ss.fff"), sMsg);

      #endregion
    }
    public static void Log(DCILogLevel LogLevel, string sMsg)
    {
      Log(LogLevel, sMsg, null);
    }
  }
}
