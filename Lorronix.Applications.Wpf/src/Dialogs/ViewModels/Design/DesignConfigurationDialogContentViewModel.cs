/*
 * Design-time data for the configuration dialog: two groups of two name/value items each, so the
 * view renders in the designer without services.
 */
using System.Diagnostics.CodeAnalysis;
using Lorronix.Applications.Configuration;

namespace Lorronix.Applications.Wpf.Dialogs.ViewModels.Design
{
    [ExcludeFromCodeCoverage]
    public class DesignConfigurationDialogContentViewModel : ConfigurationDialogContentViewModel
    {
        public DesignConfigurationDialogContentViewModel()
        {
            // Data is set to fixed English text; nothing here is localized or read from
            // configuration.
            Data =
            [
                new ConfigurationGroup()
                {
                    Name = "Group 1",
                    Items =
                    [
                        new ConfigurationGroupItem() { Name = "Item 1", Value = "Value 1" },
                        new ConfigurationGroupItem() { Name = "Item 2", Value = "Value 2" },
                    ],
                },
                new ConfigurationGroup()
                {
                    Name = "Group 2",
                    Items =
                    [
                        new ConfigurationGroupItem() { Name = "Item 3", Value = "Value 3" },
                        new ConfigurationGroupItem() { Name = "Item 4", Value = "Value 4" },
                    ],
                },
            ];
        }
    }
}
