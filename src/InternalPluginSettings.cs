using System.Globalization;
using System.Xml.Serialization;

namespace Belverex.MicrosoftSync.Plugin.Ui
{
    /// <summary>
    /// The add-in's own settings, kept in the settings folder beside the absence settings.
    /// </summary>
    public class InternalPluginSettings
    {
        [XmlIgnore]
        public CultureInfo CultureInfo { get; set; }

        /// <summary>
        /// Stores the culture by its name, as CultureInfo itself does not serialize.
        /// </summary>
        public string CultureName
        {
            get { return CultureInfo == null ? null : CultureInfo.Name; }
            set { CultureInfo = value == null ? null : new CultureInfo(value); }
        }
    }
}
