using System.IO;
namespace Melrovik.Client.AutoUpdater
{
    /// <summary>
    /// The one context of the updater process: the startup settings that the caller sets.
    /// </summary>
    public class UpdaterContext
    {
        private static readonly UpdaterContext _instance = new UpdaterContext();

        public static UpdaterContext Instance
        {
            get { return _instance; }
        }

        StartupArgs _args;

        public StartupArgs Args
        {
            get { return _args; }
            set { _args = value; }
        }

        /// <summary>
        /// Args.ApplicationPath as a full path, as it may be relative and IsSameDirectory compares it
        /// with the absolute folder of a process's main module.
        /// </summary>
        public string ApplicationPath
        {
            get { return Path.GetFullPath(Args.ApplicationPath); }
        }
    }
}
