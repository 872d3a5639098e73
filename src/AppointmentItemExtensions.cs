/*
 * Stores and reads a per-user absence setting on an Outlook appointment as text user properties,
 * and maps the appointment's busy status to an absence type. SetAbsenceSettings writes an enable
 * flag, the absence reason, the call-forward option and the call-forward number, then saves the
 * item. GetCurrentOrDefaultAbsenceSetting reads these values back and fills any gaps from the
 * plugin's defaults for the appointment's current absence type. Enum values are stored as fixed
 * English resource text and turned back into enums by comparing against that same text, so the
 * stored value does not depend on the UI culture. Every property name goes through
 * GetUserPropertyName, and each UserProperty object obtained here is released once it has been
 * used.
 */
using System;
using System.Globalization;
using System.Resources;
using ElvoNo.Cccp.Settings;
using Microsoft.Office.Interop.Outlook;
using Belverex.MicrosoftSync.Plugin.Ui.Resources;
using Marshal = System.Runtime.InteropServices.Marshal;

namespace Belverex.MicrosoftSync.Plugin.Ui
{
    public static class AppointmentItemExtensions
    {
        
        /// <summary>
        /// Supplies the English texts that are stored for each AbsenceReason; both resource
        /// managers load from the assembly that contains the AbsenceReasons resource type.
        /// </summary>
        private static readonly ResourceManager AbsenceReasonResourceManager = new ResourceManager("Belverex.MicrosoftSync.Plugin.Ui.Resources.AbsenceReasons",typeof(AbsenceReasons).Assembly);
        private static readonly ResourceManager CallForwardOptionsResourceManager = new ResourceManager("Belverex.MicrosoftSync.Plugin.Ui.Resources.CallForwardOptions", typeof(AbsenceReasons).Assembly);
        /// <summary>
        /// Fixed English culture, so the text written by the setters and the text compared by the
        /// parsers are the same whatever the current UI culture is.
        /// </summary>
        private static readonly CultureInfo EnglishCulture = new CultureInfo("en");
        
        public static bool IsAppointmentItem(this object o)
        {
            return (o is AppointmentItem);
        }

        /// <summary>
        /// Returns null when the enable flag property is missing or empty, which means no settings
        /// were written for this user. Otherwise it starts from the plugin default for the current
        /// busy status and replaces each field with any non-empty stored value.
        /// </summary>
        public static AbsenceSetting GetCurrentOrDefaultAbsenceSetting(this AppointmentItem appointment)
        {

            var item = appointment.UserProperties.Find(ItemPropertyNames.UpdateMobiltBedriftsnett.GetUserPropertyName());            
            try
            {
                if (item == null || item.Value == null || string.IsNullOrEmpty(item.Value))
                {
                    return null;
                }
            }
            finally
            {
                // Releases the COM wrapper on both the early-return path and the fall-through
                // path.
                if (item != null)
                    Marshal.ReleaseComObject(item);
            }

            var defaultSetting = appointment.GetDefaultAbsenceSetting();
            // Working on a copy leaves the object returned by the plugin settings unchanged when
            // the overrides below are applied.
            AbsenceSetting  result = new AbsenceSetting { AbsenceReason = defaultSetting.AbsenceReason, CallForwardOption = defaultSetting.CallForwardOption, CallForwardNumber = defaultSetting.CallForwardNumber };
            string defaultValue = GetAbsenceReasonEnglishText(result.AbsenceReason);
            // An empty stored value falls back to the default's English text, which parses back to
            // the default reason. For example, after SetDoNotUpdateMobiltBedriftsnett has written
            // empty strings, the reason here comes out as the default reason again.
            var reasonAsString = appointment.GetStringValue(ItemPropertyNames.AbsenceReason, defaultValue);
            if (!string.IsNullOrEmpty(reasonAsString))
            {
                // Throws ArgumentOutOfRangeException if the stored text matches none of the
                // English reason texts.
                result.AbsenceReason = GetAbsenceReasonFromEnglishText(reasonAsString);
            }

            defaultValue = GetCallForwardOptionEnglishText(result.CallForwardOption);
            var callForwardOptionAsString = appointment.GetStringValue(ItemPropertyNames.CallForwardOption, defaultValue);
            if (!string.IsNullOrEmpty(callForwardOptionAsString))
            {
                result.CallForwardOption = GetCallForwardOptionFromEnglishText(callForwardOptionAsString);
            }

            // EnableUpdates comes from the stored flag, while AbsenceType is worked out again from
            // the current busy status rather than read from a stored value.
            return new AbsenceSetting
            {
                AbsenceReason = result.AbsenceReason,
                CallForwardNumber = appointment.GetStringValue(ItemPropertyNames.CallForwardNumber, result.CallForwardNumber),
                CallForwardOption = result.CallForwardOption,
                EnableUpdates = appointment.GetCurrentMobiltBedriftsnettEnabledState(),
                AbsenceType = appointment.GetAbsenceType()
            };
        }

