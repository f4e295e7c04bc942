/*
 * Holds one face feature record in memory: an integer id, an employee number, a position string,
 * the raw feature bytes and a creation time. Each property reads or writes its backing field
 * directly, with no checks.
 */
using System;

namespace vs.com.dalbero.gardenor.fdr.luxand.model
{
    class LocalFaceFeatureModel
    {
        private int _id;
        private String _empNo;
        private String _position;
        private byte[] _faceFeature;
        private DateTime _createTime;

        public int id
        {
            get { return this._id; }
            set { this._id = value; }
        }
        public String empNo
        {
            get { return this._empNo; }
            set { this._empNo = value; }
        }
        public String position
        {
            get { return this._position; }
            set { this._position = value; }
        }
        /// <summary>
        /// The getter hands back the stored array itself, so changing its elements changes this
        /// record's feature data.
        /// </summary>
        public byte[] faceFeature
        {
            get { return this._faceFeature; }
            set { this._faceFeature = value; }
        }
        public DateTime createTime
        {
            get { return this._createTime; }
            set { this._createTime = value; }
        }
    }
}
