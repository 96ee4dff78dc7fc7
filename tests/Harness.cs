using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using TeamViewer;
using Xunit;

// The tests share the Logger, the registry of linked appointments and the display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Outlook and the meeting host as stand-ins, joined by the add-in as Outlook's loader starts it.
/// </summary>
internal sealed class Harness
{
    public readonly Microsoft.Office.Interop.Outlook.Application Outlook = new Microsoft.Office.Interop.Outlook.Application();
    public readonly MeetingHost Host = new MeetingHost();
    public readonly MeetingAddInModule Module;
    private readonly int mLogStart;

    public Harness()
    {
        Host.Texts[TvTextResourceID.TvTextResourceIDMeetingURLPrefix] = "https://meet.example/";
        Host.Texts[TvTextResourceID.TvTextResourceIDMeetingURLFullPrefix] = "https://meet.example/full";
        Host.Texts[TvTextResourceID.TvTextResourceIDMeetingURLQJPrefix] = "https://meet.example/qj";
        Host.Texts[TvTextResourceID.TvTextResourceIDMeetingURLWebPrefix] = "https://web.example/";
        Host.Texts[TvTextResourceID.TvTextResourceIDMeetingDefaultSubject] = "Meeting with %NAME%";
        Host.Texts[TvTextResourceID.TvTextResourceIDMeetingInvitation] =
            "%HOSTNAME%Join %URL% (%ID%, %URLFORMATTED%, %URLQJFORMATTED%, %WEBCLIENT%%PASSWORD%)%CREC% " +
            "with %PARTICIPANT% on %STARTDATE%, %STARTDATETIME%-%ENDDATETIME% %TIMEZONE%. %CUSTOMERCONFERENCEDATA% %CONFERENCEDATA%";
        Module = new MeetingAddInModule(Outlook, Host);
        mLogStart = Read(LogPath()).Length;
    }

    /// <summary>The add-in's command, and the appointment that it opens.</summary>
    public AppointmentItem Schedule()
    {
        Module.ScheduleMeeting();
        return (AppointmentItem)Outlook.ActiveInspector().CurrentItem;
    }

    /// <summary>An appointment as an earlier run of the add-in saved it for a meeting on the host.</summary>
    public AppointmentItem Stored(string subject, DateTime startUTC)
    {
        ITvScheduledMeeting2 meeting = Host.CreateScheduledMeeting();
        meeting.Subject = subject;
        meeting.StartTimeUtc = startUTC;
        meeting.EndTimeUtc = startUTC.AddHours(1);
        meeting.Commit();
        AppointmentItem item = (AppointmentItem)Outlook.CreateItem(OlItemType.olAppointmentItem);
        item.Subject = subject;
        item.StartUTC = meeting.StartTimeUtc;
        item.EndUTC = meeting.EndTimeUtc;
        Address address = new Address(item);
        address.SetMeetingId(meeting.Address.Value);
        address.SetItemSubject(item.Subject);
        address.SetItemStartTimeUTC(item.StartUTC);
        address.SetItemEndTimeUTC(item.EndUTC);
        address.SetItemRecurring(false);
        return item;
    }

    /// <summary>What the add-in logged since this harness started it.</summary>
    public string Log()
    {
        return Read(LogPath()).Substring(mLogStart);
    }

    /// <summary>A file that the Logger may hold open.</summary>
    public static string Read(string path)
    {
        using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
        {
            return reader.ReadToEnd();
        }
    }

    public static string LogPath()
    {
        object logger = typeof(Logger).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        return (string)typeof(Logger).GetField("mLogFilePath", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(logger);
    }

    /// <summary>
    /// Runs the action, answering each message box it shows with the button of that text (or its
    /// only button); returns the buttons of each box, such as "Yes/No".
    /// </summary>
    public static List<string> Answering(string answer, Action action)
    {
        List<string> boxes = new List<string>();
        using (Timer timer = new Timer { Interval = 20 })
        {
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.DialogResult == DialogResult.None).ToArray())
                {
                    List<Button> buttons = form.Controls.OfType<Button>().ToList();
                    boxes.Add(string.Join("/", buttons.Select(b => b.Text)));
                    (buttons.FirstOrDefault(b => b.Text == answer) ?? buttons[0]).PerformClick();
                }
            };
            timer.Start();
            action();
        }
        return boxes;
    }
}
