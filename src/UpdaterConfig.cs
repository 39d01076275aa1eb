/*
 * Holds the description of one available update as plain settable values: a numeric version,
 * client type strings, a friendly name, a path, must-update and restart flags, detail text, a file
 * size and an MD5 string. No property validates or derives anything; each getter returns exactly
 * what its setter last stored, and unset fields keep their defaults of 0, false or null. ToString
 * is the only behaviour, rendering every value as a quoted, multi-line text block.
 */
namespace Melrovik.Client.AutoUpdater
{
    public class UpdaterConfig
    {
        private long mLastVersion;

        private string mLastClientType;

        private string mClientType;

        private string mFriendlyName;

        private string mPath;

        private bool mMustUpdate;

        private bool mNeedRestart;

        private string mDetail;

        private long mFileSize;

        /// <summary>
        /// Kept as a plain string; nothing here checks its length, case or hex format.
        /// </summary>
        private string md5;

        public long LastVersion
        {
            get
            {
                return this.mLastVersion;
            }
            set
            {
                this.mLastVersion = value;
            }
        }
        public string LastClientType
        {
            get
            {
                return this.mLastClientType;
            }
            set
            {
                this.mLastClientType = value;
            }
        }
        public string ClientType
        {
            get
            {
                return this.mClientType;
            }
            set
            {
                this.mClientType = value;
            }
        }
        public string FriendlyName
        {
            get
            {
                return this.mFriendlyName;
            }
            set
            {
                this.mFriendlyName = value;
            }
        }
        public string Path
        {
            get
            {
                return this.mPath;
            }
            set
            {
                this.mPath = value;
            }
        }
        public bool MustUpdate
        {
            get
            {
                return this.mMustUpdate;
            }
            set
            {
                this.mMustUpdate = value;
            }
        }
        public bool NeedRestart
        {
            get
            {
                return this.mNeedRestart;
            }
            set
            {
                this.mNeedRestart = value;
            }
        }
        public string Detail
        {
            get
            {
                return this.mDetail;
            }
            set
            {
                this.mDetail = value;
            }
        }
        /// <summary>
        /// The size is only stored and printed here; nothing in this class compares it against a
        /// real file.
        /// </summary>
        public long FileSize
        {
            get
            {
                return this.mFileSize;
            }
            set
            {
                this.mFileSize = value;
            }
        }
        public string MD5
        {
            get
            {
                return this.md5;
            }
            set
            {
                this.md5 = value;
            }
        }
        /// <summary>
        /// Builds a header line, then one quoted name/value line per property, each ending in CRLF
        /// except the last (MD5) line, which has no trailing line break.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("UpdateConfig: \r\n");
            // For example, LastVersion 42 yields the line `   LastVersion="42" ` followed by CRLF,
            // while a null string property formats as empty and prints as `""`.
            stringBuilder.AppendFormat("   LastVersion=\"{0}\" \r\n", this.LastVersion);
            stringBuilder.AppendFormat("   LastClientType=\"{0}\" \r\n", this.LastClientType);
            stringBuilder.AppendFormat("   FriendlyName =\"{0}\" \r\n", this.FriendlyName);
            stringBuilder.AppendFormat("   Path =\"{0}\" \r\n", this.Path);
            stringBuilder.AppendFormat("   MustUpdate =\"{0}\" \r\n", this.MustUpdate);
            // NeedRestart appears under the label MustCloseMainForm and, like MustUpdate, prints
            // as True or False.
            stringBuilder.AppendFormat("   MustCloseMainForm  =\"{0}\" \r\n", this.NeedRestart.ToString());
            stringBuilder.AppendFormat("   ClientType =\"{0}\" \r\n", this.ClientType);
            stringBuilder.AppendFormat("   FileSize =\"{0}\" \r\n", this.FileSize);
            stringBuilder.AppendFormat("   MD5 =\"{0}\" ", this.MD5);
            return stringBuilder.ToString();
        }
    }
}
