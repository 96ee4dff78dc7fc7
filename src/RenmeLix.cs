/*
 * Keeps Outlook appointments in step with meetings held by a meeting service. A static registry
 * maps each appointment's entry id to one sync object. That object fetches and caches the remote
 * meeting through GetScheduledMeeting, retrying once on a COM failure. When an appointment is
 * saved, OnAppointmentWrite compares it with the cached meeting and asks the service to update it,
 * cancelling the save and telling the user when that fails. Helpers copy subject and times in
 * either direction, record the last saved values as a shadow copy, and fill text templates with
 * meeting links and times.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

/// <summary>
/// Thrown by GetScheduledMeeting when the service returns no meeting; OnAppointmentWrite answers it
/// by offering to delete the appointment.
/// </summary>
sealed class MeetingNotFoundException : System.Exception {
    public MeetingNotFoundException() {
    }
}

sealed partial class OutlookMeetingSync {
    /// <summary>
    /// Shared by all instances and keyed by entry id. Entries are only ever added, so an instance
    /// stays registered for the life of the process.
    /// </summary>
    private static readonly Dictionary<string, OutlookMeetingSync> registry = new Dictionary<string, OutlookMeetingSync>();
    readonly MeetingService meetingService;
    readonly AppointmentProperties properties;
    /// <summary>
    /// Cached remote meeting. It is null until first fetched and is reset to null after a COM
    /// error, so the next call fetches again.
    /// </summary>
    TeamViewer.ITvScheduledMeeting2 scheduledMeeting;
    /// <summary>
    /// When true, HasAppointmentChanged reports a change and HasMeetingChangedElsewhere reports
    /// none, without either contacting the service.
    /// </summary>
    bool isNewMeeting;

    public bool GetIsNewMeeting() {
        return isNewMeeting;
    }

    public void SetIsNewMeeting(bool value) {
        isNewMeeting = value;
    }

    /// <summary>
    /// Makes at most two tries, and reuses the cache only while the service reports it is
    /// connected. A COM error clears the cache. The error code tested below is rethrown at once,
    /// while any other code uses up a try. After two failed tries a new COMException without the
    /// original detail is thrown. A MeetingNotFoundException is not caught and leaves on the first
    /// try.
    /// </summary>
    public TeamViewer.ITvScheduledMeeting2 GetScheduledMeeting() {
        int attempts = 2;

        do {
            try {
                if (scheduledMeeting == null || !meetingService.IsConnected()) {
                    scheduledMeeting = meetingService.GetMeeting(properties);

                    if (scheduledMeeting == null) {
                        throw new MeetingNotFoundException();
                    }
                }

                return scheduledMeeting;
            } catch (COMException error) {
                scheduledMeeting = null;

                if (error.ErrorCode == -2147467260) {
                    throw;
                }

                attempts--;
            }
        } while (attempts > 0);

        throw new COMException();
    }

    /// <summary>
    /// Skips null appointments and single occurrences of a recurring series, so only standalone
    /// appointments and series masters get a sync object. A second registration for the same id
    /// keeps the first instance and ignores the new service.
    /// </summary>
    public static void RegisterAppointment(AppointmentItem appointment, MeetingService service) {
        bool hasAppointment = appointment != null;
        bool isOccurrence = hasAppointment && appointment.RecurrenceState == OlRecurrenceState.olApptOccurrence;
        Logger.DebugFormat(EncodedStrings.Decode(-1466650268), new object[] { hasAppointment, isOccurrence });
        if (!hasAppointment | isOccurrence) {
            return;
        }

        string id = IdHelper.GetEntryId(appointment);
        Logger.DebugFormat(EncodedStrings.Decode(-1466650333), new object[] { id });
        if (!registry.ContainsKey(id)) {
            registry.Add(id, new OutlookMeetingSync(appointment, service));
        }

        Logger.InfoFormat(EncodedStrings.Decode(-1466650365), new object[] { registry.Count });
    }

    /// <summary>
    /// Returns null for an appointment that was never registered; it never registers one itself.
    /// </summary>
    public static OutlookMeetingSync FindByAppointment(AppointmentItem appointment) {
        string id = IdHelper.GetEntryId(appointment);
        if (!registry.ContainsKey(id)) {
            return null;
        }

        return registry[id];
    }

    /// <summary>
    /// Each Replace runs on the result of the previous one, so order matters. The method reads the
    /// scheduledMeeting field directly rather than GetScheduledMeeting, so the meeting must already
    /// have been fetched before a template is filled.
    /// </summary>
    string FillTemplate(string template) {
        string timeZoneName;
        int index;
        DateTime time;
        // The meeting number is the id with a decoded substring removed; it is then appended to
        // the URL prefix.
        string meetingNumber = properties.GetMeetingId().Replace(EncodedStrings.Decode(-1466650343), string.Empty);
        string meetingUrl = meetingService.GetText(TeamViewer.TvTextResourceID.TvTextResourceIDMeetingURLPrefix) + meetingNumber;
        string fullUrl = meetingService.GetText(TeamViewer.TvTextResourceID.TvTextResourceIDMeetingURLFullPrefix);
        string quickJoinUrl = meetingService.GetText(TeamViewer.TvTextResourceID.TvTextResourceIDMeetingURLQJPrefix);
        string webUrl = meetingService.GetText(TeamViewer.TvTextResourceID.TvTextResourceIDMeetingURLWebPrefix);
        timeZoneName = properties.Appointment.StartTimeZone.Name;
        // Keeps the zone name up to and including the first separator (index + 1). If the
        // separator is at index 10, 11 characters remain; if it is missing or at index 0, the full
        // name is kept.
        index = timeZoneName.IndexOf(EncodedStrings.Decode(-1466647080));
        timeZoneName = index > 0 ? timeZoneName.Substring(0, index + 1) : timeZoneName;
        string text = template.Replace(EncodedStrings.Decode(-1466650143), EncodedStrings.Decode(-1466650130)).Replace(EncodedStrings.Decode(-1466650122), properties.GetMeetingId()).Replace(EncodedStrings.Decode(-1466650176), meetingUrl).Replace(EncodedStrings.Decode(-1466650154), fullUrl).Replace(EncodedStrings.Decode(-1466650203), quickJoinUrl).Replace(EncodedStrings.Decode(-1466650182), webUrl).Replace(EncodedStrings.Decode(-1466650232), string.Empty).Replace(EncodedStrings.Decode(-1466650211), string.Empty).Replace(EncodedStrings.Decode(-1466649990), properties.Appointment.Session.CurrentUser.Name).Replace(EncodedStrings.Decode(-1466650043), scheduledMeeting.ConferenceData).Replace(EncodedStrings.Decode(-1466650024), scheduledMeeting.CustomConferenceData);
        string startDateKey = EncodedStrings.Decode(-1466650053);
        time = properties.Appointment.Start;
        string withStartDate = text.Replace(startDateKey, time.ToString(EncodedStrings.Decode(-1466650097)));
        string startTimeKey = EncodedStrings.Decode(-1466650089);
        time = properties.Appointment.Start;
        // Start time and end time share one format string; the start date uses its own.
        string withStartTime = withStartDate.Replace(startTimeKey, time.ToString(EncodedStrings.Decode(-1466649877)));
        string endTimeKey = EncodedStrings.Decode(-1466649869);
        time = properties.Appointment.End;
        // The time-zone placeholder becomes the zone id, a separator and the shortened name from
        // above.
        return withStartTime.Replace(endTimeKey, time.ToString(EncodedStrings.Decode(-1466649877))).Replace(EncodedStrings.Decode(-1466649919), properties.Appointment.StartTimeZone.ID + EncodedStrings.Decode(-1466649900) + timeZoneName);
    }

    /// <summary>
    /// Adds a recipient and removes it again by the index Outlook returned, so the recipient list
    /// ends with the same entries it had.
    /// </summary>
    void RefreshRecipients() {
        int index = properties.Appointment.Recipients.Add(EncodedStrings.Decode(-1466649892)).Index;
        properties.Appointment.Recipients.Remove(index);
    }

    /// <summary>
    /// Anything other than Yes leaves both the record and the appointment untouched. On Yes, the
    /// meeting record is removed before the appointment is deleted.
    /// </summary>
    public void DeleteAppointment() {
        Logger.Error(EncodedStrings.Decode(-1466649925), null);
        if (DialogService.Show(string.Format(StringResources.Get(EncodedStrings.Decode(-1466649750)), properties.GetMeetingId()), MessageBoxButtons.YesNo) != DialogResult.Yes) {
            return;
        }

        RemoveMeetingRecord();
        properties.Appointment.Delete();
        Logger.Info(EncodedStrings.Decode(-1466649790));
    }

    /// <summary>
    /// Compares subject ordinally, UTC start and end, and recurrence against SaveForReUse. Each
    /// GetScheduledMeeting call may fetch, so any comparison can throw COM or not-found errors.
    /// </summary>
    bool HasAppointmentChanged() {
        return GetIsNewMeeting() || string.CompareOrdinal(properties.Appointment.Subject, GetScheduledMeeting().Subject) != 0 || DateTime.Compare(properties.Appointment.StartUTC, GetScheduledMeeting().StartTimeUtc) != 0 || DateTime.Compare(properties.Appointment.EndUTC, GetScheduledMeeting().EndTimeUtc) != 0 || properties.Appointment.IsRecurring != GetScheduledMeeting().SaveForReUse;
    }

    /// <summary>
    /// Compares the shadow copy written by SaveShadowCopy with the remote meeting, so a difference
    /// means the meeting changed remotely since the last save; recurrence is not compared.
    /// </summary>
    bool HasMeetingChangedElsewhere() {
        return !GetIsNewMeeting() && (string.CompareOrdinal(properties.GetOriginalSubject(), GetScheduledMeeting().Subject) != 0 || DateTime.Compare(properties.GetOriginalStart(), GetScheduledMeeting().StartTimeUtc) != 0 || DateTime.Compare(properties.GetOriginalEnd(), GetScheduledMeeting().EndTimeUtc) != 0);
    }

    /// <summary>
    /// An empty subject, or one that is only the service's default subject text, falls back to the
    /// same decoded value FillTemplate strips from the id. For example, if the default text were
    /// "Meeting", then "Meeting Review" would be stored as "Review".
    /// </summary>
    public void CopyFromAppointment() {
        if (string.IsNullOrEmpty(properties.Appointment.Subject)) {
            GetScheduledMeeting().Subject = EncodedStrings.Decode(-1466650343);
        } else {
            string defaultSubject = meetingService.GetText(TeamViewer.TvTextResourceID.TvTextResourceIDMeetingDefaultSubject).Replace(EncodedStrings.Decode(-1466650397), string.Empty).Trim();
            string subject = properties.Appointment.Subject.Replace(defaultSubject, string.Empty);

            GetScheduledMeeting().Subject = subject.Trim();

            if (string.IsNullOrEmpty(GetScheduledMeeting().Subject)) {
                GetScheduledMeeting().Subject = EncodedStrings.Decode(-1466650343);
            }
        }

        GetScheduledMeeting().StartTimeUtc = properties.Appointment.StartUTC;
        GetScheduledMeeting().EndTimeUtc = properties.Appointment.EndUTC;
        GetScheduledMeeting().SaveForReUse = properties.Appointment.IsRecurring;
    }

    /// <summary>
    /// The subject is copied back only when the appointment already has one, so an empty subject
    /// stays empty; start and end are always overwritten.
    /// </summary>
    void CopyToAppointment() {
        if (!string.IsNullOrEmpty(properties.Appointment.Subject)) {
            properties.Appointment.Subject = GetScheduledMeeting().Subject;
        }

        properties.Appointment.StartUTC = GetScheduledMeeting().StartTimeUtc;
        properties.Appointment.EndUTC = GetScheduledMeeting().EndTimeUtc;
    }

    /// <summary>
    /// Stores the values HasMeetingChangedElsewhere compares against. Recurrence is stored as well,
    /// though that method does not read it.
    /// </summary>
    public void SaveShadowCopy() {
        properties.SetOriginalSubject(properties.Appointment.Subject);
        properties.SetOriginalStart(properties.Appointment.StartUTC);
        properties.SetOriginalEnd(properties.Appointment.EndUTC);
        properties.SetOriginalIsRecurring(properties.Appointment.IsRecurring);
    }

    /// <summary>
    /// Only logs and leaves cancel untouched, so closing proceeds.
    /// </summary>
    void OnAppointmentClose(ref bool cancel) {
        Logger.Info(EncodedStrings.Decode(-1466649839));
    }

    /// <summary>
    /// Setting cancel to true stops the save. New meetings always update.
    /// </summary>
    void OnAppointmentWrite(ref bool cancel) {
        // Only changed appointments are sent to the service. Every caught failure sets cancel so
        // the save stops. The COM code that GetScheduledMeeting rethrows at once is logged as
        // information and marked aborted, while all other failures are logged as errors.
        Logger.Info(EncodedStrings.Decode(-1466649619));
        bool aborted = false;
        try {
            if (HasAppointmentChanged()) {
                MeetingService.UpdateMeeting(this);
            }
        } catch (MeetingNotFoundException) {
            cancel = true;
            DeleteAppointment();
        } catch (ServiceException serviceError) {
            cancel = true;
            DialogService.Show(StringResources.Get(EncodedStrings.Decode(-1466648522)), MessageBoxButtons.OK);
            Logger.Error(EncodedStrings.Decode(-1466649649), serviceError);
        } catch (COMException comError) {
            cancel = true;
            aborted = comError.ErrorCode == -2147467260;

            if (aborted) {
                Logger.Info(EncodedStrings.Decode(-1466649716));
            } else {
                Logger.Error(EncodedStrings.Decode(-1466649533), comError);
            }
        } catch (System.Exception error) {
            cancel = true;
            Logger.Error(EncodedStrings.Decode(-1466649554), error);
        }

        // The extra notice appears for a new meeting whose save was cancelled for any reason
        // except the aborted code, including a cancel that was already true on entry.
        if (cancel && GetIsNewMeeting() && !aborted) {
            DialogService.Show(StringResources.Get(EncodedStrings.Decode(-1466648375)), MessageBoxButtons.OK);
        }
    }
}
