/*
 * Exercises OutlookMeetingSync through a Harness that supplies Outlook and a host fake. The tests
 * open, schedule, save, delete and close appointments. They then check the host's meetings, the
 * meeting data each item keeps through Address, the body text, the dialogs shown and the log. Find
 * returns an appointment's link record or null. Each test builds its own Harness. Host state such
 * as ErrorCode and IncompleteParticipantData is changed between steps to steer the next save.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using TeamViewer;
using Xunit;

public class MeetingTests
{
    /// <summary>
    /// A fixed UTC instant, so comparisons with an item's StartUTC and EndUTC don't depend on the
    /// local zone.
    /// </summary>
    private static readonly DateTime Nine = new DateTime(2027, 3, 1, 9, 0, 0, DateTimeKind.Utc);

    [Fact]
    public void StartLinksOnlyOpenedAppointmentsThatCarryAMeetingId()
    {
        Harness h = new Harness();
        AppointmentItem plain = (AppointmentItem)h.Outlook.CreateItem(OlItemType.olAppointmentItem);
        plain.Display(false);
        // An opened appointment without a meeting id gets no link record, and no meeting is made
        // on the host.
        Assert.Null(OutlookMeetingSync.Find(plain));
        Assert.Empty(h.Host.Meetings);

        AppointmentItem stored = h.Stored("Review", Nine);
        stored.Display(false);
        Assert.NotNull(OutlookMeetingSync.Find(stored));
        Assert.Equal("Review", stored.Subject);
        // Stored already made the host meeting, so opening the item links to it without adding a
        // second one.
        Assert.Single(h.Host.Meetings);
    }

    [Fact]
    public void ScheduleLinksANewAppointmentToANewMeeting()
    {
        Harness h = new Harness();
        AppointmentItem item = h.Schedule();

        ScheduledMeeting meeting = Assert.Single(h.Host.Meetings);
        // Address reads the meeting data kept on the appointment; its value must match the meeting
        // the host holds.
        Address address = new Address(item);
        Assert.Equal(meeting.Address.Value, address.Value());
        Assert.NotNull(OutlookMeetingSync.Find(item));
        // The short link drops the first character of the address, while the parenthesis shows the
        // whole address.
        Assert.Contains("Join https://meet.example/" + address.Value().Substring(1) + " (" + address.Value() + ", https://meet.example/full", item.Body);
        Assert.Contains(" with " + Environment.UserName + " on ", item.Body);
        Assert.DoesNotContain("%", item.Body);
        Assert.Equal(item.StartUTC, address.GetItemStartTimeUTC());
        Assert.Equal(item.EndUTC, address.GetItemEndTimeUTC());

        // Away from UTC, the times marked as UTC are the UTC times; each conference data fills its own place.
        h.Host.ConferenceData = "Dial 555";
        h.Host.CustomConferenceData = "Room 7";
        // Clearing the cached data makes TimeZoneInfo.Local be read again under the new TZ; the
        // finally block undoes both, so later tests see the old zone.
        Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
        TimeZoneInfo.ClearCachedData();
        try
        {
            item = h.Schedule();
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", null);
            TimeZoneInfo.ClearCachedData();
        }
        // Start and end go into the body as yyyyMMddTHHmmss with a Z, taken from StartUTC and
        // EndUTC, followed by the local zone id.
        Assert.Contains(", " + item.StartUTC.ToString("yyyyMMddTHHmmss") + "Z-" + item.EndUTC.ToString("yyyyMMddTHHmmss") + "Z Europe/Berlin-", item.Body);
        // The custom conference data comes before the host's conference data, at the very end of
        // the body.
        Assert.EndsWith(". Room 7 Dial 555", item.Body);
    }

    [Fact]
    public void SavePushesChangesToTheMeeting()
    {
        Harness h = new Harness();
        AppointmentItem item = h.Schedule();
        ScheduledMeeting meeting = Assert.Single(h.Host.Meetings);

        item.Subject = "Planning";
        item.StartUTC = Nine;
        item.EndUTC = Nine.AddHours(2);
        // Marking the appointment recurring is what sets the meeting's SaveForReUse checked below.
        item.IsRecurring = true;
        item.Save();
        Assert.True(item.Saved);
        Assert.Equal("Planning", meeting.Subject);
        Assert.Equal(Nine, meeting.StartTimeUtc);
        Assert.Equal(Nine.AddHours(2), meeting.EndTimeUtc);
        Assert.True(meeting.SaveForReUse);
        Assert.Equal("Planning", new Address(item).GetItemSubject());

        // Nothing changed, so nothing is committed: a commit would fail here.
        h.Host.IncompleteParticipantData = true;
        // Answering runs the save, answers each dialog with the given button and returns one entry
        // per dialog, named by its buttons; an empty array means no dialog appeared.
        Assert.Empty(Harness.Answering("OK", item.Save));
        Assert.True(item.Saved);
        // A forced update is committed all the same, and its failure is told once more.
        OutlookMeetingSync.Find(item).SetDirty(true);
        Assert.Equal(new[] { "OK", "OK" }, Harness.Answering("OK", item.Save));
        Assert.False(item.Saved);
        // Clearing the dirty flag and the participant fault returns item and host to a normal
        // state for the subject checks.
        OutlookMeetingSync.Find(item).SetDirty(false);
        h.Host.IncompleteParticipantData = false;

        // The host's default subject is stripped; what is left empty becomes the prefix.
        item.Subject = "Meeting with Review";
        item.Save();
        Assert.Equal("Review", meeting.Subject);
        item.Subject = "Meeting with";
        item.Save();
        Assert.Equal("m", meeting.Subject);
        // A subject typed empty is sent as "m" as well.
        item.Subject = "";
        item.Save();
        Assert.Equal("m", meeting.Subject);
    }

    [Fact]
    public void SaveOffersToDeleteAnAppointmentWhoseMeetingIsGone()
    {
        Harness h = new Harness();
        AppointmentItem item = h.Schedule();
        // The meeting is removed while the host is away, so the add-in looks it up again.
        h.Host.ErrorCode = MeetingHost.E_ABORT;
        item.Save();
        h.Host.Meetings.Clear();
        h.Host.ErrorCode = 0;

        // Answering No keeps the appointment and its link, but the save stays cancelled.
        Assert.Equal(new[] { "Yes/No" }, Harness.Answering("No", item.Save));
        Assert.False(item.Saved);
        Assert.False(item.Deleted);
        Assert.NotNull(OutlookMeetingSync.Find(item));

        // Answering Yes deletes the appointment and drops its link record; the save is still
        // cancelled.
        Assert.Equal(new[] { "Yes/No" }, Harness.Answering("Yes", item.Save));
        Assert.False(item.Saved);
        Assert.True(item.Deleted);
        Assert.Null(OutlookMeetingSync.Find(item));
    }

    [Fact]
    public void SaveErrorsCancelTheSaveAndAreLogged()
    {
        Harness h = new Harness();
        AppointmentItem item = h.Schedule();

        h.Host.ErrorCode = MeetingHost.E_ABORT;
        // E_ABORT cancels the save without a dialog and is logged only at Info, as an unavailable
        // connection.
        Assert.Empty(Harness.Answering("OK", item.Save));
        Assert.False(item.Saved);
        Assert.Contains("[Info] >>> Update meeting in registry Exception: COMException on unavailable connection", h.Log());

        // unchecked lets a constant above int.MaxValue be stored as a negative int; this error
        // also shows no dialog but is logged at Error level.
        h.Host.ErrorCode = unchecked((int)0x80010108);
        Assert.Empty(Harness.Answering("OK", item.Save));
        Assert.False(item.Saved);
        Assert.Contains("[Error] >>> Error: Update meeting in registry Exception: COMException", h.Log());

        h.Host.ErrorCode = 0;
        h.Host.IncompleteParticipantData = true;
        // The subject is changed so the save really commits; an unchanged item would skip the
        // commit and the participant fault would not surface.
        item.Subject = "Planning";
        Assert.Equal(new[] { "OK" }, Harness.Answering("OK", item.Save));
        Assert.False(item.Saved);
        Assert.Contains("[Error] >>> Error: Update meeting in registry strange info about participants", h.Log());
    }

    [Fact]
    public void ReopenTakesTheChangesMadeOnTheHost()
    {
        Harness h = new Harness();
        AppointmentItem item = h.Stored("Review", Nine);
        ScheduledMeeting meeting = Assert.Single(h.Host.Meetings);
        meeting.Subject = "Review moved";
        meeting.StartTimeUtc = Nine.AddDays(1);
        meeting.EndTimeUtc = Nine.AddDays(1).AddHours(1);

        // Opening the item pulls the host's subject and times into both the appointment and its
        // stored Address.
        item.Display(false);
        Assert.Equal("Review moved", item.Subject);
        Assert.Equal(Nine.AddDays(1), item.StartUTC);
        Assert.Equal(Nine.AddDays(1).AddHours(1), item.EndUTC);
        Assert.Equal("Review moved", new Address(item).GetItemSubject());
    }

    [Fact]
    public void DeleteRemovesAnAttachedMeetingOnly()
    {
        Harness h = new Harness();
        AppointmentItem item = h.Schedule();
        // Deleting an appointment linked to a live meeting removes the meeting and its link
        // record.
        item.Delete();
        Assert.Empty(h.Host.Meetings);
        Assert.Null(OutlookMeetingSync.Find(item));

        // A meeting that the host no longer holds is not deleted, and the record stays.
        AppointmentItem other = h.Schedule();
        h.Host.Meetings.Clear();
        other.Delete();
        Assert.NotNull(OutlookMeetingSync.Find(other));
    }

    [Fact]
    public void CloseIsLogged()
    {
        Harness h = new Harness();
        AppointmentItem item = h.Schedule();
        // A close that discards changes still goes through the commit handler, as its log line
        // shows.
        item.Close(OlInspectorClose.olDiscard);
        Assert.Contains("[Info] --> Meeting::HandleCommitMeeting begin", h.Log());
    }
}
