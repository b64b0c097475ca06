/*
 * Shows a fixed-size dialog whose property grid edits a ComPortSettings built from a SerialPort.
 * OK and Cancel close it through DialogResult and are also bound to Enter and Escape. The edited
 * object can still be read through ComPortSettings after the dialog closes.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows.Forms;

namespace ConfRadio
{
    /// <summary>
    /// Dialog that edits a copy of the settings of a serial port; the port itself is left alone,
    /// and the caller applies ComPortSettings when the dialog returns OK.
    /// </summary>
    public class ComPortSettingsForm : Form
    {
        private ComPortSettings comPortSettings;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PropertyGrid comPortPropertyGrid;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        public ComPortSettingsForm(SerialPort serialPort)
        {
            InitializeComponent();
            comPortSettings = new ComPortSettings(serialPort);
            // The grid edits this object in place, so changes show up in ComPortSettings whichever
            // button closes the dialog. The caller acts on the dialog result.
            comPortPropertyGrid.SelectedObject = comPortSettings;
        }

        public ComPortSettings ComPortSettings
        {
            get { return comPortSettings; }
        }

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
            this.comPortPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // comPortPropertyGrid
            // 
            this.comPortPropertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comPortPropertyGrid.HelpVisible = false;
            this.comPortPropertyGrid.Location = new System.Drawing.Point(12, 12);
            this.comPortPropertyGrid.Name = "comPortPropertyGrid";
            this.comPortPropertyGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.comPortPropertyGrid.Size = new System.Drawing.Size(260, 130);
            this.comPortPropertyGrid.TabIndex = 0;
            this.comPortPropertyGrid.ToolbarVisible = false;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(116, 152);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(197, 152);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // ComPortSettingsForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(284, 187);
            this.Controls.Add(this.comPortPropertyGrid);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ComPortSettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Port settings";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
