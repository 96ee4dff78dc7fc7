/*
 * Signals that no host meeting matches an appointment's address.
 */
using System;

internal sealed class MeetingLookupException : Exception
{
    public MeetingLookupException()
    {
    }
}
