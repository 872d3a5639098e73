using System.Collections.Generic;

namespace ElvoNo.Cccp.Settings
{
    /// <summary>
    /// The user's own absence settings, written by the plugin.
    /// </summary>
    public class PluginSideConfiguration
    {
        public List<AbsenceSetting> AbsenceSettings { get; set; }
        public bool AbsenceSettingsEnabled { get; set; }
    }
}
