using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using TeamViewer;

internal sealed partial class OutlookMeetingSync
{
    /// <summary>
    /// Supplies new meetings, meeting lookups and host text resources.
    /// </summary>
    private readonly MeetingService mAppWrapper;
    /// <summary>
    /// Wraps the appointment: Value() is the meeting address stored on it, and it also keeps the
    /// snapshot values that ItemContainsChanges compares.
    /// </summary>
    private readonly Address mExchangeAddress;
    /// <summary>
    /// Cached meeting; null makes GetMeeting look it up by address.
    /// </summary>
    private ITvScheduledMeeting2 mMeeting;
    /// <summary>
    /// When set, forces a sync on save even without visible differences, keeps the constructor from
    /// overwriting the appointment with meeting data, and enables the failure dialog.
    /// </summary>
    private bool mForce;
    /// <summary>
    /// One sync object per appointment, keyed by its global appointment id and shared by all
    /// instances; entries leave only through RemoveMeetingRecord.
    /// </summary>
    private static readonly Dictionary<string, OutlookMeetingSync> mMeetings = new Dictionary<string, OutlookMeetingSync>();
    /// <summary>
    /// Starts every meeting address; it is also the subject of a meeting whose appointment has none.
    /// </summary>
    private const string MeetingIDPreFix = "m";
    /// <summary>
    /// Marks the user's name in the host's default subject.
    /// </summary>
    private const string NameDefaultSubject = "%NAME%";
    // Placeholders in the host's invitation text that AppendBodyData fills in.
    private const string TvBodyHostnamePlaceholder = "%HOSTNAME%";
    private const string TvBodyIdPlaceholder = "%ID%";
    private const string TvBodyURLPlaceholder = "%URL%";
    private const string TvBodyURLFormattedPlaceholder = "%URLFORMATTED%";
    private const string TvBodyURLQJFormattedPlaceholder = "%URLQJFORMATTED%";
    private const string TvBodyWebclientPlaceholder = "%WEBCLIENT%";
    private const string TvBodyPasswordEntryPlaceholder = "%PASSWORD%";
    private const string TvBodyCrecPlaceholder = "%CREC%";
    private const string TvBodyParticipantName = "%PARTICIPANT%";
    private const string TvBodyCustomerConferenceData = "%CUSTOMERCONFERENCEDATA%";
    private const string TvBodyConferenceData = "%CONFERENCEDATA%";
    private const string TvBodyConferenceStartDate = "%STARTDATE%";
    private const string TvBodyStartDateTime = "%STARTDATETIME%";
    private const string TvBodyEndDateTime = "%ENDDATETIME%";
    private const string TvBodyStartTimeZone = "%TIMEZONE%";

    public OutlookMeetingSync(AppointmentItem inItem, MeetingService inAppWrapper)
    {
        mAppWrapper = inAppWrapper;
        mExchangeAddress = new Address(inItem);
        // No stored address means the appointment has no meeting yet.
        if (mExchangeAddress.Value() == null)
        {
            // A new appointment gets a new meeting, its address as the id and the invitation text.
            mMeeting = mAppWrapper.CreateMeeting();
            // The address must be stored before AppendBodyData, which reads it back for the id and
            // URL placeholders.
            mExchangeAddress.SetMeetingId(mMeeting.Address.Value);
            inItem.Body += AppendBodyData(mAppWrapper.GetText(TvTextResourceID.TvTextResourceIDMeetingInvitation));
            AddTempItemRecipientForMeeting();
        }
        else if (ItemContainsChanges())
        {
            // For an existing appointment whose snapshot differs from its meeting, the meeting's
            // subject and times win.
            UpdateItemFromMeetingData();
        }
        // The snapshot is taken after any update above, so it holds the appointment values as they
        // now stand.
        TakeSnapshot();
        ((ItemEvents_10_Event)inItem).Write += HandleCommitException;
        ((ItemEvents_10_Event)inItem).Close += HandleCommitMeeting;
    }

