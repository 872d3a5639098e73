/*
 * Forwarding targets; legacy ids without a match become NoForwarding.
 */
namespace ElvoNo.Cccp.Settings
{
    public enum CallForwardOption
    {
        VoiceMail,
        MyAnsweringService,
        SwitchBoard,
        Secretary,
        Number,
        NoForwarding
    }
}
