/*
 * Plain data holder with an id, user id, view id, file extension, terminal number and a date. It
 * has no logic or checks, and the empty constructor leaves every field at its default: 0, null or
 * DateTime.MinValue.
 */
using System;

namespace RalnoRa.Entities
{
    public class PersonalDataExportLog
    {
        private int _id;
        private int _userId;
        private string _viewId;
        private string _fileExtension;
        private int _terminal;
        private DateTime _osDate;

        public PersonalDataExportLog()
        { }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public int UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public string ViewId
        {
            get { return _viewId; }
            set { _viewId = value; }
        }

        public string FileExtension
        {
            get { return _fileExtension; }
            set { _fileExtension = value; }
        }

        public int Terminal
        {
            get { return _terminal; }
            set { _terminal = value; }
        }

        /// <summary>
        /// OSDate is never set automatically; it stays DateTime.MinValue until assigned.
        /// </summary>
        public DateTime OSDate
        {
            get { return _osDate; }
            set { _osDate = value; }
        }
    }
}
