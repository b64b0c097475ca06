/*
 * Sends request strings to a radio over the owning sheet's serial port, as text or as bytes made
 * by a BinaryAdapter, and serves as a base for the wizard's configuration pages. One WinForms
 * timer has two roles, chosen by timerUse. In its delay role, the tick calls SendRequest again
 * with zero delay, which sends the stored request. In its timeout role, the tick calls the
 * overridable OnTimeout. OnAckReceived stops the timer, so an acknowledgement cancels a pending
 * delay or timeout. Cancelling or closing the page cancels the selected radio configuration unless
 * that configuration has reached Successful.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

namespace ConfRadio
{
    public class ConfigurationPage : StepWizard.StepWizardPage, IRequestManager
    {
	/// <summary>
	/// When set, each request is turned into bytes by this adapter and written as binary instead of
	/// as text.
	/// </summary>
	BinaryAdapter binAdapter;
        string request;
        int timeout;
        /// <summary>
        /// Tells requestTimer_Tick which job the shared timer is doing: a deferred send or a wait
        /// for a response.
        /// </summary>
        enum TimerUse {Delay, Timeout};
        TimerUse timerUse;

        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.Label footerLabel;
        private System.Windows.Forms.Timer requestTimer;

        public ConfigurationPage()
        {
            InitializeComponent();
        }

        public MainSheet ConfigurationSheet
        {
            get { return (MainSheet)Sheet; }
        }

        public bool FooterLabelVisible
        {
            get { return footerLabel.Visible; }
            set { footerLabel.Visible = value; }
        }

	public BinaryAdapter BinAdapter
        {
            get { return binAdapter; }
            set { binAdapter = value; }
        }

        public void StopTimer()
        {
            requestTimer.Stop();
        }

        /// <summary>
        /// SendRequest reads SerialRequestEOL when it actually writes, so a new terminator only
        /// affects requests sent after this call.
        /// </summary>
        public virtual void SetEOL(string requestEOL,
                                   string responseEOL, ReadStrategyType readStrategy)
        {
            ConfigurationSheet.SerialRequestEOL = requestEOL;
            ConfigurationSheet.SerialResponseEOL = responseEOL;
            ConfigurationSheet.SerialReadStrategy = readStrategy;
        }

        /// <summary>
        /// Both delay and timeout are in milliseconds, because they go straight into
        /// Timer.Interval. For example, SendRequest(500, r, 2000) stores r, sends it after 500 ms,
        /// and then waits 2000 ms before calling OnTimeout.
        /// </summary>
        public virtual void SendRequest(int delay, string request, int timeout)
        {
            if (delay > 0)
            {
                // Replies that arrive while the delay runs are flagged to be ignored; the flag is
                // cleared when the request is really sent.
                ConfigurationSheet.SerialResponseIgnored = true;
                this.request = request;
                this.timeout = timeout;
                timerUse = TimerUse.Delay;
                requestTimer.Interval = delay;
                requestTimer.Start();
            }
            else
            {
                ConfigurationSheet.SerialResponseIgnored = false;
                try
                {
		if (BinAdapter == null)
		{
		    Trace.Write('<');

                    // With a null or empty terminator the text is written raw. Otherwise NewLine
                    // is set to the terminator, so WriteLine appends it.
                    if (String.IsNullOrEmpty(ConfigurationSheet.SerialRequestEOL))
                    {
                        Trace.WriteLine(request);
                        // A closed port is reopened by SetupPort, using its current port name,
                        // before the write.
                        if (!ConfigurationSheet.SerialPort.IsOpen)
                            ConfigurationSheet.SetupPort(ConfigurationSheet.SerialPort.PortName);
                        ConfigurationSheet.SerialPort.Write(request);
                    }
                    else
                    {
                        Trace.WriteLine(request + "[NewLine]");
                        ConfigurationSheet.SerialPort.NewLine = ConfigurationSheet.SerialRequestEOL;
                        if (!ConfigurationSheet.SerialPort.IsOpen)
                            ConfigurationSheet.SetupPort(ConfigurationSheet.SerialPort.PortName);
                        ConfigurationSheet.SerialPort.WriteLine(request);
                    }
		}
		else
                {
		    string tracer = String.Empty;  		    
		    // The adapter fills tracer with a readable form of the bytes, and that form is what
		    // goes to the trace log.
		    byte[] bytes = binAdapter.StringToBinary(request, ref tracer);
		    Trace.Write('<');
		    Trace.WriteLine(tracer);
		    if (!ConfigurationSheet.SerialPort.IsOpen)
			ConfigurationSheet.SetupPort(ConfigurationSheet.SerialPort.PortName);
		    ConfigurationSheet.SerialPort.Write(bytes, 0, bytes.Length);
		}
                }
                catch (System.Exception)
                {
                }
                // The timeout is armed after the write attempt, whether or not the write raised an
                // exception. A timeout of zero or less arms nothing.
                if (timeout > 0)
                {
                    timerUse = TimerUse.Timeout;
                    requestTimer.Interval = timeout;
                    requestTimer.Start();
                }
            }
        }

        /// <summary>
        /// Every acknowledgement stops the timer, whatever its flags say.
        /// </summary>
        public virtual void OnAckReceived(bool ack, bool ignore, bool warning)
        {
            requestTimer.Stop();
        }

        public override bool OnQueryCancel()
        {
            // A configuration that already succeeded is left alone. Any other state is cancelled
            // before the page's base cancel logic runs.
            if (ConfigurationSheet.SelectedRadioConfiguration.CurrentState !=
                RadioConfiguration.State.Successful)
                ConfigurationSheet.SelectedRadioConfiguration.Cancel();

            return base.OnQueryCancel();
        }

        public override void OnClose()
        {
            if (ConfigurationSheet.SelectedRadioConfiguration.CurrentState !=
                RadioConfiguration.State.Successful)
                ConfigurationSheet.SelectedRadioConfiguration.Cancel();

            base.OnClose();
        }

        /// <summary>
        /// Empty hook: subclasses override it to react when no acknowledgement arrives in time.
        /// </summary>
        protected virtual void OnTimeout()
        {
        }

        private void requestTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first because a WinForms Timer keeps ticking at Interval;
            // stopping it makes each use fire once.
            requestTimer.Stop();
            if (timerUse == TimerUse.Delay)
                SendRequest(0, request, timeout);
            else if (timerUse == TimerUse.Timeout)
                OnTimeout();
        }

        /// 
        /// Clean up any resources being used.
        /// 
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// 
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// 
        private void InitializeComponent()
        {
          this.components = new System.ComponentModel.Container();
          this.footerLabel = new System.Windows.Forms.Label();
          this.requestTimer = new System.Windows.Forms.Timer(this.components);
          this.SuspendLayout();
          // 
          // footerLabel
          // 
          this.footerLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
          this.footerLabel.AutoSize = true;
          this.footerLabel.Location = new System.Drawing.Point(463, 384);
          this.footerLabel.Name = "footerLabel";
          this.footerLabel.Size = new System.Drawing.Size(114, 13);
          this.footerLabel.TabIndex = 11;
          this.footerLabel.Text = "Click Next to continue.";
          // 
          // requestTimer
          // 
          this.requestTimer.Tick += new System.EventHandler(this.requestTimer_Tick);
          // 
          // ConfigurationPage
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.Controls.Add(this.footerLabel);
          this.Name = "ConfigurationPage";
          this.Size = new System.Drawing.Size(580, 400);
          this.Title = "Configuration";
          this.ResumeLayout(false);
          this.PerformLayout();
        }
        #endregion
    }
}
