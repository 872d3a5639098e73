/*
 * A process-wide singleton that gives the UI its settings, read through an OutlookFolderController
 * that must be assigned before any setting is read. The internal and plug-in side configurations
 * are read once and cached. A missing item yields null, which is not cached, so the next access
 * reads the folder again. The server-side configuration is read on every access, and throws when
 * it is missing. The absence properties choose between plug-in side and server-side values using
 * the server's AllowPluginToChangeAbsenceSettings flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElvoNo.Cccp.Settings;

namespace Belverex.MicrosoftSync.Plugin.Ui
{
    internal class PluginSettings
    {
        private static PluginSettings _instance;
        private InternalPluginSettings internalPluginSettings;

        private ServerSideConfiguration serverSideConfiguration;
        private PluginSideConfiguration pluginSideConfiguration;

        public static PluginSettings Instance
        {
            get
            {
                // Lazily created on first access; the private constructor keeps this the only
                // instance.
                return _instance ?? (_instance = new PluginSettings());
            }
        }

        private PluginSettings()
        {
            
        }

        public OutlookFolderController OutlookFolderController { get; set; }

        public InternalPluginSettings InternalPluginSettings
        {
            get
            {
                // If ReadSetting returns null, the field stays null and the next read queries the
                // folder again.
                return internalPluginSettings ?? (internalPluginSettings = ReadSetting<InternalPluginSettings>(true));
            }
            set
            {
                internalPluginSettings = value;
            }
        }
        public ServerSideConfiguration ServerSideConfiguration
        {
            get
            {
                // Read from the folder on every access, so each absence property below triggers at
                // least one fresh read and may throw PluginSettingsException.
                serverSideConfiguration = ReadSetting<ServerSideConfiguration>(false);
                return serverSideConfiguration;
            }
        }
        public PluginSideConfiguration PluginSideConfiguration
        {
            get
            {
                return pluginSideConfiguration ?? (pluginSideConfiguration = ReadSetting<PluginSideConfiguration>(true));
            }
            set
            {
                pluginSideConfiguration = value;
            }
        }

        /// <summary>
        /// With the server flag true, the plug-in side list is returned; with it false, the
        /// server's own list. The getter reads the server-side configuration once to decide.
        /// </summary>
        public List<AbsenceSetting> CurrentAbsenceSettings
        {
            get
            {
                return ServerSideConfiguration.AllowPluginToChangeAbsenceSettings 
                    ? PluginSideConfiguration.AbsenceSettings 
                    : ServerSideConfiguration.AbsenceSettings;
            }
        }

        public AbsenceSetting GetAbsenceSetting(AbsenceType type)
        {
            // Returns null when no setting of that type exists. With duplicates, the first match
            // in the list wins.
            return CurrentAbsenceSettings.FirstOrDefault(setting => setting.AbsenceType == type);
        }

        public bool AbsenceSettingsEnabled
        {
            get
            {
                // Uses the same flag-based choice as CurrentAbsenceSettings, and reads the
                // server-side configuration twice when the flag is false.
                return ServerSideConfiguration.AllowPluginToChangeAbsenceSettings ? 
                    PluginSideConfiguration.AbsenceSettingsEnabled : ServerSideConfiguration.AbsenceSettingsEnabled;
            }
        }

        public bool AllowUserChanges
        {
            get
            {
                // Mirrors the server flag directly, independent of the legacy "Allow user changes"
                // registry value.
                return ServerSideConfiguration.AllowPluginToChangeAbsenceSettings;
            }
        }

        public string UserSmtpAddress { get; set; }

        /// <summary>
        /// Only PluginSettingsException is handled. When allowInvalidSettings is true it becomes
        /// null; when false, throw rethrows it with the original stack trace.
        /// </summary>
        private T ReadSetting<T>(bool allowInvalidSettings) where T : class, new()
        {
            try
            {
                return OutlookFolderController.ReadConfiguration<T>();
            }
            catch (PluginSettingsException)
            {
                if (allowInvalidSettings)
                {
                    return null;
                }
                else
                {
                    throw;
                }
            }
        }
    }

    internal class PluginSettingsException : Exception
    {
        internal PluginSettingsException(string msg) : base(msg) { }
    }
}
