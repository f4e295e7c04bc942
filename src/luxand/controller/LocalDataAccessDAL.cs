/*
 * Reads and writes the kiosk's local database through handles from DDSHelper.getLocalDBAccess with
 * the "Default_Local" connection. It stores face records with up to ten feature blobs, a card
 * whitelist, a recognition log, an error log and a queue of pending feature changes. Each data
 * method takes its own handle and releases it in finally, and methods that bind values clear the
 * parameter list first. The constructor runs syncDBSchema before any query, so an older database
 * gains the similarity columns and the facesupdates table before they are used. The get...Records
 * methods read rows oldest first, and the matching delete...ByID methods remove them one id at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using vs.com.dalbero.evdalor.telrerel.dci.ped.itf;
using System.Data;
using vs.com.dalbero.gardenor.fdr.luxand.itf;
using vs.com.dalbero.gardenor.fdr.luxand.model;
using vs.com.dalbero.gardenor.fdr.util;
using System.Data.Common;
using vs.Properties;
using vs.com.dalbero.gardenor.helper;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;

namespace vs.com.dalbero.gardenor.fdr.luxand.controller
{
    /// <summary>
    /// Implements IFDRDataAccess against the local database; creating an instance may upgrade the
    /// schema and save the new schema number in user settings.
    /// </summary>
    class LocalDataAccessDAL : IFDRDataAccess
    {
        /// <summary>
        /// Schema number this code expects; syncDBSchema compares it with the dbnumber saved in
        /// user settings, and the constructor stores it there after an upgrade.
        /// </summary>
        private static int m_dbno = 3;

        #region 白名单访问
        /// <summary>
        /// Filters on cardid when it is non-empty, otherwise on cardno; the test only picks the
        /// column name, and the value is always bound as :FilterValue.
        /// </summary>
        public WhiteListModel FindWhiteList(string cardid, string cardno)
        {
            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {
            

                idcidba.clearParameters();
                idcidba.addParameter("FilterValue", DbType.String, string.IsNullOrEmpty(cardid) ? cardno : cardid);
                DataTable dt = idcidba.executeQuery(
                     string.Format(@"
SELECT * FROM face_white_list WHERE {0}=:FilterValue
", string.IsNullOrEmpty(cardid) ? "cardno" : "cardid"), null).Tables[0];

                foreach (DataRow dr in dt.Rows)
                {
                    // Only the first matching row is returned, and null is returned when none
                    // matches; the direct casts need updatetime to come back as DateTime and flag
                    // as bool, and a NULL in either throws.
                    WhiteListModel wlm = new WhiteListModel
                    {
                        cardid = dr["cardid"].ToString(),
                        cardno = dr["cardno"].ToString(),
                        updateTime = (DateTime)dr["updatetime"],
                        flag = (bool)dr["flag"]
                    };

                    return wlm;
                }
            }
            finally
            {
                if(idcidba != null)idcidba.release();
            }
            return null;
        }

        /// <summary>
        /// Counts every row in faces rather than distinct card numbers; the handle is released even
        /// if the scalar cannot be converted to an int.
        /// </summary>
        public int getCardNoTotal()
        {
            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {
            

                int totalCardNo = Convert.ToInt32(idcidba.executeScalar("SELECT count(*) FROM faces", null));
                return totalCardNo;
            }
            finally
            {
                if (idcidba != null)idcidba.release();
            }
        }
        #endregion

        #region 员工信息访问

        /// <summary>
        /// Returns the newest createTime in faces as "yyyy-MM-dd HH:mm:ss" text, or null when there
        /// is none.
        /// </summary>
        public string getLatestUpdateTime()
        {
            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {
            

                // On an empty table MAX yields NULL; if that arrives as DBNull, its ToString is
                // empty and the next line returns null.
                string latestUpdateTime = idcidba.executeScalar("SELECT MAX (createTime) from faces", null).ToString();

                if (string.IsNullOrEmpty(latestUpdateTime)) return null;
                // Stripping "Z" stops Convert.ToDateTime from reading the text as UTC and shifting
                // it to local time, so the stored clock value is only reformatted.
                return Convert.ToDateTime(latestUpdateTime.Replace("Z", "")).ToString("yyyy-MM-dd HH:mm:ss");
            }
            finally
            {
                if (idcidba != null) idcidba.release();
            }
        }

        /// <summary>
        /// Appends one recognition row, with all values including the similarity scores bound as
        /// strings; the return is the affected row count, which is 1 when the insert succeeds.
        /// </summary>
        public int SaveLog(string kioskNo, string empNo, string cardNo, string empName, string result, string direction, string description, string maxSimilarity, string minSimilarity)
        {
            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {
            

                idcidba.clearParameters();
                idcidba.addParameter("kioskNo", DbType.String, kioskNo);
                idcidba.addParameter("empNo", DbType.String, empNo);
                idcidba.addParameter("cardNo", DbType.String, cardNo);
                idcidba.addParameter("empName", DbType.String, empName);
                idcidba.addParameter("result", DbType.String, result);
                idcidba.addParameter("direction", DbType.String, direction);
                idcidba.addParameter("description", DbType.String, description);
                idcidba.addParameter("maxSimilarity", DbType.String, maxSimilarity);
                idcidba.addParameter("minSimilarity", DbType.String, minSimilarity);

                // createTime is stamped by SQLite's strftime in local time at insert, not by the
                // caller, so its text has no zone marker or fraction.
                int rowEffected = idcidba.executeUpdate(@"
INSERT INTO recognizeLog (kioskNo, empNo, cardNo, empName, result, direction, description, createTime, maxSimilarity, minSimilarity) 
VALUES (:kioskNo, :empNo, :cardNo, :empName, :result, :direction, :description, strftime('%Y-%m-%d %H:%M:%S','now','localtime'), :maxSimilarity, :minSimilarity)
", null);
                return rowEffected;
            }
            finally
            {
                if (idcidba != null) idcidba.release();
            }
        }

        /// <summary>
        /// Because the number is saved only after an upgrade really ran, later instances see a
        /// stored number equal to m_dbno and skip the upgrade.
        /// </summary>
        public LocalDataAccessDAL()
        {
            // Check if there is any new database table need to be added
            // If there is, update the db no. in the user setting
            if (syncDBSchema())
            {
                DDSUserSettings.Default.dbnumber = m_dbno;
                DDSUserSettings.Default.Save();
            }
        }
        /// <summary>
        /// Looks up by cardNo when it is non-empty, otherwise by empNo, and upper-cases the key to
        /// match saveFacePicture, which stores both keys upper-cased. Returns null both when no row
        /// matches and when any step throws; the error is logged instead of being passed on.
        /// </summary>
        public FaceModel getFace(string cardNo, string empNo)
        {
            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {
            

                idcidba.clearParameters();
                if(string.IsNullOrEmpty(cardNo)) idcidba.addParameter("empNo", DbType.String, empNo.ToUpper());
                else idcidba.addParameter("cardNo", DbType.String, cardNo.ToUpper());

                DataTable dt = idcidba.executeQuery(
                    string.Format(
    @"
SELECT * FROM faces WHERE {0}
"
        , string.IsNullOrEmpty(cardNo) ? "empNo=:empNo" : "cardNo=:cardNo"), null).Tables[0];

                FaceModel fm = null;

                // If several rows match, each one overwrites fm, so the last row returned wins.
                foreach (DataRow dr in dt.Rows)
                {
                    fm = new FaceModel
                    {
                        cardNo = dr["cardNo"].ToString(),
                        empNo = dr["empNo"].ToString(),
                        empName = dr["empName"].ToString(),
                        createTime = (DateTime)dr["createTime"]
                    };

                    List<byte[]> faceFeatures = new List<byte[]>();
                    // Reads slots faceFeature1 to faceFeature10 and stops at the first NULL. For
                    // example, with slots 1, 2 and 4 filled the list holds two blobs and slot 4 is
                    // never read. saveFacePicture fills slots from the front, so for rows it wrote
                    // this gives exactly the stored count.
                    for (int i = 0; i < 10; i++)
                    {
                        byte[] faceFeature = dr["faceFeature" + (i + 1)] == DBNull.Value ? null : (byte[])dr["faceFeature" + (i + 1)];
                        if (faceFeature == null)
                        {
                            break;
                        }

                        faceFeatures.Add(faceFeature);
                    }
                    fm.faceFeatures = faceFeatures;
                    
                }
               
              
                return fm;
            }
            catch (Exception ex)
            {
                DDSHelper.Log(DCILogLevel.ERROR, "讀取人臉資料失敗：" + ex.Message);
                return null;
            }
            finally
            {
                if (idcidba != null) idcidba.release();
            }
        }

        /// <summary>
        /// Removes one queued feature change by its id; returns 0 when no row has that id.
        /// </summary>
        public int deleteFacesFeatureByID(int RecID)
        {
            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {
            

                idcidba.clearParameters();
                idcidba.addParameter("RecID", DbType.Int32, RecID);
                int rowEffected = idcidba.executeUpdate(@"
DELETE FROM facesupdates WHERE id=:RecID
", null);
                return rowEffected;
            }
            finally
            {
                if (idcidba != null) idcidba.release();
            }
        }

        /// <summary>
        /// Removes one local error log row by id; returns 0 when it is already gone.
        /// </summary>
        public int deleteErrorLogByID(int RecID)
        {
            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {
            

                idcidba.clearParameters();
                idcidba.addParameter("RecID", DbType.Int32, RecID);
                int rowEffected = idcidba.executeUpdate(@"
DELETE FROM errorlog WHERE id=:RecID
", null);
                return rowEffected;
            }
            finally
            {
                if (idcidba != null) idcidba.release();
            }
        }

        /// <summary>
        /// Removes one local recognition log row by id; returns 0 when no row has that id.
        /// </summary>
        public int deleteRecognitionLogByID(int RecID)
        {
            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {
            

                idcidba.clearParameters();
                idcidba.addParameter("RecID", DbType.Int32, RecID);
                int rowEffected = idcidba.executeUpdate(@"
DELETE FROM recognizeLog WHERE id=:RecID
", null);
                return rowEffected;
            }
            finally
            {
                if (idcidba != null) idcidba.release();
            }
        }

        /// <summary>
        /// Returns queued feature changes oldest first, so they can be applied in the order they
        /// were made; an empty queue gives an empty list, not null. The direct casts rely on the
        /// NOT NULL columns that syncDBSchema creates for facesupdates.
        /// </summary>
        public List<LocalFaceFeatureModel> getFaceFeatureRecords()
        {
            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {
            

                List<LocalFaceFeatureModel> lffms = new List<LocalFaceFeatureModel>();
                DataTable dt = idcidba.executeQuery(
                    @"
SELECT * FROM facesupdates ORDER BY createTime
", null).Tables[0];

                foreach (DataRow dr in dt.Rows)
                {
                    LocalFaceFeatureModel lffm = new LocalFaceFeatureModel
                    {
                        id = Convert.ToInt32(dr["id"]),
                        empNo = dr["empNo"].ToString(),
                        position = dr["position"].ToString(),
                        faceFeature = (byte[])dr["faceFeature"],
                        createTime = (DateTime)dr["createTime"]
                    };

                    lffms.Add(lffm);
                }

                return lffms;
            }
            finally
            {
                if (idcidba != null) idcidba.release();
            }
        }

        /// <summary>
        /// Returns error log rows oldest first; the id of each row is what deleteErrorLogByID
        /// takes.
        /// </summary>
        public List<LocalErrorLogModel> getErrorLogRecords()
        {
            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {
            

                List<LocalErrorLogModel> lelms = new List<LocalErrorLogModel>();
                DataTable dt = idcidba.executeQuery(
                    @"
SELECT * FROM errorlog ORDER BY createtime
", null).Tables[0];

                foreach (DataRow dr in dt.Rows)
                {
                    LocalErrorLogModel lelm = new LocalErrorLogModel
                    {
                        id = Convert.ToInt32(dr["id"]),
                        errormsg = dr["errormsg"].ToString(),
                        deviceip = dr["deviceip"].ToString(),
                        createtime = (DateTime)dr["createtime"]
                    };
                    lelms.Add(lelm);
                }
                return lelms;
            }
            finally
            {
                if (idcidba != null) idcidba.release();
            }
        }

        public List<LocalRecognitionLogModel> getRecognitionLogRecords()
        {
            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {
            

                List<LocalRecognitionLogModel> lrlms = new List<LocalRecognitionLogModel>();
                DataTable dt = idcidba.executeQuery(
                    @"
SELECT * FROM recognizeLog ORDER BY createTime
", null).Tables[0];

                foreach (DataRow dr in dt.Rows)
                {
                    LocalRecognitionLogModel lrlm = new LocalRecognitionLogModel
                    {
                        id = Convert.ToInt32(dr["id"]),
                        kioskNo = dr["kioskNo"].ToString(),
                        empNo = dr["empNo"].ToString(),
                        cardNo = dr["cardNo"].ToString(),
                        empName = dr["empName"].ToString(),
                        result = dr["result"].ToString() == "1" ? true : false,
                        direction = dr["direction"].ToString(),
                        description = dr["description"].ToString(),
                        createTime = (DateTime)dr["createTime"],
                        maxSimilarity = dr["maxSimilarity"].ToString(),
                        minSimilarity = dr["minSimilarity"].ToString()
                    };

                    lrlms.Add(lrlm);
                }

                return lrlms;
            }
            finally
            {
                if (idcidba != null) idcidba.release();
            }
        }
        #endregion

        #region 下载人脸信息及白名单

        /// <summary>
        /// Same steps as getLatestUpdateTime, but over face_white_list.updatetime, with the same
        /// "Z" stripping and output format.
        /// </summary>
        public string getLatestWhiteListUpdateTime()
        {
            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {
            

                string latestWhiteListUpdateTime = idcidba.executeScalar("SELECT MAX (updatetime) from face_white_list", null).ToString();

                if (string.IsNullOrEmpty(latestWhiteListUpdateTime)) return null;
                return Convert.ToDateTime(latestWhiteListUpdateTime.Replace("Z", "")).ToString("yyyy-MM-dd HH:mm:ss");
            }
            finally
            {
                if (idcidba != null) idcidba.release();
            }
        }

        /// <summary>
        /// Stores one face record with upper-cased cardNo and empNo; INSERT or replace overwrites
        /// any existing faces row that conflicts on a unique or primary key. The faceImage columns
        /// are written as empty strings, and createTime is the caller's value.
        /// </summary>
        public int saveFacePicture(string cardNo,
            string empNo,
            string empName,
            DateTime createTime,
            List<byte[]> faceImages,
            List<byte[]> faceFeatures)
        {
            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {


                idcidba.clearParameters();
                idcidba.addParameter("cardNo", DbType.String, cardNo.ToUpper());
                idcidba.addParameter("empNo", DbType.String, empNo.ToUpper());
                idcidba.addParameter("empName", DbType.String, empName);
                idcidba.addParameter("createTime", DbType.DateTime, createTime);

                // Slot i gets faceFeatures[i-1] while the list has at least i items, otherwise
                // DBNull. With three features, slots 1 to 3 hold them and slots 4 to 10 are NULL;
                // items past the tenth are not stored.
                for (int i = 1; i <= 10; i++)
                {
                    if (faceFeatures.Count() >= i)
                    {
                        idcidba.addParameter("faceFeature" + i, DbType.Binary, faceFeatures[i - 1]);
                    }
                    else
                    {
                        idcidba.addParameter("faceFeature" + i, DbType.Binary, System.DBNull.Value);
                    }
                }

                int rowEffected = idcidba.executeUpdate(@"
INSERT or replace INTO faces(cardNo, empNo, empName, faceImage1, faceFeature1, faceImage2, faceFeature2, faceImage3, faceFeature3, faceImage4, faceFeature4, faceImage5, faceFeature5, faceImage6, faceFeature6, faceImage7, faceFeature7, faceImage8, faceFeature8, faceImage9, faceFeature9, faceImage10, faceFeature10, createTime) 
VALUES(:cardNo,:empNo,:empName,'',:faceFeature1,'',:faceFeature2,'',:faceFeature3,'',:faceFeature4,'',:faceFeature5,'',:faceFeature6,'',:faceFeature7,'',:faceFeature8,'',:faceFeature9,'',:faceFeature10,:createTime)
", null);
                return rowEffected;
            }
            finally
            {
                if (idcidba != null) idcidba.release();
            }
        }

        /// <summary>
        /// Queues one feature blob for an employee in facesupdates with the current local time.
        /// position is kept as text; RemoteDataAccessDAL.updateFaceFeature later accepts only
        /// values that parse to 1 to 10.
        /// </summary>
        public int SaveFeatureToUpdate(string position, byte[] faceFeature, string empNo)
        {
            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {
            

                idcidba.clearParameters();
                idcidba.addParameter("empNo", DbType.String, empNo.ToUpper());
                idcidba.addParameter("position", DbType.String, position);
                idcidba.addParameter("faceFeature", DbType.Binary, faceFeature);
                idcidba.addParameter("createTime", DbType.DateTime, DateTime.Now);

                int rowEffected = idcidba.executeUpdate(@"
INSERT or replace INTO facesupdates(empNo, position, faceFeature, createTime) VALUES(:empNo, :position, :faceFeature, :createTime)
", null);
                return rowEffected;
            }
            finally
            {
                if (idcidba != null) idcidba.release();
            }
        }

        /// <summary>
        /// Writes one whitelist row under the caller's id, upper-casing only cardno; INSERT or
        /// replace replaces any existing row that conflicts on a unique or primary key.
        /// </summary>
        public int saveWhiteList(int id, string cardid, string cardno, DateTime updatetime, bool flag)
        {
            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {


                idcidba.clearParameters();
                idcidba.addParameter("id", DbType.Int32, id);
                idcidba.addParameter("cardid", DbType.String, cardid);
                idcidba.addParameter("cardno", DbType.String, cardno.ToUpper());
                idcidba.addParameter("updatetime", DbType.DateTime, updatetime);
                idcidba.addParameter("flag", DbType.Boolean, flag);

                int rowEffected = idcidba.executeUpdate(@"
INSERT or replace INTO face_white_list(id, cardid, cardno, updatetime, flag) VALUES(:id,:cardid,:cardno,:updatetime,:flag)
", null);
                return rowEffected;
            }
            finally
            {
                if (idcidba != null) idcidba.release();
            }
        }
        #endregion

        #region 数据库管理

        // Sync database if there is any new database table need to be added
        public bool syncDBSchema()
        {
            // A settings read that throws counts as schema 0, the oldest, so every upgrade step
            // runs.
            int dbno = 0;
            try
            {
                dbno = DDSUserSettings.Default.dbnumber;
            }
            catch
            {
                dbno = 0;
            }

            IDCIDBAccess idcidba = DDSHelper.getLocalDBAccess(true, "Default_Local");
            try
            {
            

                // Upgrade steps run only when the stored number is below 3; a stored number above
                // m_dbno leaves the schema alone and returns false.
                if (dbno != m_dbno)
                {
                    if (dbno < 3)
                    {
                        // The condition 1 = 0 returns no rows but still fills the DataTable's
                        // columns, which is all the check needs. Columns.Contains falls back to a
                        // case-insensitive match, so "maxsimilarity" also finds a column named
                        // maxSimilarity.
                        DataTable recordTable = idcidba.executeQuery("select * from recognizeLog where 1 = 0 limit 1", null).Tables[0];
                        if (!recordTable.Columns.Contains("maxsimilarity"))
                        {
                            // Add new column
                            DBAdminHelper.alterDB(DDSHelper.IDCIConfiguration.DBConnInfoMap["Default_Local"], new string[] { "ALTER TABLE recognizeLog ADD COLUMN maxSimilarity text" });
                        }
                        if (!recordTable.Columns.Contains("minsimilarity"))
                        {
                            // Add new column
                            DBAdminHelper.alterDB(DDSHelper.IDCIConfiguration.DBConnInfoMap["Default_Local"], new string[] { "ALTER TABLE recognizeLog ADD COLUMN minsimilarity text" });
                        }
                        // IF NOT EXISTS makes this step harmless when facesupdates already exists,
                        // so a rerun after an interrupted upgrade can finish. The column checks
                        // above make the ALTER steps safe to repeat in the same way.
                        DBAdminHelper.alterDB(DDSHelper.IDCIConfiguration.DBConnInfoMap["Default_Local"], 
                            new string[] { "CREATE TABLE IF NOT EXISTS facesupdates (id integer PRIMARY KEY  NOT NULL, empNo text NOT NULL, position text NOT NULL, faceFeature blob NOT NULL , createTime DATETIME NOT NULL)" });
                        // true tells the constructor to save m_dbno as the new stored number.
                        return true;
                    }
                }
            }
            finally
            {
                if (idcidba != null) idcidba.release();
            }

            // false means no upgrade ran, so the stored number is left unchanged.
            return false;
        }
        #endregion
    }
}
