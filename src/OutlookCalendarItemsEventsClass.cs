/*
 * Watches a folder's items for additions and shows the absence popup for new appointments. It acts
 * only on a newly created non-meeting appointment that does not yet carry the update user
 * property. The change, remove and move handlers have empty bodies.
 */
using System;
using AddinExpress.MSO;
using ElvoNo.Cccp.Settings;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using Marshal = System.Runtime.InteropServices.Marshal;

namespace Belverex.MicrosoftSync.Plugin.Ui
{
    public class OutlookCalendarItemsEventsClass : ADXOutlookItemsEvents
    {
        public OutlookCalendarItemsEventsClass(ADXAddinModule module)
            : base(module)
        {
        }

        public override void ProcessItemAdd(object item)
        {
            if (!(item is AppointmentItem))
                return;

            var appointment = (AppointmentItem)item;

            // Only the property's presence matters here, since it marks appointments already
            // handled. The COM object is released right away, and the null check below still works
            // on the local reference.
            var mobiltBedriftsnettPropertyValue = appointment.UserProperties.Find(ItemPropertyNames.UpdateMobiltBedriftsnett.GetUserPropertyName());
            if (mobiltBedriftsnettPropertyValue != null)
                Marshal.ReleaseComObject(mobiltBedriftsnettPropertyValue);
            if (mobiltBedriftsnettPropertyValue == null &&
                appointment.MeetingStatus == OlMeetingStatus.olNonMeeting)
            {
                // Only appointments created within the last second count as new. For example, an
                // item created five seconds ago is skipped. Both times are converted to UTC before
                // comparing.
                var appCreationTime = DateTime.Now.AddSeconds(-1);
                
                if (appointment.CreationTime.ToUniversalTime() > appCreationTime.ToUniversalTime())
                {
                    PopupFactory.ShowPopup(appointment);
                }
            }

        }

        public override void ProcessItemChange(object item)
        {
        }

        public override void ProcessItemRemove()
        {
        }

        public override void ProcessBeforeFolderMove(object moveTo, ADXCancelEventArgs e)
        {
        }

        public override void ProcessBeforeItemMove(object item, object moveTo, ADXCancelEventArgs e)
        {
        }
    }
}