    public void RemoveMeetingRecord()
    {
        // Removes only the registry entry; the appointment and meeting are untouched.
        mMeetings.Remove(meetinghelpers.GetGlobalAppointmentId(mExchangeAddress.Item));
    }

    public bool GetDirty()
    {
        return mForce;
    }

    public void SetDirty(bool inForce)
    {
        mForce = inForce;
    }

    public ITvScheduledMeeting2 GetMeeting()
    {
        // Example: a COM error on the first try clears the cache and retries; a second one ends
        // the loop and throws a new COMException that carries no details from the original.
        int Tries = 2;
        do
        {
            try
            {
                // A failed connection check forces a fresh lookup even when a meeting is cached.
                if ((null == mMeeting) || (false == mAppWrapper.IsConnected()))
                {
                    mMeeting = mAppWrapper.FindMeeting(mExchangeAddress);
                    if (null == mMeeting)
                        throw new MeetingLookupException();
                }
                return mMeeting;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                mMeeting = null;
                // This one error code is rethrown at once without a retry; HandleCommitException
                // treats it as handled and shows no dialog.
                if (ex.ErrorCode == unchecked((int)0x80004004))
                    throw;
                --Tries;
                continue;
            }
        }
        while (Tries > 0);
        throw new System.Runtime.InteropServices.COMException();
    }
    public static void Register(AppointmentItem inItem, MeetingService inAppWrapper)
    {
        bool initialized = inItem != null;
        // Single occurrences of a recurring series are skipped; only the series or plain
        // appointments get a sync object.
        bool occurrence = initialized && inItem.RecurrenceState == OlRecurrenceState.olApptOccurrence;
        Logger.VerboseFormat("--> HandleItemBegin: Initialized({0}) Occurrence({1})", initialized, occurrence);
        if (!initialized || occurrence)
        {
            return;
        }

        string glId = meetinghelpers.GetGlobalAppointmentId(inItem);
        Logger.VerboseFormat("--> HandleItemBegin: GlId({0})", glId);

        // Only the first registration per id constructs a sync object, so the constructor's side
        // effects, such as creating a meeting and extending the body, happen once per appointment.
        if (!mMeetings.ContainsKey(glId))
        {
            mMeetings.Add(glId, new OutlookMeetingSync(inItem, inAppWrapper));
        }

        Logger.InfoFormat("--> HandleItemBegin: mMeetings.Count({0})", mMeetings.Count);
    }

