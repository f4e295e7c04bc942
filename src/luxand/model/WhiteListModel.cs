/*
 * Holds one white list entry: a card id, a card number, a boolean flag, an integer id and an
 * update time. Each property reads or writes its backing field directly, with no validation or
 * conversion.
 */
using System;

namespace vs.com.dalbero.gardenor.fdr.luxand.model
{
    class WhiteListModel
    {
        private String _cardid;
        private String _cardno;
        /// <summary>
        /// Defaults to false until it is assigned.
        /// </summary>
        private Boolean _flag;
        private int _id;
        private DateTime _updateTime;

        public String cardid
        {
            get { return this._cardid; }
            set { this._cardid = value; }
        }

        public String cardno
        {
            get { return this._cardno; }
            set { this._cardno = value; }
        }

        public Boolean flag
        {
            get { return this._flag; }
            set { this._flag = value; }
        }

        public int id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        public DateTime updateTime
        {
            get { return this._updateTime; }
            set { this._updateTime = value; }
        }
    }
}
