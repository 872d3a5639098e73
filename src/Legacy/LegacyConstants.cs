/*
 * Defines the fixed ids and the English and Norwegian display texts for the legacy absence reasons
 * and call-forward options. The registry stores these id values under "Absence reason id" and
 * "Call forward option id". Changing one would make previously stored settings resolve to a
 * different entry or to none. Absence reason ids run from 0 to 10 without gaps. Call-forward ids
 * run from 1 to 6, and the answering-service id is 6 even though LegacyApplicationSettings lists
 * that option second.
 */
namespace Belverex.MicrosoftSync.Plugin.Ui.Legacy
{
    internal class LegacyConstants
    {
        /// <summary>
        /// Each id must stay unique within its group, because lookups use SingleOrDefault, which
        /// throws when two entries match.
        /// </summary>
        public const int DndAbsenceReasonId = 0;
        public const int LeftAbsenceReasonId = 1;
        public const int ExternalAbsenceReasonId = 2;
        public const int MeetingAbsenceReasonId = 3;
        public const int BusinessTripAbsenceReasonId = 4;
        public const int LunchAbsenceReasonId = 5;
        public const int VacationAbsenceReasonId = 6;
        public const int NotAvailableAbsenceReasonId = 7;
        public const int BackSoonAbsenceReasonId = 8;
        public const int SickAbsenceReasonId = 9;
        public const int OnLeaveAbsenceReasonId = 10;

        /// <summary>
        /// English texts, paired with the Norwegian texts below and stored under Language.En.
        /// </summary>
        public const string DndAbsenceReasonEn = "Do not disturb";
        public const string LeftAbsenceReasonEn = "Left for the day";
        public const string ExternalAbsenceReasonEn = "External appointment";
        public const string MeetingAbsenceReasonEn = "Meeting";
        public const string BusinessTripAbsenceReasonEn = "Business trip";
        public const string LunchAbsenceReasonEn = "To lunch";
        public const string VacationAbsenceReasonEn = "Vacation";
        public const string NotAvailableAbsenceReasonEn = "Not available";
        public const string BackSoonAbsenceReasonEn = "Back soon";
        public const string SickAbsenceReasonEn = "Sick";
        public const string OnLeaveAbsenceReasonEn = "On leave";

        /// <summary>
        /// Norwegian texts, stored under Language.No.
        /// </summary>
        public const string DndAbsenceReasonNo = "Ikke forstyrr";
        public const string LeftAbsenceReasonNo = "Gått for dagen";
        public const string ExternalAbsenceReasonNo = "Ekstern avtale";
        public const string MeetingAbsenceReasonNo = "Møte";
        public const string BusinessTripAbsenceReasonNo = "Forretningsreise";
        public const string LunchAbsenceReasonNo = "Ute til lunsj";
        public const string VacationAbsenceReasonNo = "Ferie";
        public const string NotAvailableAbsenceReasonNo = "Ikke tilgjengelig";
        public const string BackSoonAbsenceReasonNo = "Snart tilbake";
        public const string SickAbsenceReasonNo = "Syk";
        public const string OnLeaveAbsenceReasonNo = "Permisjon";

        /// <summary>
        /// No call-forward id is zero or negative. The -1 that ReadAbsenceSetting uses for a
        /// missing value therefore never matches, which triggers the first-option fallback.
        /// </summary>
        public const int VoiceMailCfOptionId = 1;
        public const int NumberCfOptionId = 2;
        public const int SecretaryOptionId = 3;
        public const int SwitchboardOptionId = 4;
        public const int NoForwardingCfOptionId = 5;
        public const int MyAnsweringServiceId = 6;

        /// <summary>
        /// LegacyApplicationSettings pairs each of these English texts with the Norwegian text and
        /// id of the same option.
        /// </summary>
        public const string VoiceMailCfOptionEn = "Voice mail";
        public const string MyAnsweringServiceCfOptionEn = "My answering service";
        public const string SwitchboardCfOptionEn = "Switchboard";
        public const string SecretaryCfOptionEn = "Colleague secretary";
        public const string NumberCfOptionEn = "Number";
        public const string NoForwardingCfOptionEn = "No forwarding";

        public const string VoiceMailCfOptionNo = "Mobilsvar";
        public const string MyAnsweringServiceCfOptionNo = "Min svartjeneste";
        public const string SwitchboardCfOptionNo = "Sentralbord";
        public const string SecretaryCfOptionNo = "Kollega sekretær";
        public const string NumberCfOptionNo = "Nummer";
        public const string NoForwardingCfOptionNo = "Ingen viderekobling";
    }
}
