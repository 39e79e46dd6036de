/*
 * Creates an auth view model with a null dependency and no sample values.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Player.Application.ViewModels.Design;

[ExcludeFromCodeCoverage]
public class DesignAuthViewModel : AuthViewModel
{
    public DesignAuthViewModel() : base(null)
    {
    }
}
