/*
 * Stand-in for Outlook's object model (its interop assembly is not served by NuGet and Outlook
 * does not run here). It holds only the members that the add-in, the tests and the example call,
 * with the names and handler shapes of Outlook's interop, and does their work in memory: Display
 * opens an inspector, Save raises Write and is stopped when a handler cancels, Close raises Close,
 * Delete raises BeforeDelete and then removes the item.
 */
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olAppointmentItem }
    public enum OlRecurrenceState { olApptNotRecurring, olApptMaster, olApptOccurrence }
    public enum OlUserPropertyType { olText, olDateTime, olYesNo }
    public enum OlInspectorClose { olDiscard }

    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
    public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_CloseEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_BeforeDeleteEventHandler(object Item, ref bool Cancel);

    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_WriteEventHandler Write;
        event ItemEvents_10_CloseEventHandler Close;
        event ItemEvents_10_BeforeDeleteEventHandler BeforeDelete;
    }

    public class Application
    {
        public Inspectors Inspectors { get; } = new Inspectors();
        public NameSpace Session { get; } = new NameSpace();

        public object CreateItem(OlItemType ItemType)
        {
            return new AppointmentItem(this);
        }

        /// <summary>The inspector that was opened last, or null.</summary>
        public Inspector ActiveInspector()
        {
            return Inspectors.Last;
        }
    }

    public class Inspectors
    {
        public event InspectorsEvents_NewInspectorEventHandler NewInspector;
        internal Inspector Last;

        internal void Open(object item)
        {
            Last = new Inspector(item);
            NewInspector?.Invoke(Last);
        }
    }

    public class Inspector
    {
        internal Inspector(object item)
        {
            CurrentItem = item;
        }

        public object CurrentItem { get; }
    }

    public class NameSpace
    {
        public Recipient CurrentUser { get; } = new Recipient(Environment.UserName, 0);
    }

    public class Recipient
    {
        internal Recipient(string name, int index)
        {
            Name = name;
            Index = index;
        }

        public string Name { get; }
        public int Index { get; internal set; }
    }

    public class Recipients
    {
        private readonly List<Recipient> mList = new List<Recipient>();

        public Recipient Add(string Name)
        {
            Recipient recipient = new Recipient(Name, mList.Count + 1);
            mList.Add(recipient);
            return recipient;
        }

        /// <summary>Index counts from 1, as in Outlook.</summary>
        public void Remove(int Index)
        {
            mList.RemoveAt(Index - 1);
            for (int i = 0; i < mList.Count; i++)
            {
                mList[i].Index = i + 1;
            }
        }
    }

    public class UserProperty
    {
        internal UserProperty(string name)
        {
            Name = name;
        }

        public string Name { get; }
        /// <summary>Null until a value is set.</summary>
        public object Value { get; set; }
    }

    public class UserProperties
    {
        private readonly Dictionary<string, UserProperty> mProperties = new Dictionary<string, UserProperty>();

        public UserProperty this[object Index] => mProperties[(string)Index];

        public UserProperty Find(string Name, object Custom)
        {
            UserProperty property;
            return mProperties.TryGetValue(Name, out property) ? property : null;
        }

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
        {
            UserProperty property = new UserProperty(Name);
            mProperties[Name] = property;
            return property;
        }
    }

    public class TimeZone
    {
        public string ID => TimeZoneInfo.Local.Id;
        public string Name => TimeZoneInfo.Local.DisplayName;
    }

    public class AppointmentItem : ItemEvents_10_Event
    {
        private readonly Application mApplication;
        private string mSubject, mBody;
        private DateTime mStartUTC, mEndUTC;
        private bool mIsRecurring;
        private ItemEvents_10_CloseEventHandler mClose;

        internal AppointmentItem(Application application)
        {
            mApplication = application;
            // A new appointment starts at the next full hour and lasts half an hour.
            DateTime now = DateTime.UtcNow;
            mStartUTC = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0, DateTimeKind.Utc).AddHours(1);
            mEndUTC = mStartUTC.AddMinutes(30);
        }

        public event ItemEvents_10_WriteEventHandler Write;
        public event ItemEvents_10_BeforeDeleteEventHandler BeforeDelete;
        event ItemEvents_10_CloseEventHandler ItemEvents_10_Event.Close
        {
            add { mClose += value; }
            remove { mClose -= value; }
        }

        public string GlobalAppointmentID { get; } = Guid.NewGuid().ToString("N").ToUpperInvariant();
        public UserProperties UserProperties { get; } = new UserProperties();
        public Recipients Recipients { get; } = new Recipients();
        public TimeZone StartTimeZone { get; } = new TimeZone();
        public NameSpace Session => mApplication.Session;
        /// <summary>False after a change until a save goes through.</summary>
        public bool Saved { get; private set; }
        /// <summary>Not Outlook's: true once Delete has removed the item.</summary>
        public bool Deleted { get; private set; }

        public string Subject { get { return mSubject; } set { mSubject = value; Saved = false; } }
        public string Body { get { return mBody; } set { mBody = value; Saved = false; } }
        public DateTime StartUTC { get { return mStartUTC; } set { mStartUTC = AsUtc(value); Saved = false; } }
        public DateTime EndUTC { get { return mEndUTC; } set { mEndUTC = AsUtc(value); Saved = false; } }
        public DateTime Start => mStartUTC.ToLocalTime();
        /// <summary>Outlook sets it through a recurrence pattern; here it is set directly.</summary>
        public bool IsRecurring { get { return mIsRecurring; } set { mIsRecurring = value; Saved = false; } }
        public OlRecurrenceState RecurrenceState => mIsRecurring ? OlRecurrenceState.olApptMaster : OlRecurrenceState.olApptNotRecurring;

        /// <summary>A time of unspecified kind is taken as UTC.</summary>
        private static DateTime AsUtc(DateTime value)
        {
            return DateTime.SpecifyKind(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, DateTimeKind.Utc);
        }

        public void Display(object Modal)
        {
            mApplication.Inspectors.Open(this);
        }

        public void Save()
        {
            bool cancel = false;
            Write?.Invoke(ref cancel);
            Saved = !cancel;
        }

        public void Close(OlInspectorClose SaveMode)
        {
            bool cancel = false;
            mClose?.Invoke(ref cancel);
        }

        public void Delete()
        {
            bool cancel = false;
            BeforeDelete?.Invoke(this, ref cancel);
            Deleted = !cancel;
        }
    }
}
