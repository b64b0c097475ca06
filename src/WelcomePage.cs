/*
 * Serves as the first wizard page, where the user picks a GNSS unit and a radio configuration.
 * Load fills both lists from the sheet, and every change of selection writes the pair, together
 * with the unit's default baud rate, back to the sheet. Radios that do not support the chosen unit
 * are drawn grayed. OnWizardNext refuses to move on for such a pair and appends the radio to the
 * sheet caption, which OnSetActive restores when the page is shown again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ConfRadio.Resources;

namespace ConfRadio
{
    public class WelcomePage : ConfigurationPage
    {
        private IContainer components;

        /// <summary>
        /// The sheet caption captured in Load, used as the base that the radio name is appended to.
        /// </summary>
        private string defaultCaptionText = "";
        private Label headerLabel;
        private ListBox radioListBox;
        private ListBox unitListBox;
        private Label unitLabel;
        private Label radioLabel;

        #region Constructor and other members

        public WelcomePage() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BUGFIX 1.5.0: Initialize the default product name on OnSetActive
        /// as the designer changes text property when selecting the control.
        /// </summary>
        /// <returns></returns>
        public override bool OnSetActive()
        {
            if (!base.OnSetActive())
                return false;
            // Resets the caption so that coming back to this page drops the " - radio" suffix
            // added by OnWizardNext.
            ConfigurationSheet.Text = defaultCaptionText;
            return base.OnSetActive();
        }

        /// <summary>
        /// Returns -1 to keep the wizard on this page when the chosen radio does not support the
        /// chosen unit. Otherwise it stores the radio and sets the caption to, for example, "Wizard
        /// - " followed by the radio's text.
        /// </summary>
        public override int OnWizardNext()
        {
            RadioConfiguration radio = (RadioConfiguration) this.radioListBox.SelectedItem;
            GNSSUnit unit = (GNSSUnit)this.unitListBox.SelectedItem;

            // Don't allow to go on if the radio doesn't support the unit
            if (!radio.IsSupportingUnit(unit))
                return -1;

            ConfigurationSheet.SelectedRadioConfiguration = (RadioConfiguration)radioListBox.SelectedItem;
            ConfigurationSheet.Text = defaultCaptionText + " - " + ConfigurationSheet.SelectedRadioConfiguration;
            
            return base.OnWizardNext();
        }

        #endregion

        #region GUI behaviour

        /// <summary>
        /// Overrides the Dispose method to clean up the component list.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.headerLabel = new System.Windows.Forms.Label();
            this.radioListBox = new System.Windows.Forms.ListBox();
            this.unitListBox = new System.Windows.Forms.ListBox();
            this.unitLabel = new System.Windows.Forms.Label();
            this.radioLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // footerLabel
            // 
            this.footerLabel.Location = new System.Drawing.Point(433, 384);
            this.footerLabel.Size = new System.Drawing.Size(144, 13);
            this.footerLabel.Text = "Then, click Next to continue.";
            // 
            // headerLabel
            // 
            this.headerLabel.AutoSize = true;
            this.headerLabel.Location = new System.Drawing.Point(80, 20);
            this.headerLabel.Name = "headerLabel";
            this.headerLabel.Size = new System.Drawing.Size(162, 13);
            this.headerLabel.TabIndex = 0;
            this.headerLabel.Text = "Please, check your configuration";
            // 
            // radioListBox
            // 
            this.radioListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.radioListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.radioListBox.IntegralHeight = false;
            this.radioListBox.Location = new System.Drawing.Point(282, 85);
            this.radioListBox.MinimumSize = new System.Drawing.Size(4, 50);
            this.radioListBox.Name = "radioListBox";
            this.radioListBox.Size = new System.Drawing.Size(191, 160);
            this.radioListBox.TabIndex = 0;
            this.radioListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.radioListBox_DrawItem);
            this.radioListBox.SelectedIndexChanged += new System.EventHandler(this.radioListBox_SelectedIndexChanged);
            this.radioListBox.DoubleClick += new System.EventHandler(this.radioListBox_DoubleClick);
            // 
            // unitListBox
            // 
            this.unitListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.unitListBox.IntegralHeight = false;
            this.unitListBox.Location = new System.Drawing.Point(83, 85);
            this.unitListBox.MinimumSize = new System.Drawing.Size(4, 50);
            this.unitListBox.Name = "unitListBox";
            this.unitListBox.Size = new System.Drawing.Size(150, 160);
            this.unitListBox.TabIndex = 12;
            this.unitListBox.SelectedIndexChanged += new System.EventHandler(this.unitListBox_SelectedIndexChanged);
            // 
            // unitLabel
            // 
            this.unitLabel.AutoSize = true;
            this.unitLabel.Location = new System.Drawing.Point(80, 69);
            this.unitLabel.Name = "unitLabel";
            this.unitLabel.Size = new System.Drawing.Size(97, 13);
            this.unitLabel.TabIndex = 13;
            this.unitLabel.Text = "1. Select your Unit:";
            // 
            // radioLabel
            // 
            this.radioLabel.AutoSize = true;
            this.radioLabel.Location = new System.Drawing.Point(279, 69);
            this.radioLabel.Name = "radioLabel";
            this.radioLabel.Size = new System.Drawing.Size(106, 13);
            this.radioLabel.TabIndex = 14;
            this.radioLabel.Text = "2. Select your Radio:";
            // 
            // WelcomePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.headerLabel);
            this.Controls.Add(this.radioLabel);
            this.Controls.Add(this.unitLabel);
            this.Controls.Add(this.radioListBox);
            this.Controls.Add(this.unitListBox);
            this.Name = "WelcomePage";
            this.SubTitle = "This wizard helps you configure radio for your GNSS system.";
            this.Title = "Welcome to the Radio Configuration Wizard";
            this.Load += new System.EventHandler(this.WelcomePage_Load);
            this.Controls.SetChildIndex(this.unitListBox, 0);
            this.Controls.SetChildIndex(this.radioListBox, 0);
            this.Controls.SetChildIndex(this.unitLabel, 0);
            this.Controls.SetChildIndex(this.radioLabel, 0);
            this.Controls.SetChildIndex(this.headerLabel, 0);
            this.Controls.SetChildIndex(this.footerLabel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Runs once when the page loads and sets the selections in a fixed order.
        /// </summary>
        private void WelcomePage_Load(object sender, EventArgs e)
        {
            // Set List of available units
            this.unitListBox.Items.Add(GNSSUnit.PM500);
            this.unitListBox.Items.Add(GNSSUnit.PM800);
            this.unitListBox.Items.Add(GNSSUnit.PF500);
            this.unitListBox.Items.Add(GNSSUnit.PF800);
            this.unitListBox.Items.Add(GNSSUnit.PFLite);
            this.unitListBox.Items.Add(GNSSUnit.DirectToRadio);

            // Set List of radio configurations
            this.radioListBox.Items.AddRange(ConfigurationSheet.RadioConfigurationList.ToArray());
            // Setting the radio first lets the unit selection that follows write its unit into the
            // radio the sheet already holds.
            this.radioListBox.SelectedItem = ConfigurationSheet.SelectedRadioConfiguration;

            // Do that AFTER setting radio list
            this.unitListBox.SelectedItem = ConfigurationSheet.SelectedRadioConfiguration.GNSSUnit;

            // BUGFIX 1.5.0: Backup default text
            defaultCaptionText = ConfigurationSheet.Text;
        }

        /// <summary>
        /// Each list is applied only when it has a selection. The unit goes into the currently
        /// selected radio configuration, and the serial port takes that configuration's default
        /// baud rate.
        /// </summary>
        private void SetConfiguration()
        {
            if(this.radioListBox.SelectedItem != null)
                ConfigurationSheet.SelectedRadioConfiguration = (RadioConfiguration)this.radioListBox.SelectedItem;
            if (this.unitListBox.SelectedItem != null)
            {
                ConfigurationSheet.SelectedRadioConfiguration.GNSSUnit = (GNSSUnit)this.unitListBox.SelectedItem;
                ConfigurationSheet.SerialPort.BaudRate = ConfigurationSheet.SelectedRadioConfiguration.UnitComPortDefaultBaudRate;
            }
        }

        private void unitListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Redraw the entire radio list box
            this.radioListBox.Invalidate();
            SetConfiguration();
        }

        private void radioListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetConfiguration();
        }

        /// <summary>
        /// The list is owner-drawn, so this paints every row. An item is gray when no unit is
        /// selected or when the radio rejects the unit.
        /// </summary>
        private void radioListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // FR: On grise les radios qui ne supportent pas l'unité actuellement selectionnée.
            //     Comme on ne peut pas passer à l'étape suivante si la combinaison
            //     n'est pas supportée, il n'y aura pas de messages d'erreurs.
            GNSSUnit unit = (GNSSUnit)this.unitListBox.SelectedItem;
            RadioConfiguration radio = (RadioConfiguration)this.radioListBox.Items[e.Index];
            Color textcolor = (unit != null && radio.IsSupportingUnit(unit))?e.ForeColor:Color.FromKnownColor(KnownColor.GrayText);

            // On rafraichit le fond et on entoure le texte du focus si nécessaire
            e.DrawBackground();
            e.DrawFocusRectangle();
            using (SolidBrush brush = new SolidBrush(textcolor))
                e.Graphics.DrawString(this.radioListBox.Items[e.Index].ToString(),
                    e.Font, brush, e.Bounds);
        }

        private void radioListBox_DoubleClick(object sender, EventArgs e)
        {
            // An unsupported pair makes OnWizardNext return -1, which is what gets passed to
            // SetActivePage.
            ConfigurationSheet.SetActivePage(OnWizardNext());
        }
    }
}
