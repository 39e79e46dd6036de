/*
 * Requires the join dialog's session identifier to be non-null, non-empty and not whitespace,
 * reporting a localized field name.
 */
using System.Diagnostics.CodeAnalysis;
using FluentValidation;
using Lorronix.Applications.Wpf.ViewModels;
using Microsoft.Extensions.Localization;

namespace Lorronix.Applications.Wpf.Validation;

public class JoinSessionValidator : AbstractValidator<JoinSessionDialogViewModel>
{
    [ExcludeFromCodeCoverage]
    public JoinSessionValidator(
        IStringLocalizer stringLocalizer)
    {
        RuleFor(x => x.SessionIdentifier)
            .NotEmpty()
            .WithName(stringLocalizer["Sessions_SessionInfoSessionId"])
            .WithMessage(
                stringLocalizer["Sessions_RequiredFieldError"].Value.Replace(
                    "{0}", "{PropertyName}", StringComparison.InvariantCultureIgnoreCase
                )
            );
    }
}
