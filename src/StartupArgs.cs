/*
 * Holds the settings given to the updater at startup: a debug flag, client version and type,
 * install path, a process id and name, two download addresses and a database connection string.
 * Each is a plain get/set property over a private field, with no checks or defaults beyond the
 * field types. The class is marked Serializable, and ToString renders all nine properties as
 * attributes of one XML element, after an XML declaration.
 */
using System;
using System.Security;
using System.Text;
namespace Melrovik.Client.AutoUpdater
{
    /// <summary>
    /// Serializable allows formatter-based serialization of the nine private fields, which are the
    /// object's whole state.
    /// </summary>
    [Serializable]
    public class StartupArgs
    {

        /// <summary>
        /// 是否开启调试功能
        /// </summary>
        bool _debug;

        public bool Debug
        {
            get { return _debug; }
            set { _debug = value; }
        }

        /// <summary>
        /// 版本
        /// </summary>
        long _clientVersion;

        public long ClientVersion
        {
            get { return _clientVersion; }
            set { _clientVersion = value; }
        }

        /// <summary>
        /// 类型（餐厅、零售）
        /// </summary>
        string _clientType;

        public string ClientType
        {
            get { return _clientType; }
            set { _clientType = value; }
        }

        /// <summary>
        /// 系统安装的物理路径（本地路径，相对路径）
        /// </summary>
        string _applicationPath;

        public string ApplicationPath
        {
            get { return _applicationPath; }
            set { _applicationPath = value; }
        }

        /// <summary>
        /// 前台进程ID
        /// </summary>
        int _processID;

        public int ProcessID
        {
            get { return _processID; }
            set { _processID = value; }
        }

        /// <summary>
        /// 前台进程名
        /// </summary>
        string _processName;

        public string ProcessName
        {
            get { return _processName; }
            set { _processName = value; }
        }

        /// <summary>
        /// 更新包下载地址
        /// </summary>
        string _updateUrl;

        public string UpdateUrl
        {
            get { return _updateUrl ; }
            set { _updateUrl = value; }
        }
        /// <summary>
        /// 软授权年检功能，下载地址
        /// </summary>
        string _authoritiesDownloadUrl;

        public string AuthoritiesDownloadUrl
        {
            get { return _authoritiesDownloadUrl; }
            set { _authoritiesDownloadUrl = value; }
        }

        /// <summary>
        /// Holds the connection string text exactly as assigned. ToString escapes it like the other
        /// string properties.
        /// </summary>
        string _dbConnection;

        public string DBConnection
        {
            get { return _dbConnection; }
            set { _dbConnection = value; }
        }

        /// <summary>
        /// Writes one self-closing StartupArgs element with an attribute for each property, named
        /// after the property. Null strings come out as empty attributes, other strings are
        /// XML-escaped, and Debug is True or False.
        /// Example: &lt;StartupArgs Debug="False" ClientVersion="0" ClientType="" ... /&gt;.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The declaration comes first, so the result is a complete XML document with
            // StartupArgs as its only, root element.
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            sb.Append("<StartupArgs");
            // Debug, ClientVersion and ProcessID are written through their default formatting
            // without escaping, since they cannot hold markup characters.
            sb.AppendFormat(" Debug=\"{0}\"", Debug);
            sb.AppendFormat(" ClientVersion=\"{0}\"", ClientVersion);
            // SecurityElement.Escape turns <, >, ", ' and & into entities, e.g. a"b&c becomes
            // a&quot;b&amp;c, so a value cannot end its attribute early. For null it returns null,
            // which AppendFormat writes as nothing.
            sb.AppendFormat(" ClientType=\"{0}\"", SecurityElement.Escape(ClientType));
            sb.AppendFormat(" ApplicationPath=\"{0}\"", SecurityElement.Escape(ApplicationPath));
            sb.AppendFormat(" ProcessID=\"{0}\"", ProcessID);
            sb.AppendFormat(" ProcessName=\"{0}\"", SecurityElement.Escape(ProcessName));
            sb.AppendFormat(" UpdateUrl=\"{0}\"", SecurityElement.Escape(UpdateUrl));
            sb.AppendFormat(" AuthoritiesDownloadUrl=\"{0}\"", SecurityElement.Escape(AuthoritiesDownloadUrl));
            sb.AppendFormat(" DBConnection=\"{0}\"", SecurityElement.Escape(DBConnection));
            sb.Append(" />");
            return sb.ToString();
        }
    }
}
