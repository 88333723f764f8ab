/*
 * Entity for a versioned file attachment that refers to its owner through a TABLEID and DATAID
 * pair rather than a navigation property. VERSIONNR and ISNEWEST hold the version state.
 */
using System;

namespace XTModel
{
    public class ATTACHMENT
    {
        public int AUTOID { get; set; }
        public short VERSIONNR { get; set; }
        public string ISNEWEST { get; set; }
        public int FILEID { get; set; }
        public short TABLEID { get; set; }
        public int DATAID { get; set; }
        public Nullable<int> EMPLOYEEID { get; set; }
        public Nullable<int> FILETYPE { get; set; }
        public string FILENAME { get; set; }
        public Nullable<System.DateTime> STORAGETIME { get; set; }
        public string REMARK { get; set; }
        public Nullable<int> CHECKOUTEMPID { get; set; }
        public Nullable<long> FILESIZE { get; set; }
        public string VERSIONCOMMENT { get; set; }
        public string MEMO { get; set; }
        /// <summary>
        /// UpdateFrom41To42 widens the LOCALFILEPATH column to VARCHAR(4096).
        /// </summary>
        public string LOCALFILEPATH { get; set; }
    }
}
