/*
 * Holds one recognition log entry as a plain mutable object: the kiosk, employee and card
 * identifiers, the employee name, a pass or fail result, a direction, a description, a creation
 * time and two similarity values. Every property only reads or writes its backing field, with no
 * validation, so any field left unset keeps its type's default: null for strings, zero for the id,
 * false for the result and the default DateTime.
 */
using System;

namespace vs.com.dalbero.gardenor.fdr.luxand.model
{
    class LocalRecognitionLogModel
    {
        private int _id;
        private String _kioskNo;
        private String _empNo;
        private String _cardNo;
        private String _empName;
        /// <summary>
        /// Stays false until it is set, so an entry that is never given a result reads as failed.
        /// </summary>
        private Boolean _result;
        private String _direction;
        private String _description;
        private DateTime _createTime;
        /// <summary>
        /// Both similarity values are strings, not numbers, so they must be parsed before they are
        /// compared or used in arithmetic.
        /// </summary>
        private String _maxSimilarity;
        private String _minSimilarity;

        public int id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        public String kioskNo
        {
            get { return this._kioskNo; }
            set { this._kioskNo = value; }
        }

        public String empNo
        {
            get { return this._empNo; }
            set { this._empNo = value; }
        }

        public String cardNo
        {
            get { return this._cardNo; }
            set { this._cardNo = value; }
        }

        public String empName
        {
            get { return this._empName; }
            set { this._empName = value; }
        }

        public Boolean result
        {
            get { return this._result; }
            set { this._result = value; }
        }

        public String direction
        {
            get { return this._direction; }
            set { this._direction = value; }
        }

        public String description
        {
            get { return this._description; }
            set { this._description = value; }
        }

        public DateTime createTime
        {
            get { return this._createTime; }
            set { this._createTime = value; }
        }

        public String maxSimilarity
        {
            get { return this._maxSimilarity; }
            set { this._maxSimilarity = value; }
        }

        public String minSimilarity
        {
            get { return this._minSimilarity; }
            set { this._minSimilarity = value; }
        }
    }
}
