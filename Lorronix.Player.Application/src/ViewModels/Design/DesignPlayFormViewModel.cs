/*
 * Builds a play form view model with default locale and user options, player options with advanced
 * settings turned on, and sample avatar, VR, hand tracker and run mode values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Extensions.Options;
using Lorronix.Library.Core.Localization;
using Lorronix.Player.Library.Configuration;

namespace Lorronix.Player.Application.ViewModels.Design;

[ExcludeFromCodeCoverage]
public class DesignPlayFormViewModel : PlayFormViewModel
{
    public DesignPlayFormViewModel() : base(null, null, null, null, null, 
        Options.Create(new ApplicationLocaleOptions()), Options.Create(new PlayerOptions { ShowAdvancedSettings = true }), Options.Create(new PlayerUserOptions()), null, null, null)
    {
        AvatarName = "test avatar name";
        IsVRSelectionVisible = true;
        IsVR = true;
        HandTracker = HandTrackerTypes.Visible;
        RunModesTitle = "test run mode title";
        RunModes = new Tuple<string, string>[]
        {
            new ("testMode1", "testArguments"),
            new ("testMode2", "testArguments"),
        };
        // First throws on an empty sequence, so RunModes needs at least one entry; here it selects
        // ("testMode1", "testArguments").
        SelectedRunMode = RunModes.First();
        StartsExpanded = true;
    }
}
