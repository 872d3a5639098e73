/*
 * Checks the pieces the job tests rely on. A configuration written to the settings folder must
 * read back the same. PluginSettings must choose between server-side and plugin-side absence
 * settings according to the server's permission. Every pair of absence reason and call-forward
 * option must survive being stored on an appointment. The PluginSettings test clears the singleton
 * first and gives it a controller directly, while the appointment test gets its calendar from a
 * full host run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElvoNo.Cccp.Settings;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace Belverex.MicrosoftSync.Plugin.Ui.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: the settings folder, PluginSettings and the texts stored on
    /// appointments.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void ConfigurationWrittenIntoTheSettingsFolderReadsBackTheSame()
        {
            // A fresh OutlookApplication, so the "Settings" folder starts empty.
            var controller = new OutlookFolderController(new OutlookApplication(TestHost.SmtpAddress), "Settings");

            controller.TestCreateDefaultSettings();

            var configuration = controller.ReadConfiguration<ServerSideConfiguration>();
            Assert.True(configuration.AllowPluginToChangeAbsenceSettings);
            Assert.Equal(4, configuration.AbsenceSettings.Count);
            var onLeave = configuration.AbsenceSettings.Find(s => s.AbsenceType == AbsenceType.OnLeave);
            Assert.Equal(AbsenceReason.OnLeave, onLeave.AbsenceReason);
            Assert.Equal(CallForwardOption.Number, onLeave.CallForwardOption);
            Assert.Equal("+4512345678", onLeave.CallForwardNumber);
            // Writing the server-side configuration through the general WriteConfiguration throws
            // plain System.Exception. Assert.Throws checks the exact type, so a subclass would
            // fail it. WriteServerSideConfiguration, used in the next test, is the path that
            // succeeds.
            Assert.Throws<System.Exception>(() => controller.WriteConfiguration(configuration));
        }

        [Fact]
        public void CurrentAbsenceSettingsAreThePluginsOnlyWhenThePluginMayChangeThem()
        {
            // Clears the singleton, which other tests have left configured.
            TestHost.ResetPluginSettings();
            var controller = new OutlookFolderController(new OutlookApplication(TestHost.SmtpAddress), "Settings");
            PluginSettings.Instance.OutlookFolderController = controller;

            // The folder is still empty, so reading the server-side configuration throws, while
            // the plugin-side configuration reads as null.
            Assert.Throws<PluginSettingsException>(() => PluginSettings.Instance.ServerSideConfiguration);
            Assert.Null(PluginSettings.Instance.PluginSideConfiguration);

            controller.TestCreateDefaultSettings();
            var pluginSettings = new List<AbsenceSetting> { new AbsenceSetting { AbsenceType = AbsenceType.Busy, AbsenceReason = AbsenceReason.Sick } };
            PluginSettings.Instance.PluginSideConfiguration = new PluginSideConfiguration { AbsenceSettings = pluginSettings };
            // The server allows plugin changes, so CurrentAbsenceSettings returns the plugin's own
            // list, the same instance that was assigned.
            Assert.Same(pluginSettings, PluginSettings.Instance.CurrentAbsenceSettings);
            // False follows from the plugin-side value, which was never set on the new
            // PluginSideConfiguration.
            Assert.False(PluginSettings.Instance.AbsenceSettingsEnabled);

            var configuration = controller.ReadConfiguration<ServerSideConfiguration>();
            configuration.AllowPluginToChangeAbsenceSettings = false;
            // Once the server forbids plugin changes, the values and the enabled flag come from
            // the server side. BackSoon there has "Meeting".
            controller.WriteServerSideConfiguration(configuration);
            Assert.Equal(AbsenceReason.Meeting, PluginSettings.Instance.GetAbsenceSetting(AbsenceType.BackSoon).AbsenceReason);
            Assert.True(PluginSettings.Instance.AbsenceSettingsEnabled);
        }

        [Fact]
        public void EveryReasonAndOptionStoredOnAnAppointmentReadsBackTheSame()
        {
            var host = TestHost.Run(TestHost.SampleConfiguration, new StringWriter());
            // One appointment takes every pair. Each write overwrites the one before, so each read
            // checks the latest pair only.
            var appointment = (AppointmentItem)host.Outlook.Calendar.Items.Add(OlItemType.olAppointmentItem);

            foreach (AbsenceReason reason in Enum.GetValues(typeof(AbsenceReason)))
            {
                foreach (CallForwardOption option in Enum.GetValues(typeof(CallForwardOption)))
                {
                    appointment.SetAbsenceSettings(new AbsenceSetting { AbsenceReason = reason, CallForwardOption = option, EnableUpdates = true });

                    var read = appointment.GetCurrentOrDefaultAbsenceSetting();
                    Assert.Equal(reason, read.AbsenceReason);
                    Assert.Equal(option, read.CallForwardOption);
                }
            }
        }
    }
}
