/*
 * Runs a radio configuration from a wizard page. Activating the page clears the output, empties
 * the serial queue, makes this page the selected configuration's output manager and asks the
 * configuration to continue. Each acknowledgement is printed as OK, warning, failed or error, and
 * then either moves the configuration on or ends it as failed. Every ending, whether success,
 * failure, cancel or timeout, stops the timer, prints the outcome, sends the user advise message,
 * enables Back and Finish again and closes the serial port.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;
using StepWizard;
using ConfRadio.Resources;

namespace ConfRadio
{
    public class RunningPage : OutputPage
    {
        #region Enum
        /// <summary>
        /// Reasons passed to EndConfiguration. Each one picks the final message, and KO and TimeOut
        /// also raise the advise message count.
        /// </summary>
        private enum EndConfigurationCause
        {
            OK,
            KO,
            TimeOut,
            Cancel
        }
        #endregion

        private IContainer components;

        public RunningPage()
        {
            InitializeComponent();
        }

        #region Overridden Methods
        public override void OnAckReceived(bool ack, bool ignore, bool warning)
        {
            base.OnAckReceived(ack, ignore, warning);
            if (ack)
            {
                if (warning)
                {
                    OutputWarning(Output.Warning + "\n");
                }
                else
                {
                    OutputSuccess(Output.OK + "\n");
                }
            }
            else if (ignore)
                OutputError(Output.Failed + "\n");
            else
                OutputError(Output.Error + "\n");

            // A step refused with ignore set prints "failed" but the run still goes on. Only a
            // refusal without ignore ends the run as KO.
            if (ack || ignore)
                ContinueConfiguration();
            else
                EndConfiguration(EndConfigurationCause.KO);
        }

        public override bool OnSetActive()
        {
            if (!base.OnSetActive())
                return false;
            StartConfiguration();
            return true;
        }

        /// <summary>
        /// While a run is in progress, cancelling stops the configuration and returns false, so the
        /// wizard stays open and shows the cancelled result.
        /// </summary>
        public override bool OnQueryCancel()
        {
            if (ConfigurationSheet.SelectedRadioConfiguration.CurrentState == RadioConfiguration.State.Running)
            {
                ConfigurationSheet.SelectedRadioConfiguration.Cancel();
                EndConfiguration(EndConfigurationCause.Cancel);
                return false;
            }
            return base.OnQueryCancel();
        }

        protected override void OnTimeout()
        {
            base.OnTimeout();
            EndConfiguration(EndConfigurationCause.TimeOut);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods
        private void StartConfiguration()
        {
            // Only Cancel is enabled during a run. EndConfiguration enables Back and Finish again.
            Sheet.SetWizardState(WizardState.WIZARD_CANCEL);
            ConfigurationSheet.RunningIndicator = true;
            OutputClear();
            FooterLabelVisible = false;
            ConfigurationSheet.EmptySerialQueue();
            // The output manager is set before Continue so that output from the first step already
            // reaches this page.
            ConfigurationSheet.SelectedRadioConfiguration.OutputManager = this;
            ConfigurationSheet.SelectedRadioConfiguration.Continue(this);
        }

        private void ContinueConfiguration()
        {
            // Continue moves one step forward. Only the Successful state ends the run here. Any
            // other state waits for the next acknowledgement.
            if (ConfigurationSheet.SelectedRadioConfiguration.Continue(this) == RadioConfiguration.State.Successful)
            {
                EndConfiguration(EndConfigurationCause.OK);
            }
        }

        private void EndConfiguration(EndConfigurationCause cause)
        {
            StopTimer();
            ConfigurationSheet.RunningIndicator = false;
            switch (cause)
            {
                case EndConfigurationCause.OK:
                    OutputResult("\n" + Output.Success);
                    break;
                case EndConfigurationCause.KO:
                    OutputError("\n" + Output.ConfigurationFailed);
                    ConfigurationSheet.SelectedRadioConfiguration.UserAdviseMessageCount++;
                    break;
                case EndConfigurationCause.Cancel:
                    OutputWarning("\n" + Output.Cancelled);
                    break;
                case EndConfigurationCause.TimeOut:
                    ConfigurationSheet.SelectedRadioConfiguration.UserAdviseMessageCount++;
                    // With a BinAdapter, a timeout is handled as a refused step. Ignore comes from
                    // ContinueOnFailure, so the run either goes on or ends as KO through
                    // OnAckReceived. The return skips the closing steps below because the KO path
                    // runs them itself.
                    if (this.BinAdapter == null)
                    {
                        OutputError("\n" + Output.TimeOut);
                        ConfigurationSheet.SelectedRadioConfiguration.Cancel();
                    }
                    else
                    {
                        OnAckReceived(false, ConfigurationSheet.SelectedRadioConfiguration.ContinueOnFailure, true);
                        return;
                    }
                    break;
            }
            ConfigurationSheet.SelectedRadioConfiguration.SendUserAdviseMessage();
            FooterLabelVisible = true;
            Sheet.SetWizardState(WizardState.WIZARD_ENABLE_BACK | WizardState.WIZARD_ENABLE_FINISH);
            // The serial port is closed last, after the advise message has been sent.
            ConfigurationSheet.CloseSerialPort();
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "RunningPage";
            this.SubTitle = "The wizard is now configuring the radio.";
            this.Title = "Running";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
