/*
 * Holds one session application's identifier, name, version and file details for WPF binding; the
 * toolkit generates a public property for each field that raises change notifications when set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorronix.Applications.Wpf.Sessions.ViewModels;

[ExcludeFromCodeCoverage]
public partial class SessionApplicationViewModel
: ObservableObject
{
    [ObservableProperty]
    private string _identifier;

    [ObservableProperty]
    private string _name;

    [ObservableProperty]
    private string _version;

    [ObservableProperty]
    private string _fileName;

    [ObservableProperty]
    private DateTime? _fileLastModified;

    [ObservableProperty]
    private long? _fileSize;
}
