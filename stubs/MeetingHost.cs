/*
 * Stand-in for the meeting host's COM API (the host application does not run here): the interfaces
 * that the add-in calls and one in-memory host. A created meeting gets its own address and is
 * attached once committed; the list holds the committed meetings; Delete removes one. Whoever
 * plays the host sets its text resources, changes or removes meetings in Meetings, and can make its
 * calls fail: ErrorCode E_ABORT is a lost connection, any other code another COM error, and
 * IncompleteParticipantData makes Commit throw the host's IncompleteParticipantDataException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace TeamViewer
{
    public enum TvTextResourceID
    {
        TvTextResourceIDMeetingURLPrefix,
        TvTextResourceIDMeetingURLFullPrefix,
        TvTextResourceIDMeetingURLQJPrefix,
        TvTextResourceIDMeetingURLWebPrefix,
        TvTextResourceIDMeetingDefaultSubject,
        TvTextResourceIDMeetingInvitation
    }

    public interface ITvApplication2
    {
        object GetAccount(bool create, int flags);
        ITvScheduledMeeting2 CreateScheduledMeeting();
        ITvScheduledMeetingList CreateScheduledMeetingList();
        string GetTextResource(TvTextResourceID id);
    }

    public interface ITvAddress
    {
        string Value { get; }
    }

    public interface ITvScheduledMeeting2
    {
        string Subject { get; set; }
        DateTime StartTimeUtc { get; set; }
        DateTime EndTimeUtc { get; set; }
        bool SaveForReUse { get; set; }
        string ConferenceData { get; }
        string CustomConferenceData { get; }
        ITvAddress Address { get; }
        bool IsAttached { get; }
        void Commit();
        void Delete();
    }

    public interface ITvScheduledMeetingList : IEnumerable
    {
    }

    public class IncompleteParticipantDataException : Exception
    {
    }

    public sealed class MeetingHost : ITvApplication2
    {
        public const int E_ABORT = unchecked((int)0x80004004);
        public readonly Dictionary<TvTextResourceID, string> Texts = new Dictionary<TvTextResourceID, string>();
        /// <summary>The committed meetings.</summary>
        public readonly List<ScheduledMeeting> Meetings = new List<ScheduledMeeting>();
        /// <summary>While not 0, every call fails with a COMException of this code.</summary>
        public int ErrorCode;
        public bool IncompleteParticipantData;
        /// <summary>What every meeting of this host carries as its conference data.</summary>
        public string ConferenceData = string.Empty, CustomConferenceData = string.Empty;
        private int mCreated;

        internal void Check()
        {
            if (ErrorCode != 0)
            {
                throw new COMException("The meeting host failed.", ErrorCode);
            }
        }

        public object GetAccount(bool create, int flags)
        {
            Check();
            return Environment.UserName;
        }

        public ITvScheduledMeeting2 CreateScheduledMeeting()
        {
            Check();
            mCreated++;
            return new ScheduledMeeting(this, "m" + (100000000 + mCreated).ToString(CultureInfo.InvariantCulture));
        }

        public ITvScheduledMeetingList CreateScheduledMeetingList()
        {
            Check();
            return new MeetingList(Meetings.ToArray());
        }

        public string GetTextResource(TvTextResourceID id)
        {
            Check();
            return Texts[id];
        }

        private sealed class MeetingList : ITvScheduledMeetingList
        {
            private readonly ScheduledMeeting[] mMeetings;

            public MeetingList(ScheduledMeeting[] meetings)
            {
                mMeetings = meetings;
            }

            public IEnumerator GetEnumerator()
            {
                return mMeetings.GetEnumerator();
            }
        }
    }

    public sealed class ScheduledMeeting : ITvScheduledMeeting2, ITvAddress
    {
        private readonly MeetingHost mHost;
        private readonly string mAddress;

        internal ScheduledMeeting(MeetingHost host, string address)
        {
            mHost = host;
            mAddress = address;
        }

        public string Subject { get; set; }
        public DateTime StartTimeUtc { get; set; }
        public DateTime EndTimeUtc { get; set; }
        public bool SaveForReUse { get; set; }
        public string ConferenceData => mHost.ConferenceData;
        public string CustomConferenceData => mHost.CustomConferenceData;
        public ITvAddress Address => this;
        string ITvAddress.Value => mAddress;
        public bool IsAttached => mHost.Meetings.Contains(this);

        public void Commit()
        {
            mHost.Check();
            if (mHost.IncompleteParticipantData)
            {
                throw new IncompleteParticipantDataException();
            }
            if (!IsAttached)
            {
                mHost.Meetings.Add(this);
            }
        }

        public void Delete()
        {
            mHost.Check();
            mHost.Meetings.Remove(this);
        }
    }
}
