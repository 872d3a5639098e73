namespace Belverex.MicrosoftSync.Plugin.Ui.Legacy
{
    /// <summary>
    /// The member names, in lower case, are the culture names "en" and "no".
    /// </summary>
    public enum Language
    {
        En,
        No
    }
}
