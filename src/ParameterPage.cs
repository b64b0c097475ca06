/*
 * Lets the user edit the selected radio configuration's parameters in a PropertyGrid and its
 * per-channel TX and RX frequencies in a DataGridView, as one page of a step wizard. OnSetActive
 * binds both controls to ConfigurationSheet.SelectedRadioConfiguration and adapts columns and
 * permissions to the radio type and to the current user's level. The grid's event handlers parse,
 * format, validate and paste frequency values, and each judgement comes from the configuration's
 * CheckFrequency. OnKillActive runs a chain of checks and opens the port, and any failure keeps
 * the wizard on this page. The load and save buttons stream the configuration's settings from and
 * to files the user picks.
 */
namespace ConfRadio
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System;
	using System.IO;
	using ConfRadio.Resources;
	using System.Collections.Generic;

	/// <summary>
	/// Wizard page whose controls are bound anew on every activation, so the shared
	/// SelectedRadioConfiguration is the only state carried between visits.
	/// </summary>
	public class ParameterPage : ConfigurationPage
	{
		/// <summary>
		/// Owns the BindingSource created in InitializeComponent, so Dispose releases it with the
		/// page.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private TableLayoutPanel parameterTableLayoutPanel;
		private GroupBox parametersGroupBox;
		private Button defaultValuesButton;
		private PropertyGrid radioParametersPropertyGrid;
		private GroupBox frequenciesGroupBox;
		private Button resetFrequenciesButton;
		private DataGridView frequenciesDataGridView;
		/// <summary>
		/// Designer binding to the Frequencies member of the RadioConfiguration type; OnSetActive
		/// replaces the grid's DataSource with the live list.
		/// </summary>
		private BindingSource frequenciesBindingSource;
		private DataGridViewTextBoxColumn channelDataGridViewTextBoxColumn;
		private DataGridViewTextBoxColumn tXDataGridViewTextBoxColumn;
		private DataGridViewTextBoxColumn rXDataGridViewTextBoxColumn;
		private Label noParameterLabel;
		private Button loadSettingsButton;
		private Button saveSettingsButton;

		/// <summary>
		/// Releases owned components only on explicit disposal, not from a finalizer, then lets the
		/// base page dispose its controls.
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
		/// Columns are added in the order Channel, TX, RX, so TX sits at index 1; GetTxColumnId and
		/// every "index greater than Channel" test depend on this order.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.parameterTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.parametersGroupBox = new System.Windows.Forms.GroupBox();
			this.noParameterLabel = new System.Windows.Forms.Label();
			this.defaultValuesButton = new System.Windows.Forms.Button();
			this.radioParametersPropertyGrid = new System.Windows.Forms.PropertyGrid();
			this.frequenciesGroupBox = new System.Windows.Forms.GroupBox();
			this.resetFrequenciesButton = new System.Windows.Forms.Button();
			this.frequenciesDataGridView = new System.Windows.Forms.DataGridView();
			this.channelDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.tXDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.rXDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.frequenciesBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.loadSettingsButton = new System.Windows.Forms.Button();
			this.saveSettingsButton = new System.Windows.Forms.Button();
			this.parameterTableLayoutPanel.SuspendLayout();
			this.parametersGroupBox.SuspendLayout();
			this.frequenciesGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.frequenciesDataGridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.frequenciesBindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// footerLabel
			// 
			this.footerLabel.Location = new System.Drawing.Point(302, 384);
			this.footerLabel.Size = new System.Drawing.Size(275, 13);
			this.footerLabel.Text = "Click Next to apply selected parameters and frequencies.";
			// 
			// parameterTableLayoutPanel
			// 
			this.parameterTableLayoutPanel.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.parameterTableLayoutPanel.AutoSize = true;
			this.parameterTableLayoutPanel.ColumnCount = 2;
			this.parameterTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.parameterTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.parameterTableLayoutPanel.Controls.Add(this.parametersGroupBox, 0, 0);
			this.parameterTableLayoutPanel.Controls.Add(this.frequenciesGroupBox, 1, 0);
			this.parameterTableLayoutPanel.Controls.Add(this.loadSettingsButton, 0, 1);
			this.parameterTableLayoutPanel.Controls.Add(this.saveSettingsButton, 1, 1);
			this.parameterTableLayoutPanel.Location = new System.Drawing.Point(3, 3);
			this.parameterTableLayoutPanel.Name = "parameterTableLayoutPanel";
			this.parameterTableLayoutPanel.RowCount = 2;
			this.parameterTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.parameterTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.parameterTableLayoutPanel.Size = new System.Drawing.Size(574, 378);
			this.parameterTableLayoutPanel.TabIndex = 0;
			// 
			// parametersGroupBox
			// 
			this.parametersGroupBox.Controls.Add(this.noParameterLabel);
			this.parametersGroupBox.Controls.Add(this.defaultValuesButton);
			this.parametersGroupBox.Controls.Add(this.radioParametersPropertyGrid);
			this.parametersGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.parametersGroupBox.Location = new System.Drawing.Point(3, 3);
			this.parametersGroupBox.Name = "parametersGroupBox";
			this.parametersGroupBox.Size = new System.Drawing.Size(281, 343);
			this.parametersGroupBox.TabIndex = 0;
			this.parametersGroupBox.TabStop = false;
			this.parametersGroupBox.Text = "Parameters";
			// 
			// noParameterLabel
			// 
			this.noParameterLabel.AutoSize = true;
			this.noParameterLabel.Location = new System.Drawing.Point(15, 23);
			this.noParameterLabel.Name = "noParameterLabel";
			this.noParameterLabel.Size = new System.Drawing.Size(33, 13);
			this.noParameterLabel.TabIndex = 5;
			this.noParameterLabel.Text = "None";
			// 
			// defaultValuesButton
			// 
			this.defaultValuesButton.Anchor = (AnchorStyles)(AnchorStyles.Bottom);
			this.defaultValuesButton.Location = new System.Drawing.Point(91, 311);
			this.defaultValuesButton.Name = "defaultValuesButton";
			this.defaultValuesButton.Size = new System.Drawing.Size(99, 23);
			this.defaultValuesButton.TabIndex = 1;
			this.defaultValuesButton.Text = "Reset to default";
			this.defaultValuesButton.UseVisualStyleBackColor = true;
			this.defaultValuesButton.Click += new System.EventHandler(this.defaultValuesButton_Click);
			// 
			// radioParametersPropertyGrid
			// 
			this.radioParametersPropertyGrid.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.radioParametersPropertyGrid.CommandsVisibleIfAvailable = false;
			this.radioParametersPropertyGrid.HelpVisible = false;
			this.radioParametersPropertyGrid.Location = new System.Drawing.Point(18, 23);
			this.radioParametersPropertyGrid.Name = "radioParametersPropertyGrid";
			this.radioParametersPropertyGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
			this.radioParametersPropertyGrid.Size = new System.Drawing.Size(242, 279);
			this.radioParametersPropertyGrid.TabIndex = 0;
			this.radioParametersPropertyGrid.ToolbarVisible = false;
			this.radioParametersPropertyGrid.SelectedGridItemChanged += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.radioParametersPropertyGrid_SelectedGridItemChanged);
			this.radioParametersPropertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.radioParametersPropertyGrid_PropertyValueChanged);
			// 
			// frequenciesGroupBox
			// 
			this.frequenciesGroupBox.Controls.Add(this.resetFrequenciesButton);
			this.frequenciesGroupBox.Controls.Add(this.frequenciesDataGridView);
			this.frequenciesGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.frequenciesGroupBox.Location = new System.Drawing.Point(290, 3);
			this.frequenciesGroupBox.Name = "frequenciesGroupBox";
			this.frequenciesGroupBox.Size = new System.Drawing.Size(281, 343);
			this.frequenciesGroupBox.TabIndex = 1;
			this.frequenciesGroupBox.TabStop = false;
			this.frequenciesGroupBox.Text = "Frequencies (MHz)";
			// 
			// resetFrequenciesButton
			// 
			this.resetFrequenciesButton.Anchor = (AnchorStyles)(AnchorStyles.Bottom);
			this.resetFrequenciesButton.Location = new System.Drawing.Point(103, 311);
			this.resetFrequenciesButton.Name = "resetFrequenciesButton";
			this.resetFrequenciesButton.Size = new System.Drawing.Size(75, 23);
			this.resetFrequenciesButton.TabIndex = 1;
			this.resetFrequenciesButton.Text = "Reset";
			this.resetFrequenciesButton.UseVisualStyleBackColor = true;
			this.resetFrequenciesButton.Click += new System.EventHandler(this.resetFrequenciesButton_Click);
			// 
			// frequenciesDataGridView
			// 
			this.frequenciesDataGridView.AllowUserToAddRows = false;
			this.frequenciesDataGridView.AllowUserToDeleteRows = false;
			this.frequenciesDataGridView.AllowUserToResizeRows = false;
			this.frequenciesDataGridView.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.frequenciesDataGridView.AutoGenerateColumns = false;
			this.frequenciesDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.frequenciesDataGridView.BackgroundColor = System.Drawing.SystemColors.Control;
			this.frequenciesDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.frequenciesDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.frequenciesDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.channelDataGridViewTextBoxColumn,
            this.tXDataGridViewTextBoxColumn,
            this.rXDataGridViewTextBoxColumn});
			this.frequenciesDataGridView.DataSource = this.frequenciesBindingSource;
			this.frequenciesDataGridView.EnableHeadersVisualStyles = false;
			this.frequenciesDataGridView.GridColor = System.Drawing.SystemColors.InactiveBorder;
			this.frequenciesDataGridView.Location = new System.Drawing.Point(19, 23);
			this.frequenciesDataGridView.Name = "frequenciesDataGridView";
			this.frequenciesDataGridView.RowHeadersVisible = false;
			this.frequenciesDataGridView.RowTemplate.Height = 18;
			this.frequenciesDataGridView.Size = new System.Drawing.Size(242, 286);
			this.frequenciesDataGridView.TabIndex = 0;
			this.frequenciesDataGridView.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.frequenciesDataGridView_PreviewKeyDown);
			this.frequenciesDataGridView.CellParsing += new System.Windows.Forms.DataGridViewCellParsingEventHandler(this.frequenciesDataGridView_CellParsing);
			this.frequenciesDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.frequenciesDataGridView_CellFormatting);
			this.frequenciesDataGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.frequenciesDataGridView_CellValidating);
			this.frequenciesDataGridView.CellToolTipTextNeeded += new System.Windows.Forms.DataGridViewCellToolTipTextNeededEventHandler(this.frequenciesDataGridView_CellToolTipTextNeeded);
			this.frequenciesDataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.frequenciesDataGridView_DataError);
			this.frequenciesDataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frequenciesDataGridView_KeyDown);
			// 
			// channelDataGridViewTextBoxColumn
			// 
			this.channelDataGridViewTextBoxColumn.DataPropertyName = "Channel";
			this.channelDataGridViewTextBoxColumn.HeaderText = "Channel";
			this.channelDataGridViewTextBoxColumn.Name = "channelDataGridViewTextBoxColumn";
			this.channelDataGridViewTextBoxColumn.ReadOnly = true;
			// 
			// tXDataGridViewTextBoxColumn
			// 
			this.tXDataGridViewTextBoxColumn.DataPropertyName = "TX";
			this.tXDataGridViewTextBoxColumn.HeaderText = "TX";
			this.tXDataGridViewTextBoxColumn.Name = "tXDataGridViewTextBoxColumn";
			// 
			// rXDataGridViewTextBoxColumn
			// 
			this.rXDataGridViewTextBoxColumn.DataPropertyName = "RX";
			this.rXDataGridViewTextBoxColumn.HeaderText = "RX";
			this.rXDataGridViewTextBoxColumn.Name = "rXDataGridViewTextBoxColumn";
			// 
			// frequenciesBindingSource
			// 
			this.frequenciesBindingSource.DataMember = "Frequencies";
			this.frequenciesBindingSource.DataSource = typeof(ConfRadio.RadioConfiguration);
			// 
			// loadSettingsButton
			// 
			this.loadSettingsButton.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
			this.loadSettingsButton.AutoSize = true;
			this.loadSettingsButton.Location = new System.Drawing.Point(186, 352);
			this.loadSettingsButton.Margin = new System.Windows.Forms.Padding(3, 3, 10, 3);
			this.loadSettingsButton.Name = "loadSettingsButton";
			this.loadSettingsButton.Size = new System.Drawing.Size(91, 23);
			this.loadSettingsButton.TabIndex = 0;
			this.loadSettingsButton.Text = "Load settings...";
			this.loadSettingsButton.UseVisualStyleBackColor = true;
			this.loadSettingsButton.Click += new System.EventHandler(this.loadSettingsButton_Click);
			// 
			// saveSettingsButton
			// 
			this.saveSettingsButton.AutoSize = true;
			this.saveSettingsButton.Location = new System.Drawing.Point(297, 352);
			this.saveSettingsButton.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
			this.saveSettingsButton.Name = "saveSettingsButton";
			this.saveSettingsButton.Size = new System.Drawing.Size(92, 23);
			this.saveSettingsButton.TabIndex = 1;
			this.saveSettingsButton.Text = "Save settings...";
			this.saveSettingsButton.UseVisualStyleBackColor = true;
			this.saveSettingsButton.Click += new System.EventHandler(this.saveSettingsButton_Click);
			// 
			// ParameterPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.parameterTableLayoutPanel);
			this.Name = "ParameterPage";
			this.SubTitle = "You can set radio parameters and frequencies.";
			this.Load += new System.EventHandler(this.ParameterPage_Load);
			this.Controls.SetChildIndex(this.parameterTableLayoutPanel, 0);
			this.Controls.SetChildIndex(this.footerLabel, 0);
			this.parameterTableLayoutPanel.ResumeLayout(false);
			this.parameterTableLayoutPanel.PerformLayout();
			this.parametersGroupBox.ResumeLayout(false);
			this.parametersGroupBox.PerformLayout();
			this.frequenciesGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.frequenciesDataGridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.frequenciesBindingSource)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public ParameterPage()
		{
			InitializeComponent();
		}
		#endregion

		/// <summary>
		/// Rebuilds the group title from the configuration's current LowestFrequency and
		/// HighestFrequency, so it is called on activation and again after each parameter edit.
		/// </summary>
		public void DisplayFrequencyBand()
		{
			frequenciesGroupBox.Text = InfoMsg.Frequencies + "  " + string.Format(InfoMsg.FrequencyBand, ConfigurationSheet.SelectedRadioConfiguration.LowestFrequency, ConfigurationSheet.SelectedRadioConfiguration.HighestFrequency);
		}

		#region Properties
		#region Overriden Methods
		/// <summary>
		/// Returns false without touching the controls if the base page refuses activation;
		/// otherwise it rebinds everything to the selected configuration.
		/// </summary>
		public override bool OnSetActive()
		{
			if (!base.OnSetActive())
			{
				return false;
			}

			// Displays the allowed frequency band
			DisplayFrequencyBand();
			Sheet.SetWizardState(StepWizard.WizardState.FromInner | StepWizard.WizardState.Only | StepWizard.WizardState.ToInner);
			// Fills the allowed blocked frequencies
			ConfigurationSheet.SelectedRadioConfiguration.FillBlockedFrequencies();

			// Shows/hides some controls by default
			radioParametersPropertyGrid.SelectedObject = ConfigurationSheet.SelectedRadioConfiguration.Parameters;
			// A configuration with no Parameters object hides the grid and its reset button and
			// shows the "None" label instead.
			radioParametersPropertyGrid.Visible = this.defaultValuesButton.Visible = radioParametersPropertyGrid.SelectedObject != null;
			noParameterLabel.Visible = (radioParametersPropertyGrid.SelectedObject == null);
			// Builds datagridview's dataSource
			frequenciesDataGridView.DataSource = ConfigurationSheet.SelectedRadioConfiguration.Frequencies;

			// The default branch covers TxRx and any other type, showing both frequency columns.
			switch (ConfigurationSheet.SelectedRadioConfiguration.RadioType)
			{
				case RadioConfiguration.TxRxType.Rx:
					tXDataGridViewTextBoxColumn.Visible = false;
					rXDataGridViewTextBoxColumn.Visible = true;
					break;
				case RadioConfiguration.TxRxType.Tx:
					tXDataGridViewTextBoxColumn.Visible = true;
					rXDataGridViewTextBoxColumn.Visible = false;
					break;
				default:
					tXDataGridViewTextBoxColumn.Visible = true;
					rXDataGridViewTextBoxColumn.Visible = true;
					break;
			}

			// End users can edit only RX values; GetTxColumnId gives -1 for an Rx radio, whose TX
			// column is already hidden.
			if (User.CurrentUser.Level == UserLevelEnum.EndUser)
			{
				resetFrequenciesButton.Visible = false;
				int txColumnId = GetTxColumnId();
				if (txColumnId != -1)
				{
					frequenciesDataGridView.Columns[txColumnId].ReadOnly = true;
				}
			}
			// The null-conditional calls skip the updates when the configuration has no
			// parameters.
			ConfigurationSheet.SelectedRadioConfiguration.Parameters?.UpdateModulation();
			ConfigurationSheet.SelectedRadioConfiguration.Parameters?.UpdateFEC();
			return true;
		}

		/// <summary>
		/// Each check is tried in turn, and the first failure returns false after its own message,
		/// so later checks and the port setup never run. A CheckPower failure returns without a
		/// message from this method.
		/// </summary>
		public override bool OnKillActive()
		{
			if (!ConfigurationSheet.SelectedRadioConfiguration.CheckChannelNumber())
			{
				MessageBox.Show(ErrorMsg.WrongChannelNumber, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			// End users only check Rx frequencies
			if (!CheckAllFrequencies((User.CurrentUser.Level != UserLevelEnum.EndUser), true))
			{
				return false;
			}

			if ((User.CurrentUser.Level != UserLevelEnum.EndUser) && (!ConfigurationSheet.SelectedRadioConfiguration.CheckPower()))
			{
				return false;
			}			

			if (!ConfigurationSheet.SelectedRadioConfiguration.CheckModulation())
			{
				MessageBox.Show(ErrorMsg.WrongModulation, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			if (!ConfigurationSheet.SelectedRadioConfiguration.CheckCallSign())
			{
				MessageBox.Show(ErrorMsg.EmptyCallSign, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			// Checks only if the panel type supports the country code parameter
			if (ConfigurationSheet.SelectedRadioConfiguration.Parameters != null &&
				ConfigurationSheet.SelectedRadioConfiguration.Parameters.CountryCodeSupported() &&
				(User.CurrentUser.Level != UserLevelEnum.EndUser) &&
				(ConfigurationSheet.SelectedRadioConfiguration.Parameters.CountryCode == CountryCodeEnum.CC_RestOfTheWorld))
			{
				MessageBox.Show(ErrorMsg.InvalidCountryCode, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			// Goes on only if the port is available
			if (!ConfigurationSheet.SetupPort(null))
			{
				MessageBox.Show(string.Format(ErrorMsg.UnableToOpenPort, ConfigurationSheet.SerialPort.PortName),
					Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			return base.OnKillActive();
		}
		#endregion

		// Checks all frequencies
		private bool CheckAllFrequencies(bool checkTX, bool checkRX)
		{
			// Retrieves RX and TX frequencies
			List<double> frequencies = new List<double>();
			RadioConfiguration radioConfiguration = ConfigurationSheet.SelectedRadioConfiguration;
			RadioConfiguration.TxRxType rType = radioConfiguration.RadioType;
			foreach (RadioFrequencyChannel rfc in radioConfiguration.Frequencies)
			{
				if (checkRX && ((rType == RadioConfiguration.TxRxType.Rx) || (rType == RadioConfiguration.TxRxType.TxRx)))
				{
					if (rfc.RXEnabled)
					{
						frequencies.Add(rfc.RX);
					}
				}
                
				if (checkTX && ((rType == RadioConfiguration.TxRxType.Tx) || (rType == RadioConfiguration.TxRxType.TxRx)))
				{
					if (rfc.TXEnabled)
					{
						frequencies.Add(rfc.TX);
					}
				}

			}
			
			// Checks all frequencies
			foreach (double frequency in frequencies)
			{
				switch (ConfigurationSheet.SelectedRadioConfiguration.CheckFrequency(frequency))
				{
					case RadioConfiguration.CheckFrequencyState.OutOfBand:
						MessageBox.Show(string.Format(ErrorMsg.FrequenciesOutOfRange, ConfigurationSheet.SelectedRadioConfiguration.LowestFrequency, ConfigurationSheet.SelectedRadioConfiguration.HighestFrequency),
							Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					case RadioConfiguration.CheckFrequencyState.Blocked:
						MessageBox.Show(string.Format(ErrorMsg.FrequenciesBlocked, ConfigurationSheet.SelectedRadioConfiguration.GetBlockedFrequencyListAsText()),
							Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					case RadioConfiguration.CheckFrequencyState.OutOfChannelSpacing:
						// The allowed fine tuning is scaled by 1000 before being put into the
						// message.
						MessageBox.Show(string.Format(ErrorMsg.FrequenciesOutOfChannelSpacing, ConfigurationSheet.SelectedRadioConfiguration.AllowedFineTuning * 1000),
							Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the fixed column position 1 for Tx and TxRx radios and -1 for Rx, so it must
		/// change if the TX column moves.
		/// </summary>
		private int GetTxColumnId()
		{
			int txId = -1;
			switch (ConfigurationSheet.SelectedRadioConfiguration.RadioType)
			{
				case RadioConfiguration.TxRxType.Tx:
					txId = 1;
					break;
				case RadioConfiguration.TxRxType.TxRx:
					txId = 1;
					break;
			}
			return txId;
		}
		#endregion

		#region Events
		private void ParameterPage_Load(object sender, System.EventArgs e)
		{
			radioParametersPropertyGrid.Select();
		}

		private void defaultValuesButton_Click(object sender, System.EventArgs e)
		{
			// Clear recomputes the modulation itself, and leaves FEC Off.
			ConfigurationSheet.SelectedRadioConfiguration.Parameters.Clear();
			// The grid reads the cleared values again (Mono ignores SelectedObject set to the
			// object it already shows).
			radioParametersPropertyGrid.Refresh();
		}

		/// <summary>
		/// Clears the enabled flags rather than the values; end users keep their TX flags.
		/// Invalidate repaints the grid because the flags are changed outside it.
		/// </summary>
		private void resetFrequenciesButton_Click(object sender, System.EventArgs e)
		{
			foreach (RadioFrequencyChannel rfc in ConfigurationSheet.SelectedRadioConfiguration.Frequencies)
			{
				rfc.RXEnabled = false;
				if (User.CurrentUser.Level != UserLevelEnum.EndUser)
				{
					rfc.TXEnabled = false;
				}
			}
			frequenciesDataGridView.Invalidate();
		}

		/// <summary>
		/// For TX and RX cells, a positive value is shown bold with four decimals (433.92 shows as
		/// "433.9200"), in black when CheckFrequency returns OK and red otherwise. End users see TX
		/// values grey either way, since they cannot edit them. A zero is shown with the "#"
		/// format, which renders it as an empty cell.
		/// </summary>
		private void frequenciesDataGridView_CellFormatting(object sender, System.Windows.Forms.DataGridViewCellFormattingEventArgs e)
		{
			// Treatment for the TX and RX columns
			if (e.ColumnIndex > this.channelDataGridViewTextBoxColumn.Index)
			{
				// The cast assumes the bound value is a double and is never null.
				if ((double)e.Value > 0)
				{
					e.CellStyle.Font = new Font(frequenciesDataGridView.DefaultCellStyle.Font, FontStyle.Bold);
					e.CellStyle.Format = "##0.0000";

					int txColumnId = GetTxColumnId();
					bool isTX = ((txColumnId != -1) && (e.ColumnIndex == txColumnId));

					if (ConfigurationSheet.SelectedRadioConfiguration.CheckFrequency((double)e.Value) == RadioConfiguration.CheckFrequencyState.OK)
					{
						if (User.CurrentUser.Level == UserLevelEnum.EndUser)
						{
							e.CellStyle.ForeColor = isTX ? SystemColors.GrayText : Color.Black;
						}
						else
						{
							e.CellStyle.ForeColor = Color.Black;
						}
					}
					else
					{
						if (User.CurrentUser.Level == UserLevelEnum.EndUser)
						{
							e.CellStyle.ForeColor = isTX ? SystemColors.GrayText : Color.Red;
						}
						else
						{
							e.CellStyle.ForeColor = Color.Red;
						}
					}
				}
				else
				{
					e.CellStyle.Font = frequenciesDataGridView.DefaultCellStyle.Font;
					e.CellStyle.Format = "#";
				}
			}
		}

		/// <summary>
		/// Cancel stays false on every path, so a bad frequency only produces a warning and the
		/// edit is still accepted; OnKillActive is what stops the user from leaving the page. End
		/// users' TX column is not checked.
		/// </summary>
		private void frequenciesDataGridView_CellValidating(object sender, System.Windows.Forms.DataGridViewCellValidatingEventArgs e)
		{
			e.Cancel = false;
			bool checkColumn = false;
			// Checks frequency only for the TX and RX columns
			if (e.ColumnIndex > this.channelDataGridViewTextBoxColumn.Index)
			{
				checkColumn = true;
				if (User.CurrentUser.Level == UserLevelEnum.EndUser)
				{
					checkColumn = (e.ColumnIndex != GetTxColumnId());
				}
			}

			if (checkColumn)
			{
				double frequency = 0;
				try
				{
					// Unparsable text leaves frequency at 0 and skips the check; CellParsing then
					// stores 0.
					frequency = Double.Parse(e.FormattedValue.ToString());
				}
				catch (Exception)
				{
				}
				// If the formatted value is greater than O, we have to check it
				if (frequency > 0)
				{
					switch (ConfigurationSheet.SelectedRadioConfiguration.CheckFrequency(frequency))
					{
						case RadioConfiguration.CheckFrequencyState.OutOfBand:
							MessageBox.Show(string.Format(ErrorMsg.BadFrequencyRange, ConfigurationSheet.SelectedRadioConfiguration.LowestFrequency, ConfigurationSheet.SelectedRadioConfiguration.HighestFrequency), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							break;
						case RadioConfiguration.CheckFrequencyState.Blocked:
							MessageBox.Show(string.Format(ErrorMsg.FrequencyBlocked, ConfigurationSheet.SelectedRadioConfiguration.GetBlockedFrequencyListAsText()), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							break;
						case RadioConfiguration.CheckFrequencyState.OutOfChannelSpacing:
							MessageBox.Show(string.Format(ErrorMsg.BadFrequencyChannelSpacing, ConfigurationSheet.SelectedRadioConfiguration.AllowedFineTuning * 1000), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							break;
					}
				}
			}
		}
		/// <summary>
		/// Handling this event stops the grid from showing its default data error dialog.
		/// </summary>
		private void frequenciesDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			e.Cancel = false;
		}

		/// <summary>
		/// Empty, negative or unparsable text becomes 0.0 with ParsingApplied set. A valid
		/// non-negative number leaves ParsingApplied false, so the grid converts the text itself.
		/// Example: "-5" becomes 0 and "abc" becomes 0.
		/// </summary>
		private void frequenciesDataGridView_CellParsing(object sender, System.Windows.Forms.DataGridViewCellParsingEventArgs e)
		{
			// Needed only for the TX and RX columns
			if (e.ColumnIndex > this.channelDataGridViewTextBoxColumn.Index)
			{
				// If the value is empty, it is set to 0
				if (string.IsNullOrEmpty(e.Value.ToString().Trim()))
				{
					e.Value = (double)0;
					e.ParsingApplied = true;
				}
				else
				{
					// Gets the value as double and sets it to 0 if it is negative
					try
					{
						double frequency = Double.Parse(e.Value.ToString());
						if (frequency < 0)
						{
							e.Value = (double)0;
							e.ParsingApplied = true;
						}
					}
					catch (Exception)
					{
						// In this case, the value is set to 0
						e.Value = (double)0;
						e.ParsingApplied = true;
					}
				}
			}
		}

		/// <summary>
		/// Delete zeroes the selected frequency cells, which then show blank; end users can clear
		/// only RX cells, and Channel cells are never touched.
		/// </summary>
		private void frequenciesDataGridView_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
		{
			// Is the value 'deleted'?
			if (e.KeyCode == Keys.Delete)
			{
				// Deletes value if RX or TX cells are selected
				foreach (DataGridViewCell cell in frequenciesDataGridView.SelectedCells)
				{
					if (User.CurrentUser.Level == UserLevelEnum.EndUser)
					{
						if (cell.ColumnIndex == rXDataGridViewTextBoxColumn.Index)
						{
							cell.Value = (double)0;
						}
					}
					else if (cell.ColumnIndex == tXDataGridViewTextBoxColumn.Index || cell.ColumnIndex == rXDataGridViewTextBoxColumn.Index)
					{
						cell.Value = (double)0;
					}
				}
			}
		}

		/// <summary>
		/// Channel cells show the row index in the tooltip, and the header row is excluded by the
		/// RowIndex check; TX and RX cells, including their headers, show the allowed band.
		/// </summary>
		private void frequenciesDataGridView_CellToolTipTextNeeded(object sender, System.Windows.Forms.DataGridViewCellToolTipTextNeededEventArgs e)
		{
			if (e.ColumnIndex == channelDataGridViewTextBoxColumn.Index && e.RowIndex >= 0)
			{
				e.ToolTipText = string.Format(InfoMsg.ChannelNumber, e.RowIndex);
			}
			else if (e.ColumnIndex == tXDataGridViewTextBoxColumn.Index || e.ColumnIndex == rXDataGridViewTextBoxColumn.Index)
			{
				e.ToolTipText = string.Format(InfoMsg.FrequencyBand, ConfigurationSheet.SelectedRadioConfiguration.LowestFrequency, ConfigurationSheet.SelectedRadioConfiguration.HighestFrequency);
			}
		}

		private void radioParametersPropertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			// Refreshes the displayed frequency band
			DisplayFrequencyBand();
			// Reads the properties again, so a parameter that another one locks or unlocks (FEC)
			// follows; Mono's grid ignores RefreshProperties.All.
			radioParametersPropertyGrid.Refresh();
		}

		private void radioParametersPropertyGrid_SelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e)
		{
			// Assumes the new selection is a grid item with a property descriptor.
			PropertyDescriptor propertyDescriptor = e.NewSelection.PropertyDescriptor;
			// PropertyGrid shows its HelpPanel only if a description exists
			radioParametersPropertyGrid.HelpVisible = !string.IsNullOrEmpty(propertyDescriptor.Description);
			// Parameters having warning display a warning message at the bottom of the PropertyGrid
			if (propertyDescriptor.Attributes.Matches(RadioParameters.WarningAttribute.Any))
			{
				radioParametersPropertyGrid.HelpForeColor = Color.OrangeRed;
			}
			else
			{
				radioParametersPropertyGrid.HelpForeColor = SystemColors.WindowText;
			}
		}

		private void frequenciesDataGridView_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+V pasting is open only to users above end-user level.
			if (e.Control && e.KeyCode == Keys.V && User.CurrentUser.Level != UserLevelEnum.EndUser)
			{
				DoPaste();
			}
		}

		/// <summary>
		/// Pastes clipboard text as rows split on '\n' and cells split on '\t', starting at the
		/// current cell, but only when that cell is in the TX or RX column. Rows stop at the grid's
		/// last row or at the first empty line, and cells past the last column are dropped.
		/// Example: current cell TX of row 2 and text "100.1\t101.2\n100.3" sets row 2 TX and RX,
		/// then row 3 TX.
		/// </summary>
		private void DoPaste()
		{
			try
			{
				string[] lines = Clipboard.GetText().Split('\n');

				int i = frequenciesDataGridView.CurrentCell.RowIndex;
				int j = frequenciesDataGridView.CurrentCell.ColumnIndex;

				if (j == tXDataGridViewTextBoxColumn.Index || j == rXDataGridViewTextBoxColumn.Index)
				{
					foreach (string l in lines)
					{
						if (i >= frequenciesDataGridView.RowCount || l.Length <= 0)
							break;
						string[] cells = l.Split('\t');
						for (int k = 0; k < cells.GetLength(0); ++k)
						{
							if (j + k >= frequenciesDataGridView.ColumnCount)
							{
								break;
							}
							// Values are assigned straight to the cells and converted to the
							// column's value type, so CellParsing's zeroing of empty or negative
							// text does not run. A failed conversion ends the paste through the
							// empty catch, and cells already written stay changed.
							frequenciesDataGridView[j + k, i].Value = Convert.ChangeType(cells[k], frequenciesDataGridView[j + k, i].ValueType);
						}
						++i;
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// An unopenable file shows an error and returns before anything is loaded. A LoadSettings
		/// failure only warns, and the stream is still closed and both controls refreshed.
		/// </summary>
		private void loadSettingsButton_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = InfoMsg.RadioConfigurationFileFilter;
			openFileDialog.Title = InfoMsg.LoadSettings;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				System.IO.Stream stream = null;
				try
				{
					stream = File.Open(openFileDialog.FileName, FileMode.Open, FileAccess.Read);
				}
				catch
				{
					MessageBox.Show(string.Format(ErrorMsg.CannotOpenFile, openFileDialog.FileName), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				if (!ConfigurationSheet.SelectedRadioConfiguration.LoadSettings(stream))
				{
					MessageBox.Show(string.Format(ErrorMsg.ErrorLoadSettings, openFileDialog.FileName, ConfigurationSheet.SelectedRadioConfiguration.Name), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				stream.Close();
				
				// Refreshing makes the property grid read the loaded values.
				radioParametersPropertyGrid.Refresh();
				frequenciesDataGridView.Invalidate();
			}
		}

		/// <summary>
		/// FileMode.Create replaces any existing file. A SaveSettings failure warns, but the stream
		/// is still closed.
		/// </summary>
		private void saveSettingsButton_Click(object sender, EventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = InfoMsg.RadioConfigurationFileFilter;
			saveFileDialog.Title = InfoMsg.SaveSettingsAs;
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				System.IO.Stream stream = null;
				try
				{
					stream = File.Open(saveFileDialog.FileName, FileMode.Create);
				}
				catch
				{
					MessageBox.Show(string.Format(ErrorMsg.CannotOpenFile, saveFileDialog.FileName), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				if (!ConfigurationSheet.SelectedRadioConfiguration.SaveSettings(stream))
				{
					MessageBox.Show(string.Format(ErrorMsg.ErrorSaveSettings, saveFileDialog.FileName), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				stream.Close();
			}
		}
		#endregion
	}
}
