using System.Collections.Generic;

namespace ElvoNo.Cccp.Settings
{
    /// <summary>
    /// Written by the synchronization server; the plugin only reads it.
    /// </summary>
    public class ServerSideConfiguration
    {
        public ServerSideConfiguration()
        {
            AbsenceSettings = new List<AbsenceSetting>();
        }

        public List<AbsenceSetting> AbsenceSettings { get; set; }
        public bool AbsenceSettingsEnabled { get; set; }
        public bool AllowPluginToChangeAbsenceSettings { get; set; }

        /// <summary>
        /// Replaces the setting of the same absence type, or adds it.
        /// </summary>
        public void SetAbsenceSetting(AbsenceSetting absenceSetting)
        {
            AbsenceSettings.RemoveAll(setting => setting.AbsenceType == absenceSetting.AbsenceType);
            AbsenceSettings.Add(absenceSetting);
        }
    }
}
