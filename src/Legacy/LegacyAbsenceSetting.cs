/*
 * Holds one busy state's legacy absence configuration: the chosen absence reason, the call-forward
 * option and number, and the popup and update flags. A shared catalogue of eleven absence reasons
 * is built lazily on first access and kept in a static field for the rest of the process. Each
 * entry pairs English and Norwegian text with a numeric id from LegacyConstants.
 * LegacyPluginSettings fills one instance per busy state from the registry and resolves the stored
 * reason id against this catalogue by matching Id.
 */
using System.Collections.Generic;

namespace Belverex.MicrosoftSync.Plugin.Ui.Legacy
{
    public class LegacyAbsenceSetting
    {
        /// <summary>
        /// Null until AbsenceReasons is first read. After that it holds the one list that every
        /// caller shares.
        /// </summary>
        private static IEnumerable<LegacyAbsenceReason> _absenceReasons;
        public static IEnumerable<LegacyAbsenceReason> AbsenceReasons
        {
            get
            {
                // The null-coalescing assignment builds the list only on the first call, so later
                // reads return the same instance. Entries appear in id order 0 to 10. Because the
                // ids are distinct, LegacyPluginSettings can look up a reason with SingleOrDefault
                // without hitting its duplicate-match exception.
                return _absenceReasons ??
                       (_absenceReasons = new List<LegacyAbsenceReason>
                                              {
                                                  new LegacyAbsenceReason(
                                                      CreateDictionary(
                                                          LegacyConstants.DndAbsenceReasonEn,
                                                          LegacyConstants.DndAbsenceReasonNo),
                                                      LegacyConstants.DndAbsenceReasonId),
                                                  new LegacyAbsenceReason(
                                                      CreateDictionary(
                                                          LegacyConstants.LeftAbsenceReasonEn,
                                                          LegacyConstants.LeftAbsenceReasonNo),
                                                      LegacyConstants.LeftAbsenceReasonId),
                                                  new LegacyAbsenceReason(
                                                      CreateDictionary(
                                                          LegacyConstants.ExternalAbsenceReasonEn,
                                                          LegacyConstants.ExternalAbsenceReasonNo),
                                                      LegacyConstants.ExternalAbsenceReasonId),
                                                  new LegacyAbsenceReason(
                                                      CreateDictionary(
                                                          LegacyConstants.MeetingAbsenceReasonEn,
                                                          LegacyConstants.MeetingAbsenceReasonNo),
                                                      LegacyConstants.MeetingAbsenceReasonId),
                                                  new LegacyAbsenceReason(
                                                      CreateDictionary(
                                                          LegacyConstants.BusinessTripAbsenceReasonEn,
                                                          LegacyConstants.BusinessTripAbsenceReasonNo),
                                                      LegacyConstants.BusinessTripAbsenceReasonId),
                                                  new LegacyAbsenceReason(
                                                      CreateDictionary(
                                                          LegacyConstants.LunchAbsenceReasonEn,
                                                          LegacyConstants.LunchAbsenceReasonNo),
                                                      LegacyConstants.LunchAbsenceReasonId),
                                                  new LegacyAbsenceReason(
                                                      CreateDictionary(
                                                          LegacyConstants.VacationAbsenceReasonEn,
                                                          LegacyConstants.VacationAbsenceReasonNo),
                                                      LegacyConstants.VacationAbsenceReasonId),
                                                  new LegacyAbsenceReason(
                                                      CreateDictionary(
                                                          LegacyConstants.NotAvailableAbsenceReasonEn,
                                                          LegacyConstants.NotAvailableAbsenceReasonNo),
                                                      LegacyConstants.NotAvailableAbsenceReasonId),
                                                  new LegacyAbsenceReason(
                                                      CreateDictionary(
                                                          LegacyConstants.BackSoonAbsenceReasonEn,
                                                          LegacyConstants.BackSoonAbsenceReasonNo),
                                                      LegacyConstants.BackSoonAbsenceReasonId),
                                                  new LegacyAbsenceReason(
                                                      CreateDictionary(
                                                          LegacyConstants.SickAbsenceReasonEn,
                                                          LegacyConstants.SickAbsenceReasonNo),
                                                      LegacyConstants.SickAbsenceReasonId),
                                                  new LegacyAbsenceReason(
                                                      CreateDictionary(
                                                          LegacyConstants.OnLeaveAbsenceReasonEn,
                                                          LegacyConstants.OnLeaveAbsenceReasonNo),
                                                      LegacyConstants.OnLeaveAbsenceReasonId)
                                              });
            }
        }

        /// <summary>
        /// The busy state this setting applies to. LegacyPluginSettings.ReadAbsenceSetting sets it
        /// to the state whose registry subkey was read, so it always agrees with the path used for
        /// the other values.
        /// </summary>
        public BusyState BusyStatus { get; set; }

        /// <summary>
        /// Filled from the per-state "Update MB" registry value, which defaults to true when the
        /// value is absent or unreadable.
        /// </summary>
        public bool UpdateMobiltBedriftsnett { get; set; }

        /// <summary>
        /// Filled from the per-state "Show pop up" value, which defaults to true when nothing is
        /// stored.
        /// </summary>
        public bool ShowPopup { get; set; }

        /// <summary>
        /// The AbsenceReasons entry whose Id matches the stored id. It is null when the id is
        /// missing (read as -1) or names no entry, so readers must handle null.
        /// </summary>
        public LegacyAbsenceReason AbsenceReason { get; set; }

        /// <summary>
        /// Never null when filled by ReadAbsenceSetting. That method falls back to the first
        /// currently available option when the stored id is unknown.
        /// </summary>
        public LegacyCallForwardOption CallForwardOption { get; set; }

        /// <summary>
        /// The number from the per-state "Number" value, or an empty string when unset.
        /// </summary>
        public string CallForwardNumber { get; set; }

        /// <summary>
        /// Keys the English text under Language.En and the Norwegian text under Language.No.
        /// Capacity 2 matches the two entries added, and each call returns a new dictionary.
        /// </summary>
        private static Dictionary<Language, string> CreateDictionary(string textEn, string textNo)
        {
            return new Dictionary<Language, string>(2) {{Language.En, textEn}, {Language.No, textNo}};
        }
    }
}
