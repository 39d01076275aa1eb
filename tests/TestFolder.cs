/*
 * Gives tests a new temp folder and a way to read what TraceManager logged during one action.
 */
using System;
using System.IO;

namespace Melrovik.Client.AutoUpdater.Tests
{
    static class TestFolder
    {
        public static string New()
        {
            // A GUID in the name keeps folders from separate tests and runs apart.
            string path = Path.Combine(Path.GetTempPath(), "updater-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>What lands in AutoUpdater.log while the action runs.</summary>
        public static string LogOf(Action action)
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoUpdater.log");
            // Takes the log's length before the action so only text added afterwards is read; with
            // no log yet, reading starts at 0.
            long start = File.Exists(log) ? new FileInfo(log).Length : 0;
            action();
            // ReadWrite sharing lets the file open while TraceManager may still append to it.
            using (FileStream stream = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Position = start;
                return new StreamReader(stream).ReadToEnd();
            }
        }
    }
}
