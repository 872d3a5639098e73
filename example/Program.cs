// The example host: it plays Outlook and Add-in Express with the stand-ins in stubs/, loads the
// real add-in for Outlook 16 and reads an Outlook user's commands, one a line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using Belverex.MicrosoftSync.Plugin.Ui;

namespace Belverex.MicrosoftSync.Plugin.Example
{
    /// <summary>
    /// Shares one queue of input lines among three users: a reader thread, Run's command loop and
    /// the timer that answers dialogs, so whichever is waiting takes the next line.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// The folder under the calendar store's root where the constructor files the server-side
        /// configuration mail.
        /// </summary>
        public const string SettingsFolderName = "Belverex Microsoft Synkronisering";

        /// <summary>
        /// Keys accepted as the busy word of the new command. Any other word throws
        /// KeyNotFoundException, which Run prints as an error.
        /// </summary>
        private static readonly Dictionary<string, OlBusyStatus> BusyStatuses = new Dictionary<string, OlBusyStatus>
        {
            { "free", OlBusyStatus.olFree }, { "tentative", OlBusyStatus.olTentative }, { "busy", OlBusyStatus.olBusy }, { "oof", OlBusyStatus.olOutOfOffice }
        };
        private static readonly Dictionary<string, OlResponseStatus> Responses = new Dictionary<string, OlResponseStatus>
        {
            { "accepted", OlResponseStatus.olResponseAccepted }, { "tentative", OlResponseStatus.olResponseTentative },
            { "declined", OlResponseStatus.olResponseDeclined }, { "none", OlResponseStatus.olResponseNone }
        };

        private readonly TextReader input;
        private readonly TextWriter output;
        /// <summary>
        /// Ticks come through this thread's message loop, so they arrive while a modal dialog shown
        /// from Execute runs its own loop, and AnswerDialog gets a turn every 100 ms.
        /// </summary>
        private readonly System.Windows.Forms.Timer dialogTimer = new System.Windows.Forms.Timer { Interval = 100 };
        /// <summary>
        /// Lines typed while a dialog is open go to TakeAnswers, and the rest go to Run.
        /// </summary>
        private readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        /// <summary>
        /// The dialog whose controls were printed last, so each dialog is listed once however many
        /// ticks find it open.
        /// </summary>
        private Form shownDialog;

        public Host(string serverSideConfigurationXml, TextReader input, TextWriter output)
        {
            this.input = input;
            this.output = output;
            Outlook = new OutlookApplication("ola.nordmann@example.com");
            if (serverSideConfigurationXml != null)
            {
                // As the synchronization server does: the configuration is a mail item in the settings folder.
                var folder = Outlook.Calendar.Store.GetRootFolder().Folders.Add(SettingsFolderName, OlDefaultFolders.olFolderInbox);
                var item = (MailItem)folder.Items.Add(OlItemType.olMailItem);
                item.Subject = "ServerSideConfiguration";
                item.Body = serverSideConfigurationXml;
                item.Save();
            }
            dialogTimer.Tick += (sender, e) => AnswerDialog();
        }

        public OutlookApplication Outlook { get; private set; }

        public AddinModule Module { get; private set; }

        public static void Main(string[] args)
        {
            // The first argument, if there is one, names a file whose whole text becomes the
            // server-side configuration.
            var host = new Host(args.Length > 0 ? File.ReadAllText(args[0]) : null, Console.In, Console.Out);
            host.Start();
            host.Run();
        }

        public void Start()
        {
            // Lines are read on a thread of their own, so that an open dialog keeps painting.
            new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                // Marks the end of input: Run's loop then ends, and TakeAnswers closes a dialog
                // that can no longer get an answer.
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            // The timer starts before the add-in loads, so a dialog opened during loading can
            // already be answered.
            dialogTimer.Start();
            Module = new AddinModule();
            Module.Load(Outlook, 16);
            output.WriteLine("Outlook 16 started with the add-in.");
        }

