/*
 * Backs the profile screen. The load command fetches the user profile and then the institution,
 * and reports any failure through ErrorMessage and HasError. The logout command clears the shared
 * session token and goes to the login route.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WeldaNia.Mobile.Models;
using WeldaNia.Mobile.Services;

namespace WeldaNia.Mobile.ViewModels;

public partial class PerfilViewModel : ObservableObject
{
    private readonly PerfilService _perfilService;
    private readonly AuthService _authService;

    [ObservableProperty]
    private UserProfileModel? _perfil;

    [ObservableProperty]
    private InstitucionModel? _institucion;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _hasError;

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    public PerfilViewModel(PerfilService perfilService, AuthService authService)
    {
        _perfilService = perfilService;
        _authService = authService;
    }

    [RelayCommand]
    public async Task CargarPerfilAsync()
    {
        IsLoading = true;
        HasError = false;
        ErrorMessage = string.Empty;
        try
        {
            Perfil = await _perfilService.ObtenerPerfilAsync();
            // Runs only after the profile read succeeds; if this call fails, the profile just
            // loaded stays shown next to the error.
            Institucion = await _perfilService.ObtenerInstitucionAsync();
        }
        catch (Exception ex)
        {
            ErrorMessage = $"Error al cargar el perfil: {ex.Message}";
            HasError = true;
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    private void Logout()
    {
        _authService.Logout();
        // Navigation is started but not awaited.
        Shell.Current.GoToAsync("//LoginPage");
    }
}
