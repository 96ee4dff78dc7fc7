using Microsoft.Office.Interop.Outlook;

internal static class meetinghelpers
{
    /// <summary>
    /// The key of an appointment in the registry of linked appointments.
    /// </summary>
    public static string GetGlobalAppointmentId(AppointmentItem inItem)
    {
        return inItem.GlobalAppointmentID;
    }
}
