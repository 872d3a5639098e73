/*
 * Stores configuration objects as XML in the body of mail items. The items live in a named folder
 * at the root of the store that holds the active explorer's current folder. Each configuration
 * type has one item whose subject is the type's short name. Writes find or create that item,
 * replace its body, save it and read the result back; reads deserialize the first item with a
 * matching subject. A missing folder or item raises PluginSettingsException, which
 * PluginSettings.ReadSetting can turn into null. ServerSideConfiguration is written only through
 * WriteServerSideConfiguration, which TestCreateDefaultSettings uses to seed sample settings.
 */
using System;
using System.Linq;
using ElvoNo.Cccp.Settings;
using ElvoNo.Cccp.Settings.Serialization;
using Microsoft.Office.Interop.Outlook;
using _Application = Microsoft.Office.Interop.Outlook._Application;

namespace Belverex.MicrosoftSync.Plugin.Ui
{
    internal class OutlookFolderController
    {
        /// <summary>
        /// Every folder lookup starts from this application's active explorer, so an explorer
        /// window must be open for reads and writes to work.
        /// </summary>
        private readonly _Application outlookApp;
        private readonly string settingsFolderName;

        public OutlookFolderController(_Application outlookApplication, string folderName)
        {
            outlookApp = outlookApplication;
            settingsFolderName = folderName;
        }



        /// <summary>
        /// Returns the configuration as read back from the folder, not the object passed in, so the
        /// result shows what survived serialization.
        /// </summary>
        public ServerSideConfiguration WriteServerSideConfiguration(ServerSideConfiguration configuration)
        {
            // Throws PluginSettingsException before serializing anything when the settings folder
            // does not exist. This method does not create the folder.
            var folder = GetFolderOrThrow();

            var serializedConfiguration = XmlParser<ServerSideConfiguration>.ToXml(configuration);

            var item = GetItemFromFolder<ServerSideConfiguration>(folder);

            if (item == null) // this folder does not contain the configuration item - create it!
            {
                CreateItem<ServerSideConfiguration>(folder);
                // The item is fetched again by subject rather than by using CreateItem's return
                // value.
                item = GetItemFromFolder<ServerSideConfiguration>(folder);
            }

            item.Body = serializedConfiguration;
            // Marked as read so the settings item does not appear unread in the folder.
            item.UnRead = false;
            item.Save();

            return ReadConfiguration<ServerSideConfiguration>();
        }

        /// <summary>
        /// The generic counterpart for every other configuration type. It refuses
        /// ServerSideConfiguration with a plain Exception rather than a PluginSettingsException, so
        /// ReadSetting-style handling does not catch it.
        /// </summary>
        public T WriteConfiguration<T>(T configuration) where T: class, new()
        {
            if (typeof(T) == typeof(ServerSideConfiguration))
            {
                throw new Exception("ServiceSideConfiguration can not be writen from the plugin.");
            }

            var folder = GetFolderOrThrow();

            var serializedConfiguration = XmlParser<T>.ToXml(configuration);

            var item = GetItemFromFolder<T>(folder);

            if (item == null) // this folder does not contain the configuration item - create it!
            {
                CreateItem<T>(folder);
                item = GetItemFromFolder<T>(folder);
            }

            item.Body = serializedConfiguration;
            item.UnRead = false;
            item.Save();

            return ReadConfiguration<T>();
        }

        public T ReadConfiguration<T>()
            where T : class, new()
        {
            var folder = GetFolderOrThrow();
            return GetConfigurationFromFolder<T>(folder);
        }

        /// <summary>
        /// A missing item becomes a PluginSettingsException, so callers treat a missing item the
        /// same way as a missing folder.
        /// </summary>
        private static T GetConfigurationFromFolder<T>(MAPIFolder folder)
            where T : class, new()
        {
            var item = GetItemFromFolder<T>(folder);

            if (item == null)
                throw new PluginSettingsException("Could not read the settings item from the folder. Item is null.");

            return ParseConfiguration<T>(item);
        }

        private static MailItem GetItemFromFolder<T>(MAPIFolder folder)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");

