/*
 * Refills the two absence combo boxes with localized descriptions, one item per enum value in the
 * order Enum.GetValues returns them, and keeps the current selection by index. Each call-forward
 * item carries its own option, so the forms that read these combos take the option from the
 * selected item instead of from its position.
 */
using System;
using System.Windows.Forms;
using ElvoNo.Cccp.Settings;
using Belverex.MicrosoftSync.Plugin.Ui.Resources;

namespace Belverex.MicrosoftSync.Plugin.Ui.Forms
{
    /// <summary>
    /// Fills the absence reason and call-forward option combos in enum order, so an item's index
    /// is its enum value.
    /// </summary>
    internal static class AbsenceComboBoxes
    {
        internal static void Fill(ComboBox absenceReasonComboBox, ComboBox callForwardOptionComboBox)
        {
            // Clear resets both indices to -1, so they are kept and set again after the refill. On
            // a first fill they are -1 again, which leaves nothing selected.
            var reasonIndex = absenceReasonComboBox.SelectedIndex;
            var optionIndex = callForwardOptionComboBox.SelectedIndex;
            absenceReasonComboBox.Items.Clear();
            callForwardOptionComboBox.Items.Clear();
            callForwardOptionComboBox.DisplayMember = "DisplayValue";

            foreach (AbsenceReason reason in Enum.GetValues(typeof(AbsenceReason)))
            {
                absenceReasonComboBox.Items.Add(Localization.EnumDescription<AbsenceReasons>(reason));
            }

            foreach (CallForwardOption option in Enum.GetValues(typeof(CallForwardOption)))
            {
                callForwardOptionComboBox.Items.Add(new CallForwardOptionsComboItem
                {
                    DisplayValue = Localization.EnumDescription<CallForwardOptions>(option),
                    CallForwardOption = option
                });
            }

            absenceReasonComboBox.SelectedIndex = reasonIndex;
            callForwardOptionComboBox.SelectedIndex = optionIndex;
        }
    }
}
