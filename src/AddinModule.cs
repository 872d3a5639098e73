/*
 * Outlook add-in module that registers a command bar button, a legacy context-menu button, a
 * ribbon context-menu button and hooks on the built-in Save and Close command and on item sending,
 * then routes them to PopupFactory or the administration form. When startup completes, it sets up
 * logging, creates the shared folder controller, hooks unhandled-exception logging, connects
 * calendar item events, moves any legacy registry settings into the folder and loads settings. The
 * pluginEnabled flag is set only at the end of LoadSettings, and each UI and item handler returns
 * early while it is false. The static _folderController is shared with SavePluginSettings, so
 * saving depends on startup having run first.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AddinExpress.MSO;
using Gurock.SmartInspect;
using Microsoft.Office.Interop.Outlook;
using Belverex.MicrosoftSync.Plugin.Ui.Forms;
using Belverex.MicrosoftSync.Plugin.Ui.Legacy;
using Belverex.MicrosoftSync.Plugin.Ui.Resources;

namespace Belverex.MicrosoftSync.Plugin.Ui
{
    /// <summary>
    /// Add-in Express Add-in Module
    /// </summary>
    [Guid("A03350E8-F2F8-4A17-81B4-EDE26013E9D4")]
	[ProgId("BelverexOutlookSynchronizationPlug-in")]
	public class AddinModule : ADXAddinModule
	{
        /// <summary>
        /// Logging session created in EnableLogging. GetUserEmailAddress and both exception
        /// handlers write to it, so it must exist before they run.
        /// </summary>
        private Session log;
		private ADXOlExplorerCommandBar pluginCommandBar;
		private ADXCommandBarButton settingsBtn;
		private ADXContextMenu contextMenu;
		private ADXCommandBarButton contextMenuBtn;
        private ADXRibbonCommand saveAndCloseRibCommand;
        private ADXBuiltInControl saveAndCloseBuiltInControl;
        private OutlookCalendarItemsEventsClass outlookCalendarItemsEvents;
        
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageList16;
        private ADXRibbonContextMenu adxShowFormRibbonContextMenu;
        private ADXRibbonButton mbContextRibbonBtn;
        private ADXOutlookAppEvents adxOutlookEvents;
        /// <summary>
        /// Static so that the static SavePluginSettings can reach it. It is assigned only in
        /// AddinModule_AddinStartupComplete and is null before then.
        /// </summary>
        private static OutlookFolderController _folderController;
        /// <summary>
        /// Stays false, its default, until LoadSettings finds a server-side configuration. This
        /// keeps handlers that fire before or without a valid configuration inert.
        /// </summary>
        private bool pluginEnabled;

        /// <summary>
        /// Casts with "as", so it yields null if the host is not an Outlook _Application.
        /// SupportedApps limits the module to Outlook.
        /// </summary>
        private _Application OutlookApp
        {
            get
            {
                return HostApplication as _Application;
            }
        }
		
		/// <summary>
		/// Class Constructor
		/// </summary>
		public AddinModule()
		{
            // Runs before InitializeComponent and before any form is created, so dialogs shown
            // later by the add-in use visual styles.
            System.Windows.Forms.Application.EnableVisualStyles();
			InitializeComponent();
		}

		#region Add-in Express automatic code
		
		// Required by Add-in Express - do not modify
		// the methods within this region

        private void InitializeComponent(){ 
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
        this.pluginCommandBar = new AddinExpress.MSO.ADXOlExplorerCommandBar(this.components);
        this.settingsBtn = new AddinExpress.MSO.ADXCommandBarButton(this.components);
        this.imageList16 = new System.Windows.Forms.ImageList(this.components);
        this.contextMenu = new AddinExpress.MSO.ADXContextMenu(this.components);
        this.contextMenuBtn = new AddinExpress.MSO.ADXCommandBarButton(this.components);
        this.saveAndCloseRibCommand = new AddinExpress.MSO.ADXRibbonCommand(this.components);
        this.saveAndCloseBuiltInControl = new AddinExpress.MSO.ADXBuiltInControl(this.components);
        this.adxShowFormRibbonContextMenu = new AddinExpress.MSO.ADXRibbonContextMenu(this.components);
        this.mbContextRibbonBtn = new AddinExpress.MSO.ADXRibbonButton(this.components);
        this.adxOutlookEvents = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
        // 
        // pluginCommandBar
        // 
        this.pluginCommandBar.CommandBarName = "Belverex Mobilt Bedriftsnett";
        this.pluginCommandBar.CommandBarTag = "6b8fac24-7d02-404c-8301-35235808e659";
        this.pluginCommandBar.Controls.Add(this.settingsBtn);
        this.pluginCommandBar.ItemTypes = AddinExpress.MSO.ADXOlExplorerItemTypes.olAppointmentItem;
        this.pluginCommandBar.Temporary = true;
        this.pluginCommandBar.UpdateCounter = 17;
        // 
        // settingsBtn
        // 
        this.settingsBtn.Caption = "Mobilt Bedriftsnett";
        this.settingsBtn.ControlTag = "3bc65ab7-c1a4-465d-bbb6-916e626e2d02";
        this.settingsBtn.Image = 0;
        this.settingsBtn.ImageList = this.imageList16;
        this.settingsBtn.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.settingsBtn.OlExplorerItemTypes = AddinExpress.MSO.ADXOlExplorerItemTypes.olAppointmentItem;
        this.settingsBtn.OlInspectorItemTypes = AddinExpress.MSO.ADXOlInspectorItemTypes.olAppointment;
        this.settingsBtn.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
        this.settingsBtn.Temporary = true;
        this.settingsBtn.TooltipText = "Mobilt Bedriftsnett settings";
        this.settingsBtn.UpdateCounter = 14;
        this.settingsBtn.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.SettingsBtn_Click);
        // 
        // imageList16
        // 
        this.imageList16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList16.ImageStream")));
        this.imageList16.TransparentColor = System.Drawing.Color.Transparent;
        this.imageList16.Images.SetKeyName(0, "belverexlogo.bmp");
        // 
        // contextMenu
        // 
        this.contextMenu.CommandBarName = "Context Menu";
        this.contextMenu.CommandBarTag = "fff7f2a7-eafd-4129-96d2-38b231a35687";
        this.contextMenu.Controls.Add(this.contextMenuBtn);
        this.contextMenu.SupportedApp = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
        this.contextMenu.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
        this.contextMenu.UpdateCounter = 12;
        this.contextMenu.BeforeAddControls += new System.EventHandler(this.ContextMenuBefore_AddControls);
        // 
        // contextMenuBtn
        // 
        this.contextMenuBtn.Caption = "Mobilt Bedriftsnett";
        this.contextMenuBtn.ControlTag = "177859a1-c2ae-4d22-993f-0aa50468003a";
        this.contextMenuBtn.Image = 0;
        this.contextMenuBtn.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.contextMenuBtn.OlExplorerItemTypes = ((AddinExpress.MSO.ADXOlExplorerItemTypes)((AddinExpress.MSO.ADXOlExplorerItemTypes.olAppointmentItem | AddinExpress.MSO.ADXOlExplorerItemTypes.olContactItem)));
        this.contextMenuBtn.OlInspectorItemTypes = AddinExpress.MSO.ADXOlInspectorItemTypes.olAppointment;
        this.contextMenuBtn.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
        this.contextMenuBtn.Temporary = true;
        this.contextMenuBtn.UpdateCounter = 11;
        this.contextMenuBtn.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.ContextMenuBtn_Click);
        // 
        // saveAndCloseRibCommand
        // 
        this.saveAndCloseRibCommand.Id = "1975";
        this.saveAndCloseRibCommand.IdMso = "SaveAndClose";
        this.saveAndCloseRibCommand.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookAppointment;
        this.saveAndCloseRibCommand.OnAction += new AddinExpress.MSO.ADXRibbonCommand_EventHandler(this.SaveAndCloseRibCommand_OnAction);
        // 
        // saveAndCloseBuiltInControl
        // 
        this.saveAndCloseBuiltInControl.CommandBar = null;
        this.saveAndCloseBuiltInControl.ControlTag = "2a1af0da-bc89-45c4-a854-fea65cd8d7e5";
        this.saveAndCloseBuiltInControl.Id = 1975;
        this.saveAndCloseBuiltInControl.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.SaveAndCloseBuiltInControl_Action);
        // 
        // adxShowFormRibbonContextMenu
        // 
        this.adxShowFormRibbonContextMenu.ContextMenuNames.AddRange(new string[] {
            "Outlook.Explorer.ContextMenuCalendarItem",
            "Outlook.Explorer.ContextMenuCalendarView"});
        this.adxShowFormRibbonContextMenu.Controls.Add(this.mbContextRibbonBtn);
        this.adxShowFormRibbonContextMenu.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
        // 
        // mbContextRibbonBtn
        // 
        this.mbContextRibbonBtn.Caption = "Mobilt Bedriftsnett";
        this.mbContextRibbonBtn.Id = "adxRibbonButton_74eed28b43b9447aa700019da413d09f";
        this.mbContextRibbonBtn.Image = 0;
        this.mbContextRibbonBtn.ImageList = this.imageList16;
        this.mbContextRibbonBtn.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.mbContextRibbonBtn.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
        this.mbContextRibbonBtn.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MbContextRibbonBtnOnClick);
        this.mbContextRibbonBtn.PropertyChanging += new AddinExpress.MSO.ADXRibbonPropertyChanging_EventHandler(this.MbContextRibbonBtnPropertyChanging);
        // 
        // adxOutlookEvents
        // 
        this.adxOutlookEvents.ItemSend += new AddinExpress.MSO.ADXOlItemSend_EventHandler(this.AdxOutlookEvents_ItemSend);
        // 
        // AddinModule
        // 
        this.AddinName = "Belverex Outlook Synchronization Plug-in";
        this.HandleShortcuts = true;
        this.Images = this.imageList16;
        this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
        this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
    }

        /// <summary>
        /// Ribbon button on the calendar item and calendar view context menus. It follows the same
        /// path as the legacy context-menu button.
        /// </summary>
        private void MbContextRibbonBtnOnClick(object sender, IRibbonControl control, bool pressed)
        {
            ShowPopupForSelectedItem();
        }

        /// <summary>
        /// Adjusts a ribbon property change. Only a bool, or a string that parses as a bool, is
        /// handled; any other value is left untouched. When enabled and something is selected, the
        /// parsed value is kept, so the string "True" becomes the bool true. With an empty
        /// selection the value is forced to false.
        /// </summary>
        private void MbContextRibbonBtnPropertyChanging(object sender,
            ADXRibbonPropertyChangingEventArgs e)
        {
            bool value;

            // A string such as "false" parses to false and continues. A string like "yes" fails
            // TryParse and the handler returns, leaving e.Value as it was.
            if (e.Value is bool)
                value = (bool) e.Value;
            else if (e.Value is string && bool.TryParse((string) e.Value, out value)) {}
            else
                return;
            
            if (!pluginEnabled) 
                return;

            // Outlook collections are 1-based, so index 1 is the first selected item.
            if (OutlookApp.ActiveExplorer().Selection.Count > 0)
            {
                var item = OutlookApp.ActiveExplorer().Selection[1];

                e.Value = value;
            }
            else
            {
                e.Value = false;
            }
        }

        // Required by Add-in Express - do not modify
		// the method within, use AddinInitialize event to replace it's contents
		public override System.ComponentModel.IContainer GetContainer() 
		{
			// Creates the container lazily, so callers get a non-null container even before
			// InitializeComponent has run.
			if (components == null)
				components = new System.ComponentModel.Container();
			return components;
		}

		[ComRegisterFunction]
		public static void AddinRegister(Type t) 
		{
            AddinExpress.MSO.ADXAddinModule.ADXRegister(t);
		}

		[ComUnregisterFunction]
		public static void AddinUnregister(Type t) 
		{
            AddinExpress.MSO.ADXAddinModule.ADXUnregister(t);
		}
		// Required by Add-in Express - do not modify
		// the methods within this region

		public override void UninstallControls()
		{
			base.UninstallControls();
		}

	    #endregion

        /// <summary>
        /// The order matters. Logging comes first because later steps use log. The folder
        /// controller is created before legacy settings are written and before LoadSettings reads
        /// through it.
        /// </summary>
        private void AddinModule_AddinStartupComplete(object sender, EventArgs e)
        {
            EnableLogging();

            _folderController = new OutlookFolderController(OutlookApp, "Belverex Microsoft Synkronisering");
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            System.Windows.Forms.Application.ThreadException += Application_ThreadException;

            // A COMException while connecting calendar events is shown to the user, but startup
            // continues and settings are still loaded.
            try
            {
                outlookCalendarItemsEvents = new OutlookCalendarItemsEventsClass(this);
                outlookCalendarItemsEvents.ConnectTo(ADXOlDefaultFolders.olFolderCalendar, true);
            }
            catch (COMException ex)
            {
                MessageBox.Show(null, UiMessages.COMException + Environment.NewLine + ex.Message, UiMessages.CaptionError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Legacy registry settings are written to the folder through the controller, then
            // DeleteLegacySettings is called. This happens before LoadSettings, so the migrated
            // values are present when settings are read.
            if (RegistrySettingsParser.ShouldParseExistingSettings)
            {
                ElvoNo.Cccp.Settings.PluginSideConfiguration settings = RegistrySettingsParser.GetExistingSettings();
                _folderController.WriteConfiguration(settings);
                RegistrySettingsParser.DeleteLegacySettings();
            }

            LoadSettings();
        }

        /// <summary>
        /// Builds a log path under the roaming application data folder and creates the directory if
        /// needed. It then sends SmartInspect output both over TCP and to an appending file limited
        /// to one part with maxsize 100.
        /// </summary>
        private void EnableLogging()
        {
            Gurock.SmartInspect.SiAuto.Si.AppName = "CCCP Plugin";

            string loggingFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            loggingFilePath = Path.Combine(loggingFilePath, @"Belverex\Belverex Outlook Synchronization Plug-in");
            if (!Directory.Exists(loggingFilePath))
            {
                Directory.CreateDirectory(loggingFilePath);
            }

            // Appended with an explicit backslash; the directory path does not end in one.
            loggingFilePath += @"\log.sil";
            SiAuto.Si.Connections = String.Format("tcp(), file(append=\"true\", filename=\"{0}\", maxparts=\"1\", maxsize=\"100\")", loggingFilePath);
            SiAuto.Si.Enabled = true;

            log = SiAuto.Si.AddSession("AddinModule");
        }

        /// <summary>
        /// Writes the internal and plugin-side settings through the shared folder controller. This
        /// fails if called before startup has created the controller.
        /// </summary>
        internal static void SavePluginSettings()
        {
            _folderController.WriteConfiguration(PluginSettings.Instance.InternalPluginSettings);
            _folderController.WriteConfiguration(PluginSettings.Instance.PluginSideConfiguration);
        }
        
        /// <summary>
        /// Hands PluginSettings the folder controller before any of its properties are read. A null
        /// server-side configuration and a PluginSettingsException are treated the same way: the
        /// user is told they are not enabled, and the plugin stays disabled.
        /// </summary>
        private void LoadSettings()
        {
            PluginSettings.Instance.OutlookFolderController = _folderController;

            try
            {
                if (PluginSettings.Instance.ServerSideConfiguration == null)
                {
                    MessageBox.Show(null, UiMessages.UserNotEnabledForPlugin,
                        UiMessages.CaptionError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    pluginEnabled = false;
                    return;
                }
            }
            catch (PluginSettingsException)
            {
                MessageBox.Show(null, UiMessages.UserNotEnabledForPlugin,
                    UiMessages.CaptionError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                pluginEnabled = false;
                return;
            }

            // Missing local settings are created from defaults. The plugin-side configuration
            // copies the server's absence settings, and the internal settings take the current
            // culture. On a first run with both missing, both are created and one
            // SavePluginSettings call writes both.
            bool saveSettings = false;
            if (PluginSettings.Instance.PluginSideConfiguration == null)
            {
                saveSettings = true;
                PluginSettings.Instance.PluginSideConfiguration = new ElvoNo.Cccp.Settings.PluginSideConfiguration()
                {
                    AbsenceSettings = PluginSettings.Instance.ServerSideConfiguration.AbsenceSettings,
                    AbsenceSettingsEnabled = PluginSettings.Instance.ServerSideConfiguration.AbsenceSettingsEnabled
                };
            }

            if (PluginSettings.Instance.InternalPluginSettings == null)
            {
                saveSettings = true;
                PluginSettings.Instance.InternalPluginSettings = new InternalPluginSettings()
                {
                    CultureInfo = CultureInfo.CurrentCulture
                };
            }

            if (saveSettings)
            {
                SavePluginSettings();
            }

            // Language and user address are set before pluginEnabled becomes true, so no handler
            // runs with them unset.
            Localization.SetCurrentLanguage(PluginSettings.Instance.InternalPluginSettings.CultureInfo);
            PluginSettings.Instance.UserSmtpAddress = GetUserEmailAddress();
            pluginEnabled = true;
        }

        /// <summary>
        /// Returns an empty string when the session, current user or address entry is null. Only
        /// Exchange ("EX") entries are resolved. Host major version 14 or later uses the
        /// object-model lookup; older hosts pass the raw address. Exceptions are logged, and the
        /// result stays empty, which triggers the warning below.
        /// </summary>
        private string GetUserEmailAddress()
        {
            var result = String.Empty;
            if (OutlookApp.Session == null || OutlookApp.Session.CurrentUser == null || OutlookApp.Session.CurrentUser.AddressEntry == null)
            {
                return result;
            }

            if (OutlookApp.Session.CurrentUser.AddressEntry.Type == "EX")
            {
                try
                {
                    var helper = new AddInHelper();
                    if (HostMajorVersion >= 14)
                        result = helper.GetSmtpAddressViaOutlookObjectModel(OutlookApp.Session.CurrentUser.AddressEntry);
                    else
                        result = helper.GetSmtpAddress(OutlookApp.Session.CurrentUser.AddressEntry.Address);
                }
                catch (Exception ex)
                {
                    log.LogException(ex);
                }
            }

            if (String.IsNullOrEmpty(result))
            {
                log.LogWarning("Unable to get the current user's smtp address.");
            }

            log.LogDebug(string.Format("User smtp address: '{0}'", result));
            return result;
        }
        
        private void ShowAdministrationDialog()
        {
            if (!pluginEnabled)
                return;

            // Shows the administration form modally and disposes it afterwards. If the form
            // reports InvokeRequired, the same work is queued with BeginInvoke instead of running
            // inline.
            var form = new AdministrationForm();

            MethodInvoker del = () =>
            {
                form.ShowDialog();
                form.Dispose();
            };

            if (form.InvokeRequired)
            {
                form.BeginInvoke(del);
            }
            else
            {
                del();
            }
        }

        /// <summary>
        /// Registered during startup. It only logs the exception and does not otherwise handle it.
        /// </summary>
        private void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            log.LogException(e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            log.LogException((Exception)e.ExceptionObject);
        }
        
        /// <summary>
        /// Runs before the legacy context menu adds its controls. The first control is shown only
        /// when the first selected item is an AppointmentItem and is hidden when nothing is
        /// selected. When the plugin is disabled, visibility is left unchanged.
        /// </summary>
        private void ContextMenuBefore_AddControls(object sender, System.EventArgs e)
        {
            if (!pluginEnabled) 
                return;

            if (OutlookApp.ActiveExplorer().Selection.Count > 0)
            {
                var item = OutlookApp.ActiveExplorer().Selection[1];
                var appointmentItem = item as AppointmentItem;

                contextMenu.Controls[0].Visible = appointmentItem != null;
            }
            else
            {
                contextMenu.Controls[0].Visible = false;
            }
        }

        private void ContextMenuBtn_Click(object sender)
        {
            ShowPopupForSelectedItem();
        }

        /// <summary>
        /// Opens the popup for the first selected item when it is an appointment; other item types
        /// are ignored. The selection and explorer COM references are released afterwards, whether
        /// or not a popup was shown.
        /// </summary>
        private void ShowPopupForSelectedItem()
        {
            if (!pluginEnabled)
                return;
            
            var explorer = OutlookApp.ActiveExplorer();
            var selectedItems = explorer.Selection;

            if (selectedItems.Count > 0)
            {
                var item = selectedItems[1];
                var appointmentItem = item as AppointmentItem;

                if (appointmentItem != null)
                {
                    PopupFactory.ShowPopup(appointmentItem);
                }
            }

            Marshal.ReleaseComObject(selectedItems);
            Marshal.ReleaseComObject(explorer);
        }

        private void SettingsBtn_Click(object sender)
        {
            if (!pluginEnabled) 
                return;

            // Opens the administration form. On the calling thread it is shown modally and
            // disposed after closing; otherwise Show is invoked on the form's thread.
            var form = new AdministrationForm();

            if (form.IsDisposed)
                return;

            if (form.InvokeRequired)
                form.Invoke(new MethodInvoker(form.Show));
            else
            {
                form.ShowDialog();
                form.Dispose();
            }
        }

        /// <summary>
        /// Hooks the ribbon Save and Close command on appointment windows. If ShowPopup returns
        /// false, e.Cancel becomes true and the built-in save-and-close does not run. The
        /// appointment passed in may be null when there is no inspector or its item is not an
        /// appointment.
        /// </summary>
        private void SaveAndCloseRibCommand_OnAction(object sender, IRibbonControl control, 
            bool pressed, ADXCancelEventArgs e)
        {
            if (!pluginEnabled) 
                return;

            e.Cancel = !PopupFactory.ShowPopup(GetCurrentAppointmentItem());
        }

        private AppointmentItem GetCurrentAppointmentItem()
        {
            return GetCurrentInspectorItem() as AppointmentItem;
        }

        /// <summary>
        /// Releases the inspector reference but returns its CurrentItem, which the caller then
        /// holds.
        /// </summary>
        private object GetCurrentInspectorItem()
        {
            Inspector inspector = OutlookApp.ActiveInspector();
            if (inspector == null)
                return null;

            var item = inspector.CurrentItem;
            Marshal.ReleaseComObject(inspector);
            return item;
        }

        /// <summary>
        /// Legacy built-in control action. It shows the popup, ignores its result, and then
        /// redisplays the active inspector.
        /// </summary>
        private void SaveAndCloseBuiltInControl_Action(object sender)
        {
            if (!pluginEnabled) 
                return;

            PopupFactory.ShowPopup(GetCurrentAppointmentItem());

            OutlookApp.ActiveInspector().Display();
        }

        /// <summary>
        /// Only MeetingItems are handled. Their associated appointment is fetched, and the popup is
        /// skipped when the response is declined or none, or when reading the status throws a
        /// COMException.
        /// </summary>
        private void AdxOutlookEvents_ItemSend(object sender, ADXOlItemSendEventArgs e)
        {
            if (!pluginEnabled)
                return;

            if (e.Item is MeetingItem)
            {
                AppointmentItem meetingAppointmentItem;
                if ((e.Item as MeetingItem) != null)
                {
                    meetingAppointmentItem = (e.Item as MeetingItem).GetAssociatedAppointment(true);
                }
                else
                {
                    return;
                }
                try
                {
                    if (meetingAppointmentItem.ResponseStatus == OlResponseStatus.olResponseDeclined || meetingAppointmentItem.ResponseStatus == OlResponseStatus.olResponseNone)
                    {
                        return;
                    }
                }
                catch (COMException)
                {
                    //Exchange check for a desclined meetings fails sometimes, so we need the exception handling here. Return on the desclined meetings.
                    return;
                }

                // With no active inspector the send goes ahead regardless of the popup. When the
                // inspector holds an appointment or meeting, a false result sets e.Cancel to true
                // and stops the send.
                bool dialogResult = PopupFactory.ShowPopup(meetingAppointmentItem);

                if (OutlookApp.ActiveInspector() == null)
                {
                    return;
                }
                
                //Note: For some reason new meetings require the return value to be inverted, while for responses it is not required...?
                if (OutlookApp.ActiveInspector().CurrentItem is AppointmentItem || OutlookApp.ActiveInspector().CurrentItem is MeetingItem)
                {
                    e.Cancel = !dialogResult;
                }
            }
        }
	}
}
