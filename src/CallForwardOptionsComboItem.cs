/*
 * Pairs a call-forward option with the text shown for it in a combo box.
 */
using ElvoNo.Cccp.Settings;

namespace Belverex.MicrosoftSync.Plugin.Ui
{
    public class CallForwardOptionsComboItem
    {
        public string DisplayValue { get; set; }
        public CallForwardOption CallForwardOption { get; set; }
    }
}
