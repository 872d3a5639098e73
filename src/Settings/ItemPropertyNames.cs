namespace ElvoNo.Cccp.Settings
{
    /// <summary>
    /// Names of the appointment's user properties that the plugin writes and the server reads.
    /// </summary>
    public static class ItemPropertyNames
    {
        public const string UpdateMobiltBedriftsnett = "Update Mobilt Bedriftsnett";
        public const string AbsenceReason = "Absence reason";
        public const string CallForwardOption = "Call forward option";
        public const string CallForwardNumber = "Call forward number";
    }
}
