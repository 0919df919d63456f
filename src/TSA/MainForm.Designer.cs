using System.Collections.Generic;
using DongleParameter;

namespace TSA
{
    partial class MainForm
    {
        public delegate void DisplayMessagePanelInvoke(string _MessageText);
        public delegate void UpdateFormInvoke(string _ResultString, int _InvokeCode, object _otherParameter);
        public delegate void CloseMessagePanelInvoke();
        public delegate void RecInvoke();
        public delegate void UpdateHIDInvoke(List<TSADongleInfo> _TSADongle);
        public delegate void TSA2012TeeChartInvoke(int _ID);
        public delegate void TSA2015RefreshChartInvoke(TSADongleInfo _TSADongle);

        /// <summary>Clean up any resources being used.</summary>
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

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Name = "MainForm";
            this.Text = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
