/*
 * Drives the login screen: it restores remembered credentials on startup, validates input, calls
 * AuthService, and then saves or clears the credentials before navigating to the movements list.
 * Bound properties carry the form state and the loading and error state. Credential loading starts
 * in the constructor without being awaited, so the fields may be filled after construction
 * returns.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WeldaNia.Mobile.Services;
using Microsoft.Maui.Controls;

namespace WeldaNia.Mobile.ViewModels
{
    public partial class LoginViewModel : ObservableObject
    {
        private readonly AuthService _authService;
        /// <summary>
        /// The username and the remember flag go to Preferences, while the password key is used
        /// only with SecureStorage.
        /// </summary>
        private const string SavedUsernameKey = "saved_username";
        private const string SavedPasswordKey = "saved_password";
        private const string RememberUsernameKey = "remember_username";

        [ObservableProperty]
        private string _username = string.Empty;

        [ObservableProperty]
        private string _password = string.Empty;

        [ObservableProperty]
        private bool _recordarUsuario = true;

        [ObservableProperty]
        private bool _ocultarPassword = true;

        [ObservableProperty]
        private string _errorMessage = string.Empty;

        [ObservableProperty]
        private bool _isLoading;

        [ObservableProperty]
        private bool _hasError;

        public LoginViewModel(AuthService authService)
        {
            _authService = authService;
            // Cargar credenciales ni bien se construye el ViewModel
            InicializarCredencialesAsync();
        }

        /// <summary>
        /// The remember flag defaults to true when never stored. Only when that flag is true are
        /// the username and password restored, and any exception leaves the fields unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task InicializarCredencialesAsync()
        {
            try 
            {
                RecordarUsuario = Microsoft.Maui.Storage.Preferences.Get(RememberUsernameKey, true);
                if (RecordarUsuario)
                {
                    Username = Microsoft.Maui.Storage.Preferences.Get(SavedUsernameKey, string.Empty);
                    var savedPass = await Microsoft.Maui.Storage.SecureStorage.Default.GetAsync(SavedPasswordKey);
                    // An empty or missing stored password does not overwrite whatever the field
                    // already holds.
                    if (!string.IsNullOrEmpty(savedPass))
                    {
                        Password = savedPass;
                    }
                }
            } 
            catch 
            {
                // Error loading credentials silently
            }
        }

        [RelayCommand]
        private void AlternarVisibilidadPassword()
        {
            OcultarPassword = !OcultarPassword;
        }

        [RelayCommand]
        private async System.Threading.Tasks.Task LoginAsync()
        {
            // A whitespace-only password is rejected here, but a valid password is sent untrimmed.
            if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(Password))
            {
                ErrorMessage = "Ingrese usuario y contraseña.";
                HasError = true;
                return;
            }

            IsLoading = true;
            HasError = false;
            ErrorMessage = string.Empty;

            // A username of " ana " is sent, and later saved, as "ana".
            var usernameToLogin = Username.Trim();
            var passwordToLogin = Password;

            var (success, error) = await _authService.LoginAsync(usernameToLogin, passwordToLogin);

            // Loading is cleared before the storage writes and navigation, so the spinner stops as
            // soon as the service answers.
            IsLoading = false;

            if (success)
            {
                try
                {
                    // Credentials are persisted only after a successful login. Turning the option
                    // off removes both values and stores false, so the next startup restores
                    // nothing.
                    if (RecordarUsuario)
                    {
                        Microsoft.Maui.Storage.Preferences.Set(SavedUsernameKey, usernameToLogin);
                        Microsoft.Maui.Storage.Preferences.Set(RememberUsernameKey, true);
                        await Microsoft.Maui.Storage.SecureStorage.Default.SetAsync(SavedPasswordKey, passwordToLogin);
                    }
                    else
                    {
                        Microsoft.Maui.Storage.Preferences.Remove(SavedUsernameKey);
                        Microsoft.Maui.Storage.Preferences.Set(RememberUsernameKey, false);
                        Microsoft.Maui.Storage.SecureStorage.Default.Remove(SavedPasswordKey);
                    }
                }
                catch 
                { 
                    // Ignore storage errors
                }

                // Autofill is committed after storage and before the absolute "//" route replaces
                // the navigation stack.
                AutofillHelper.CommitAutofill();
                
                await Shell.Current.GoToAsync("//MovimientosListPage");
            }
            else
            {
                // A null error from the service falls back to a generic message.
                ErrorMessage = error ?? "Error al iniciar sesión.";
                HasError = true;
            }
        }
    }
}
