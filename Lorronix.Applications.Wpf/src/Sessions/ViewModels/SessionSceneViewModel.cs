/*
 * Holds one session scene's identifier, name, version and file details for WPF binding, plus
 * selection and default flags; generated properties raise change notifications, and deselecting a
 * scene also clears its default flag.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorronix.Applications.Wpf.Sessions.ViewModels;

[ExcludeFromCodeCoverage]
public partial class SessionSceneViewModel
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

    private bool _isSelected;

    [ObservableProperty]
    private bool _isDefault;

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            SetProperty(ref _isSelected, value, nameof(IsSelected));

            // Runs after SetProperty has stored the value, so deselecting forces IsDefault off and
            // a scene can stay default only while selected; selecting leaves IsDefault unchanged.
            if (!IsSelected)
            {
                IsDefault = false;
            }
        }
    }
}
