/*
 * Reads and deletes the legacy plug-in settings in the current user's registry hive. Two ReadValue
 * overloads fetch a named value: one from the plug-in's root key and one from a subkey path the
 * caller supplies. Both convert stored strings to bool; the root overload also converts them to
 * Language. Both return the supplied default when the value is missing or any step throws. Both
 * open the key as writable and create it when absent, so a plain read can leave an empty key
 * behind. DeleteSettings removes the plug-in key tree and then the vendor key too, if nothing else
 * remains in it.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Belverex.MicrosoftSync.Plugin.Ui.Legacy
{
    internal static class LegacyRegistrySettingsController
    {
        /// <summary>
        /// Relative to HKEY_CURRENT_USER, since every method here goes through
        /// Registry.CurrentUser.
        /// </summary>
        public const string RegistryPath = "SOFTWARE\\Belverex\\Belverex Outlook Synchronization Plug-in";
        public const string BelverexRegistryPath = "SOFTWARE\\Belverex";
        /// <summary>
        /// Registry value names used by the stored settings. The other legacy classes pass the same
        /// names as string literals, so any rename has to match in both places.
        /// </summary>
        public const string FirstRun = "First run";
        public const string PluginServerHostname = "Plugin server hostname";
        public const string AutoDiscovery = "Auto discovery";
        public const string AllowUserChanges = "Allow user changes";
        public const string Language = "Language";
        public const string HasMobileAnswerService = "Has mobile answer service";
        public const string HasPersonalAssistant = "Has personal assistant";
        public const string SecretaryNumber = "Secretary number";
        public const string SwitchboardNumber = "Switchboard number";
        public const string GlobalUpdateMb = "Global update MB";

        public const string ShowPopup = "Show pop up";
        public const string UpdateMobiltBedriftsnett = "Update MB";
        public const string AbsenceReasonId = "Absence reason id";
        public const string CallForwardOptionId = "Call forward option id";
        public const string BusyStateSettings = "Busy state settings";
        public const string Number = "Number";

        public const string UserSmtpAddress = "User smtp address";

        public const string PluginActivated = "Plugin activated";

        /// <summary>
        /// Opens the key read-only, so unlike ReadValue this check never creates the key.
        /// </summary>
        public static bool LegacySettingsExists()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryPath))
            {
                return key != null;
            }
        }

        public static T ReadValue<T>(string name, T defaultValue)
        {
            try
            {
                // Opening as writable, or creating the key when missing, means the first read for
                // a new user writes an empty plug-in key to the registry.
                using (RegistryKey reg = Registry.CurrentUser.OpenSubKey(RegistryPath, true) ?? Registry.CurrentUser.CreateSubKey(RegistryPath))
                {
                    if (reg == null) return defaultValue;

                    // GetValue hands back defaultValue itself when the name is absent, so the cast
                    // below returns it unchanged.
                    object value = reg.GetValue(name, defaultValue);
                    object returnValue;

                    // A stored string such as "True" or "false" is parsed, since bool.Parse
                    // ignores case. A string that does not parse throws, and the catch returns
                    // defaultValue.
                    if (typeof(T) == typeof(bool) && value is string)
                    {
                        returnValue = bool.Parse((string)value);
                    }
                    else if (typeof(T) == typeof(Language) && value is string)
                    {
                        // Enum.Parse with this overload is case-sensitive. "No" maps to
                        // Language.No, but "no" throws and ends in defaultValue.
                        returnValue = Enum.Parse(typeof (Language), (string) value);
                    }
                    else
                    {
                        returnValue = value;
                    }
                    // When the stored type differs from T, for example a DWORD read as bool, the
                    // unboxing cast throws and the catch returns defaultValue.
                    return (T)returnValue;
                }
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Works like the root overload but without Language parsing. The caller passes a full
        /// subkey path, as built by LegacyPluginSettings.GetAbsenceSettingPath.
        /// </summary>
        public static T ReadValue<T>(string rootKeyPath, string name, T defaultValue)
        {
            try
            {
                // When the subkey is missing it is created empty, so the value lookup misses and
                // returns the default.
                using (RegistryKey reg = Registry.CurrentUser.OpenSubKey(rootKeyPath, true) ?? Registry.CurrentUser.CreateSubKey(rootKeyPath))
                {
                    if (reg == null) return defaultValue;

                    object value = reg.GetValue(name, defaultValue);
                    object returnValue;

                    // Only bool gets string conversion here; any other T must already be stored in
                    // a matching registry type.
                    if (typeof(T) == typeof(bool) && value is string)
                    {
                        returnValue = bool.Parse((string)value);
                    }
                    else
                    {
                        returnValue = value;
                    }
                    return (T)returnValue;
                }
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        internal static void DeleteSettings()
        {
            // Passing throwOnMissingSubKey false makes this a no-op when the settings were never
            // written.
            Registry.CurrentUser.DeleteSubKeyTree(RegistryPath, throwOnMissingSubKey: false);

            using (var teleonrRegistryKey = Registry.CurrentUser.OpenSubKey(BelverexRegistryPath, writable: true))
            {
                if (teleonrRegistryKey == null)
                    return;

                // The vendor key is deleted only when it has no subkeys and no values, so any
                // other content under it is left in place.
                if (teleonrRegistryKey.SubKeyCount == 0 && teleonrRegistryKey.ValueCount == 0)
                {
                    Registry.CurrentUser.DeleteSubKey(BelverexRegistryPath, throwOnMissingSubKey: false);
                }
            }
        }
    }
}
