/*
 * Drives the wizard step that opens a serial link to the unit and runs the selected radio
 * configuration's connection sequence. When the page becomes active it shows the configuration's
 * HTML help and fills the PC port list, where Bluetooth ports get an icon, and the radio port
 * list. Pressing Next disables the port controls, sets up and empties the serial port, then starts
 * the configuration. Each acknowledgement either advances the configuration or, once its state
 * reads ConnectionSuccessful, ends the run. A negative acknowledgement, a timeout or a user cancel
 * also ends the run, re-enabling the controls and closing the port, while success moves to the
 * next page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO.Ports;
using System.Windows.Forms;

using ConfRadio.Properties;

namespace ConfRadio
{
    public class ConnectionPage : ConfigurationPage
    {
        #region local class

        /// <summary>
        /// Why a run ended; EndConnection uses it to pick the message shown and to choose between
        /// closing the port and advancing the wizard.
        /// </summary>
        private enum EndConnectionCause
        {
            OK,
            KO,
            TimeOut,
            Cancel
        }

        #endregion

        #region private variables and constants

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.WebBrowser connectionWebBrowser;
        private System.Windows.Forms.Button comPortSettingsButton;
        private System.Windows.Forms.Label comPortLabel;
        private System.Windows.Forms.ComboBox comPortComboBox;
        private System.Windows.Forms.GroupBox pcPortGroupBox;
        private System.Windows.Forms.GroupBox radioPortGroupBox;
        private System.Windows.Forms.Label radioPortLabel;
        private System.Windows.Forms.ComboBox radioPortComboBox;

        #endregion

        #region local methods

        private void UpdateHtmlHelp()
        {
            // The help path is taken relative to the program folder, so the page shows the help
            // file named by the selected radio configuration.
            string file = System.IO.Path.Combine(Application.StartupPath, ConfigurationSheet.SelectedRadioConfiguration.HtmlHelp);
            connectionWebBrowser.Url = new Uri(file);
        }

        private void UpdatePortList()
        {
            comPortComboBox.Items.Clear();
            comPortComboBox.Items.AddRange(SerialPort.GetPortNames());
            // The list is rebuilt from the ports present now; if the saved port name is not among
            // them, nothing is selected.
            comPortComboBox.SelectedItem = ConfigurationSheet.SerialPort.PortName;
        }

        private void UpdateRadioPortList()
        {
            radioPortComboBox.Items.Clear();
            radioPortComboBox.Items.AddRange(ConfigurationSheet.SelectedRadioConfiguration.PortNames.ToArray());
            radioPortComboBox.SelectedItem = ConfigurationSheet.SelectedRadioConfiguration.PortName;
            // A choice is offered only when there is more than one radio port; with one port or
            // none the group box is hidden.
            radioPortGroupBox.Visible = (radioPortComboBox.Items.Count > 1);
        }

        private void StartConnection()
        {
            // Only Cancel stays usable while the run is in progress, so OnQueryCancel is the
            // user's way out.
            Sheet.SetWizardState(StepWizard.WizardState.ONLY_CANCEL_ENABLED);

            ConfigurationSheet.RunningIndicator = true;
            EnableControls(false);
            // Lets the disabled controls and the running indicator repaint before the port setup
            // and the start of the sequence.
            Application.DoEvents();

            // Port setup and queue emptying both come before Start, which begins the sequence that
            // OnAckReceived then drives.
            ConfigurationSheet.SetupPort((string)comPortComboBox.SelectedItem);
            ConfigurationSheet.EmptySerialQueue();

            ConfigurationSheet.SelectedRadioConfiguration.Start(this);
        }

        private void ContinueConnection()
        {
            // Called after each accepted acknowledgement: ConnectionSuccessful ends the run as OK,
            // and any other state asks the configuration for its next step.
            switch (ConfigurationSheet.SelectedRadioConfiguration.CurrentState)
            {
                case RadioConfiguration.State.ConnectionSuccessful:
                    EndConnection(EndConnectionCause.OK);
                    break;
                default:
                    ConfigurationSheet.SelectedRadioConfiguration.Continue(this);
                    break;
            }
        }

        private void EndConnection(EndConnectionCause cause)
        {
            StopTimer();

            ConfigurationSheet.RunningIndicator = false;

            // Only TimeOut cancels the configuration here, because the Cancel cause comes from
            // OnQueryCancel, which has already cancelled it; OK and Cancel show no message.
            switch (cause)
            {
                case EndConnectionCause.TimeOut:
                    ConfigurationSheet.SelectedRadioConfiguration.Cancel();
                    MessageBox.Show(global::ConfRadio.Resources.ErrorMsg.UnitConnectionError, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                case EndConnectionCause.KO:
                    MessageBox.Show(global::ConfRadio.Resources.ErrorMsg.UnitBadResponse, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                default:
                    break;
            }

            Sheet.SetWizardState(StepWizard.WizardState.RESET);

            EnableControls(true);

            // The port stays open only on OK, when the wizard moves to the next page; every other
            // cause closes it, and the next Next press sets it up again through StartConnection.
            switch (cause)
            {
                case EndConnectionCause.OK:
                    Sheet.SetActivePage(Sheet.CurrentPageIndex + 1);
                    break;
                default:
                    ConfigurationSheet.SerialPort.Close();
                    break;
            }
        }

        private void EnableControls(bool enable)
        {
            comPortComboBox.Enabled = enable;
            comPortSettingsButton.Enabled = enable;
            radioPortComboBox.Enabled = enable;
        }

        #endregion

        #region events management

        /// <summary>
        /// The PC port list is owner-drawn; index -1 gets only the background and the focus
        /// rectangle.
        /// </summary>
        private void comPortComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();

            if (e.Index >= 0)
            {
                string itemText = comPortComboBox.Items[e.Index].ToString();

                // A drawing failure is ignored so that the Bluetooth icon and the focus rectangle
                // are still drawn.
                try
                {
                    using (SolidBrush brush = new SolidBrush(e.ForeColor))
                        e.Graphics.DrawString(itemText, e.Font, brush, e.Bounds);
                }
                catch
                {
                }

                // Names come from ComPortSettings.BluetoothPortNames, refreshed in OnSetActive. A
                // match gets the icon right-aligned: bounds ending at x 100 with a 16-pixel-wide
                // icon draw it from x 84.
                if (ComPortSettings.BluetoothPortNames.Contains(itemText))
                {
                    try
                    {
                        Icon icon = global::ConfRadio.Properties.Resources.BtIcon;
                        e.Graphics.DrawIconUnstretched(icon, new Rectangle(e.Bounds.Right - icon.Width, e.Bounds.Top, icon.Width, e.Bounds.Height));
                    }
                    catch
                    {
                    }
                }
            }

            e.DrawFocusRectangle();
        }

        private void comPortSettingsButton_Click(object sender, EventArgs e)
        {
            // The port is closed before its settings are edited, and the dialog receives the port
            // selected in the list.
            ConfigurationSheet.SerialPort.Close();
            // With no port selected, the saved port name is kept.
            ConfigurationSheet.SerialPort.PortName = (string) comPortComboBox.SelectedItem ?? ConfigurationSheet.SerialPort.PortName;
            ComPortSettingsForm form = new ComPortSettingsForm(ConfigurationSheet.SerialPort);

            // Settings are applied only on OK; the list selection then follows the port name,
            // which the dialog may have changed.
            if (form.ShowDialog() == DialogResult.OK)
            {
                form.ComPortSettings.ApplyTo(ConfigurationSheet.SerialPort);
                comPortComboBox.SelectedItem = ConfigurationSheet.SerialPort.PortName;
            }
        }

        private void radioPortComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores the chosen radio port on the selected configuration, which StartConnection
            // later starts.
            ConfigurationSheet.SelectedRadioConfiguration.PortName = (string)radioPortComboBox.SelectedItem;
        }

        #endregion

        #region constructors and destructors

        public ConnectionPage()
        {
            InitializeComponent();
        }

        #endregion

        #region private methods - dispose

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.connectionWebBrowser = new System.Windows.Forms.WebBrowser();
            this.comPortSettingsButton = new System.Windows.Forms.Button();
            this.comPortLabel = new System.Windows.Forms.Label();
            this.comPortComboBox = new System.Windows.Forms.ComboBox();
            this.pcPortGroupBox = new System.Windows.Forms.GroupBox();
            this.radioPortGroupBox = new System.Windows.Forms.GroupBox();
            this.radioPortComboBox = new System.Windows.Forms.ComboBox();
            this.radioPortLabel = new System.Windows.Forms.Label();
            this.pcPortGroupBox.SuspendLayout();
            this.radioPortGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // connectionWebBrowser
            // 
            this.connectionWebBrowser.AllowWebBrowserDrop = false;
            this.connectionWebBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.connectionWebBrowser.IsWebBrowserContextMenuEnabled = false;
            this.connectionWebBrowser.Location = new System.Drawing.Point(3, 3);
            this.connectionWebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.connectionWebBrowser.Name = "connectionWebBrowser";
            this.connectionWebBrowser.Size = new System.Drawing.Size(570, 328);
            this.connectionWebBrowser.TabIndex = 3;
            this.connectionWebBrowser.Url = new System.Uri("", System.UriKind.Relative);
            this.connectionWebBrowser.WebBrowserShortcutsEnabled = false;
            // 
            // comPortSettingsButton
            // 
            this.comPortSettingsButton.Location = new System.Drawing.Point(147, 19);
            this.comPortSettingsButton.Name = "comPortSettingsButton";
            this.comPortSettingsButton.Size = new System.Drawing.Size(92, 23);
            this.comPortSettingsButton.TabIndex = 1;
            this.comPortSettingsButton.Text = "Settings...";
            this.comPortSettingsButton.UseVisualStyleBackColor = true;
            this.comPortSettingsButton.Click += new System.EventHandler(this.comPortSettingsButton_Click);
            // 
            // comPortLabel
            // 
            this.comPortLabel.AutoSize = true;
            this.comPortLabel.Location = new System.Drawing.Point(6, 24);
            this.comPortLabel.Name = "comPortLabel";
            this.comPortLabel.Size = new System.Drawing.Size(29, 13);
            this.comPortLabel.TabIndex = 7;
            this.comPortLabel.Text = "Port:";
            // 
            // comPortComboBox
            // 
            this.comPortComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comPortComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comPortComboBox.FormattingEnabled = true;
            this.comPortComboBox.Location = new System.Drawing.Point(41, 20);
            this.comPortComboBox.Name = "comPortComboBox";
            this.comPortComboBox.Size = new System.Drawing.Size(100, 21);
            this.comPortComboBox.Sorted = true;
            this.comPortComboBox.TabIndex = 0;
            this.comPortComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comPortComboBox_DrawItem);
            // 
            // pcPortGroupBox
            // 
            this.pcPortGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pcPortGroupBox.Controls.Add(this.comPortComboBox);
            this.pcPortGroupBox.Controls.Add(this.comPortLabel);
            this.pcPortGroupBox.Controls.Add(this.comPortSettingsButton);
            this.pcPortGroupBox.Location = new System.Drawing.Point(3, 341);
            this.pcPortGroupBox.Name = "pcPortGroupBox";
            this.pcPortGroupBox.Size = new System.Drawing.Size(250, 49);
            this.pcPortGroupBox.TabIndex = 12;
            this.pcPortGroupBox.TabStop = false;
            this.pcPortGroupBox.Text = "Unit connected to PC:";
            // 
            // radioPortGroupBox
            // 
            this.radioPortGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radioPortGroupBox.Controls.Add(this.radioPortComboBox);
            this.radioPortGroupBox.Controls.Add(this.radioPortLabel);
            this.radioPortGroupBox.Location = new System.Drawing.Point(259, 341);
            this.radioPortGroupBox.Name = "radioPortGroupBox";
            this.radioPortGroupBox.Size = new System.Drawing.Size(145, 49);
            this.radioPortGroupBox.TabIndex = 13;
            this.radioPortGroupBox.TabStop = false;
            this.radioPortGroupBox.Text = "Radio connected to unit:";
            // 
            // radioPortComboBox
            // 
            this.radioPortComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.radioPortComboBox.FormattingEnabled = true;
            this.radioPortComboBox.Location = new System.Drawing.Point(41, 20);
            this.radioPortComboBox.Name = "radioPortComboBox";
            this.radioPortComboBox.Size = new System.Drawing.Size(85, 21);
            this.radioPortComboBox.TabIndex = 0;
            this.radioPortComboBox.SelectedIndexChanged += new System.EventHandler(this.radioPortComboBox_SelectedIndexChanged);
            // 
            // radioPortLabel
            // 
            this.radioPortLabel.AutoSize = true;
            this.radioPortLabel.Location = new System.Drawing.Point(6, 24);
            this.radioPortLabel.Name = "radioPortLabel";
            this.radioPortLabel.Size = new System.Drawing.Size(29, 13);
            this.radioPortLabel.TabIndex = 0;
            this.radioPortLabel.Text = "Port:";
            // 
            // ConnectionPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.connectionWebBrowser);
            this.Controls.Add(this.pcPortGroupBox);
            this.Controls.Add(this.radioPortGroupBox);
            this.Name = "ConnectionPage";
            this.SubTitle = "Follow the instructions below to establish the connection.";
            this.Title = "Connection";
            this.Controls.SetChildIndex(this.radioPortGroupBox, 0);
            this.Controls.SetChildIndex(this.pcPortGroupBox, 0);
            this.Controls.SetChildIndex(this.connectionWebBrowser, 0);
            this.Controls.SetChildIndex(this.footerLabel, 0);
            this.pcPortGroupBox.ResumeLayout(false);
            this.pcPortGroupBox.PerformLayout();
            this.radioPortGroupBox.ResumeLayout(false);
            this.radioPortGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion

        #region public methods

        public override void OnAckReceived(bool ack, bool ignore, bool warning)
        {
            // Base handling runs first, and warning is passed only to it.
            base.OnAckReceived(ack, ignore, warning);

            // Either a positive or an ignored acknowledgement advances the sequence; anything else
            // ends the run as KO with the bad-response message.
            if (ack || ignore)
                ContinueConnection();
            else
                EndConnection(EndConnectionCause.KO);
        }

        #endregion

        #region protected methods

        public override bool OnSetActive()
        {
            UpdateHtmlHelp();

            // Bluetooth port names are refreshed before the list is filled, so the icon drawn by
            // comPortComboBox_DrawItem matches the ports present now.
            ComPortSettings.SearchBluetoothPortNames();
            UpdatePortList();
            UpdateRadioPortList();

            return base.OnSetActive();
        }

        public override int OnWizardNext()
        {
            // The page does not move here; EndConnection goes to the next page only after the
            // configuration reaches ConnectionSuccessful.
            StartConnection();
            return -1;
        }

        public override bool OnQueryCancel()
        {
            // During a run, Cancel stops only that run and returns false instead of the base
            // answer; outside a run, the base decides.
            if (ConfigurationSheet.SelectedRadioConfiguration.CurrentState == RadioConfiguration.State.Running)
            {
                ConfigurationSheet.SelectedRadioConfiguration.Cancel();
                EndConnection(EndConnectionCause.Cancel);
                return false;
            }
            else
                return base.OnQueryCancel();
        }

        protected override void OnTimeout()
        {
            // Base handling runs first, then the run ends as TimeOut, which cancels the
            // configuration, shows the connection error and closes the port.
            base.OnTimeout();
            EndConnection(EndConnectionCause.TimeOut);
        }

        #endregion
    }
}