    public static OutlookMeetingSync Find(AppointmentItem item)
    {
        string glId = meetinghelpers.GetGlobalAppointmentId(item);
        if (!mMeetings.ContainsKey(glId))
        {
            return null;
        }
        return mMeetings[glId];
    }
    private string AppendBodyData(string body)
    {
        // Replace removes every "m" in the address, not just the leading one: "m123" gives "123".
        string conferenceId = mExchangeAddress.Value().Replace(MeetingIDPreFix, string.Empty);
        string meetingURL = mAppWrapper.GetText(TeamViewer.TvTextResourceID.TvTextResourceIDMeetingURLPrefix) + conferenceId;
        string formattedmeetingURL = mAppWrapper.GetText(TeamViewer.TvTextResourceID.TvTextResourceIDMeetingURLFullPrefix);
        string formattedmeetingURLQJ = mAppWrapper.GetText(TeamViewer.TvTextResourceID.TvTextResourceIDMeetingURLQJPrefix);
        string webclientURL = mAppWrapper.GetText(TeamViewer.TvTextResourceID.TvTextResourceIDMeetingURLWebPrefix);
        string timeZoneName = mExchangeAddress.Item.StartTimeZone.Name;
        int parenIndex = timeZoneName.IndexOf("(");
        timeZoneName = (parenIndex > 0) ? timeZoneName.Substring(0, parenIndex + 1) : timeZoneName;
        // Placeholders are replaced in sequence; %URL% cannot match inside %URLFORMATTED% because
        // the closing percent sign differs. Hostname, password and recording markers are blanked.
        // mMeeting is read directly, so it must be set before this runs.
        return body
            .Replace(TvBodyHostnamePlaceholder, "")
            .Replace(TvBodyIdPlaceholder, mExchangeAddress.Value())
            .Replace(TvBodyURLPlaceholder, meetingURL)
            .Replace(TvBodyURLFormattedPlaceholder, formattedmeetingURL)
            .Replace(TvBodyURLQJFormattedPlaceholder, formattedmeetingURLQJ)
            .Replace(TvBodyWebclientPlaceholder, webclientURL)
            .Replace(TvBodyPasswordEntryPlaceholder, string.Empty)
            .Replace(TvBodyCrecPlaceholder, string.Empty)
            .Replace(TvBodyParticipantName, mExchangeAddress.Item.Session.CurrentUser.Name)
            .Replace(TvBodyCustomerConferenceData, mMeeting.CustomConferenceData)
            .Replace(TvBodyConferenceData, mMeeting.ConferenceData)
            .Replace(TvBodyConferenceStartDate, mExchangeAddress.Item.Start.ToString("dddd d MMMM, yyyy"))
            .Replace(TvBodyStartDateTime, mExchangeAddress.Item.StartUTC.ToString("yyyyMMddTHHmmssZ"))
            .Replace(TvBodyEndDateTime, mExchangeAddress.Item.EndUTC.ToString("yyyyMMddTHHmmssZ"))
            .Replace(TvBodyStartTimeZone, mExchangeAddress.Item.StartTimeZone.ID + "-" + timeZoneName);
    }
    private void AddTempItemRecipientForMeeting()
    {
        // Adds a recipient named by the prefix and removes it at once by its index, leaving the
        // recipient list as it was.
        int index = mExchangeAddress.Item.Recipients.Add(MeetingIDPreFix).Index;
        mExchangeAddress.Item.Recipients.Remove(index);
    }
    public void DeleteAppointment()
    {
        Logger.Error("--> Meeting::HandleRemove begin", null);
        // Only a Yes answer drops the record and deletes the appointment; otherwise both stay.
        if (DialogResult.Yes == MessageDialog.Show(string.Format(Localization.GetResourceString("MoveConfToTrash"), mExchangeAddress.Value()), MessageBoxButtons.YesNo))
        {
            RemoveMeetingRecord();
            mExchangeAddress.Item.Delete();
            Logger.Info("--> Meeting::HandleRemove end");
        }
    }

    private bool MeetingContainsChanges()
    {
        // Compares the live appointment with the meeting; a set dirty flag short-circuits the
        // comparison, so no meeting lookup happens.
        return GetDirty() ||
                0 != string.CompareOrdinal(mExchangeAddress.Item.Subject, GetMeeting().Subject) ||
                 0 != DateTime.Compare(mExchangeAddress.Item.StartUTC, GetMeeting().StartTimeUtc) ||
                 0 != DateTime.Compare(mExchangeAddress.Item.EndUTC, GetMeeting().EndTimeUtc) ||
                 mExchangeAddress.Item.IsRecurring != GetMeeting().SaveForReUse;
    }

    private bool ItemContainsChanges()
    {
        // Compares the stored snapshot, not the live appointment, with the meeting, and is always
        // false while the dirty flag is set.
        return !GetDirty() &&
                (0 != string.CompareOrdinal(mExchangeAddress.GetItemSubject(), GetMeeting().Subject) ||
                 0 != DateTime.Compare(mExchangeAddress.GetItemStartTimeUTC(), GetMeeting().StartTimeUtc) ||
                 0 != DateTime.Compare(mExchangeAddress.GetItemEndTimeUTC(), GetMeeting().EndTimeUtc)
                );
    }

