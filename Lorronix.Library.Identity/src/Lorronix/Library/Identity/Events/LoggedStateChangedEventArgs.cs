/*
 * Event data with one get-only flag telling whether the user is logged in.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Identity.Events;

[ExcludeFromCodeCoverage]
public class LoggedStateChangedEventArgs : EventArgs
{
    public bool LoggedIn { get; }

    public LoggedStateChangedEventArgs(bool loggedIn)
    {
        LoggedIn = loggedIn;
    }
}
