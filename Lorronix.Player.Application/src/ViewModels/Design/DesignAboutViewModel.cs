/*
 * Supplies an About view model with null services, default AboutOptions and a fixed application
 * name and version.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Options;
using Lorronix.Player.Library.Configuration;

namespace Lorronix.Player.Application.ViewModels.Design;

[ExcludeFromCodeCoverage]
public class DesignAboutViewModel : AboutViewModel
{
    public DesignAboutViewModel() : base(null, null, null, Options.Create(new AboutOptions()), null, null)
    {
        ApplicationName = "LORRONIX Single Player";
        // A three-part string, so Version.Revision reads -1.
        Version = new Version("1.0.0");
    }
}
