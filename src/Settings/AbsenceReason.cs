namespace ElvoNo.Cccp.Settings
{
    /// <summary>
    /// In the order of the legacy absence reason ids 0 to 10.
    /// </summary>
    public enum AbsenceReason
    {
        Dnd,
        Left,
        External,
        Meeting,
        BusinessTrip,
        Lunch,
        Vacation,
        NotAvailable,
        BackSoon,
        Sick,
        OnLeave
    }
}
