/*
 * Plays Outlook and the meeting host for the add-in, and nothing more: it builds both stand-ins,
 * starts MeetingAddInModule and reads one command a line (see README.md). A message box is
 * answered by the next line (yes, no or ok).
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using TeamViewer;

internal static class Program
{
    /// <summary>
    /// Static so that Main, Print and the timer callback all see the same host and its Meetings
    /// list.
    /// </summary>
    private static readonly MeetingHost Host = new MeetingHost();

    private static void Main()
    {
        // GetTextResource indexes this dictionary directly, so an id left unset throws
        // KeyNotFoundException when the add-in asks for it.
        Host.Texts[TvTextResourceID.TvTextResourceIDMeetingURLPrefix] = "https://meet.example/";
        Host.Texts[TvTextResourceID.TvTextResourceIDMeetingURLFullPrefix] = "https://meet.example/join";
        Host.Texts[TvTextResourceID.TvTextResourceIDMeetingURLQJPrefix] = "https://meet.example/quick";
        Host.Texts[TvTextResourceID.TvTextResourceIDMeetingURLWebPrefix] = "https://web.example/";
        Host.Texts[TvTextResourceID.TvTextResourceIDMeetingDefaultSubject] = "Meeting with %NAME%";
        Host.Texts[TvTextResourceID.TvTextResourceIDMeetingInvitation] = "Join %URL% (meeting %ID%) on %STARTDATE%, %TIMEZONE%.%CREC%";
        Microsoft.Office.Interop.Outlook.Application outlook = new Microsoft.Office.Interop.Outlook.Application();
        // The constructor subscribes to NewInspector, so it must run before any item is displayed
        // or those inspectors are missed.
        MeetingAddInModule module = new MeetingAddInModule(outlook, Host);
        // A Windows Forms timer ticks only while messages are pumped; the modal loop of a message
        // box does that, so the box gets answered while Main is blocked in it.
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (sender, e) => AnswerMessageBoxes();
        timer.Start();

        string line;
        // The loop ends when input ends and ReadLine returns null.
        while ((line = Console.ReadLine()) != null)
        {
            // The count of 2 keeps spaces in the value: "subject Weekly sync" gives the command
            // "subject" and the value "Weekly sync". A blank line gives one empty word, which
            // reaches the default case.
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string value = words.Length > 1 ? words[1] : "";
            // Null when no inspector has opened yet; item commands then throw
            // NullReferenceException, which the catch prints as a failure.
            AppointmentItem item = outlook.ActiveInspector()?.CurrentItem as AppointmentItem;
            // The last committed meeting, or null when none exists. host-remove with null removes
            // nothing.
            ScheduledMeeting meeting = Host.Meetings.LastOrDefault();
            Console.WriteLine("> " + line);
            try
            {
                switch (words[0])
                {
                    case "schedule": module.ScheduleMeeting(); break;
                    case "subject": item.Subject = value; break;
                    case "start": item.StartUTC = Time(value); break;
                    case "end": item.EndUTC = Time(value); break;
                    // Any value but exactly "yes" clears the flag.
                    case "recurring": item.IsRecurring = value == "yes"; break;
                    case "save": item.Save(); break;
                    case "close": item.Close(OlInspectorClose.olDiscard); break;
                    case "open": item.Display(false); break;
                    case "delete": item.Delete(); break;
                    case "host-subject": meeting.Subject = value; break;
                    case "host-start": meeting.StartTimeUtc = Time(value); break;
                    case "host-end": meeting.EndTimeUtc = Time(value); break;
                    case "host-remove": Host.Meetings.Remove(meeting); break;
                    // While this is nonzero, every host call throws a COMException with this code,
                    // until reconnect sets it back to 0.
                    case "disconnect": Host.ErrorCode = MeetingHost.E_ABORT; break;
                    case "reconnect": Host.ErrorCode = 0; break;
                    default: Console.WriteLine("unknown command"); break;
                }
            }
            catch (System.Exception ex)
            {
                // The loop goes on after a failed command, so one bad line does not end the
                // session.
                Console.WriteLine("failed: " + ex.Message);
            }
            // The active inspector is read again because schedule or open may have replaced it
            // during the command.
            Print(outlook.ActiveInspector()?.CurrentItem as AppointmentItem);
        }
    }

    private static DateTime Time(string text)
    {
        // AssumeUniversal reads the text as UTC, and AdjustToUniversal keeps the result in UTC
        // with Kind Utc rather than local. Text not in this exact form throws FormatException.
        return DateTime.ParseExact(text, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    }

    private static string Times(DateTime start, DateTime end)
    {
        // Only the start shows a date; the end shows hour and minute alone.
        return start.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + " to " + end.ToString("HH:mm", CultureInfo.InvariantCulture) + " UTC";
    }

    private static void Print(AppointmentItem item)
    {
        if (item != null)
        {
            // Deleted is tested before Saved, so a deleted item shows "deleted" whatever its save
            // state.
            Console.WriteLine("  appointment: \"" + item.Subject + "\", " + Times(item.StartUTC, item.EndUTC) + (item.IsRecurring ? ", recurring" : "") +
                (item.Deleted ? ", deleted" : item.Saved ? ", saved" : ", not saved"));
            Console.WriteLine("  body: " + item.Body);
        }
        // Host meetings are listed even when no appointment is open.
        foreach (ScheduledMeeting meeting in Host.Meetings)
        {
            // The host's SaveForReUse flag is shown as "recurring".
            Console.WriteLine("  host meeting " + meeting.Address.Value + ": \"" + meeting.Subject + "\", " + Times(meeting.StartTimeUtc, meeting.EndTimeUtc) + (meeting.SaveForReUse ? ", recurring" : ""));
        }
    }

    /// <summary>Shows each open message box and clicks the button that the next input line names.</summary>
    private static void AnswerMessageBoxes()
    {
        // Forms that already carry a result are skipped; the snapshot keeps the loop off
        // OpenForms, which shrinks as clicked boxes close.
        foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.DialogResult == DialogResult.None).ToArray())
        {
            Button[] buttons = form.Controls.OfType<Button>().ToArray();
            // Mono keeps the message in this field.
            object text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
            Console.WriteLine("  message box: " + text + " [" + string.Join("/", buttons.Select(b => b.Text)) + "]");
            // Reading here takes the answer line away from Main's loop; at end of input the empty
            // answer picks the first button.
            string answer = Console.ReadLine() ?? "";
            Console.WriteLine("> " + answer);
            (buttons.FirstOrDefault(b => string.Equals(b.Text, answer.Trim(), StringComparison.OrdinalIgnoreCase)) ?? buttons[0]).PerformClick();
        }
    }
}
