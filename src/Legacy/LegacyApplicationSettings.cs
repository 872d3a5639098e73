/*
 * Exposes the global legacy plug-in settings, stored as values directly under the plug-in's key in
 * the current user's registry hive. Each property reads the registry again on every access and
 * returns its default when the value is missing or unreadable; only PluginSettings is cached.
 * CallForwardOptions builds its list from the mobile answer service, personal assistant,
 * switchboard and secretary settings, so its contents vary with them. The Number and No forwarding
 * options are added every time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Belverex.MicrosoftSync.Plugin.Ui.Legacy
{
    public static class LegacyApplicationSettings
    {
        /// <summary>
        /// Defaults to true, so a user with no stored value counts as on a first run.
        /// </summary>
        public static bool IsFirstRun { get { return LegacyRegistrySettingsController.ReadValue("First run", true); } }
        public static bool IsPluginActivated { get { return LegacyRegistrySettingsController.ReadValue("Plugin activated", false); } }
        public static bool AutoDiscover { get { return LegacyRegistrySettingsController.ReadValue("Auto discovery", true); } }
        /// <summary>
        /// An empty string when no address is stored.
        /// </summary>
        public static string UserSmtpAddress { get { return LegacyRegistrySettingsController.ReadValue("User smtp address", string.Empty); } }

        /// <summary>
        /// Uses the same English/Norwegian pairing as LegacyAbsenceSetting.CreateDictionary, kept
        /// private to this class.
        /// </summary>
        private static Dictionary<Language, string> CreateDictionary(string textEn, string textNo)
        {
            return new Dictionary<Language, string>(2) { { Language.En, textEn }, { Language.No, textNo } };
        }
    
        /// <summary>
        /// Rebuilt on every read, with one fresh registry read per flag. The order is voice mail,
        /// answering service, switchboard, secretary, number, no forwarding, and each optional
        /// entry is skipped when its flag is false or its number empty. The first element serves as
        /// the fallback for an unknown stored id. With default settings that is voice mail; with
        /// both services off and no numbers it is Number.
        /// </summary>
        public static IEnumerable<LegacyCallForwardOption> CallForwardOptions
        {
            get
            {
                var callForwardOptions = new List<LegacyCallForwardOption>();

                if (HasMobileAnswerService)
                {
                    callForwardOptions.Add(new LegacyCallForwardOption(
                        CreateDictionary(LegacyConstants.VoiceMailCfOptionEn, LegacyConstants.VoiceMailCfOptionNo),
                        LegacyConstants.VoiceMailCfOptionId));
                }

                if (HasPersonalAssistant)
                {
                    callForwardOptions.Add(new LegacyCallForwardOption(
                        CreateDictionary(LegacyConstants.MyAnsweringServiceCfOptionEn, LegacyConstants.MyAnsweringServiceCfOptionNo),
                        LegacyConstants.MyAnsweringServiceId));
                }

                if (!string.IsNullOrEmpty(SwitchboardNumber))
                {
                    callForwardOptions.Add(new LegacyCallForwardOption(
                        CreateDictionary(LegacyConstants.SwitchboardCfOptionEn, LegacyConstants.SwitchboardCfOptionNo),
                        LegacyConstants.SwitchboardOptionId));
                }

                if (!string.IsNullOrEmpty(SecretaryNumber))
                {
                    callForwardOptions.Add(new LegacyCallForwardOption(
                        CreateDictionary(LegacyConstants.SecretaryCfOptionEn, LegacyConstants.SecretaryCfOptionNo),
                        LegacyConstants.SecretaryOptionId));
                }

                // Added unconditionally, so the list always has at least two entries and First()
                // on it cannot fail.
                callForwardOptions.Add(new LegacyCallForwardOption(
                    CreateDictionary(LegacyConstants.NumberCfOptionEn, LegacyConstants.NumberCfOptionNo),
                    LegacyConstants.NumberCfOptionId));

                callForwardOptions.Add(new LegacyCallForwardOption(
                        CreateDictionary(LegacyConstants.NoForwardingCfOptionEn, LegacyConstants.NoForwardingCfOptionNo),
                        LegacyConstants.NoForwardingCfOptionId));

                return callForwardOptions;
            }
        }

        public static bool HasMobileAnswerService { get { return LegacyRegistrySettingsController.ReadValue("Has mobile answer service", true); } }
        public static bool HasPersonalAssistant { get { return LegacyRegistrySettingsController.ReadValue("Has personal assistant", true); } }
        public static string SwitchboardNumber { get { return LegacyRegistrySettingsController.ReadValue("Switchboard number", string.Empty); } }
        public static string SecretaryNumber { get { return LegacyRegistrySettingsController.ReadValue("Secretary number", string.Empty); } }
        /// <summary>
        /// Stored as a string and parsed into the Language enum by the root ReadValue overload.
        /// Defaults to No.
        /// </summary>
        public static Language Language { get { return LegacyRegistrySettingsController.ReadValue("Language", Language.No); } }

        public static CultureInfo CultureInfo
        {
            get
            {
                // Enum.GetName returns null for a value with no named member, and that case falls
                // back to the current culture. For example, Language.En gives "En", which is
                // lowercased to "en" before it is passed to CultureInfo.
                var languageName = Enum.GetName(typeof(Language), Language);
                return languageName != null ? new CultureInfo(languageName.ToLower()) : CultureInfo.CurrentCulture;
            }
        }

        private static LegacyPluginSettings _pluginSettings;
        /// <summary>
        /// Created on first access and reused afterwards. Its free, out-of-office and tentative
        /// settings are cached inside it after their first read.
        /// </summary>
        public static LegacyPluginSettings PluginSettings { get { return _pluginSettings ?? (_pluginSettings = new LegacyPluginSettings()); } }
    }
}
