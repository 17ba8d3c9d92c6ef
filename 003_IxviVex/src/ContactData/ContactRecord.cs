/*
 * Holds a contact's name, phone and email, plus a record number kept behind get and set methods.
 */
using System;

namespace ContactData
{
    class ContactRecord
    {
        #region - Internal -
        private int recordNumber;

        public int GetRecordNumber()
        {
            return recordNumber;
        }

        public void SetRecordNumber(int value)
        {
            recordNumber = value;
        }
        #endregion

        #region - Public -
        public string Name;
        public string Phone { get; set; }
        public DateTime? GetOptionalDate()
        {
            return null;
        }
        public string Email { get; set; }
        /// <summary>
        /// Returns a fixed 50; nothing here stores or changes it.
        /// </summary>
        public int GetRetryLimit()
        {
            return 50;
        }
        #endregion
    }
}
