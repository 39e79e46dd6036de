/*
 * Shows configuration groups as name/value items and, on the positive button, copies them to the
 * clipboard as text without closing the dialog. OnDialogOpened fills the title, button labels and
 * Data from the dialog parameters, and OnDialogClosed empties Data again. The inherited negative
 * command closes with Cancel.
 */
namespace Lorronix.Applications.Wpf.Dialogs.ViewModels;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using Lorronix.Applications.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;
using System.Windows.Input;

/// <summary>
/// Configuration dialog view model
/// </summary>
[ExcludeFromCodeCoverage]
public partial class ConfigurationDialogContentViewModel : DialogBaseViewModel
{
    /// <summary>
    /// Data
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<ConfigurationGroup> Data { get; set; } = [];

    /// <inheritdoc/>
    public override ICommand? PositiveCommand => this.CopyTextToClipboardCommand;

    /// <summary>
    /// The generated CopyTextToClipboardCommand, exposed as PositiveCommand, runs this method. It
    /// never raises RequestClose, so the dialog stays open after copying.
    /// </summary>
    [RelayCommand]
    private Task CopyTextToClipboard()
    {
        StringBuilder stringBuilder = new();
        foreach (ConfigurationGroup configurationGroup in this.Data)
        {
            foreach (ConfigurationGroupItem configurationGroupItem in configurationGroup.Items)
            {
                // Each item becomes one line: group name, dot, item name, colon, then value. For
                // example, group Db with item Host set to local gives "Db.Host: local".
                _ = stringBuilder
                    .Append(configurationGroup.Name)
                    .Append('.')
                    .Append(configurationGroupItem.Name)
                    .Append(": ")
                    .AppendLine(configurationGroupItem.Value);
            }
        }

        Clipboard.SetText(stringBuilder.ToString());

        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    public override void OnDialogClosed() =>
        this.Data.Clear();

    /// <inheritdoc/>
    public override void OnDialogOpened(IDialogParameters parameters)
    {
        this.Title = parameters.GetValue<string>("Title");
        this.IsCloseable = true;
        IEnumerable<ConfigurationGroup>? data = parameters.GetValue<IEnumerable<ConfigurationGroup>>("Data");
        // The groups are added to the existing collection rather than replacing it. Clearing it in
        // OnDialogClosed keeps a later open from showing old groups next to the new ones.
        this.Data.AddRange(data);
        this.PositiveButton = parameters.GetValue<string>("PositiveButtonId");
        this.NegativeButton = parameters.GetValue<string>("NegativeButtonId");
    }
}
