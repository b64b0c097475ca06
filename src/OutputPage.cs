using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ConfRadio
{
    /// <summary>
    /// Page that shows the text of a run in a read-only box, one colour per OutputType; the
    /// selected radio configuration writes to it through IOutputManager.
    /// </summary>
    public class OutputPage : ConfigurationPage, IOutputManager
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RichTextBox outputRichTextBox;

        public OutputPage()
        {
            InitializeComponent();
        }

        #region IOutputManager
        public void OutputText(string text)
        {
            OutputText(text, OutputType.Info);
        }

        /// <summary>
        /// Appends the text at the end of the box in the colour of its type and keeps the end in
        /// view. The colour is set on the appended text itself, since a colour set on an empty
        /// selection does not reach text added after it on every runtime.
        /// </summary>
        public void OutputText(string text, OutputType type)
        {
            int start = outputRichTextBox.TextLength;
            outputRichTextBox.AppendText(text);
            outputRichTextBox.Select(start, outputRichTextBox.TextLength - start);
            outputRichTextBox.SelectionColor = OutputColor(type);
            outputRichTextBox.Select(outputRichTextBox.TextLength, 0);
            outputRichTextBox.ScrollToCaret();
        }
        #endregion

        public void OutputClear()
        {
            outputRichTextBox.Clear();
        }

        public void OutputError(string text)
        {
            OutputText(text, OutputType.Error);
        }

        public void OutputWarning(string text)
        {
            OutputText(text, OutputType.Warning);
        }

        public void OutputSuccess(string text)
        {
            OutputText(text, OutputType.Success);
        }

        public void OutputResult(string text)
        {
            OutputText(text, OutputType.Result);
        }

        private static Color OutputColor(OutputType type)
        {
            switch (type)
            {
                case OutputType.Warning:
                    return Color.DarkOrange;
                case OutputType.Error:
                    return Color.Red;
                case OutputType.Success:
                    return Color.Green;
                case OutputType.Result:
                    return Color.Blue;
                case OutputType.Alert:
                    return Color.Magenta;
                default:
                    return SystemColors.WindowText;
            }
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
            this.outputRichTextBox = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // outputRichTextBox
            // 
            this.outputRichTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.outputRichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outputRichTextBox.Location = new System.Drawing.Point(3, 3);
            this.outputRichTextBox.Name = "outputRichTextBox";
            this.outputRichTextBox.ReadOnly = true;
            this.outputRichTextBox.Size = new System.Drawing.Size(574, 375);
            this.outputRichTextBox.TabIndex = 0;
            this.outputRichTextBox.Text = "";
            // 
            // OutputPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.outputRichTextBox);
            this.Name = "OutputPage";
            this.Padding = new System.Windows.Forms.Padding(3, 3, 3, 22);
            this.Controls.SetChildIndex(this.outputRichTextBox, 0);
            this.Controls.SetChildIndex(this.footerLabel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
