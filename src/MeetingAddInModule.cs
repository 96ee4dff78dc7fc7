using System.Globalization;
using Microsoft.Office.Interop.Outlook;
using TeamViewer;

/// <summary>
/// The add-in's start, called by Outlook's add-in loader with Outlook and the meeting host.
/// </summary>
public sealed class MeetingAddInModule
{
    private readonly Application mOutlook;
    private readonly ITvApplication2 mHost;
    private readonly MeetingService mService;
    public MeetingAddInModule(Application inOutlook, ITvApplication2 inHost)
    {
        mOutlook = inOutlook;
        mHost = inHost;
        Logger.Initialize();
        Localization.SetCulture(CultureInfo.CurrentUICulture);
        mService = new MeetingService(this);
        mOutlook.Inspectors.NewInspector += HandleNewInspector;
    }

    public ITvApplication2 GetExternalHost()
    {
        return mHost;
    }

    /// <summary>
    /// The add-in's command: a new appointment linked to a new meeting.
    /// </summary>
    public void ScheduleMeeting()
    {
        AppointmentItem item = (AppointmentItem)mOutlook.CreateItem(OlItemType.olAppointmentItem);
        OutlookMeetingSync.Register(item, mService);
        item.Display(false);
    }

    private void HandleNewInspector(Inspector inInspector)
    {
        AppointmentItem item = inInspector.CurrentItem as AppointmentItem;
        // Only appointments that carry a meeting id are linked.
        if (item != null && new Address(item).Value() != null)
        {
            OutlookMeetingSync.Register(item, mService);
            ((ItemEvents_10_Event)item).BeforeDelete -= HandleBeforeDelete;
            ((ItemEvents_10_Event)item).BeforeDelete += HandleBeforeDelete;
        }
    }

    private void HandleBeforeDelete(object inItem, ref bool inCancel)
    {
        MeetingService.RemoveMeeting(OutlookMeetingSync.Find((AppointmentItem)inItem));
    }
}
