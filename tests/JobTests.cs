/*
 * Each test runs the example Host through TestHost.Run with a script of user commands and dialog
 * answers, then checks what the run left behind: the text written to the output writer, user
 * properties stored on calendar items, configurations read back from the settings folder, the log
 * file and the registry. TestHost.Run clears the PluginSettings singleton first, so no test sees
 * another test's settings. The output writer is a field, and xUnit builds a new instance of the
 * class for every test, so each test counts only its own dialogs.
 */
using System;
using System.IO;
using System.Linq;
using Belverex.MicrosoftSync.Plugin.Example;
using ElvoNo.Cccp.Settings;
using Microsoft.Win32;
using Xunit;

namespace Belverex.MicrosoftSync.Plugin.Ui.Tests
{
    /// <summary>
    /// One test for each job of the add-in, run through the example host as a user would.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// The registry key that old settings are read from.
        /// LegacyRegistrySettingsMoveIntoTheMailboxOnce expects it to be gone after one startup.
        /// </summary>
        private const string LegacyKey = @"SOFTWARE\Belverex\Belverex Outlook Synchronization Plug-in";
        private readonly StringWriter output = new StringWriter();

        [Fact]
        public void StartupWithConfigurationEnablesTheAddinAndWritesTheDefaultSettings()
        {
            // Makes one new busy appointment and answers its popup with OK, so the default reason
            // is stored on it.
            var host = TestHost.Run(TestHost.SampleConfiguration, output, "new busy Team meeting", "OK");

            var pluginSide = host.Read<PluginSideConfiguration>();
            Assert.True(pluginSide.AbsenceSettingsEnabled);
            Assert.Equal(4, pluginSide.AbsenceSettings.Count);
            // The stored culture is "en", the language TestHost.Run sets before the host starts.
            Assert.Equal("en", host.Read<InternalPluginSettings>().CultureName);
            // The user's SMTP address prefixes the names of the appointment's properties.
            Assert.Equal("Meeting", host.Property(1, ItemPropertyNames.AbsenceReason));
            Assert.Contains("User smtp address: '" + TestHost.SmtpAddress + "'", TestHost.ReadLog());
        }

        [Fact]
        public void WithoutConfigurationTheUserIsToldAndEveryButtonDoesNothing()
        {
            // Records the log length before the run, so ReadLog(logged) cuts off older text and
            // looks only at this run's entries.
            var logged = TestHost.ReadLog().Length;
            // There is no configuration, so the script runs every command the host offers. Each
            // one must end without an error and without another dialog.
            var host = TestHost.Run(null, output, "OK", "new busy Team meeting", "select 1", "menu", "ribbonmenu", "open 1", "saveclose", "send 1 accepted", "settings");

            Assert.Contains("dialog \"Mobilt Bedriftsnett - Error\"", output.ToString());
            // The add-in's exception from the calendar hook is logged and the save goes on.
            Assert.Contains("appointment 1 saved", output.ToString());
            Assert.DoesNotContain("error:", output.ToString());
            Assert.Contains("PluginSettingsException", TestHost.ReadLog(logged));
            // Exactly one dialog, the startup error, shows that no command opened a popup.
            Assert.Equal(1, output.Dialogs());
            // Null means the save wrote no user property at all, not even "False".
            Assert.Null(host.Property(1, ItemPropertyNames.UpdateMobiltBedriftsnett));
        }

        [Fact]
        public void NewAppointmentStoresTheChoiceDoNotUpdateNothingOrTheDefault()
        {
            // Appointment A picks "To lunch" in control #1 and confirms, B answers "Don't update",
            // C cancels, and D is free and gets no popup.
            var host = TestHost.Run(TestHost.SampleConfiguration, output,
                "new busy A", "#1 To lunch", "OK", "new busy B", "Don't update", "new busy C", "Cancel", "new free D");

            // The output shows control #1 first holding "Meeting", the default before the user's
            // change.
            Assert.Contains("#1 Meeting", output.ToString());
            Assert.Equal("To lunch", host.Property(1, ItemPropertyNames.AbsenceReason));
            Assert.Equal("True", host.Property(1, ItemPropertyNames.UpdateMobiltBedriftsnett));
            // "Don't update" stores "False", while Cancel on C stores nothing, so its property
            // reads back null.
            Assert.Equal("False", host.Property(2, ItemPropertyNames.UpdateMobiltBedriftsnett));
            Assert.Null(host.Property(3, ItemPropertyNames.UpdateMobiltBedriftsnett));
            // Free appointments are not asked about: the default is stored.
            Assert.Equal("Not available", host.Property(4, ItemPropertyNames.AbsenceReason));
            // Three dialogs come from A, B and C, and none from the free appointment D.
            Assert.Equal(3, output.Dialogs());
        }

