/*
 * Keeps an appointment's link to a host meeting as five user properties on the appointment itself:
 * a meeting id, a subject, a UTC start, a UTC end and a recurring flag. The constructor adds any
 * of these that are missing, so even a read through a fresh Address leaves them on the item. Each
 * getter and setter goes through GetProperty or SetProperty, which look the name up with Find
 * first. MeetingAddInModule links an opened appointment only when Value returns a non-null id, and
 * the test harness writes all five values for a stored appointment.
 */
using System;
using Microsoft.Office.Interop.Outlook;

sealed class Address {
    /// <summary>
    /// The properties live on this appointment, so two Address objects built for the same item read
    /// and write the same values.
    /// </summary>
    public readonly AppointmentItem Item;

    public Address(AppointmentItem appointment) {
        Item = appointment;

        // Only the first property is checked; when it exists, the other four are assumed to exist
        // too.
        if (Item.UserProperties.Find(EncodedStrings.Decode(-1466646816), Type.Missing) == null) {
            // The five are added as text, text, date-time, date-time and yes/no, which matches the
            // casts in the getters below.
            appointment.UserProperties.Add(EncodedStrings.Decode(-1466646816), OlUserPropertyType.olText, Type.Missing, Type.Missing);
            appointment.UserProperties.Add(EncodedStrings.Decode(-1466646786), OlUserPropertyType.olText, Type.Missing, Type.Missing);
            appointment.UserProperties.Add(EncodedStrings.Decode(-1466646823), OlUserPropertyType.olDateTime, Type.Missing, Type.Missing);
            appointment.UserProperties.Add(EncodedStrings.Decode(-1466646850), OlUserPropertyType.olDateTime, Type.Missing, Type.Missing);
            appointment.UserProperties.Add(EncodedStrings.Decode(-1466646887), OlUserPropertyType.olYesNo, Type.Missing, Type.Missing);
        }
    }

    /// <summary>
    /// Does nothing when the property does not exist.
    /// </summary>
    void SetProperty(string name, object value) {
        // The indexer is reached only for a name that Find has returned, so a lookup never runs on
        // an unknown name.
        if (Item.UserProperties.Find(name, Type.Missing) != null) {
            Item.UserProperties[name].Value = value;
        }
    }

    object GetProperty(string name) {
        if (Item.UserProperties.Find(name, Type.Missing) == null) {
            return null;
        }

        // A property that was added but never set yields null here.
        return Item.UserProperties[name].Value;
    }

    public string Value() {
        // Returns null until SetMeetingId has run, which is how the module tells linked
        // appointments from others.
        return (string) GetProperty(EncodedStrings.Decode(-1466646816));
    }

    public void SetMeetingId(string value) {
        SetProperty(EncodedStrings.Decode(-1466646816), value);
    }

    public string GetItemSubject() {
        return (string) GetProperty(EncodedStrings.Decode(-1466646786));
    }

    public void SetItemSubject(string value) {
        SetProperty(EncodedStrings.Decode(-1466646786), value);
    }

    public DateTime GetItemStartTimeUTC() {
        // Unboxing null to DateTime throws NullReferenceException, so this is read only after
        // SetItemStartTimeUTC has stored a value.
        return (DateTime) GetProperty(EncodedStrings.Decode(-1466646823));
    }

    public void SetItemStartTimeUTC(DateTime value) {
        SetProperty(EncodedStrings.Decode(-1466646823), value);
    }

    public DateTime GetItemEndTimeUTC() {
        // Like the start time, this unboxes and needs a stored value first.
        return (DateTime) GetProperty(EncodedStrings.Decode(-1466646850));
    }

    public void SetItemEndTimeUTC(DateTime value) {
        SetProperty(EncodedStrings.Decode(-1466646850), value);
    }

    public bool GetItemRecurring() {
        // Also unboxes, so SetItemRecurring must have run before this is read.
        return (bool) GetProperty(EncodedStrings.Decode(-1466646887));
    }

    public void SetItemRecurring(bool value) {
        SetProperty(EncodedStrings.Decode(-1466646887), value);
    }
}
