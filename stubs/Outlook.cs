// Stand-in for Outlook's object model (the host program, not available here): a small in-memory
// mailbox so the add-in's code runs. Explorer, Inspector, Selection and UserProperty are handed out
// as COM wrappers, because the add-in releases them with Marshal.ReleaseComObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlBusyStatus { olFree = 0, olTentative = 1, olBusy = 2, olOutOfOffice = 3, olWorkingElsewhere = 4 }

    public enum OlMeetingStatus { olNonMeeting = 0, olMeeting = 1, olMeetingReceived = 3, olMeetingCanceled = 5 }

    public enum OlResponseStatus
    {
        olResponseNone = 0, olResponseOrganized = 1, olResponseTentative = 2, olResponseAccepted = 3,
        olResponseDeclined = 4, olResponseNotResponded = 5
    }

    public enum OlUserPropertyType { olText = 1 }

    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1 }

    public enum OlDefaultFolders { olFolderInbox = 6, olFolderCalendar = 9 }

    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);

    public interface _Application
    {
        NameSpace Session { get; }
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        event ApplicationEvents_11_ItemSendEventHandler ItemSend;
    }

    public interface NameSpace
    {
        Recipient CurrentUser { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }

    public interface Recipient
    {
        AddressEntry AddressEntry { get; }
    }

    public interface AddressEntry
    {
        string Type { get; }
        string Address { get; }
        ExchangeUser GetExchangeUser();
    }

    public interface ExchangeUser
    {
        string PrimarySmtpAddress { get; }
    }

    [ComImport, Guid("6D1A0B01-3C52-4E0F-9A61-0F7E2B5C0001"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface Explorer
    {
        MAPIFolder CurrentFolder { get; }

        // A call through a wrapper returns a plain object; the marshaler wraps the Selection again so
        // that the add-in can release it.
        Selection Selection { [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(SelectionMarshaler))] get; }
    }

    [ComImport, Guid("6D1A0B01-3C52-4E0F-9A61-0F7E2B5C0002"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface Selection
    {
        int Count { get; }
        object this[object index] { get; }
    }

    [ComImport, Guid("6D1A0B01-3C52-4E0F-9A61-0F7E2B5C0003"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface Inspector
    {
        object CurrentItem { get; }
        void Display();
    }

    [ComImport, Guid("6D1A0B01-3C52-4E0F-9A61-0F7E2B5C0004"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface UserProperty
    {
        string Name { get; }
        dynamic Value { get; set; }
    }

    public interface MAPIFolder
    {
        string Name { get; }
        Items Items { get; }
        Folders Folders { get; }
        Store Store { get; }
    }

    public interface Folder : MAPIFolder
    {
    }

    public interface Folders : IEnumerable
    {
        MAPIFolder Add(string Name, object Type);
    }

    public interface Store
    {
        MAPIFolder GetRootFolder();
    }

    public interface Items : IEnumerable
    {
        int Count { get; }
        object this[object index] { get; }
        object Add(object Type);
        event ItemsEvents_ItemAddEventHandler ItemAdd;
    }

    public interface MailItem
    {
        string Subject { get; set; }
        string Body { get; set; }
        bool UnRead { get; set; }
        void Save();
        object Move(MAPIFolder DestFldr);
    }

    public interface AppointmentItem
    {
        string Subject { get; set; }
        OlBusyStatus BusyStatus { get; set; }
        OlMeetingStatus MeetingStatus { get; set; }
        OlResponseStatus ResponseStatus { get; }
        DateTime CreationTime { get; }
        UserProperties UserProperties { get; }
        void Save();
        object Copy();
    }

    public interface MeetingItem
    {
        bool Sent { get; }
        AppointmentItem GetAssociatedAppointment(bool AddToCalendar);
        void Send();
    }

    public interface UserProperties : IEnumerable
    {
        UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat);
        UserProperty Find(string Name);
    }

    /// <summary>The Outlook host: one Exchange user's mailbox with a calendar and an inbox.</summary>
    public class OutlookApplication : _Application
    {
        private readonly OutlookNameSpace session;
        private object inspectedItem;

        public OutlookApplication(string smtpAddress)
        {
            session = new OutlookNameSpace(smtpAddress);
        }

        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;

        public NameSpace Session => session;

        public MAPIFolder Calendar => session.Calendar;

        /// <summary>
        /// This stub always returns an explorer, whereas Outlook returns null when no explorer
        /// window is open.
        /// </summary>
        public Explorer ActiveExplorer() => ComWrapper.Wrap<Explorer>(new OutlookExplorer(this));

        public Inspector ActiveInspector() => inspectedItem == null ? null : ComWrapper.Wrap<Inspector>(new OutlookInspector(inspectedItem));

        /// <summary>Sets the items selected in the explorer.</summary>
        public void Select(params object[] items)
        {
            Selected = items;
        }

        /// <summary>Opens the item in an inspector, which becomes the active one.</summary>
        public void OpenInspector(object item)
        {
            inspectedItem = item;
        }

        public void CloseInspector()
        {
            inspectedItem = null;
        }

        /// <summary>Marks the appointment as a received meeting answered with the response, and returns the unsent response.</summary>
        public MeetingItem CreateMeetingResponse(AppointmentItem appointment, OlResponseStatus response)
        {
            var item = (OutlookAppointment)appointment;
            item.MeetingStatus = OlMeetingStatus.olMeetingReceived;
            item.ResponseStatus = response;
            return new OutlookMeetingItem(this, item);
        }

        internal object[] Selected { get; private set; } = new object[0];

        internal bool Send(object item)
        {
            var cancel = false;
            ItemSend?.Invoke(item, ref cancel);
            return !cancel;
        }
    }

    public abstract class OutlookItem
    {
        private bool saved;

        internal OutlookItem(OutlookFolder folder)
        {
            Folder = folder;
        }

        internal OutlookFolder Folder { get; private set; }

        public string Subject { get; set; }

        /// <summary>The first save puts the item in its folder, which raises the folder's ItemAdd.</summary>
        public void Save()
        {
            if (!saved)
            {
                saved = true;
                Folder.ItemList.Insert(this);
            }
        }

        public object Move(MAPIFolder DestFldr)
        {
            Save();
            if (DestFldr != Folder)
            {
                Folder.ItemList.Remove(this);
                Folder = (OutlookFolder)DestFldr;
                Folder.ItemList.Insert(this);
            }
            return this;
        }
    }

    public class OutlookMailItem : OutlookItem, MailItem
    {
        internal OutlookMailItem(OutlookFolder folder) : base(folder)
        {
        }

        public string Body { get; set; }

        public bool UnRead { get; set; } = true;
    }

    public class OutlookAppointment : OutlookItem, AppointmentItem
    {
        private readonly OutlookUserProperties userProperties = new OutlookUserProperties();

        internal OutlookAppointment(OutlookFolder folder) : base(folder)
        {
        }

        public OlBusyStatus BusyStatus { get; set; } = OlBusyStatus.olBusy;

        public OlMeetingStatus MeetingStatus { get; set; }

        public OlResponseStatus ResponseStatus { get; set; }

        public DateTime CreationTime { get; } = DateTime.Now;

        public UserProperties UserProperties => userProperties;

        public object Copy()
        {
            var copy = new OutlookAppointment(Folder)
            {
                Subject = Subject, BusyStatus = BusyStatus, MeetingStatus = MeetingStatus, ResponseStatus = ResponseStatus
            };
            copy.userProperties.CopyFrom(userProperties);
            copy.Save();
            return copy;
        }
    }

    public class OutlookMeetingItem : MeetingItem
    {
        private readonly OutlookApplication application;
        private readonly AppointmentItem appointment;

        internal OutlookMeetingItem(OutlookApplication application, AppointmentItem appointment)
        {
            this.application = application;
            this.appointment = appointment;
        }

        public bool Sent { get; private set; }

        public AppointmentItem GetAssociatedAppointment(bool AddToCalendar) => appointment;

        /// <summary>Raises the application's ItemSend; the item is sent unless a handler cancelled.</summary>
        public void Send()
        {
            Sent = application.Send(this);
        }
    }

    internal class OutlookFolder : Folder, Store
    {
        private readonly OutlookFolder root;

        public OutlookFolder(string name, OutlookFolder root)
        {
            Name = name;
            this.root = root ?? this;
            ItemList = new OutlookItems(this);
            FolderList = new OutlookFolders(this.root);
        }

        public string Name { get; }

        public Items Items => ItemList;

        public Folders Folders => FolderList;

        public Store Store => root;

        public MAPIFolder GetRootFolder() => root;

        public OutlookItems ItemList { get; }

        public OutlookFolders FolderList { get; }
    }

    internal class OutlookFolders : Folders
    {
        private readonly List<Folder> folders = new List<Folder>();
        private readonly OutlookFolder root;

        public OutlookFolders(OutlookFolder root)
        {
            this.root = root;
        }

        /// <summary>
        /// Type is ignored in this stub, whereas Outlook uses it to set which kind of item the new
        /// folder holds.
        /// </summary>
        public MAPIFolder Add(string Name, object Type)
        {
            var folder = new OutlookFolder(Name, root);
            folders.Add(folder);
            return folder;
        }

        public IEnumerator GetEnumerator() => folders.GetEnumerator();
    }

    internal class OutlookItems : Items
    {
        private readonly List<object> items = new List<object>();
        private readonly OutlookFolder folder;

        public OutlookItems(OutlookFolder folder)
        {
            this.folder = folder;
        }

        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        public int Count => items.Count;

        public object this[object index] => items[Convert.ToInt32(index) - 1];

        /// <summary>
        /// Every type other than olAppointmentItem gives a mail item in this stub, whereas Outlook
        /// creates contacts, tasks and other items of the requested type.
        /// </summary>
        public object Add(object Type)
        {
            if ((OlItemType)Convert.ToInt32(Type) == OlItemType.olAppointmentItem)
            {
                return new OutlookAppointment(folder);
            }
            return new OutlookMailItem(folder);
        }

        public IEnumerator GetEnumerator() => items.ToList().GetEnumerator();

        internal void Insert(object item)
        {
            items.Add(item);
            ItemAdd?.Invoke(item);
        }

        internal void Remove(object item)
        {
            items.Remove(item);
        }
    }

    internal class OutlookUserProperties : UserProperties
    {
        // Property values by name, in the order the properties were added.
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly List<string> names = new List<string>();

        /// <summary>
        /// Type, AddToFolderFields and DisplayFormat are ignored in this stub, and every new
        /// property starts as an empty string, whereas Outlook creates the property with the given
        /// type.
        /// </summary>
        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
        {
            if (!values.ContainsKey(Name))
            {
                names.Add(Name);
                values[Name] = string.Empty;
            }
            return ComWrapper.Wrap<UserProperty>(new OutlookUserProperty(values, Name));
        }

        public UserProperty Find(string Name) => values.ContainsKey(Name) ? ComWrapper.Wrap<UserProperty>(new OutlookUserProperty(values, Name)) : null;

        public IEnumerator GetEnumerator() => names.Select(n => new OutlookUserProperty(values, n)).ToList().GetEnumerator();

        internal void CopyFrom(OutlookUserProperties other)
        {
            foreach (var name in other.names)
            {
                names.Add(name);
                values[name] = other.values[name];
            }
        }
    }

    // A new view of a stored value each time, so that each wrapper has its own object.
    internal class OutlookUserProperty : UserProperty
    {
        private readonly Dictionary<string, object> values;

        public OutlookUserProperty(Dictionary<string, object> values, string name)
        {
            this.values = values;
            Name = name;
        }

        public string Name { get; }

        public dynamic Value
        {
            get { return values[Name]; }
            set { values[Name] = value; }
        }
    }

    internal class OutlookNameSpace : NameSpace, Recipient, AddressEntry, ExchangeUser
    {
        private readonly OutlookFolder inbox;

        public OutlookNameSpace(string smtpAddress)
        {
            PrimarySmtpAddress = smtpAddress;
            Address = "/o=Example/ou=Exchange Administrative Group/cn=Recipients/cn=" + smtpAddress.Split('@')[0];
            var root = new OutlookFolder("Mailbox", null);
            Calendar = (OutlookFolder)root.Folders.Add("Calendar", OlDefaultFolders.olFolderCalendar);
            inbox = (OutlookFolder)root.Folders.Add("Inbox", OlDefaultFolders.olFolderInbox);
        }

        public OutlookFolder Calendar { get; }

        public Recipient CurrentUser => this;

        public AddressEntry AddressEntry => this;

        public string Type => "EX";

        public string Address { get; }

        public string PrimarySmtpAddress { get; }

        public ExchangeUser GetExchangeUser() => this;

        /// <summary>
        /// Any folder type other than the calendar gives the inbox in this stub, whereas Outlook
        /// returns the default folder of the requested type.
        /// </summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) => FolderType == OlDefaultFolders.olFolderCalendar ? Calendar : inbox;
    }

    internal class OutlookExplorer : Explorer
    {
        private readonly OutlookApplication application;

        public OutlookExplorer(OutlookApplication application)
        {
            this.application = application;
        }

        /// <summary>
        /// Always the calendar in this stub, whereas in Outlook it is the folder the explorer is
        /// showing.
        /// </summary>
        public MAPIFolder CurrentFolder => application.Calendar;

        public Selection Selection => new OutlookSelection(application.Selected);
    }

    internal class OutlookSelection : Selection
    {
        private readonly object[] items;

        public OutlookSelection(object[] items)
        {
            this.items = items;
        }

        public int Count => items.Length;

        public object this[object index] => items[Convert.ToInt32(index) - 1];
    }

    internal class OutlookInspector : Inspector
    {
        public OutlookInspector(object item)
        {
            CurrentItem = item;
        }

        public object CurrentItem { get; }

        /// <summary>
        /// Does nothing in this stub, whereas Outlook shows the inspector window.
        /// </summary>
        public void Display()
        {
        }
    }

    // What a COM wrapper is made of under Mono: an empty COM class over the managed object's IUnknown.
    // Each wrapper gets an object of its own: Mono counts a second live wrapper of one object twice, so
    // releasing it would not reach 0.
    [ComImport, Guid("6D1A0B01-3C52-4E0F-9A61-0F7E2B5C0000")]
    internal class OutlookObject
    {
    }

    internal static class ComWrapper
    {
        public static T Wrap<T>(object o) => Wrap<T>(Marshal.GetIUnknownForObject(o));

        // Takes over the caller's reference: the wrapper holds references of its own. The cast matters:
        // calls through a wrapper that was never cast to the interface crash Mono.
        public static T Wrap<T>(IntPtr unknown)
        {
            var wrapper = (T)Marshal.GetTypedObjectForIUnknown(unknown, typeof(OutlookObject));
            Marshal.Release(unknown);
            return wrapper;
        }
    }

    internal class SelectionMarshaler : ICustomMarshaler
    {
        public static ICustomMarshaler GetInstance(string cookie) => new SelectionMarshaler();

        public IntPtr MarshalManagedToNative(object managedObj) => Marshal.GetIUnknownForObject(managedObj);

        public object MarshalNativeToManaged(IntPtr pNativeData) => ComWrapper.Wrap<Selection>(pNativeData);

        public void CleanUpNativeData(IntPtr pNativeData)
        {
        }

        public void CleanUpManagedData(object managedObj)
        {
        }

        public int GetNativeDataSize() => -1;
    }
}
