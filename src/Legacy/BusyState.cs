namespace Belverex.MicrosoftSync.Plugin.Ui.Legacy
{
    /// <summary>
    /// The member names are the registry subkeys under "Busy state settings".
    /// </summary>
    public enum BusyState
    {
        Busy,
        Free,
        OutOfOffice,
        Tentative
    }
}