        [Fact]
        public void NewAppointmentIsNotUpdatedWhenAbsenceSettingsAreOff()
        {
            // The Replace matches only this exact text in ServerSideConfiguration.xml. If the tag
            // is written any other way, the configuration stays unchanged.
            var configuration = TestHost.SampleConfiguration.Replace("<AbsenceSettingsEnabled>true", "<AbsenceSettingsEnabled>false");
            var host = TestHost.Run(configuration, output, "new busy A");

            // With absence settings off, "False" is stored at once and the user is never asked.
            Assert.Equal("False", host.Property(1, ItemPropertyNames.UpdateMobiltBedriftsnett));
            Assert.Equal(0, output.Dialogs());
        }

        [Fact]
        public void ExplorerContextMenuShowsTheButtonForAnAppointmentAndOpensThePopup()
        {
            // The first "menu" comes with nothing selected and must show no button. After "select
            // 1" the menu opens the popup, which is answered with "Sick".
            var host = TestHost.Run(TestHost.SampleConfiguration, output, "new busy A", "OK", "menu", "select 1", "menu", "#1 Sick", "OK");

            Assert.Contains("the add-in's button is not in the menu", output.ToString());
            Assert.Equal("Sick", host.Property(1, ItemPropertyNames.AbsenceReason));
            Assert.DoesNotContain("error", output.ToString());
        }

        [Fact]
        public void RibbonContextMenuButtonOpensThePopupForTheSelectedAppointment()
        {
            // The same order as the explorer test, but through the ribbon's context menu.
            var host = TestHost.Run(TestHost.SampleConfiguration, output, "new busy A", "OK", "ribbonmenu", "select 1", "ribbonmenu", "#1 Sick", "OK");

            Assert.Contains("the ribbon menu's button is hidden", output.ToString());
            Assert.Equal("Sick", host.Property(1, ItemPropertyNames.AbsenceReason));
        }

        [Fact]
        public void SaveAndCloseShowsThePopupAndCancelStopsIt()
        {
            // "saveclose" is cancelled once and then confirmed with "Sick". The item is opened
            // again and "saveclose2007" changes it to "To lunch".
            var host = TestHost.Run(TestHost.SampleConfiguration, output, "new busy A", "OK", "open 1",
                "saveclose", "Cancel", "saveclose", "#1 Sick", "OK", "open 1", "saveclose2007", "#1 To lunch", "OK");

            Assert.Contains("save & close cancelled", output.ToString());
            Assert.Contains("saved and closed", output.ToString());
            Assert.Equal("To lunch", host.Property(1, ItemPropertyNames.AbsenceReason));
            // Four dialogs: the first save, the cancelled save & close, and the two confirmed
            // ones.
            Assert.Equal(4, output.Dialogs());
        }

        [Fact]
        public void MeetingResponseShowsThePopupUnlessDeclinedAndCancelFromItsInspectorStopsTheSend()
        {
            // "declined" sends with no popup. "accepted" asks and sends. "tentative", sent from an
            // open inspector, is cancelled.
            var host = TestHost.Run(TestHost.SampleConfiguration, output, "new busy A", "OK",
                "send 1 declined", "send 1 accepted", "#1 Sick", "OK", "open 1", "send 1 tentative", "Cancel");

            // Picks every output line ending in "sent". "not sent" also ends that way, so the
            // order of the three results is checked.
            Assert.Equal(new[] { "sent", "sent", "not sent" }, output.ToString().Split('\n').Select(line => line.Trim()).Where(line => line.EndsWith("sent")));
            Assert.Equal("Sick", host.Property(1, ItemPropertyNames.AbsenceReason));
            // Three dialogs: the new appointment, "accepted" and "tentative". The declined
            // response adds none.
            Assert.Equal(3, output.Dialogs());
        }

        [Fact]
        public void CopyOfAHandledAppointmentGetsNoPopup()
        {
            // The copy becomes item 2 and carries the "True" choice over, so no second popup
            // appears.
            var host = TestHost.Run(TestHost.SampleConfiguration, output, "new busy A", "OK", "copy 1");

            Assert.Equal(1, output.Dialogs());
            Assert.Equal("True", host.Property(2, ItemPropertyNames.UpdateMobiltBedriftsnett));
        }

        [Fact]
        public void ReadingAStoredReasonLeavesTheDefaultForNewAppointments()
        {
            // Opening A's stored "To lunch" through the menu and confirming it must not change the
            // default. New appointment B still gets "Meeting".
            var host = TestHost.Run(TestHost.SampleConfiguration, output, "new busy A", "#1 To lunch", "OK", "select 1", "menu", "OK", "new busy B", "OK");

            Assert.Equal("Meeting", host.Property(2, ItemPropertyNames.AbsenceReason));
        }

