/*
 * Migrates the old registry-based plugin's settings into a PluginSideConfiguration.
 * ShouldParseExistingSettings asks LegacyRegistrySettingsController whether any exist.
 * GetExistingSettings reads LegacyApplicationSettings.PluginSettings and converts its four legacy
 * absence settings through ToAbsenceSetting and ToCallForwardOption. DeleteLegacySettings removes
 * them through the same controller. Nothing here enforces an order between checking, reading and
 * deleting; that is left to the caller.
 */
using System.Collections.Generic;
using ElvoNo.Cccp.Settings;

namespace Belverex.MicrosoftSync.Plugin.Ui.Legacy
{
    /// <summary>
    /// Turns the settings of the old registry-based plugin into a plugin-side configuration.
    /// </summary>
    internal static class RegistrySettingsParser
    {
        /// <summary>
        /// Not cached: every read calls the controller again.
        /// </summary>
        public static bool ShouldParseExistingSettings
        {
            get { return LegacyRegistrySettingsController.LegacySettingsExists(); }
        }

        public static PluginSideConfiguration GetExistingSettings()
        {
            var legacySettings = LegacyApplicationSettings.PluginSettings;
            // AbsenceSettingsEnabled is copied straight from MobilBedriftEnabled. The list always
            // holds exactly four settings in this order, one for each AbsenceType value, each
            // paired with one legacy busy state.
            var configuration = new PluginSideConfiguration
            {
                AbsenceSettingsEnabled = legacySettings.MobilBedriftEnabled,
                AbsenceSettings = new List<AbsenceSetting>
                {
                    ToAbsenceSetting(legacySettings.AbsenceSettingFree, AbsenceType.Available),
                    ToAbsenceSetting(legacySettings.AbsenceSettingTentative, AbsenceType.BackSoon),
                    ToAbsenceSetting(legacySettings.AbsenceSettingBusy, AbsenceType.Busy),
                    ToAbsenceSetting(legacySettings.AbsenceSettingOutOfOffice, AbsenceType.OnLeave)
                }
            };
            return configuration;
        }

        public static void DeleteLegacySettings()
        {
            LegacyRegistrySettingsController.DeleteSettings();
        }

        private static AbsenceSetting ToAbsenceSetting(LegacyAbsenceSetting legacySetting, AbsenceType absenceType)
        {
            return new AbsenceSetting
            {
                AbsenceType = absenceType,
                // The legacy absence reason ids 0 to 10 are in the order of AbsenceReason; an
                // unknown id leaves the reason at its default.
                AbsenceReason = legacySetting.AbsenceReason == null ? default(AbsenceReason) : (AbsenceReason)legacySetting.AbsenceReason.Id,
                CallForwardOption = ToCallForwardOption(legacySetting.CallForwardOption.Id),
                CallForwardNumber = legacySetting.CallForwardNumber,
                AskForAllAppointments = legacySetting.ShowPopup,
                EnableUpdates = legacySetting.UpdateMobiltBedriftsnett
            };
        }

        /// <summary>
        /// The case labels are compile-time constants, so the five LegacyConstants ids are
        /// necessarily distinct. For example, NumberCfOptionId maps to Number, and any id outside
        /// the five maps to NoForwarding instead of failing.
        /// </summary>
        private static CallForwardOption ToCallForwardOption(int legacyId)
        {
            switch (legacyId)
            {
                case LegacyConstants.VoiceMailCfOptionId:
                    return CallForwardOption.VoiceMail;
                case LegacyConstants.MyAnsweringServiceId:
                    return CallForwardOption.MyAnsweringService;
                case LegacyConstants.SwitchboardOptionId:
                    return CallForwardOption.SwitchBoard;
                case LegacyConstants.SecretaryOptionId:
                    return CallForwardOption.Secretary;
                case LegacyConstants.NumberCfOptionId:
                    return CallForwardOption.Number;
                default:
                    return CallForwardOption.NoForwarding;
            }
        }
    }
}
