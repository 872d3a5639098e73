/*
 * Shows one absence setting for editing. A caller assigns BusyStateText and AbsenceSetting before
 * showing the form and reads AbsenceSetting after it closes. The getter builds a new setting from
 * the controls and from the setting it was given.
 */
using System.Windows.Forms;
using ElvoNo.Cccp.Settings;

namespace Belverex.MicrosoftSync.Plugin.Ui.Forms
{
    /// <summary>
    /// Asks how the phone system should treat the user during one appointment.
    /// </summary>
    public class AppointmentPopup : Form
    {
        /// <summary>
        /// Holds the setting assigned last. Its type and ask-for-all flag pass through unchanged,
        /// so the getter needs the setter to have run first.
        /// </summary>
        private AbsenceSetting absenceSetting;

        public AppointmentPopup()
        {
            InitializeComponent();
            // Filling the combos here, before any caller assigns AbsenceSetting, lets the setter
            // select items by index.
            AbsenceComboBoxes.Fill(absenceReasonComboBox, callForwardOptionComboBox);
        }

        public string BusyStateText
        {
            get { return busyStateValueLabel.Text; }
            set { busyStateValueLabel.Text = value; }
        }

        /// <summary>
        /// Reading gives a new setting with the chosen values and updates enabled.
        /// </summary>
        public AbsenceSetting AbsenceSetting
        {
            get
            {
                return new AbsenceSetting
                {
                    AbsenceType = absenceSetting.AbsenceType,
                    AskForAllAppointments = absenceSetting.AskForAllAppointments,
                    AbsenceReason = (AbsenceReason)absenceReasonComboBox.SelectedIndex,
                    CallForwardOption = ((CallForwardOptionsComboItem)callForwardOptionComboBox.SelectedItem).CallForwardOption,
                    CallForwardNumber = callForwardNumberTextBox.Text,
                    EnableUpdates = true
                };
            }
            set
            {
                absenceSetting = value;
                // Enum values are used directly as indices, which works because Fill adds the
                // items in enum order.
                absenceReasonComboBox.SelectedIndex = (int)value.AbsenceReason;
                callForwardOptionComboBox.SelectedIndex = (int)value.CallForwardOption;
                callForwardNumberTextBox.Text = value.CallForwardNumber;
            }
        }

        /// <summary>
        /// Each button carries a DialogResult, so a click closes a modal showing with OK, with
        /// Ignore for the don't-update button, or with Cancel. Enter and Escape map to OK and
        /// Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppointmentPopup));
            this.busyStateLabel = new System.Windows.Forms.Label();
            this.busyStateValueLabel = new System.Windows.Forms.Label();
            this.absenceReasonLabel = new System.Windows.Forms.Label();
            this.absenceReasonComboBox = new System.Windows.Forms.ComboBox();
            this.callForwardOptionLabel = new System.Windows.Forms.Label();
            this.callForwardOptionComboBox = new System.Windows.Forms.ComboBox();
            this.callForwardNumberLabel = new System.Windows.Forms.Label();
            this.callForwardNumberTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.dontUpdateButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // busyStateLabel
            // 
            this.busyStateLabel.Location = new System.Drawing.Point(12, 15);
            this.busyStateLabel.Name = "busyStateLabel";
            this.busyStateLabel.Size = new System.Drawing.Size(110, 20);
            resources.ApplyResources(this.busyStateLabel, "busyStateLabel");
            // 
            // busyStateValueLabel
            // 
            this.busyStateValueLabel.Location = new System.Drawing.Point(128, 15);
            this.busyStateValueLabel.Name = "busyStateValueLabel";
            this.busyStateValueLabel.Size = new System.Drawing.Size(200, 20);
            // 
            // absenceReasonLabel
            // 
            this.absenceReasonLabel.Location = new System.Drawing.Point(12, 45);
            this.absenceReasonLabel.Name = "absenceReasonLabel";
            this.absenceReasonLabel.Size = new System.Drawing.Size(110, 20);
            resources.ApplyResources(this.absenceReasonLabel, "absenceReasonLabel");
            // 
            // absenceReasonComboBox
            // 
            this.absenceReasonComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.absenceReasonComboBox.Location = new System.Drawing.Point(128, 42);
            this.absenceReasonComboBox.Name = "absenceReasonComboBox";
            this.absenceReasonComboBox.Size = new System.Drawing.Size(200, 21);
            // 
            // callForwardOptionLabel
            // 
            this.callForwardOptionLabel.Location = new System.Drawing.Point(12, 75);
            this.callForwardOptionLabel.Name = "callForwardOptionLabel";
            this.callForwardOptionLabel.Size = new System.Drawing.Size(110, 20);
            resources.ApplyResources(this.callForwardOptionLabel, "callForwardOptionLabel");
            // 
            // callForwardOptionComboBox
            // 
            this.callForwardOptionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.callForwardOptionComboBox.Location = new System.Drawing.Point(128, 72);
            this.callForwardOptionComboBox.Name = "callForwardOptionComboBox";
            this.callForwardOptionComboBox.Size = new System.Drawing.Size(200, 21);
            // 
            // callForwardNumberLabel
            // 
            this.callForwardNumberLabel.Location = new System.Drawing.Point(12, 105);
            this.callForwardNumberLabel.Name = "callForwardNumberLabel";
            this.callForwardNumberLabel.Size = new System.Drawing.Size(110, 20);
            resources.ApplyResources(this.callForwardNumberLabel, "callForwardNumberLabel");
            // 
            // callForwardNumberTextBox
            // 
            this.callForwardNumberTextBox.Location = new System.Drawing.Point(128, 102);
            this.callForwardNumberTextBox.Name = "callForwardNumberTextBox";
            this.callForwardNumberTextBox.Size = new System.Drawing.Size(200, 20);
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(12, 140);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(100, 25);
            resources.ApplyResources(this.okButton, "okButton");
            // 
            // dontUpdateButton
            // 
            this.dontUpdateButton.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.dontUpdateButton.Location = new System.Drawing.Point(120, 140);
            this.dontUpdateButton.Name = "dontUpdateButton";
            this.dontUpdateButton.Size = new System.Drawing.Size(100, 25);
            resources.ApplyResources(this.dontUpdateButton, "dontUpdateButton");
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(228, 140);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(100, 25);
            resources.ApplyResources(this.cancelButton, "cancelButton");
            // 
            // AppointmentPopup
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(340, 177);
            this.Controls.Add(this.busyStateLabel);
            this.Controls.Add(this.busyStateValueLabel);
            this.Controls.Add(this.absenceReasonLabel);
            this.Controls.Add(this.absenceReasonComboBox);
            this.Controls.Add(this.callForwardOptionLabel);
            this.Controls.Add(this.callForwardOptionComboBox);
            this.Controls.Add(this.callForwardNumberLabel);
            this.Controls.Add(this.callForwardNumberTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.dontUpdateButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AppointmentPopup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label busyStateLabel;
        private System.Windows.Forms.Label busyStateValueLabel;
        private System.Windows.Forms.Label absenceReasonLabel;
        private System.Windows.Forms.ComboBox absenceReasonComboBox;
        private System.Windows.Forms.Label callForwardOptionLabel;
        private System.Windows.Forms.ComboBox callForwardOptionComboBox;
        private System.Windows.Forms.Label callForwardNumberLabel;
        private System.Windows.Forms.TextBox callForwardNumberTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button dontUpdateButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
