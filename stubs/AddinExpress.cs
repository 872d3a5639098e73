// Stand-in for Add-in Express (the framework that loads the add-in into Outlook, not available here):
// the module, its command bar and ribbon controls and Outlook event classes, plus host calls
// (Load, PerformClick, Popup, PerformAction) that use them as Outlook would.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;

namespace AddinExpress.MSO
{
    [Flags]
    public enum ADXRibbons { msrOutlookMailCompose = 1, msrOutlookAppointment = 2, msrOutlookExplorer = 4 }

    [Flags]
    public enum ADXOlExplorerItemTypes { olAppointmentItem = 1, olContactItem = 2 }

    [Flags]
    public enum ADXOlInspectorItemTypes { olAppointment = 1 }

    public enum ADXMsoButtonStyle { adxMsoButtonIconAndCaption = 3 }

    public enum ADXOfficeHostApp { ohaOutlook = 1 }

    public enum ADXOlDefaultFolders { olFolderCalendar = 9 }

    public enum ADXRibbonControlPropertyType { Visible }

    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);

    public delegate void ADXClick_EventHandler(object sender);

    public delegate void ADXAction_EventHandler(object sender);

    public delegate void ADXRibbonCommand_EventHandler(object sender, IRibbonControl control, bool pressed, ADXCancelEventArgs e);

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public delegate void ADXRibbonPropertyChanging_EventHandler(object sender, ADXRibbonPropertyChangingEventArgs e);

    public delegate void ADXOlItemSend_EventHandler(object sender, ADXOlItemSendEventArgs e);

    public interface IRibbonControl
    {
        string Id { get; }
    }

    public class ADXCancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class ADXOlItemSendEventArgs : EventArgs
    {
        public ADXOlItemSendEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }

        public bool Cancel { get; set; }
    }

    public class ADXRibbonPropertyChangingEventArgs : EventArgs
    {
        public ADXRibbonPropertyChangingEventArgs(ADXRibbonControlPropertyType propertyType, object value)
        {
            PropertyType = propertyType;
            Value = value;
        }

        public ADXRibbonControlPropertyType PropertyType { get; }

        public object Value { get; set; }
    }

    public class ADXAddinModule : Component
    {
        private const string AddinsKey = @"Software\Microsoft\Office\Outlook\Addins\";
        private IContainer container;

        public event ADXEvents_EventHandler AddinStartupComplete;

        public object HostApplication { get; private set; }

        public int HostMajorVersion { get; private set; }

        public string AddinName { get; set; }

        public bool HandleShortcuts { get; set; }

        public ImageList Images { get; set; }

        public ADXOfficeHostApp SupportedApps { get; set; }

        public virtual IContainer GetContainer() => container ?? (container = new Container());

        public virtual void UninstallControls()
        {
        }

        /// <summary>Registers the add-in with Outlook for the current user, under the type's ProgId.</summary>
        public static void ADXRegister(Type t)
        {
            // This stub writes only LoadBehavior under the current user's Outlook add-in key and
            // registers no COM class, whereas Outlook needs a registered COM class to create a COM
            // add-in.
            using (var key = Registry.CurrentUser.CreateSubKey(AddinsKey + ProgId(t)))
            {
                key.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
            }
        }

        public static void ADXUnregister(Type t)
        {
            Registry.CurrentUser.DeleteSubKeyTree(AddinsKey + ProgId(t), false);
        }

        private static string ProgId(Type t) => t.GetCustomAttribute<ProgIdAttribute>()?.Value ?? t.FullName;

        /// <summary>What Outlook does when it loads the add-in.</summary>
        public void Load(object hostApplication, int hostMajorVersion)
        {
            HostApplication = hostApplication;
            HostMajorVersion = hostMajorVersion;
            foreach (var events in GetContainer().Components.OfType<ADXOutlookAppEvents>())
            {
                events.ConnectTo((_Application)hostApplication);
            }
            AddinStartupComplete?.Invoke(this, EventArgs.Empty);
        }
    }

    public abstract class ADXCommandBarControl : Component
    {
        protected ADXCommandBarControl(IContainer container)
        {
            container.Add(this);
        }

        public string Caption { get; set; }

        public string ControlTag { get; set; }

        public bool Temporary { get; set; }

        public int UpdateCounter { get; set; }

        public bool Visible { get; set; } = true;
    }

    public class ADXCommandBarButton : ADXCommandBarControl
    {
        public ADXCommandBarButton(IContainer container) : base(container)
        {
        }

        public event ADXClick_EventHandler Click;

        public int Image { get; set; }

        public ImageList ImageList { get; set; }

        public Color ImageTransparentColor { get; set; }

        public ADXOlExplorerItemTypes OlExplorerItemTypes { get; set; }

        public ADXOlInspectorItemTypes OlInspectorItemTypes { get; set; }

        public ADXMsoButtonStyle Style { get; set; }

        public string TooltipText { get; set; }

        public void PerformClick()
        {
            Click?.Invoke(this);
        }
    }

    public abstract class ADXCommandBar : Component
    {
        protected ADXCommandBar(IContainer container)
        {
            container.Add(this);
        }

        public string CommandBarName { get; set; }

        public string CommandBarTag { get; set; }

        public List<ADXCommandBarControl> Controls { get; } = new List<ADXCommandBarControl>();

        public bool Temporary { get; set; }

        public int UpdateCounter { get; set; }
    }

    public class ADXOlExplorerCommandBar : ADXCommandBar
    {
        public ADXOlExplorerCommandBar(IContainer container) : base(container)
        {
        }

        public ADXOlExplorerItemTypes ItemTypes { get; set; }
    }

    public class ADXContextMenu : ADXCommandBar
    {
        public ADXContextMenu(IContainer container) : base(container)
        {
        }

        public event EventHandler BeforeAddControls;

        public ADXOfficeHostApp SupportedApp { get; set; }

        public ADXOfficeHostApp SupportedApps { get; set; }

        /// <summary>Opens the menu: returns the controls still visible after BeforeAddControls, the only ones that can be clicked.</summary>
        public IList<ADXCommandBarControl> Popup()
        {
            BeforeAddControls?.Invoke(this, EventArgs.Empty);
            return Controls.Where(c => c.Visible).ToList();
        }
    }

    public class ADXBuiltInControl : Component
    {
        public ADXBuiltInControl(IContainer container)
        {
            container.Add(this);
        }

        public event ADXAction_EventHandler Action;

        public object CommandBar { get; set; }

        public string ControlTag { get; set; }

        public int Id { get; set; }

        public void PerformAction()
        {
            Action?.Invoke(this);
        }
    }

    public class ADXRibbonCommand : Component
    {
        public ADXRibbonCommand(IContainer container)
        {
            container.Add(this);
        }

        public event ADXRibbonCommand_EventHandler OnAction;

        public string Id { get; set; }

        public string IdMso { get; set; }

        public ADXRibbons Ribbons { get; set; }

        /// <summary>Runs the built-in command in the given ribbon; returns false when the add-in cancelled it.</summary>
        public bool PerformAction(ADXRibbons ribbon)
        {
            if ((Ribbons & ribbon) == 0 || OnAction == null)
            {
                return true;
            }
            var e = new ADXCancelEventArgs();
            OnAction(this, new RibbonControl(Id), false, e);
            return !e.Cancel;
        }
    }

    public class ADXRibbonContextMenu : Component
    {
        public ADXRibbonContextMenu(IContainer container)
        {
            container.Add(this);
        }

        public StringCollection ContextMenuNames { get; } = new StringCollection();

        public List<ADXRibbonButton> Controls { get; } = new List<ADXRibbonButton>();

        public ADXRibbons Ribbons { get; set; }
    }

    public class ADXRibbonButton : Component
    {
        public ADXRibbonButton(IContainer container)
        {
            container.Add(this);
        }

        public event ADXRibbonOnAction_EventHandler OnClick;

        public event ADXRibbonPropertyChanging_EventHandler PropertyChanging;

        public string Caption { get; set; }

        public string Id { get; set; }

        public int Image { get; set; }

        public ImageList ImageList { get; set; }

        public Color ImageTransparentColor { get; set; }

        public ADXRibbons Ribbons { get; set; }

        /// <summary>Asks whether the button is visible (PropertyChanging) and clicks it if so; returns whether it was clicked.</summary>
        public bool PerformClick()
        {
            var e = new ADXRibbonPropertyChangingEventArgs(ADXRibbonControlPropertyType.Visible, true);
            PropertyChanging?.Invoke(this, e);
            if (!true.Equals(e.Value))
            {
                return false;
            }
            OnClick?.Invoke(this, new RibbonControl(Id), false);
            return true;
        }
    }

    internal class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public class ADXOutlookAppEvents : Component
    {
        public ADXOutlookAppEvents(IContainer container)
        {
            container.Add(this);
        }

        public event ADXOlItemSend_EventHandler ItemSend;

        internal void ConnectTo(_Application application)
        {
            application.ItemSend += (object item, ref bool cancel) =>
            {
                var e = new ADXOlItemSendEventArgs(item) { Cancel = cancel };
                ItemSend?.Invoke(this, e);
                cancel = e.Cancel;
            };
        }
    }

    public abstract class ADXOutlookItemsEvents
    {
        private readonly ADXAddinModule module;
        private Items items;

        protected ADXOutlookItemsEvents(ADXAddinModule module)
        {
            this.module = module;
        }

        /// <summary>
        /// Passes the items added to the host's default folder of that type to ProcessItemAdd. What it throws
        /// goes to Application.OnThreadException, as for a handler run from the message loop, not to the saver.
        /// </summary>
        public void ConnectTo(ADXOlDefaultFolders folderType, bool eventClassReleasesComObject)
        {
            var application = (_Application)module.HostApplication;
            items = application.Session.GetDefaultFolder((OlDefaultFolders)folderType).Items;
            // Only ItemAdd is connected in this stub, so ProcessItemChange, ProcessItemRemove and
            // the two move handlers are never called, and eventClassReleasesComObject is ignored.
            // Add-in Express raises those handlers from the folder's change, remove and move
            // events.
            items.ItemAdd += item =>
            {
                try
                {
                    ProcessItemAdd(item);
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.Application.OnThreadException(ex);
                }
            };
        }

        public abstract void ProcessItemAdd(object item);

        public abstract void ProcessItemChange(object item);

        public abstract void ProcessItemRemove();

        public abstract void ProcessBeforeFolderMove(object moveTo, ADXCancelEventArgs e);

        public abstract void ProcessBeforeItemMove(object item, object moveTo, ADXCancelEventArgs e);
    }
}
