/*
 * Holds one person's face record as it moves between the remote face_picture table and the local
 * faces table: card and employee numbers, name, creation and update times, and feature blobs in
 * slot order.
 */
using System;
using System.Collections.Generic;

namespace vs.com.dalbero.gardenor.fdr.luxand.model
{
    public class FaceModel
    {
        private string m_cardNo;
        private DateTime m_createTime;
        private string m_empName;
        private string m_empNo;
        private List<byte[]> m_faceFeatures;
        private List<byte[]> m_faceImages;
        private DateTime m_updateTime;

        public String cardNo
        {
            get { return m_cardNo; }
            set { m_cardNo = value; }
        }

        public DateTime createTime
        {
            get { return m_createTime; }
            set { m_createTime = value; }
        }

        public String empName
        {
            get { return m_empName; }
            set { m_empName = value; }
        }

        public String empNo
        {
            get { return m_empNo; }
            set { m_empNo = value; }
        }

        /// <summary>
        /// The readers fill this list from slot 1 up to the first empty slot, so index 0 is slot 1;
        /// saveFacePicture writes the list back in the same order.
        /// </summary>
        public List<byte[]> faceFeatures
        {
            get { return m_faceFeatures; }
            set { m_faceFeatures = value; }
        }

        public List<byte[]> faceImages
        {
            get { return m_faceImages; }
            set { m_faceImages = value; }
        }

        /// <summary>
        /// Set by RemoteDataAccessDAL.getFacePicture; getFace leaves it at default(DateTime).
        /// </summary>
        public DateTime updateTime
        {
            get { return m_updateTime; }
            set { m_updateTime = value; }
        }
    }
}
