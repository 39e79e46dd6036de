/*
 * Holds whether the authentication form is shown, which the generated ToggleShowAuthForm command
 * flips, and exposes a word taken from the authentication service.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using Lorronix.Applications.State;
using Lorronix.Library.Serialization;
using Lorronix.Player.Library.Authentication;

namespace Lorronix.Player.Application.ViewModels
{
    [ExcludeFromCodeCoverage]
    public partial class AuthViewModel : ObservableObject
    {
        private readonly IAuthService _authService;

        [ObservableProperty]
        public partial bool ShowAuthForm { get; set; }

        public string UserNameWord
        {
            get
            {
                // Nothing is cached: each read calls the service. No change notification is raised
                // for this property, so bound views do not refresh it on their own.
                return _authService.GetLogoWord();
            }
        }

        public AuthViewModel(IAuthService authService)
        {
            _authService = authService;
        }

        [RelayCommand]
        private void ToggleShowAuthForm()
        {
            ShowAuthForm = !ShowAuthForm;
        }
    }
}