            // Non-mail items are skipped. If several mail items share the subject, the first in
            // folder order wins.
            return folder.Items.Cast<object>()
                              .Select(item => item as MailItem)
                              .Where(item1 => item1 != null)
                              .FirstOrDefault(noteItem => noteItem.Subject == GetNameForConfigurationItem<T>());
        }

        private static T ParseConfiguration<T>(MailItem item)
            where T : class, new()
        {
            if (item == null)
                throw new ArgumentNullException("item");

            return XmlParser<T>.ToObject(item.Body);
        }

        private Folder GetFolderOrThrow()
        {
            // Searches only the top-level folders under the store root, by exact name.
            var folder = outlookApp.ActiveExplorer().CurrentFolder.Store.GetRootFolder().Folders.Cast<Folder>().FirstOrDefault(f => f.Name == settingsFolderName);

            if (folder == null)
                throw new PluginSettingsException("Unable to find the folder: " + settingsFolderName + '.');

            return folder;
        }

        /// <summary>
        /// Uses the short type name, e.g. "ServerSideConfiguration", as the item subject.
        /// </summary>
        private static string GetNameForConfigurationItem<T>()
        {
            return typeof(T).Name;
        }

        private Folder CreateFolder()
        {
            // Creating the folder with olFolderInbox makes it a mail folder, which suits the mail
            // items CreateItem adds.
            outlookApp.ActiveExplorer().CurrentFolder.Store.GetRootFolder().Folders.Add(
                settingsFolderName,
                Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox);
            

            // Looks the new folder up again by name instead of using the value Add returns.
            return GetFolderOrThrow();
        }

        public MailItem CreateItem<T>(Folder folder)
        {
            // The as-cast turns anything that is not a MailItem into null, which the check below
            // reports as a PluginSettingsException.
            var configurationItem = folder.Items.Add(OlItemType.olMailItem) as MailItem;

            if (configurationItem == null)
                throw new PluginSettingsException(string.Format("Unable to create the settings item used to store the {0} settings.", typeof(T).FullName));

            configurationItem.Subject = GetNameForConfigurationItem<T>();
            configurationItem.Save();
            configurationItem.Move(folder);
            return configurationItem;
        }


        /// <summary>
        /// Ensures the settings folder exists, then writes a sample server-side configuration with
        /// four absence settings, replacing the body of any existing item. Only a missing folder
        /// leads to folder creation; other exceptions from the lookup propagate.
        /// </summary>
        internal void TestCreateDefaultSettings()
        {
            try
            {
                GetFolderOrThrow();
            }
            catch (PluginSettingsException)
            {
                CreateFolder();
            }

            var config = new ServerSideConfiguration();
            config.AbsenceSettingsEnabled = true;
            config.AllowPluginToChangeAbsenceSettings = true;

            config.SetAbsenceSetting(new AbsenceSetting()
                                         {
                                             AbsenceType = AbsenceType.OnLeave,
                                             AbsenceReason = AbsenceReason.OnLeave,
                                             AskForAllAppointments = true,
                                             CallForwardNumber = "+4512345678",
                                             CallForwardOption = CallForwardOption.Number,
                                             EnableUpdates = true
                                         });

            config.SetAbsenceSetting(new AbsenceSetting()
                                         {
                                             AbsenceType = AbsenceType.Busy,
                                             AskForAllAppointments = false,
                                             CallForwardOption = CallForwardOption.NoForwarding,
                                             EnableUpdates = false
                                         });

            config.SetAbsenceSetting(new AbsenceSetting()
                                         {
                                             AbsenceType = AbsenceType.BackSoon,
                                             AbsenceReason = AbsenceReason.Meeting,
                                             AskForAllAppointments = true,
                                             CallForwardNumber = "+4587654321",
                                             CallForwardOption = CallForwardOption.SwitchBoard,
                                             EnableUpdates = true
                                         });

            config.SetAbsenceSetting(new AbsenceSetting()
                                         {
                                             AbsenceType = AbsenceType.Available,
                                             AbsenceReason = AbsenceReason.NotAvailable,
                                             AskForAllAppointments = true,
                                             CallForwardOption = CallForwardOption.MyAnsweringService,
                                             EnableUpdates = true
                                         });

            WriteServerSideConfiguration(config);
        }
    }
}