        public void Run()
        {
            // Blocks until a line arrives and ends once input is complete. A line reading quit,
            // with surrounding spaces ignored, stops the loop.
            foreach (var line in lines.GetConsumingEnumerable().TakeWhile(line => line.Trim() != "quit"))
            {
                try
                {
                    // The line is split into at most three parts, so the last part keeps its
                    // spaces: "new busy Team meeting" gives new, busy and Team meeting. An empty
                    // line gives one empty part, which is an unknown command.
                    Execute(line.Trim().Split(new[] { ' ' }, 3));
                }
                catch (System.Exception ex)
                {
                    // A bad number, a missing part, an unknown word, or a Single that finds no
                    // component or several lands here, and the loop moves on to the next line.
                    output.WriteLine("error: {0}: {1}", ex.GetType().Name, ex.Message);
                }
            }
            dialogTimer.Stop();
        }

        private void Execute(string[] command)
        {
            // Fetched again for every command. Each case below expects exactly one component of
            // its type and lets Single throw otherwise.
            var components = Module.GetContainer().Components.Cast<object>().ToList();
            switch (command[0])
            {
                case "new":
                    var appointment = (AppointmentItem)Outlook.Calendar.Items.Add(OlItemType.olAppointmentItem);
                    appointment.Subject = command[2];
                    appointment.BusyStatus = BusyStatuses[command[1]];
                    appointment.Save();
                    // Prints the collection's count, which is the new item's number when the item
                    // is appended last.
                    output.WriteLine("appointment {0} saved", Outlook.Calendar.Items.Count);
                    break;
                case "copy":
                    Item(command[1]).Copy();
                    output.WriteLine("copied to appointment {0}", Outlook.Calendar.Items.Count);
                    break;
                case "list":
                    // Numbers run from 1, matching what Item parses.
                    for (var i = 1; i <= Outlook.Calendar.Items.Count; i++)
                    {
                        var item = (AppointmentItem)Outlook.Calendar.Items[i];
                        output.WriteLine("{0}: {1} ({2})", i, item.Subject, item.BusyStatus);
                    }
                    break;
                case "show":
                    var shown = Item(command[1]);
                    output.WriteLine("{0} ({1})", shown.Subject, shown.BusyStatus);
                    foreach (UserProperty property in shown.UserProperties)
                    {
                        output.WriteLine("  {0} = {1}", property.Name, property.Value);
                    }
                    break;
                case "select":
                    Outlook.Select(Item(command[1]));
                    break;
                case "menu":
                    // Takes the popup's first button, or null when the popup holds none.
                    var button = components.OfType<ADXContextMenu>().Single().Popup().OfType<ADXCommandBarButton>().FirstOrDefault();
                    output.WriteLine(button == null ? "the add-in's button is not in the menu" : "clicking " + button.Caption);
                    if (button != null)
                    {
                        button.PerformClick();
                    }
                    break;
                case "ribbonmenu":
                    // PerformClick returns false when the button is hidden, instead of clicking
                    // it.
                    var clicked = components.OfType<ADXRibbonButton>().Single().PerformClick();
                    output.WriteLine(clicked ? "clicked the ribbon menu's button" : "the ribbon menu's button is hidden");
                    break;
                case "open":
                    Outlook.OpenInspector(Item(command[1]));
                    break;
                case "saveclose":
                case "saveclose2007":
                    if (Outlook.ActiveInspector() == null)
                    {
                        output.WriteLine("no item is open");
                    }
                    else if (command[0] == "saveclose")
                    {
                        // For the appointment ribbon, the ribbon command's action returns whether
                        // saving may go ahead; false leaves the inspector open.
                        SaveAndClose(components.OfType<ADXRibbonCommand>().Single().PerformAction(ADXRibbons.msrOutlookAppointment));
                    }
                    else
                    {
                        // This route ignores any result and always saves and closes afterwards.
                        components.OfType<ADXBuiltInControl>().Single().PerformAction();
                        SaveAndClose(true);
                    }
                    break;
                case "send":
                    var meeting = Outlook.CreateMeetingResponse(Item(command[1]), Responses[command[2]]);
                    meeting.Send();
                    output.WriteLine(meeting.Sent ? "sent" : "not sent");
                    break;
                // Clicks the first control of the explorer command bar, which must be a button or
                // the cast throws.
                case "settings":
                    ((ADXCommandBarButton)components.OfType<ADXOlExplorerCommandBar>().Single().Controls[0]).PerformClick();
                    break;
                case "register":
                    AddinModule.AddinRegister(typeof(AddinModule));
                    output.WriteLine("registered");
                    break;
                case "unregister":
                    AddinModule.AddinUnregister(typeof(AddinModule));
                    output.WriteLine("unregistered");
                    break;
                default:
                    output.WriteLine("unknown command");
                    break;
            }
        }

