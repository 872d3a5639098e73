/*
 * Edits the settings held by PluginSettings.Instance: the constructor copies each absence type's
 * setting into one row of controls, and OK writes every row back together with the chosen language
 * before saving through AddinModule.SavePluginSettings. Rows are matched to absence types only by
 * array index, so AbsenceTypes, BusyStateNames and the control arrays must keep the same order and
 * length. Changing the language combo relocalizes the open form at once, while OnFormClosed brings
 * back the stored language, so only OK makes a new choice last.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ElvoNo.Cccp.Settings;
using Belverex.MicrosoftSync.Plugin.Ui.Resources;

namespace Belverex.MicrosoftSync.Plugin.Ui.Forms
{
    /// <summary>
    /// The user's absence settings for each absence type, and the add-in's language.
    /// </summary>
    public class AdministrationForm : Form
    {
        // One row for each absence type, labelled with the busy state that maps onto it.
        private static readonly AbsenceType[] AbsenceTypes = { AbsenceType.Available, AbsenceType.BackSoon, AbsenceType.Busy, AbsenceType.OnLeave };
        /// <summary>
        /// Resource keys in BusyStates for the row labels, one for each entry of AbsenceTypes at
        /// the same index.
        /// </summary>
        private static readonly string[] BusyStateNames = { "Free", "Tentative", "Busy", "OutOfOffice" };
        /// <summary>
        /// Culture names in the order of the language combo's items, English then Norsk, so the
        /// combo's index picks the culture.
        /// </summary>
        private static readonly string[] CultureNames = { "en", "no" };

        /// <summary>
        /// Kept from InitializeComponent so that a language change can apply the form's resources
        /// again in the new culture.
        /// </summary>
        private ComponentResourceManager resources;

        public AdministrationForm()
        {
            InitializeComponent();

            var settings = PluginSettings.Instance;
            absenceSettingsEnabledCheckBox.Checked = settings.AbsenceSettingsEnabled;
            // The combos must be filled before their SelectedIndex is set below, because an empty
            // combo rejects any index but -1.
            LabelRows();
            for (var row = 0; row < AbsenceTypes.Length; row++)
            {
                var setting = settings.GetAbsenceSetting(AbsenceTypes[row]) ?? new AbsenceSetting();
                absenceReasonComboBoxes[row].SelectedIndex = (int)setting.AbsenceReason;
                callForwardOptionComboBoxes[row].SelectedIndex = (int)setting.CallForwardOption;
                callForwardNumberTextBoxes[row].Text = setting.CallForwardNumber;
                askForAllAppointmentsCheckBoxes[row].Checked = setting.AskForAllAppointments;
                enableUpdatesCheckBoxes[row].Checked = setting.EnableUpdates;
            }
            // Disabling the panel disables every control inside it, the enabled check box
            // included, and leaves only the language editable.
            absenceSettingsPanel.Enabled = settings.AllowUserChanges;

            // A stored culture that is not in CultureNames, such as nb, gives IndexOf -1, which
            // Math.Max turns into 0, English.
            languageComboBox.SelectedIndex = Math.Max(0, Array.IndexOf(CultureNames, settings.InternalPluginSettings.CultureInfo.Name));
            // Subscribed only after the first selection, so opening the form does not set off a
            // language switch.
            languageComboBox.SelectedIndexChanged += LanguageComboBox_SelectedIndexChanged;
        }

        private CultureInfo SelectedCulture
        {
            get { return new CultureInfo(CultureNames[languageComboBox.SelectedIndex]); }
        }

        /// <summary>
        /// Labels each row with its busy state and fills its combos in the current language.
        /// </summary>
        private void LabelRows()
        {
            for (var row = 0; row < AbsenceTypes.Length; row++)
            {
                busyStateLabels[row].Text = BusyStates.ResourceManager.GetString(BusyStateNames[row]);
                AbsenceComboBoxes.Fill(absenceReasonComboBoxes[row], callForwardOptionComboBoxes[row]);
            }
        }

        private void LanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var culture = SelectedCulture;
            Localization.SetCurrentLanguage(culture);
            // The row controls get no names or resources in InitializeComponent, so LabelRows
            // relabels and refills them afterwards and keeps each combo's selection.
            Localization.UpdateUiLanguageForControls(Controls, resources, culture);
            resources.ApplyResources(this, "$this", culture);
            LabelRows();
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            var settings = PluginSettings.Instance;
            // Without AllowUserChanges the rows stay as they are stored, but the language below is
            // still saved.
            if (settings.AllowUserChanges)
            {
                settings.PluginSideConfiguration.AbsenceSettingsEnabled = absenceSettingsEnabledCheckBox.Checked;
                // The index that Select passes is the row, which pairs each absence type with that
                // row's controls. The reason index is cast straight to AbsenceReason, while the
                // option comes from the selected item.
                settings.PluginSideConfiguration.AbsenceSettings = AbsenceTypes.Select((type, row) => new AbsenceSetting
                {
                    AbsenceType = type,
                    AbsenceReason = (AbsenceReason)absenceReasonComboBoxes[row].SelectedIndex,
                    CallForwardOption = ((CallForwardOptionsComboItem)callForwardOptionComboBoxes[row].SelectedItem).CallForwardOption,
                    CallForwardNumber = callForwardNumberTextBoxes[row].Text,
                    AskForAllAppointments = askForAllAppointmentsCheckBoxes[row].Checked,
                    EnableUpdates = enableUpdatesCheckBoxes[row].Checked
                }).ToList();
            }

            settings.InternalPluginSettings.CultureInfo = SelectedCulture;
            AddinModule.SavePluginSettings();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The stored language applies again once the form closes, so a language chosen and then
        /// cancelled is dropped.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Localization.SetCurrentLanguage(PluginSettings.Instance.InternalPluginSettings.CultureInfo);
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Rows are placed in a loop at top = 70 + row * 30, so the fourth row sits at 160, inside
        /// the 200 pixel panel, and the language controls at 210 sit just below it.
        /// </summary>
        private void InitializeComponent()
        {
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(AdministrationForm));
            this.absenceSettingsPanel = new System.Windows.Forms.Panel();
            this.absenceSettingsEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.absenceReasonHeaderLabel = new System.Windows.Forms.Label();
            this.callForwardOptionHeaderLabel = new System.Windows.Forms.Label();
            this.callForwardNumberHeaderLabel = new System.Windows.Forms.Label();
            this.askForAllAppointmentsHeaderLabel = new System.Windows.Forms.Label();
            this.enableUpdatesHeaderLabel = new System.Windows.Forms.Label();
            this.languageLabel = new System.Windows.Forms.Label();
            this.languageComboBox = new System.Windows.Forms.ComboBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.absenceSettingsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // absenceSettingsPanel
            // 
            this.absenceSettingsPanel.Location = new System.Drawing.Point(0, 0);
            this.absenceSettingsPanel.Name = "absenceSettingsPanel";
            this.absenceSettingsPanel.Size = new System.Drawing.Size(700, 200);
            this.absenceSettingsPanel.Controls.Add(this.absenceSettingsEnabledCheckBox);
            this.absenceSettingsPanel.Controls.Add(this.absenceReasonHeaderLabel);
            this.absenceSettingsPanel.Controls.Add(this.callForwardOptionHeaderLabel);
            this.absenceSettingsPanel.Controls.Add(this.callForwardNumberHeaderLabel);
            this.absenceSettingsPanel.Controls.Add(this.askForAllAppointmentsHeaderLabel);
            this.absenceSettingsPanel.Controls.Add(this.enableUpdatesHeaderLabel);
            // 
            // absenceSettingsEnabledCheckBox
            // 
            this.absenceSettingsEnabledCheckBox.Location = new System.Drawing.Point(12, 12);
            this.absenceSettingsEnabledCheckBox.Name = "absenceSettingsEnabledCheckBox";
            this.absenceSettingsEnabledCheckBox.Size = new System.Drawing.Size(300, 20);
            resources.ApplyResources(this.absenceSettingsEnabledCheckBox, "absenceSettingsEnabledCheckBox");
            // 
            // column headers
            // 
            this.absenceReasonHeaderLabel.Location = new System.Drawing.Point(110, 45);
            this.absenceReasonHeaderLabel.Name = "absenceReasonHeaderLabel";
            this.absenceReasonHeaderLabel.Size = new System.Drawing.Size(150, 20);
            resources.ApplyResources(this.absenceReasonHeaderLabel, "absenceReasonHeaderLabel");
            this.callForwardOptionHeaderLabel.Location = new System.Drawing.Point(265, 45);
            this.callForwardOptionHeaderLabel.Name = "callForwardOptionHeaderLabel";
            this.callForwardOptionHeaderLabel.Size = new System.Drawing.Size(150, 20);
            resources.ApplyResources(this.callForwardOptionHeaderLabel, "callForwardOptionHeaderLabel");
            this.callForwardNumberHeaderLabel.Location = new System.Drawing.Point(420, 45);
            this.callForwardNumberHeaderLabel.Name = "callForwardNumberHeaderLabel";
            this.callForwardNumberHeaderLabel.Size = new System.Drawing.Size(110, 20);
            resources.ApplyResources(this.callForwardNumberHeaderLabel, "callForwardNumberHeaderLabel");
            this.askForAllAppointmentsHeaderLabel.Location = new System.Drawing.Point(535, 35);
            this.askForAllAppointmentsHeaderLabel.Name = "askForAllAppointmentsHeaderLabel";
            this.askForAllAppointmentsHeaderLabel.Size = new System.Drawing.Size(90, 30);
            resources.ApplyResources(this.askForAllAppointmentsHeaderLabel, "askForAllAppointmentsHeaderLabel");
            this.enableUpdatesHeaderLabel.Location = new System.Drawing.Point(630, 45);
            this.enableUpdatesHeaderLabel.Name = "enableUpdatesHeaderLabel";
            this.enableUpdatesHeaderLabel.Size = new System.Drawing.Size(65, 20);
            resources.ApplyResources(this.enableUpdatesHeaderLabel, "enableUpdatesHeaderLabel");
            // 
            // one row for each absence type
            // 
            for (var row = 0; row < AbsenceTypes.Length; row++)
            {
                var top = 70 + row * 30;
                this.busyStateLabels[row] = new System.Windows.Forms.Label { Location = new System.Drawing.Point(12, top + 3), Size = new System.Drawing.Size(95, 20) };
                this.absenceReasonComboBoxes[row] = new System.Windows.Forms.ComboBox { DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(110, top), Size = new System.Drawing.Size(150, 21) };
                this.callForwardOptionComboBoxes[row] = new System.Windows.Forms.ComboBox { DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(265, top), Size = new System.Drawing.Size(150, 21) };
                this.callForwardNumberTextBoxes[row] = new System.Windows.Forms.TextBox { Location = new System.Drawing.Point(420, top), Size = new System.Drawing.Size(110, 20) };
                this.askForAllAppointmentsCheckBoxes[row] = new System.Windows.Forms.CheckBox { Location = new System.Drawing.Point(570, top), Size = new System.Drawing.Size(20, 20) };
                this.enableUpdatesCheckBoxes[row] = new System.Windows.Forms.CheckBox { Location = new System.Drawing.Point(650, top), Size = new System.Drawing.Size(20, 20) };
                this.absenceSettingsPanel.Controls.AddRange(new System.Windows.Forms.Control[] { this.busyStateLabels[row], this.absenceReasonComboBoxes[row], this.callForwardOptionComboBoxes[row], this.callForwardNumberTextBoxes[row], this.askForAllAppointmentsCheckBoxes[row], this.enableUpdatesCheckBoxes[row] });
            }
            // 
            // languageLabel
            // 
            this.languageLabel.Location = new System.Drawing.Point(12, 213);
            this.languageLabel.Name = "languageLabel";
            this.languageLabel.Size = new System.Drawing.Size(95, 20);
            resources.ApplyResources(this.languageLabel, "languageLabel");
            // 
            // languageComboBox
            // 
            this.languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.languageComboBox.Items.AddRange(new object[] { "English", "Norsk" });
            this.languageComboBox.Location = new System.Drawing.Point(110, 210);
            this.languageComboBox.Name = "languageComboBox";
            this.languageComboBox.Size = new System.Drawing.Size(150, 21);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(490, 250);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(100, 25);
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(596, 250);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(100, 25);
            resources.ApplyResources(this.cancelButton, "cancelButton");
            // 
            // AdministrationForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(710, 287);
            this.Controls.Add(this.absenceSettingsPanel);
            this.Controls.Add(this.languageLabel);
            this.Controls.Add(this.languageComboBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdministrationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            resources.ApplyResources(this, "$this");
            this.absenceSettingsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel absenceSettingsPanel;
        private System.Windows.Forms.CheckBox absenceSettingsEnabledCheckBox;
        private System.Windows.Forms.Label absenceReasonHeaderLabel;
        private System.Windows.Forms.Label callForwardOptionHeaderLabel;
        private System.Windows.Forms.Label callForwardNumberHeaderLabel;
        private System.Windows.Forms.Label askForAllAppointmentsHeaderLabel;
        private System.Windows.Forms.Label enableUpdatesHeaderLabel;
        /// <summary>
        /// Four slots, one for each entry of AbsenceTypes; adding an absence type means resizing
        /// all six arrays.
        /// </summary>
        private readonly System.Windows.Forms.Label[] busyStateLabels = new System.Windows.Forms.Label[4];
        private readonly System.Windows.Forms.ComboBox[] absenceReasonComboBoxes = new System.Windows.Forms.ComboBox[4];
        private readonly System.Windows.Forms.ComboBox[] callForwardOptionComboBoxes = new System.Windows.Forms.ComboBox[4];
        private readonly System.Windows.Forms.TextBox[] callForwardNumberTextBoxes = new System.Windows.Forms.TextBox[4];
        private readonly System.Windows.Forms.CheckBox[] askForAllAppointmentsCheckBoxes = new System.Windows.Forms.CheckBox[4];
        private readonly System.Windows.Forms.CheckBox[] enableUpdatesCheckBoxes = new System.Windows.Forms.CheckBox[4];
        private System.Windows.Forms.Label languageLabel;
        private System.Windows.Forms.ComboBox languageComboBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
