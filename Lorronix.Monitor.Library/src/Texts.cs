/*
 * Text resource keys whose values equal their own member names through nameof: for example,
 * General_Title holds "General_Title". The prefix before the underscore groups the keys by area
 * (Application, Communication, Configuration, General), and because it is part of the member name
 * it is also part of the value. Renaming a member therefore changes the key string itself, not
 * just the identifier used in code.
 */
namespace Lorronix.Monitor.Library;

public static class Texts
{
    public const string Application_ApplicationDownloading = nameof(Application_ApplicationDownloading);

    public const string Application_ApplicationExtracting = nameof(Application_ApplicationExtracting);

    /// <summary>
    /// The Communication group is the largest; its keys differ only in the suffix after the shared
    /// prefix.
    /// </summary>
    public const string Communication_HostSearchStarted = nameof(Communication_HostSearchStarted);

    public const string Communication_NoHostsFound = nameof(Communication_NoHostsFound);

    public const string Communication_HostEquipmentNotFound = nameof(Communication_HostEquipmentNotFound);

    public const string Communication_HostEquipmentNotEnabled = nameof(Communication_HostEquipmentNotEnabled);

    public const string Communication_MultipleHostsFound = nameof(Communication_MultipleHostsFound);

    public const string Communication_MultipleHostsNotFound = nameof(Communication_MultipleHostsNotFound);

    public const string Communication_MultipleHostsEnabledFound = nameof(Communication_MultipleHostsEnabledFound);

    public const string Communication_ConnectionClosed = nameof(Communication_ConnectionClosed);

    public const string Communication_ConnectionFailed = nameof(Communication_ConnectionFailed);

    public const string Communication_ConnectionRefused = nameof(Communication_ConnectionRefused);

    public const string Communication_Connected = nameof(Communication_Connected);

    public const string Communication_Disconnected = nameof(Communication_Disconnected);

    public const string Communication_NetworkError = nameof(Communication_NetworkError);

    /// <summary>
    /// The Configuration and General keys follow the same pattern: the value is the full member
    /// name, prefix included.
    /// </summary>
    public const string Configuration_GlobalConfiguration = nameof(Configuration_GlobalConfiguration);

    public const string Configuration_CommandLine = nameof(Configuration_CommandLine);

    public const string General_Title = nameof(General_Title);

    public const string General_WindowTitle = nameof(General_WindowTitle);

    public const string General_ServerPort = nameof(General_ServerPort);

    public const string General_ServerHost = nameof(General_ServerHost);

    public const string General_MachineName = nameof(General_MachineName);

    public const string General_Status = nameof(General_Status);

    public const string General_Copy = nameof(General_Copy);

    public const string General_Exit = nameof(General_Exit);
}