        /// <summary>
        /// Numbers are 1-based, and text that is not a number throws FormatException, which Run
        /// prints.
        /// </summary>
        private AppointmentItem Item(string number)
        {
            return (AppointmentItem)Outlook.Calendar.Items[int.Parse(number)];
        }

        private void SaveAndClose(bool goesAhead)
        {
            if (goesAhead)
            {
                ((AppointmentItem)Outlook.ActiveInspector().CurrentItem).Save();
                Outlook.CloseInspector();
            }
            output.WriteLine(goesAhead ? "saved and closed" : "save & close cancelled");
        }

        /// <summary>
        /// Shows a modal dialog's controls once and takes lines until one clicks a button: "#n value"
        /// sets the n-th combo box, text box or check box (on/off), any other line clicks the
        /// button of that text.
        /// </summary>
        private void AnswerDialog()
        {
            // Takes the last modal, visible form in the open-forms list, so when one dialog opens
            // another, the inner one is answered.
            var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal && form.Visible);
            if (dialog == null)
            {
                return;
            }

            var controls = AllControls(dialog).ToList();
            var inputs = controls.Where(c => c is ComboBox || c is TextBox || c is CheckBox).ToList();
            if (dialog == shownDialog)
            {
                TakeAnswers(dialog, controls, inputs);
                return;
            }
            shownDialog = dialog;
            output.WriteLine("dialog \"{0}\"", dialog.Text);
            // Lists labels and other texts, and every input even when it is empty. Inputs get a
            // 1-based number for the #n command, so the second combo, text or check box in
            // AllControls order prints as #2.
            foreach (var control in controls.Where(c => !(c is Button) && (c.Text != "" || inputs.Contains(c))))
            {
                var index = inputs.IndexOf(control);
                var checkBox = control as CheckBox;
                output.WriteLine("  {0}{1}{2}", index < 0 ? "" : "#" + (index + 1) + " ", control.Text, checkBox == null ? "" : checkBox.Checked ? " [on]" : " [off]");
            }
            output.WriteLine("  {0}", string.Join(" ", controls.OfType<Button>().Select(b => "(" + b.Text + ")")));
            TakeAnswers(dialog, controls, inputs);
        }

        private void TakeAnswers(Form dialog, List<Control> controls, List<Control> inputs)
        {
            string line;
            // TryTake never waits, so when no line is queued the method returns and the next tick
            // tries again, which keeps the dialog responsive.
            while (lines.TryTake(out line))
            {
                var parts = line.Split(new[] { ' ' }, 2);
                int number;
                // "#3 on" sets input 3, while "#3" alone, with no value, falls through to the
                // button search.
                if (parts[0].StartsWith("#") && int.TryParse(parts[0].Substring(1), out number) && parts.Length == 2)
                {
                    SetValue(inputs[number - 1], parts[1]);
                    continue;
                }
                var button = controls.OfType<Button>().FirstOrDefault(b => b.Text == line.Trim());
                if (button != null)
                {
                    button.PerformClick();
                    // A click ends this round. Lines still queued stay for whatever reads next,
                    // which is Run once the dialog has closed.
                    return;
                }
                output.WriteLine("no button \"{0}\"", line);
            }
            // With input used up no answer can come, so the dialog is closed instead of being left
            // open for good.
            if (lines.IsCompleted)
            {
                dialog.Close();
            }
        }

        private static void SetValue(Control control, string value)
        {
            var comboBox = control as ComboBox;
            var checkBox = control as CheckBox;
            if (comboBox != null)
            {
                // Matches the shown text, which GetItemText takes from DisplayMember when it is
                // set. An unknown value gives IndexOf -1 and clears the selection.
                comboBox.SelectedIndex = comboBox.Items.Cast<object>().Select(comboBox.GetItemText).ToList().IndexOf(value);
            }
            else if (checkBox != null)
            {
                checkBox.Checked = value == "on";
            }
            else
            {
                control.Text = value;
            }
        }

        private static IEnumerable<Control> AllControls(Control parent)
        {
            // Walks depth first, each control before its children, and this order fixes the #n
            // numbers.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
        }
    }
}