        /// <summary>
        /// A missing, empty or unparsable flag counts as false. bool.TryParse accepts the "True"
        /// and "False" text written by SetAbsenceSettings and ignores case.
        /// </summary>
        private static bool GetCurrentMobiltBedriftsnettEnabledState(this AppointmentItem item)
        {
            var property = item.UserProperties.Find(ItemPropertyNames.UpdateMobiltBedriftsnett.GetUserPropertyName());            
            try
            {
                if (property == null || property.Value == null || string.IsNullOrEmpty(property.Value))
                {
                    return false;
                }
                bool result;
                bool.TryParse(property.Value, out result);

                return result;
            }
            finally
            {
                if (property != null)
                    Marshal.ReleaseComObject(property);
            }
        }

        /// <summary>
        /// Reads the property named by value, under its per-user name, and parses it as an enum
        /// name or number. Empty or unparsable text returns defaultValue.
        /// </summary>
        public static T GetEnumFromString<T>(this AppointmentItem item, string value, T defaultValue) where T : struct, IConvertible
        {
            // The struct constraint cannot limit T to enums, so this runtime check does that
            // instead.
            if (!typeof (T).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }

            var savedvalue = item.GetStringValue(value, string.Empty);
            T result;
            if (!Enum.TryParse(savedvalue, out result))
            {
                result = defaultValue;
            }

            return result;
        }

        /// <summary>
        /// Returns defaultValue for null and empty values alike, so an empty string written on
        /// purpose cannot be told apart from a missing property.
        /// </summary>
        private static string GetStringValue(this AppointmentItem item, string propertyName, string defaultValue)
        {
            var property = item.UserProperties.Find(propertyName.GetUserPropertyName());
            try
            {
                if (property == null || property.Value == null || string.IsNullOrEmpty(property.Value))
                {
                    return defaultValue;
                }
                return (string)property.Value;
            }
            finally
            {
                if (property != null)
                    Marshal.ReleaseComObject(property);
            }
        }

        /// <summary>
        /// Defaults are chosen by absence type, so the result changes when the appointment's busy
        /// status changes.
        /// </summary>
        public static AbsenceSetting GetDefaultAbsenceSetting(this AppointmentItem appointment)
        {
            return PluginSettings.Instance.GetAbsenceSetting(appointment.GetAbsenceType());
        }

        

