/*
 * Reads the legacy absence settings for each busy state, each kept in its own registry subkey
 * under "Busy state settings" and named after the BusyState member. ReadAbsenceSetting turns the
 * stored ids into entries from LegacyAbsenceSetting.AbsenceReasons and
 * LegacyApplicationSettings.CallForwardOptions. It fills the remaining fields with defaults where
 * values are missing. The free, out-of-office and tentative settings are cached after their first
 * read, while the busy setting is read again on every access.
 */
using System.Linq;

namespace Belverex.MicrosoftSync.Plugin.Ui.Legacy
{
    public class LegacyPluginSettings
    {
        /// <summary>
        /// Read from the plug-in's root key, not from a busy-state subkey, and defaults to true.
        /// </summary>
        public bool AllowUserChanges { get { return LegacyRegistrySettingsController.ReadValue("Allow user changes", true); } }
        public bool MobilBedriftEnabled { get { return LegacyRegistrySettingsController.ReadValue("Update MB", true); } }
        public LegacyAbsenceSetting AbsenceSettingBusy { get { return ReadAbsenceSetting(GetAbsenceSettingPath(BusyState.Busy), BusyState.Busy); } }
        private LegacyAbsenceSetting absenceSettingFree;
        public LegacyAbsenceSetting AbsenceSettingFree { get { return absenceSettingFree ?? (absenceSettingFree = ReadAbsenceSetting(GetAbsenceSettingPath(BusyState.Free), BusyState.Free)); } }
        private LegacyAbsenceSetting absenceSettingOutOfOffice;
        public LegacyAbsenceSetting AbsenceSettingOutOfOffice { get { return absenceSettingOutOfOffice ?? (absenceSettingOutOfOffice = ReadAbsenceSetting(GetAbsenceSettingPath(BusyState.OutOfOffice), BusyState.OutOfOffice)); } }
        private LegacyAbsenceSetting absenceSettingTentative;
        public LegacyAbsenceSetting AbsenceSettingTentative { get { return absenceSettingTentative ?? (absenceSettingTentative = ReadAbsenceSetting(GetAbsenceSettingPath(BusyState.Tentative), BusyState.Tentative)); } }

        private string GetAbsenceSettingPath(BusyState busyState)
        {
            // Format "G" yields the enum member name. For example, BusyState.Free gives the
            // plug-in's registry path followed by \Busy state settings\Free.
            return string.Format("{0}\\{1}\\{2}", LegacyRegistrySettingsController.RegistryPath, "Busy state settings", busyState.ToString("G"));
        }

        private LegacyAbsenceSetting ReadAbsenceSetting(string path, BusyState busyState)
        {
            var absenceSetting = new LegacyAbsenceSetting();

            var absenceReasonId = LegacyRegistrySettingsController.ReadValue(path, "Absence reason id", -1);
            // A missing id reads as -1, which matches no reason, so AbsenceReason is left null.
            var absenceReason = LegacyAbsenceSetting.AbsenceReasons.SingleOrDefault(ar => ar.Id == absenceReasonId);
            absenceSetting.AbsenceReason = absenceReason;

            absenceSetting.ShowPopup = LegacyRegistrySettingsController.ReadValue(path, "Show pop up", true);
            absenceSetting.BusyStatus = busyState;

            var callForwardOptionId = LegacyRegistrySettingsController.ReadValue(path, "Call forward option id", -1);
            // An unknown or missing id falls back to the first option available at the time of the
            // call. CallForwardOptions is rebuilt from the registry for each of the two calls
            // here.
            var callForwardOption = LegacyApplicationSettings.CallForwardOptions.SingleOrDefault(cf => cf.Id == callForwardOptionId) ??
                                    LegacyApplicationSettings.CallForwardOptions.First();

            absenceSetting.CallForwardOption = callForwardOption;
            absenceSetting.CallForwardNumber = LegacyRegistrySettingsController.ReadValue(path, "Number", string.Empty);
            absenceSetting.UpdateMobiltBedriftsnett = LegacyRegistrySettingsController.ReadValue(path, "Update MB", true);

            return absenceSetting;
        }
    }
}