        [Fact]
        public void SettingsButtonSavesTheAbsenceSettingsAndLanguage()
        {
            // #12 and #22 are controls of the settings dialog: the reason for Busy and the
            // language.
            var host = TestHost.Run(TestHost.SampleConfiguration, output, "settings", "#12 To lunch", "#22 Norsk", "OK");

            Assert.Equal(AbsenceReason.Lunch, host.Read<PluginSideConfiguration>().AbsenceSettings.Single(s => s.AbsenceType == AbsenceType.Busy).AbsenceReason);
            Assert.Equal("no", host.Read<InternalPluginSettings>().CultureName);
        }

        [Fact]
        public void StoredLanguageAppliesFromStartup()
        {
            // Builds the Host by hand instead of through TestHost.Run, so the language can be
            // written into the settings folder before Start. Run would also force English.
            TestHost.ResetPluginSettings();
            var host = new Host(TestHost.SampleConfiguration, new StringReader("new busy A\nOK"), output);
            // Stores the Norwegian culture before startup, as a previous session would have left
            // it.
            new OutlookFolderController(host.Outlook, Host.SettingsFolderName).WriteConfiguration(new InternalPluginSettings { CultureName = "no" });

            host.Start();
            host.Run();

            // A Norwegian label in the popup proves the stored culture was applied at startup.
            Assert.Contains("Fraværsårsak:", output.ToString());
        }

        [Fact]
        public void SettingsCannotChangeAbsenceValuesWhenThePluginMayNot()
        {
            var configuration = TestHost.SampleConfiguration.Replace("<AllowPluginToChangeAbsenceSettings>true", "<AllowPluginToChangeAbsenceSettings>false");
            var host = TestHost.Run(configuration, output, "settings", "#12 To lunch", "OK");

            // Busy keeps the server's "Meeting" although the user picked "To lunch", because the
            // server forbids plugin changes.
            Assert.Equal(AbsenceReason.Meeting, host.Read<PluginSideConfiguration>().AbsenceSettings.Single(s => s.AbsenceType == AbsenceType.Busy).AbsenceReason);
        }

        [Fact]
        public void RegisteringAndUnregisteringTheAddin()
        {
            // The per-user add-in key under HKCU that AddinRegister writes and AddinUnregister
            // deletes.
            const string key = @"Software\Microsoft\Office\Outlook\Addins\BelverexOutlookSynchronizationPlug-in";

            AddinModule.AddinRegister(typeof(AddinModule));
            Assert.Equal(3, Registry.CurrentUser.OpenSubKey(key).GetValue("LoadBehavior"));

            AddinModule.AddinUnregister(typeof(AddinModule));
            // Unregistering deletes the whole key, not just its values.
            Assert.Null(Registry.CurrentUser.OpenSubKey(key));
        }

        [Fact]
        public void LegacyRegistrySettingsMoveIntoTheMailboxOnce()
        {
            // The legacy values are strings. "Update MB" set to "False" must come back as
            // AbsenceSettingsEnabled false.
            Registry.CurrentUser.CreateSubKey(LegacyKey).SetValue("Update MB", "False");
            var busy = Registry.CurrentUser.CreateSubKey(LegacyKey + @"\Busy state settings\Busy");
            // The test expects id 5 to be read as Lunch and id 2 as CallForwardOption.Number.
            busy.SetValue("Absence reason id", 5);
            busy.SetValue("Call forward option id", 2);
            busy.SetValue("Number", "+4799999999");
            // "Show pop up" set to "False" must become AskForAllAppointments false.
            busy.SetValue("Show pop up", "False");

            // An empty script only starts the host, which is enough for the migration to run.
            var host = TestHost.Run(TestHost.SampleConfiguration, output);

            var pluginSide = host.Read<PluginSideConfiguration>();
            Assert.False(pluginSide.AbsenceSettingsEnabled);
            var setting = pluginSide.AbsenceSettings.Single(s => s.AbsenceType == AbsenceType.Busy);
            Assert.Equal(AbsenceReason.Lunch, setting.AbsenceReason);
            Assert.Equal(CallForwardOption.Number, setting.CallForwardOption);
            Assert.Equal("+4799999999", setting.CallForwardNumber);
            Assert.False(setting.AskForAllAppointments);
            // EnableUpdates comes out true although the legacy key held no value for it.
            Assert.True(setting.EnableUpdates);
            // The legacy key is deleted after the move, so a later startup has nothing to migrate
            // again.
            Assert.Null(Registry.CurrentUser.OpenSubKey(LegacyKey));
        }
    }
}
