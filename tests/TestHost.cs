/*
 * Helpers the tests share. Run clears the PluginSettings singleton, forces English, feeds a
 * command script to a new example Host, and runs it to the end. The other methods read the
 * results: user properties on calendar items, configurations from the settings folder, the log
 * file, and the number of dialogs written to the output. Run must come first, because the readers
 * work on the Host it returns.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Belverex.MicrosoftSync.Plugin.Example;
using Microsoft.Office.Interop.Outlook;

namespace Belverex.MicrosoftSync.Plugin.Ui.Tests
{
    internal static class TestHost
    {
        /// <summary>
        /// Property names on appointments are prefixed with this address and " - ".
        /// </summary>
        internal const string SmtpAddress = "ola.nordmann@example.com";

        /// <summary>
        /// ReadLog reads this path. A missing file reads as an empty string.
        /// </summary>
        internal static readonly string LogFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Belverex\Belverex Outlook Synchronization Plug-in") + @"\log.sil";

        /// <summary>
        /// Read once, when the class is first used, from the test output directory. If the file is
        /// missing, type initialization fails for every test that uses TestHost.
        /// </summary>
        internal static readonly string SampleConfiguration = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerSideConfiguration.xml"));

        /// <summary>
        /// Starts the example host with a fresh add-in and runs the script: the user's commands and
        /// their answers to the dialogs, in order.
        /// </summary>
        internal static Host Run(string configuration, StringWriter output, params string[] script)
        {
            ResetPluginSettings();
            // Forces English so that asserts on English text hold whatever language an earlier
            // test left behind.
            Localization.SetCurrentLanguage(new CultureInfo("en"));
            // Each script entry becomes one line of the reader the host takes its input from.
            var host = new Host(configuration, new StringReader(string.Join("\n", script)), output);
            host.Start();
            host.Run();
            return host;
        }

        internal static void ResetPluginSettings()
        {
            // Sets the private static _instance field to null through reflection. If the field is
            // renamed, GetField returns null and this line throws NullReferenceException.
            typeof(PluginSettings).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        internal static string Property(this Host host, int item, string name)
        {
            // Outlook's Items collection is 1-based, so item 1 is the first appointment created.
            // Find returns null when the property was never stored.
            var property = ((AppointmentItem)host.Outlook.Calendar.Items[item]).UserProperties.Find(SmtpAddress + " - " + name);
            return property == null ? null : (string)property.Value;
        }

        internal static T Read<T>(this Host host) where T : class, new()
        {
            // A new controller on every call reads whatever the folder holds at that moment.
            return new OutlookFolderController(host.Outlook, Host.SettingsFolderName).ReadConfiguration<T>();
        }

        internal static string ReadLog(int from = 0)
        {
            // Substring throws if from is past the end of the file, for example after the log was
            // truncated.
            return File.Exists(LogFile) ? File.ReadAllText(LogFile).Substring(from) : "";
        }

        internal static int Dialogs(this StringWriter output)
        {
            // Splitting on the dialog marker gives one more part than there are markers. Two
            // dialogs give three parts, and so a count of 2.
            return output.ToString().Split(new[] { "dialog \"" }, StringSplitOptions.None).Length - 1;
        }
    }
}
