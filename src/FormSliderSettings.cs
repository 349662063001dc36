/*
 * Modal dialog that edits a slider's interaction mode, alert switch and high and low alert limits.
 * The caller sets the public properties before showing it, and OnLoad copies them into the
 * controls. Only the OK click handler copies the edits back, so after Cancel the properties keep
 * what the caller set. RangeMinimum, RangeMaximum and DecimalPlaces are only read, to bound and
 * format the two limit fields.
 */
using System;
using System.Windows.Forms;

namespace CryoCommon
{
	public class FormSliderSettings : Form
	{
		public SliderInteractionMode InteractionMode { get; set; }
		public bool AlertsEnabled { get; set; }
		public double AlertHigh { get; set; }
		public double AlertLow { get; set; }
		public int DecimalPlaces { get; set; }
		public double RangeMaximum { get; set; }
		public double RangeMinimum { get; set; }

		public FormSliderSettings()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The combo items follow the enum's declaration order, so the index and the enum value
			// map one to one.
			comboMode.SelectedIndex = (int)InteractionMode;
			checkAlerts.Checked = AlertsEnabled;
			ShowLimit(numHigh, AlertHigh);
			ShowLimit(numLow, AlertLow);
		}

		private void ShowLimit(NumericUpDown num, double limit)
		{
			// Minimum and Maximum are set before Value, so the clamp below uses this slider's
			// range.
			num.DecimalPlaces = DecimalPlaces;
			num.Minimum = (decimal)RangeMinimum;
			num.Maximum = (decimal)RangeMaximum;
			// A limit outside the range, such as one left at 0, shows at the nearest end.
			num.Value = Math.Min(num.Maximum, Math.Max(num.Minimum, (decimal)limit));
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			InteractionMode = (SliderInteractionMode)comboMode.SelectedIndex;
			AlertsEnabled = checkAlerts.Checked;
			AlertHigh = (double)numHigh.Value;
			AlertLow = (double)numLow.Value;
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.labelMode = new System.Windows.Forms.Label();
			this.comboMode = new System.Windows.Forms.ComboBox();
			this.checkAlerts = new System.Windows.Forms.CheckBox();
			this.labelHigh = new System.Windows.Forms.Label();
			this.numHigh = new System.Windows.Forms.NumericUpDown();
			this.labelLow = new System.Windows.Forms.Label();
			this.numLow = new System.Windows.Forms.NumericUpDown();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numHigh)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numLow)).BeginInit();
			this.SuspendLayout();
			// 
			// labelMode
			// 
			this.labelMode.AutoSize = true;
			this.labelMode.Location = new System.Drawing.Point(12, 15);
			this.labelMode.Name = "labelMode";
			this.labelMode.Text = "Mode";
			// 
			// comboMode
			// 
			this.comboMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboMode.Items.AddRange(new object[] {
			"Indicator",
			"IndicatorBug",
			"Drag",
			"Automation"});
			this.comboMode.Location = new System.Drawing.Point(80, 12);
			this.comboMode.Name = "comboMode";
			this.comboMode.Size = new System.Drawing.Size(108, 21);
			this.comboMode.TabIndex = 0;
			// 
			// checkAlerts
			// 
			this.checkAlerts.AutoSize = true;
			this.checkAlerts.Location = new System.Drawing.Point(12, 42);
			this.checkAlerts.Name = "checkAlerts";
			this.checkAlerts.TabIndex = 1;
			this.checkAlerts.Text = "Alerts enabled";
			// 
			// labelHigh
			// 
			this.labelHigh.AutoSize = true;
			this.labelHigh.Location = new System.Drawing.Point(12, 71);
			this.labelHigh.Name = "labelHigh";
			this.labelHigh.Text = "Alert high";
			// 
			// numHigh
			// 
			this.numHigh.Location = new System.Drawing.Point(80, 69);
			this.numHigh.Name = "numHigh";
			this.numHigh.Size = new System.Drawing.Size(108, 20);
			this.numHigh.TabIndex = 2;
			// 
			// labelLow
			// 
			this.labelLow.AutoSize = true;
			this.labelLow.Location = new System.Drawing.Point(12, 97);
			this.labelLow.Name = "labelLow";
			this.labelLow.Text = "Alert low";
			// 
			// numLow
			// 
			this.numLow.Location = new System.Drawing.Point(80, 95);
			this.numLow.Name = "numLow";
			this.numLow.Size = new System.Drawing.Size(108, 20);
			this.numLow.TabIndex = 3;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(32, 122);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 4;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(113, 122);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "Cancel";
			// 
			// FormSliderSettings
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(200, 157);
			this.Controls.Add(this.labelMode);
			this.Controls.Add(this.comboMode);
			this.Controls.Add(this.checkAlerts);
			this.Controls.Add(this.labelHigh);
			this.Controls.Add(this.numHigh);
			this.Controls.Add(this.labelLow);
			this.Controls.Add(this.numLow);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSliderSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Slider Settings";
			((System.ComponentModel.ISupportInitialize)(this.numHigh)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numLow)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label labelMode;
		private System.Windows.Forms.ComboBox comboMode;
		private System.Windows.Forms.CheckBox checkAlerts;
		private System.Windows.Forms.Label labelHigh;
		private System.Windows.Forms.NumericUpDown numHigh;
		private System.Windows.Forms.Label labelLow;
		private System.Windows.Forms.NumericUpDown numLow;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
	}
}
