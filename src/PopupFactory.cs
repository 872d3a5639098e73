/*
 * Decides how a new appointment gets its absence settings, either silently from the default or
 * through a popup. It returns false only when the user cancels the popup.
 */
using ElvoNo.Cccp.Settings;
using Microsoft.Office.Interop.Outlook;
using Belverex.MicrosoftSync.Plugin.Ui.Forms;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Belverex.MicrosoftSync.Plugin.Ui
{
    internal static class PopupFactory
    {
        public static bool ShowPopup(AppointmentItem appointment)
        {
            // if the absence settings are disabled - dont show anything
            if (!PluginSettings.Instance.AbsenceSettingsEnabled)
            {
                appointment.SetDoNotUpdateMobiltBedriftsnett();
                return true;
            }

            // When the default setting does not ask for every appointment, the default is applied
            // silently at the end of the method.
            if (appointment.GetDefaultAbsenceSetting().AskForAllAppointments)
            {
                using (var apptPopup = new AppointmentPopup())
                {
                    // Prefers the appointment's current or default setting, and uses the plain
                    // default only when that returns null.
                    apptPopup.AbsenceSetting = appointment.GetCurrentOrDefaultAbsenceSetting() ?? appointment.GetDefaultAbsenceSetting();
                    apptPopup.BusyStateText = appointment.GetBusyStateString();

                    var result = apptPopup.ShowDialog();

                    switch (result)
                    {
                        case DialogResult.Cancel:
                            return false;

                        // Ignore keeps the appointment but marks it as not to update. Any other
                        // result, including OK, applies the setting as edited in the popup.
                        case DialogResult.Ignore:
                            appointment.SetDoNotUpdateMobiltBedriftsnett();
                            break;

                        default:
                            appointment.SetAbsenceSettings(apptPopup.AbsenceSetting);
                            break;
                    }

                    return true;
                }
            }

            appointment.SetAbsenceSettings(appointment.GetDefaultAbsenceSetting());
            return true;
        }


    }
}
