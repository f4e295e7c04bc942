/*
 * Declares the contract for the face recognition data store. It covers reading all face, error-log
 * and recognition-log records, saving face pictures and white-list entries, looking up and
 * counting cards, and writing recognition logs. It also covers deleting single rows by their
 * record ID.
 */
using System;
using System.Collections.Generic;
using vs.com.dalbero.gardenor.fdr.luxand.model;

namespace vs.com.dalbero.gardenor.fdr.luxand.itf
{
    interface IFDRDataAccess
    {
        //Return Faces DB All Records
        List<LocalFaceFeatureModel> getFaceFeatureRecords();
        List<LocalErrorLogModel> getErrorLogRecords();
        List<LocalRecognitionLogModel> getRecognitionLogRecords();
       
        /// <summary>
        /// Images and features arrive as two separate lists, so the caller must keep them in
        /// matching order.
        /// </summary>
        int saveFacePicture(string cardNo, string empNo, string empName, DateTime createTime, List<byte[]> faceImages,List<byte[]> faceFeatures);
        string getLatestWhiteListUpdateTime();
        int saveWhiteList(int id,string cardid, string cardno, DateTime updateTime,bool flag);
        WhiteListModel FindWhiteList(string cardid, string cardno);
        int getCardNoTotal();
        string getLatestUpdateTime();
        /// <summary>
        /// Both similarity values are passed as text rather than as numbers.
        /// </summary>
        int SaveLog(string kioskNo, string empNo, string cardNo, string empName,
            string result, string direction, string description, string maxSimilarity, string minSimilarity);
        //Delete error Logs
        int deleteErrorLogByID(int RecID);
        // Delete a face record by ID
        int deleteFacesFeatureByID(int RecID);
        // Delete a recognition log by ID
        int deleteRecognitionLogByID(int RecID);


    }
}
