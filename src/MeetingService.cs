/*
 * Wraps the host application's scheduled-meeting interface for the appointment sync. Instance
 * methods create and look up meetings, test the connection and fetch host text resources, while
 * the static methods push an OutlookMeetingSync's appointment data into its meeting or delete the
 * meeting and its record.
 */
using System;
using TeamViewer;

internal sealed class MeetingService
{
    private readonly MeetingAddInModule mModule;
    private readonly Connection mConnection;
    private TeamViewer.ITvScheduledMeetingList mSchedMeetingList;
    public MeetingService(MeetingAddInModule ext)
    {
        mConnection = new Connection(ext);
        mModule = ext;
    }
    public TeamViewer.ITvScheduledMeeting2 CreateMeeting()
    {
        Logger.Info("--> Create new scheduled meeting");
        // The meeting is committed at once with a placeholder subject, so it already has an
        // address the caller can store on the appointment.
        TeamViewer.ITvScheduledMeeting2 newMeeting = mConnection.App().CreateScheduledMeeting();
        newMeeting.Subject = "TestingMeetingInitialisation";
        newMeeting.Commit();
        return newMeeting;
    }

    public ITvScheduledMeeting2 FindMeeting(Address address)
    {
        // The list is rebuilt on every lookup, so it reflects meetings created or deleted since
        // the last call.
        CreateMeetingsList();
        foreach (TeamViewer.ITvScheduledMeeting2 meeting in mSchedMeetingList)
        {
            // Matches by address string; returns null when none matches, which GetMeeting turns
            // into a MeetingLookupException.
            if (address.Value().Equals(meeting.Address.Value))
            {
                return meeting;
            }
        }
        return null;
    }
    public bool IsConnected()
    {
        try
        {
            ((ITvApplication2)mModule.GetExternalHost()).GetAccount(false, 0);
            return true;
        }
        catch
        {
            return false;
        }
    }
    public string GetText(TvTextResourceID inResID)
    {
        return mModule.GetExternalHost().GetTextResource(inResID);
    }
    private void CreateMeetingsList()
    {
        mSchedMeetingList = mConnection.App().CreateScheduledMeetingList();
    }
    public static void SyncMeeting(OutlookMeetingSync inMeeting)
    {
        // Order matters: the meeting is loaded and committed before the snapshot, so the snapshot
        // records the appointment state that was just saved.
        inMeeting.LoadFromAppointment();
        inMeeting.GetMeeting().Commit();
        inMeeting.TakeSnapshot();
        Logger.Info("--> Meeting updated in registry");
    }
    public static void RemoveMeeting(OutlookMeetingSync inMeeting)
    {
        // Does nothing for a missing sync object, a missing meeting or one no longer attached;
        // otherwise deletes the meeting and then drops the sync record.
        if (inMeeting != null && inMeeting.GetMeeting() != null && inMeeting.GetMeeting().IsAttached)
        {
            inMeeting.GetMeeting().Delete();
            inMeeting.RemoveMeetingRecord();
            Logger.Info("--> Billing::DeleteMeeting");
        }
    }
}
