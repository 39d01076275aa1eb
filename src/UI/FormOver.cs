using System;
using System.Timers;
using System.Windows.Forms;
namespace Melrovik.Client.AutoUpdater.UI
{
    public partial class FormOver : Form
    {
        public Panel MainPanel
        {
            get { return mainPanel; }
        }
        public UpgradeOverHandler UpgradeOverHandler;

        public FormOver()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The label already shows 10 at start. Ticks 1 to 9 show 9 down to 1, and tick 10 calls
        /// UpgradeOverHandler, which makes ten seconds.
        /// </summary>
        private int _surplusSecond = 9;

        /// <summary>
        /// 启动计时器
        /// </summary>
        public void StartTime()
        {
            System.Timers.Timer aTimer = new System.Timers.Timer(1000);
            aTimer.Elapsed += new System.Timers.ElapsedEventHandler(ShowMsg);
            aTimer.AutoReset = true;
            aTimer.Enabled = true;
            lab_Msg.Disposed += (sender, e) => aTimer.Dispose();
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread, so label changes must go through Invoke.
        /// UpgradeOverHandler is called once on that thread, not the UI thread, and the timer stops.
        /// </summary>
        private void ShowMsg(object source, ElapsedEventArgs e)
        {
            if (_surplusSecond > 0)
            {
                lab_Msg.Invoke(new MethodInvoker(() =>
                {
                    lab_Msg.Text = string.Format("{0} 秒后将自动运行客户通", _surplusSecond);
                }));
                _surplusSecond--;
            }
            else
            {
                ((System.Timers.Timer)source).Stop();
                this.UpgradeOverHandler();
            }
        }

        private void but_Over_Click(object sender, EventArgs e)
        {
            UpgradeOverHandler();
        }
    }
}
