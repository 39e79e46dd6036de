/*
 * Builds a join-session dialog view model with both dependencies null and no sample property
 * values set.
 */
using Microsoft.Extensions.Localization;
using FluentValidation;
using System.Diagnostics.CodeAnalysis;
using Lorronix.Applications.Wpf.ViewModels;

namespace Lorronix.Player.Application.ViewModels.Design;

[ExcludeFromCodeCoverage]
public class DesignJoinSessionDialogViewModel : JoinSessionDialogViewModel
{
    public DesignJoinSessionDialogViewModel() : base(null, null)
    {
    }
}
