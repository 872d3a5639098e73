/*
 * Provides helpers for switching the UI language and looking up localized strings.
 * SetCurrentLanguage sets both the culture and the UI culture of the calling thread only.
 * UpdateUiLanguageForControls reapplies form resources to a whole control tree. The message
 * helpers read strings from the resources named after a type's full name in the executing
 * assembly.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace Belverex.MicrosoftSync.Plugin.Ui
{
    internal static class Localization
    {
        internal static void SetCurrentLanguage(CultureInfo cultureInfo)
        {
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }

        internal static void UpdateUiLanguageForControls(IEnumerable controlCollection, ComponentResourceManager resMan, CultureInfo cultureInfo)
        {
            // Each element is cast to Control, so the collection must contain only controls.
            // Resources are applied by control name, depth first, before recursing into the
            // children.
            foreach (Control c in controlCollection)
            {
                resMan.ApplyResources(c, c.Name, cultureInfo);
                UpdateUiLanguageForControls(c.Controls, resMan, cultureInfo);
            }
        }

        internal static string EnumDescription<T>(Enum enumerator)
        {
            var enumUiMessage = GetUiMessage<T>(string.Format("{0}", enumerator));

            // Falls back to the enum member name when no resource exists under that key.
            return enumUiMessage ?? enumerator.ToString();
        }

        internal static string GetUiMessage<T>(string uiMessage)
        {
            // A new ResourceManager is created on every call. GetString returns null for an
            // unknown key, and EnumDescription relies on that.
            var resourceMetadata = new ResourceManager(typeof(T).FullName, Assembly.GetExecutingAssembly());
            return resourceMetadata.GetString(uiMessage);
        }
    }
}
