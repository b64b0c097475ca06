using System.IO.Ports;
using System.Windows.Forms;
using Microsoft.Win32;
using ConfRadio.Resources;
using StepWizard;
using System.ComponentModel;

namespace ConfRadio
{
    public partial class MainSheet : StepWizardForm
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainSheet));
            this.runningProgressBar = new System.Windows.Forms.ProgressBar();
            this.serialPort = new System.IO.Ports.SerialPort(this.components);
            this.footerPanel.SuspendLayout();
            this.headerPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.runningProgressBar);
            this.footerPanel.Location = new System.Drawing.Point(0, 516);
            this.footerPanel.Size = new System.Drawing.Size(582, 50);
            this.footerPanel.Controls.SetChildIndex(this.nextButton, 0);
            this.footerPanel.Controls.SetChildIndex(this.cancelButton, 0);
            this.footerPanel.Controls.SetChildIndex(this.backButton, 0);
            this.footerPanel.Controls.SetChildIndex(this.runningProgressBar, 0);
            this.footerPanel.Controls.SetChildIndex(this.finishButton, 0);
            this.footerPanel.Controls.SetChildIndex(this.m_gbAction, 0);
            // 
            // headerPanel
            // 
            this.headerPanel.Size = new System.Drawing.Size(582, 57);
            // 
            // pagePanel
            // 
            this.pagePanel.Size = new System.Drawing.Size(582, 459);
            // 
            // m_gbAction
            // 
            this.m_gbAction.Size = new System.Drawing.Size(582, 3);
            // 
            // m_gbBanner
            // 
            this.m_gbBanner.Size = new System.Drawing.Size(582, 3);
            // 
            // iconPictureBox
            // 
            this.iconPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("iconPictureBox.Image")));
            this.iconPictureBox.Location = new System.Drawing.Point(431, 0);
            this.iconPictureBox.Size = new System.Drawing.Size(151, 54);
            // 
            // runningProgressBar
            // 
            this.runningProgressBar.Location = new System.Drawing.Point(12, 17);
            this.runningProgressBar.MarqueeAnimationSpeed = 50;
            this.runningProgressBar.Name = "runningProgressBar";
            this.runningProgressBar.Size = new System.Drawing.Size(100, 18);
            this.runningProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.runningProgressBar.TabIndex = 5;
            this.runningProgressBar.Visible = false;
            // 
            // serialPort
            // 
            this.serialPort.BaudRate = 19200;
            this.serialPort.Handshake = System.IO.Ports.Handshake.XOnXOff;
            this.serialPort.RtsEnable = true;
            this.serialPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.serialPort_DataReceived);
            // 
            // MainSheet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(582, 566);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(560, 350);
            this.Name = "MainSheet";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Radio Configuration Wizard";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainSheet_KeyDown);
            this.footerPanel.ResumeLayout(false);
            this.headerPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar runningProgressBar;
        private System.IO.Ports.SerialPort serialPort;
    }
}
