/*
 * Four absence states; a migrated configuration holds one AbsenceSetting for each.
 */
namespace ElvoNo.Cccp.Settings
{
    public enum AbsenceType
    {
        Available,
        BackSoon,
        Busy,
        OnLeave
    }
}
