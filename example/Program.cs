using System;
using System.Windows.Forms;
using Melrovik.Client.AutoUpdater;
using Melrovik.Client.AutoUpdater.UI;

namespace Example
{
    /// <summary>
    /// A host for the library: stops the client's processes in its install folder, then shows the
    /// finishing page until it closes itself or 完成 is clicked.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Example <applicationPath> <processName>");
                return 1;
            }
            StartupArgs startupArgs = new StartupArgs();
            startupArgs.ApplicationPath = args[0];
            startupArgs.ProcessName = args[1];
            UpdaterContext.Instance.Args = startupArgs;
            TraceManager.Info(startupArgs.ToString());

            GlobalHelper.KillProcesses(GlobalHelper.GetNeedKillProcess(), UpdaterContext.Instance.ApplicationPath);

            FormOver form = new FormOver();
            // The countdown calls this on a timer thread, so the form is closed through Invoke.
            form.UpgradeOverHandler = () => form.Invoke(new MethodInvoker(form.Close));
            form.Shown += (sender, e) => form.StartTime();
            Application.Run(form);
            return 0;
        }
    }
}
