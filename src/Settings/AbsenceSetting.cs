namespace ElvoNo.Cccp.Settings
{
    /// <summary>
    /// How the phone system treats the user during an appointment of one absence type.
    /// </summary>
    public class AbsenceSetting
    {
        public AbsenceType AbsenceType { get; set; }
        public AbsenceReason AbsenceReason { get; set; }
        public CallForwardOption CallForwardOption { get; set; }
        public string CallForwardNumber { get; set; }
        public bool EnableUpdates { get; set; }
        public bool AskForAllAppointments { get; set; }
    }
}
