namespace Melrovik.Client.AutoUpdater.UI
{
    partial class FormOver
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.mainPanel = new System.Windows.Forms.Panel();
            this.pnlUpdaterInfo = new System.Windows.Forms.Panel();
            this.lab_Msg = new System.Windows.Forms.Label();
            this.but_Over = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.mainPanel.SuspendLayout();
            this.pnlUpdaterInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.pnlUpdaterInfo);
            this.mainPanel.Controls.Add(this.label1);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(289, 227);
            this.mainPanel.TabIndex = 3;
            // 
            // pnlUpdaterInfo
            // 
            this.pnlUpdaterInfo.Controls.Add(this.label11);
            this.pnlUpdaterInfo.Controls.Add(this.lab_Msg);
            this.pnlUpdaterInfo.Controls.Add(this.but_Over);
            this.pnlUpdaterInfo.Controls.Add(this.label8);
            this.pnlUpdaterInfo.Controls.Add(this.label9);
            this.pnlUpdaterInfo.Location = new System.Drawing.Point(4, 33);
            this.pnlUpdaterInfo.Name = "pnlUpdaterInfo";
            this.pnlUpdaterInfo.Size = new System.Drawing.Size(272, 187);
            this.pnlUpdaterInfo.TabIndex = 11;
            // 
            // lab_Msg
            // 
            this.lab_Msg.AutoSize = true;
            this.lab_Msg.ForeColor = System.Drawing.SystemColors.AppWorkspace;
            this.lab_Msg.Location = new System.Drawing.Point(102, 123);
            this.lab_Msg.Name = "lab_Msg";
            this.lab_Msg.Size = new System.Drawing.Size(143, 12);
            this.lab_Msg.TabIndex = 15;
            this.lab_Msg.Text = "10 秒后将自动运行客户通";
            // 
            // but_Over
            // 
            this.but_Over.Location = new System.Drawing.Point(14, 118);
            this.but_Over.Name = "but_Over";
            this.but_Over.Size = new System.Drawing.Size(69, 23);
            this.but_Over.TabIndex = 14;
            this.but_Over.Text = "完成";
            this.but_Over.UseVisualStyleBackColor = true;
            this.but_Over.Click += new System.EventHandler(this.but_Over_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(7, 20);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(173, 12);
            this.label8.TabIndex = 12;
            this.label8.Text = "目前您所有的产品都是最新的。";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(7, 37);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(197, 12);
            this.label9.TabIndex = 13;
            this.label9.Text = "欢迎以后继续关注我们的产品更新。";
            // 
            // label1
            // 
            this.label1.AccessibleRole = System.Windows.Forms.AccessibleRole.OutlineButton;
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("SimSun", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(144, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "感谢使用在线升级";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(7, 54);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(185, 12);
            this.label11.TabIndex = 12;
            this.label11.Text = "您可以点击“完成”启动单多多。";
            // 
            // FormOver
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(289, 227);
            this.Controls.Add(this.mainPanel);
            this.Name = "FormOver";
            this.Text = "FormOver";
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.pnlUpdaterInfo.ResumeLayout(false);
            this.pnlUpdaterInfo.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel mainPanel;
        private System.Windows.Forms.Panel pnlUpdaterInfo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label lab_Msg;
        private System.Windows.Forms.Button but_Over;
        private System.Windows.Forms.Label label11;
    }
}