        /// <summary>
        /// Any busy status other than these four throws ArgumentOutOfRangeException, and that also
        /// stops callers such as GetDefaultAbsenceSetting and GetCurrentOrDefaultAbsenceSetting.
        /// </summary>
        public static AbsenceType GetAbsenceType(this AppointmentItem item)
        {
            switch (item.BusyStatus)
            {
                case OlBusyStatus.olFree:
                    return AbsenceType.Available;
                case OlBusyStatus.olTentative:
                    return AbsenceType.BackSoon;
                case OlBusyStatus.olBusy:
                    return AbsenceType.Busy;
                case OlBusyStatus.olOutOfOffice:
                    return AbsenceType.OnLeave;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static void SetDefaultAbsenceSettings(this AppointmentItem appointment)
        {
            appointment.SetAbsenceSettings(appointment.GetDefaultAbsenceSetting());
        }

        /// <summary>
        /// Only EnableUpdates matters here. The other fields are still converted to text, then
        /// replaced by empty strings before they are written.
        /// </summary>
        public static void SetDoNotUpdateMobiltBedriftsnett(this AppointmentItem appointment)
        {
            appointment.SetAbsenceSettings(new AbsenceSetting { EnableUpdates = false });
        }

        public static void SetAbsenceSettings(this AppointmentItem appointment, AbsenceSetting absenceSettings)
        {
            // A null argument is treated as a request to turn updates off.
            if (absenceSettings == null)
            {
                absenceSettings = new AbsenceSetting {EnableUpdates = false};
            }
            
            // The flag is written as bool.ToString() text, for example "False". A non-empty flag
            // is what makes GetCurrentOrDefaultAbsenceSetting return a setting instead of null,
            // even when updates are disabled.
            UserProperty settingProperty = appointment.UserProperties.Add(ItemPropertyNames.UpdateMobiltBedriftsnett.GetUserPropertyName(), OlUserPropertyType.olText, Type.Missing, Type.Missing);
            settingProperty.Value = absenceSettings.EnableUpdates.ToString().Trim();
            Marshal.ReleaseComObject(settingProperty);

            // The conversion runs before the EnableUpdates check, so a reason or option without a
            // case in the switch throws even when updates are disabled.
            var reasonEnglishText = GetAbsenceReasonEnglishText(absenceSettings.AbsenceReason);
            var availableForwardOptionsEnglishText = GetCallForwardOptionEnglishText(absenceSettings.CallForwardOption);
            var callForwredNumber = absenceSettings.CallForwardNumber;
            // With updates disabled, the three detail properties are stored empty; on read,
            // GetStringValue treats empty as missing and supplies the defaults.
            if (!absenceSettings.EnableUpdates)
            {
                reasonEnglishText = string.Empty;
                availableForwardOptionsEnglishText = string.Empty;
                callForwredNumber = string.Empty;
            }

            // Absence reason
            UserProperty umrProperty = appointment.UserProperties.Add(ItemPropertyNames.AbsenceReason.GetUserPropertyName(), OlUserPropertyType.olText,
                                                           Type.Missing, Type.Missing);
            umrProperty.Value = reasonEnglishText;
            
            // Call forward option 
            UserProperty cfProperty = appointment.UserProperties.Add(ItemPropertyNames.CallForwardOption.GetUserPropertyName(), OlUserPropertyType.olText,
                                                           Type.Missing, Type.Missing);            
            cfProperty.Value = availableForwardOptionsEnglishText;

            Marshal.ReleaseComObject(umrProperty);
            Marshal.ReleaseComObject(cfProperty);

            UserProperty callForwardNumberProperty = appointment.UserProperties.Add(ItemPropertyNames.CallForwardNumber.GetUserPropertyName(), OlUserPropertyType.olText, Type.Missing, Type.Missing);
            callForwardNumberProperty.Value = callForwredNumber;

            Marshal.ReleaseComObject(callForwardNumberProperty);
                
            // The item is saved once, after all four properties have been set.
            appointment.SaveAppointment();
        }


        /// <summary>
        /// The text returned here is what gets stored, so GetAbsenceReasonFromEnglishText must
        /// compare against the same resource keys for a value to survive the round trip.
        /// </summary>
        private static string GetAbsenceReasonEnglishText(AbsenceReason absenceReason)
        {
            switch (absenceReason)
            {
                case AbsenceReason.Dnd:
                    return AbsenceReasonResourceManager.GetString("Dnd", EnglishCulture);
                case AbsenceReason.Left:
                    return AbsenceReasonResourceManager.GetString("Left", EnglishCulture);
                case AbsenceReason.External:
                    return AbsenceReasonResourceManager.GetString("External", EnglishCulture);
                case AbsenceReason.Meeting:
                    return AbsenceReasonResourceManager.GetString("Meeting", EnglishCulture);
                case AbsenceReason.BusinessTrip:
                    return AbsenceReasonResourceManager.GetString("BusinessTrip", EnglishCulture);
                case AbsenceReason.Lunch:
                    return AbsenceReasonResourceManager.GetString("Lunch", EnglishCulture);
                case AbsenceReason.Vacation:
                    return AbsenceReasonResourceManager.GetString("Vacation", EnglishCulture);
                case AbsenceReason.NotAvailable:
                    return AbsenceReasonResourceManager.GetString("NotAvailable", EnglishCulture);
                case AbsenceReason.BackSoon:
                    return AbsenceReasonResourceManager.GetString("BackSoon", EnglishCulture);
                case AbsenceReason.Sick:
                    return AbsenceReasonResourceManager.GetString("Sick", EnglishCulture);
                case AbsenceReason.OnLeave:
                    return AbsenceReasonResourceManager.GetString("OnLeave", EnglishCulture);
                default:
                    throw new ArgumentOutOfRangeException("absenceReason");
            }
        }

        /// <summary>
        /// Compares exactly and case-sensitively against each English text in turn, and the first
        /// match wins.
        /// </summary>
        private static AbsenceReason GetAbsenceReasonFromEnglishText(string text)
        {

            if (text == AbsenceReasonResourceManager.GetString("Dnd", EnglishCulture))
                return AbsenceReason.Dnd;
            if (text == AbsenceReasonResourceManager.GetString("Left", EnglishCulture))
                return AbsenceReason.Left;
            if (text == AbsenceReasonResourceManager.GetString("External", EnglishCulture))
                return AbsenceReason.External;
            if (text == AbsenceReasonResourceManager.GetString("Meeting", EnglishCulture))
                return AbsenceReason.Meeting;
            if (text == AbsenceReasonResourceManager.GetString("BusinessTrip", EnglishCulture))
                return AbsenceReason.BusinessTrip;
            if (text == AbsenceReasonResourceManager.GetString("Lunch", EnglishCulture))
                return AbsenceReason.Lunch;
            if (text == AbsenceReasonResourceManager.GetString("Vacation", EnglishCulture))
                return AbsenceReason.Vacation;
            if (text == AbsenceReasonResourceManager.GetString("NotAvailable", EnglishCulture))
                return AbsenceReason.NotAvailable;
            if (text == AbsenceReasonResourceManager.GetString("BackSoon", EnglishCulture))
                return AbsenceReason.BackSoon;
            if (text == AbsenceReasonResourceManager.GetString("Sick", EnglishCulture))
                return AbsenceReason.Sick;
            if (text == AbsenceReasonResourceManager.GetString("OnLeave", EnglishCulture))
                return AbsenceReason.OnLeave;

            throw new ArgumentOutOfRangeException(string.Format("Unable to parse {0} to a AbsenceReason.",text));
        }

        /// <summary>
        /// Works as the counterpart of GetCallForwardOptionFromEnglishText; both must use the same
        /// resource keys.
        /// </summary>
        private static string GetCallForwardOptionEnglishText(CallForwardOption callForwardOption)
        {
            switch (callForwardOption)
            {
                case CallForwardOption.VoiceMail:
                    return CallForwardOptionsResourceManager.GetString("VoiceMail", EnglishCulture);
                case CallForwardOption.MyAnsweringService:
                    return CallForwardOptionsResourceManager.GetString("MyAnsweringService", EnglishCulture); 
                case CallForwardOption.SwitchBoard:
                    return CallForwardOptionsResourceManager.GetString("SwitchBoard", EnglishCulture);
                case CallForwardOption.Secretary:
                    return CallForwardOptionsResourceManager.GetString("Secretary", EnglishCulture);
                case CallForwardOption.Number:
                    return CallForwardOptionsResourceManager.GetString("Number", EnglishCulture);
                case CallForwardOption.NoForwarding:
                    return CallForwardOptionsResourceManager.GetString("NoForwarding", EnglishCulture);
                default:
                    throw new ArgumentOutOfRangeException("callForwardOption");
            }
        }

        /// <summary>
        /// Compares exactly against each English option text in turn; text that matches none of
        /// them throws.
        /// </summary>
        private static CallForwardOption GetCallForwardOptionFromEnglishText(string text)
        {
            if (text == CallForwardOptionsResourceManager.GetString("VoiceMail", EnglishCulture))
                return CallForwardOption.VoiceMail;
            if (text == CallForwardOptionsResourceManager.GetString("MyAnsweringService", EnglishCulture))
                return CallForwardOption.MyAnsweringService;
            if (text == CallForwardOptionsResourceManager.GetString("SwitchBoard", EnglishCulture))
                return CallForwardOption.SwitchBoard;
            if (text == CallForwardOptionsResourceManager.GetString("Secretary", EnglishCulture))
                return CallForwardOption.Secretary;
            if (text == CallForwardOptionsResourceManager.GetString("Number", EnglishCulture))
                return CallForwardOption.Number;
            if (text == CallForwardOptionsResourceManager.GetString("NoForwarding", EnglishCulture))
                return CallForwardOption.NoForwarding;
           
            throw new ArgumentOutOfRangeException(string.Format("Unable to parse {0} to a CallForwardOption.",text));
        }

        

        /// <summary>
        /// Any exception other than UnauthorizedAccessException reaches the caller.
        /// </summary>
        private static void SaveAppointment(this AppointmentItem appointment)
        {
            try
            {
                appointment.Save();
            }
            catch (System.UnauthorizedAccessException)
            { // we don't have write access to the item don't save, and be happy
            }
        }

        /// <summary>
        /// When a user SMTP address is configured, the name becomes the lowercased address, then "
        /// - ", then the original name, so each address keeps its own set of properties on a shared
        /// item. With no address configured, the plain name is used.
        /// </summary>
        internal static string GetUserPropertyName(this string propertyName)
        {
            return !string.IsNullOrEmpty(PluginSettings.Instance.UserSmtpAddress) ? string.Format("{0} - {1}", PluginSettings.Instance.UserSmtpAddress.ToLower(),propertyName) : propertyName;
        }

        /// <summary>
        /// Unlike GetAbsenceType, an unmatched busy status gives an empty string instead of an
        /// exception.
        /// </summary>
        public static string GetBusyStateString(this AppointmentItem item)
        {
            switch (item.BusyStatus)
            {
                case OlBusyStatus.olBusy:
                    return BusyStates.Busy;
                case OlBusyStatus.olFree:
                    return BusyStates.Free;
                case OlBusyStatus.olOutOfOffice:
                    return BusyStates.OutOfOffice;
                case OlBusyStatus.olTentative:
                    return BusyStates.Tentative;
            }
            return string.Empty;
        }
    }
}
