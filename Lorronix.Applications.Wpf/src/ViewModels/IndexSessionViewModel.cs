/*
 * Bindable record of one session's listing data: identifier, date, ownership, optional application
 * details, connection limit and mode. Each generated setter raises PropertyChanged when the value
 * changes; nothing here derives or checks values.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Lorronix.Library.Sessions.Data;

namespace Lorronix.Applications.Wpf.ViewModels;

[ExcludeFromCodeCoverage]
public partial class IndexSessionViewModel : ObservableObject
{
    /// <summary>
    /// Starts null despite its non-nullable type, so it must be assigned after construction.
    /// </summary>
    [ObservableProperty]
    public partial string SessionId { get; set; } = null!;
    [ObservableProperty]
    public partial DateTime Date { get; set; }
    [ObservableProperty]
    public partial bool IsOwner { get; set; }
    /// <summary>
    /// Nothing here ties this flag to the nullable application fields below.
    /// </summary>
    [ObservableProperty]
    public partial bool HasApplication { get; set; }
    [ObservableProperty]
    public partial string? ApplicationIdentifier { get; set; }
    [ObservableProperty]
    public partial string? ApplicationName { get; set; }
    [ObservableProperty]
    public partial string? ApplicationVersion { get; set; }
    [ObservableProperty]
    public partial string? DisplayVersion { get; set; }
    [ObservableProperty]
    public partial Applications.ApplicationSupport.ApplicationSupportTypes ApplicationSupport { get; set; }
    [ObservableProperty]
    public partial int? MaxConnections { get; set; }
    [ObservableProperty]
    public partial SessionMode Mode { get; set; }
}