    public void LoadFromAppointment()
    {
        if (string.IsNullOrEmpty(mExchangeAddress.Item.Subject))
        {
            // An appointment without a subject gives the meeting the prefix as its subject.
            GetMeeting().Subject = MeetingIDPreFix;
        }
        else
        {
            // The host's default subject has its name marker removed and is trimmed; example:
            // default "Meeting with %NAME%" gives "Meeting with", so subject "Meeting with Budget"
            // leaves "Budget". An empty result falls back to the prefix.
            string defaultSubject = mAppWrapper.GetText(TeamViewer.TvTextResourceID.TvTextResourceIDMeetingDefaultSubject)
                .Replace(NameDefaultSubject, String.Empty).Trim();
            string tempSubject = mExchangeAddress.Item.Subject.Replace(defaultSubject, string.Empty);
            GetMeeting().Subject = tempSubject.Trim();
            if (string.IsNullOrEmpty(GetMeeting().Subject))
            {
                GetMeeting().Subject = MeetingIDPreFix;
            }
        }

        GetMeeting().StartTimeUtc = mExchangeAddress.Item.StartUTC;
        GetMeeting().EndTimeUtc = mExchangeAddress.Item.EndUTC;
        // The appointment's recurring flag is stored as the meeting's SaveForReUse flag, which
        // MeetingContainsChanges compares.
        GetMeeting().SaveForReUse = mExchangeAddress.Item.IsRecurring;
    }

    private void UpdateItemFromMeetingData()
    {
        // An empty appointment subject is left empty rather than taking the meeting's subject.
        if (!string.IsNullOrEmpty(mExchangeAddress.Item.Subject))
        {
            mExchangeAddress.Item.Subject = GetMeeting().Subject;
        }
        mExchangeAddress.Item.StartUTC = GetMeeting().StartTimeUtc;
        mExchangeAddress.Item.EndUTC = GetMeeting().EndTimeUtc;
    }

    public void TakeSnapshot()
    {
        // Records the appointment's current values on the address for the next ItemContainsChanges
        // comparison.
        mExchangeAddress.SetItemSubject(mExchangeAddress.Item.Subject);
        mExchangeAddress.SetItemStartTimeUTC(mExchangeAddress.Item.StartUTC);
        mExchangeAddress.SetItemEndTimeUTC(mExchangeAddress.Item.EndUTC);
        mExchangeAddress.SetItemRecurring(mExchangeAddress.Item.IsRecurring);
    }
    private void HandleCommitMeeting(ref bool cancel)
    {
        // Logs only and leaves cancel as it is.
        Logger.Info("--> Meeting::HandleCommitMeeting begin");
    }

    private void HandleCommitException(ref bool cancel)
    {
        Logger.Info(">>> Update meeting in registry");
        // Set only for the COM error code that counts as an unavailable connection, which
        // suppresses the failure dialog.
        bool handled = false;

        try
        {
            // Syncs when changes are forced or something differs.
            if (MeetingContainsChanges())
            {
                // Loads, commits and re-snapshots through the service.
                MeetingService.SyncMeeting(this);
            }
        }
        catch (MeetingLookupException)
        {
            // Without a meeting the save is cancelled and the user is offered deletion of the
            // appointment.
            cancel = true;
            DeleteAppointment();
        }
        catch (IncompleteParticipantDataException ex)
        {
            cancel = true;
            MessageDialog.Show(Localization.GetResourceString("NotAllDataForMigrated"), MessageBoxButtons.OK);
            Logger.Error(">>> Error: Update meeting in registry strange info about participants", ex);
        }
        catch (System.Runtime.InteropServices.COMException ex)
        {
            cancel = true;
            // Every COM error cancels the save, but only this code is logged at info level and
            // marked handled.
            handled = (ex.ErrorCode == unchecked((int)0x80004004));
            if (handled)
            {
                Logger.Info(">>> Update meeting in registry Exception: COMException on unavailable connection");
            }
            else
            {
                Logger.Error(">>> Error: Update meeting in registry Exception: COMException", ex);
            }
        }
        catch (System.Exception ex)
        {
            cancel = true;
            Logger.Error(">>> Error: Update meeting in registry Exception", ex);
        }

        // The failure dialog appears only for a cancelled save with the dirty flag set and an
        // error not marked handled.
        if (cancel && GetDirty() && !handled)
        {
            MessageDialog.Show(Localization.GetResourceString("FailedUpdateMeeting"), MessageBoxButtons.OK);
        }
    }
}
