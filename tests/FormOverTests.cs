/*
 * Checks the two ways the finishing page ends. One is the countdown, which runs on real time while
 * the test pumps the message loop. The other is the 完成 button, clicked after the page's main panel
 * has been moved into another form. Both tests count calls to UpgradeOverHandler.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Melrovik.Client.AutoUpdater.UI;
using Xunit;

namespace Melrovik.Client.AutoUpdater.Tests
{
    public class FormOverTests
    {
        /// <summary>
        /// Runs queued window messages every 20 ms until done returns true or the limit passes, so
        /// timer and Invoke callbacks get a turn on this thread; on timeout it returns quietly and
        /// the asserts report the failure.
        /// </summary>
        static void Pump(Func<bool> done, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void CountdownCallsUpgradeOverHandlerOnceAfterTenSeconds()
        {
            int calls = 0;
            using (FormOver form = new FormOver())
            {
                // Interlocked, as the countdown may call the handler from a timer thread.
                form.UpgradeOverHandler = () => Interlocked.Increment(ref calls);
                form.Show();
                Stopwatch watch = Stopwatch.StartNew();
                form.StartTime();

                Pump(() => calls > 0, 20000);
                long elapsed = watch.ElapsedMilliseconds;
                // Pumping 2.5 s past the first call gives a second call time to appear, so the
                // count of 1 proves the handler runs only once.
                Pump(() => false, 2500);

                Assert.InRange(elapsed, 9500, 14000);
                Assert.Equal(1, calls);
                Assert.Equal("1 秒后将自动运行客户通", form.Controls.Find("lab_Msg", true)[0].Text);
            }
        }

        [Fact]
        public void CompleteOnTheMainPanelInAHostFormCallsUpgradeOverHandlerAtOnce()
        {
            int calls = 0;
            using (FormOver page = new FormOver())
            using (Form host = new Form())
            {
                page.UpgradeOverHandler = () => calls++;
                host.Controls.Add(page.MainPanel);
                host.Show();

                ((Button)host.Controls.Find("but_Over", true)[0]).PerformClick();

                Assert.Equal(1, calls);
            }
        }
    }
}
