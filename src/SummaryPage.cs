using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using StepWizard;

namespace ConfRadio
{
    /// <summary>
    /// Last page of the wizard: lists the summary of the selected radio configuration.
    /// </summary>
    public class SummaryPage : ConfigurationPage
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox summaryTextBox;

        public SummaryPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The summary is read again on each visit, since the run may have changed it.
        /// </summary>
        public override bool OnSetActive()
        {
            if (!base.OnSetActive())
                return false;
            summaryTextBox.Lines = ConfigurationSheet.SelectedRadioConfiguration.Summary.ToArray();
            // No Back: the Running page does not start a finished run again, so it would hang.
            Sheet.SetWizardState(WizardState.IsFinishPage);
            return true;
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.summaryTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // footerLabel
            // 
            this.footerLabel.Text = "Click Finish to close.";
            // 
            // summaryTextBox
            // 
            this.summaryTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.summaryTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.summaryTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.summaryTextBox.Location = new System.Drawing.Point(3, 3);
            this.summaryTextBox.Multiline = true;
            this.summaryTextBox.Name = "summaryTextBox";
            this.summaryTextBox.ReadOnly = true;
            this.summaryTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.summaryTextBox.Size = new System.Drawing.Size(574, 375);
            this.summaryTextBox.TabIndex = 0;
            this.summaryTextBox.WordWrap = false;
            // 
            // SummaryPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.summaryTextBox);
            this.Name = "SummaryPage";
            this.Padding = new System.Windows.Forms.Padding(3, 3, 3, 22);
            this.SubTitle = "The wizard has finished; here is what was done.";
            this.Title = "Summary";
            this.Controls.SetChildIndex(this.summaryTextBox, 0);
            this.Controls.SetChildIndex(this.footerLabel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
