/*
 * Reads from and writes to a remote database through one handle, which is obtained in the
 * constructor and shared by every method. It pages face records with their feature blobs, fetches
 * whitelist rows changed since a given time, and looks up an employee by card. It also pushes
 * local data: single feature updates, recognition logs, error logs and card numbers. Each method
 * clears the shared parameter list before binding, so values from one call do not carry into the
 * next. The two read methods set flags on StoreSyncForm once their rows are mapped.
 */
using System;
using System.Collections.Generic;
using vs.com.dalbero.evdalor.telrerel.dci.ped.itf;
using System.Data;
using vs.com.dalbero.gardenor.fdr.luxand.model;
using System.Data.Common;
using vs.com.dalbero.gardenor.fdr.util;
using vs.com.dalbero.gardenor.fdr.luxand.view;

namespace vs.com.dalbero.gardenor.fdr.luxand.controller
{
    class RemoteDataAccessDAL
    {
        /// <summary>
        /// Shared by all methods, so each call must clear the parameters left by the previous call
        /// before binding its own.
        /// </summary>
        IDCIDBAccess m_idcidba;
        public RemoteDataAccessDAL()
        {
            m_idcidba  = DDSHelper.getRemoteDBAccess(true, "Default_Remote_MyTest");
        }

        #region 从sql获取人脸信息
        /// <summary>
        /// Returns one page of face rows with update_time at or after dtStartAt, ordered ascending
        /// so that offsets stay consistent between pages. LIMIT :StartPosition,:PageSize skips
        /// StartPosition rows and returns at most PageSize rows; for example, 200 and 100 give the
        /// 201st to 300th matching rows.
        /// </summary>
        public List<FaceModel> getFacePicture(DateTime dtStartAt, int StartPosition, int PageSize)
        {
            List<FaceModel> flms = new List<FaceModel>();

            m_idcidba.clearParameters();
            m_idcidba.addParameter("StartAt", DbType.DateTime, dtStartAt);
            m_idcidba.addParameter("StartPosition", DbType.Int32, StartPosition);
            m_idcidba.addParameter("PageSize", DbType.Int32, PageSize);

            DataTable dt = m_idcidba.executeQuery(
                @"
SELECT a.empno, a.card_id, a.empname, a.site_id, a.pic_num, a.feature1, a.feature2, a.feature3, a.feature4, a.feature5, a.feature6, a.feature7, a.feature8, a.feature9, a.feature10, a.update_time, a.create_time, a.disable, a.ip, a.mac 
FROM face_picture a 
WHERE update_time >= :StartAt 
ORDER BY a.update_time asc 
LIMIT :StartPosition,:PageSize
", null).Tables[0];

            foreach (DataRow dr in dt.Rows)
            {
                FaceModel flm = new FaceModel
                {
                    cardNo = dr["card_id"].ToString(),
                    empNo = dr["empno"].ToString(),
                    empName = dr["empname"].ToString()
                };

                List<byte[]> faceFeatures = new List<byte[]>();
                // Takes feature1 onward until the first NULL, the same rule getFace applies to the
                // local faces table.
                for (int i = 1; i <= 10; i++)
                {
                    byte[] faceFeature = dr["feature" + i.ToString()] == DBNull.Value ? null : (byte[])dr["feature" + i.ToString()];
                    if (faceFeature == null)
                    {
                        break;
                    }

                    faceFeatures.Add(faceFeature);
                }
                flm.faceFeatures = faceFeatures;

                flm.updateTime = (DateTime)dr["update_time"];
                flm.createTime = (DateTime)dr["create_time"];

                flms.Add(flm);
            }

            // Set only after every row has mapped; an exception from the query or a cast leaves
            // the flag unchanged.
            StoreSyncForm.SyncResult = true;
            return flms;
        }

        // Get White List records
        public List<WhiteListModel> getWhiteList(DateTime dtStartAt) 
        {
            // Fetches every whitelist row with updatetime at or after dtStartAt, in a single
            // unpaged query and with no filter on flag.
            List<WhiteListModel> wlms = new List<WhiteListModel>();

            m_idcidba.clearParameters();
            m_idcidba.addParameter("StartAt", DbType.DateTime, dtStartAt);

            DataTable dt = m_idcidba.executeQuery(
                @"
SELECT * 
FROM face_white_list 
WHERE updatetime >= :StartAt
", null).Tables[0];

            foreach (DataRow dr in dt.Rows)
            {
                // id must come back as a 32-bit integer for the cast to succeed; flag is true only
                // when its text is "1".
                WhiteListModel wlm = new WhiteListModel
                {
                    id = (Int32)dr["id"],
                    cardid = dr["cardid"].ToString(),
                    cardno = dr["cardno"].ToString(),
                    updateTime = (DateTime)dr["updatetime"],
                    flag = dr["flag"].ToString() == "1" ? true : false
                };

                wlms.Add(wlm);
            }

            StoreSyncForm.WhiteListSyncResult = true;
            return wlms;
        }
        #endregion

        #region 通过ORACLE获取员工是否存在
        public string[] FindEMPData(string sCardID)
        {
            // Filled as {CARDID, EMPNAME, EMPNO} from the first row matching sCardID; null is
            // returned when no row matches.
            string[] strValue = new string[3];

            m_idcidba.clearParameters();
            m_idcidba.addParameter("CARDID", DbType.String, sCardID);

            DataTable dt = m_idcidba.executeQuery(
                @"
SELECT EMPNO,EMPNAME,CARDID 
FROM EMPCARD_GG_RLSB 
WHERE CARDID=:CARDID
", null).Tables[0];

            foreach (DataRow dr in dt.Rows)
            {
                strValue[0] = dr["CARDID"].ToString();
                strValue[1] = dr["EMPNAME"].ToString();
                strValue[2] = dr["EMPNO"].ToString();
                return strValue;
            }
            return null;
        }
        #endregion

        #region face_picture_record
        /// <summary>
        /// Counts remote face rows using the same update_time &gt;= filter as getFacePicture,
        /// giving the total to page over.
        /// </summary>
        public int getFacePictureCount(DateTime startTime)
        {
            m_idcidba.clearParameters();
            m_idcidba.addParameter("update_time", DbType.DateTime, startTime);
            return Convert.ToInt32(m_idcidba.executeScalar("SELECT count(*) FROM face_picture WHERE update_time >= :update_time", null));
        }

        public int updateFaceFeature(LocalFaceFeatureModel lffm)
        {
            int featureIndex;
            // position must parse to a number from 1 to 10. "3" updates feature3, while "0", "11"
            // or "x" returns 0 without a query. Because of this check, only feature1 to feature10
            // can be named in the SQL.
            if (!int.TryParse(lffm.position, out featureIndex) || featureIndex < 1 || featureIndex > 10) return 0;

            m_idcidba.clearParameters();
            m_idcidba.addParameter("EmpNo", DbType.String, lffm.empNo);
            m_idcidba.addParameter("feature", DbType.Binary, lffm.faceFeature);

            int returnValue = m_idcidba.executeUpdate(
                string.Format(
@"
update face_picture set feature{0} = :feature where empNo = :EmpNo
", featureIndex),
                null);
            return returnValue;
        }
        #endregion

        #region face_recognition_log
        /// <summary>
        /// Copies a local log row to face_recognize_log: kioskNo goes to device_ip, createTime goes
        /// to triggerTime and result is sent as a boolean; direction is not sent.
        /// </summary>
        public int saveRecognitionLog(LocalRecognitionLogModel llm)
        {
            m_idcidba.clearParameters();
            m_idcidba.addParameter("device_ip", DbType.String, llm.kioskNo);
            m_idcidba.addParameter("empNo", DbType.String, llm.empNo);
            m_idcidba.addParameter("cardNo", DbType.String, llm.cardNo);
            m_idcidba.addParameter("empName", DbType.String, llm.empName);
            m_idcidba.addParameter("result", DbType.Boolean, llm.result);
            m_idcidba.addParameter("description", DbType.String, llm.description);
            m_idcidba.addParameter("triggerTime", DbType.DateTime, llm.createTime);
            m_idcidba.addParameter("maxSimilarity", DbType.String, llm.maxSimilarity);
            m_idcidba.addParameter("minSimilarity", DbType.String, llm.minSimilarity);

            int returnValue = m_idcidba.executeUpdate(@"
INSERT INTO face_recognize_log(device_ip, empNo, cardNo, empName, result, description,triggerTime, maxSimilarity, minSimilarity) 
VALUES(:device_ip, :empNo, :cardNo, :empName, :result, :description, :triggerTime, :maxSimilarity, :minSimilarity)
", null);
            return returnValue;
        }
        #endregion

        #region face_system_error_log
        /// <summary>
        /// Sends only deviceip and errormsg; the local id and createtime are not passed.
        /// </summary>
        public int saveSystemErrorLog(LocalErrorLogModel lelm)
        {
            m_idcidba.clearParameters();
            m_idcidba.addParameter("deviceip", DbType.String, lelm.deviceip);
            m_idcidba.addParameter("errormsg", DbType.String, lelm.errormsg);

            int returnValue = m_idcidba.executeUpdate(@"
INSERT INTO errorlog(deviceip, errormsg) VALUES(:deviceip, :errormsg)
", null);
            return returnValue;
        }
        #endregion

        /// <summary>
        /// Sets card_id on every face_picture row for empno and returns how many rows changed,
        /// which is 0 when no row has that empno.
        /// </summary>
        public int updateFaceCardNum(string cardID,string empNo)
        {
            m_idcidba.clearParameters();
            m_idcidba.addParameter("card_id", DbType.String, cardID);
            m_idcidba.addParameter("empno", DbType.String, empNo);

            int returnValue = m_idcidba.executeUpdate(@"
UPDATE face_picture SET card_id=:card_id WHERE empno=:empno
", null);
            return returnValue;
        }
    }
}
