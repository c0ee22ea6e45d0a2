/*
 * Reads the profile and the institution for the current session token; each read throws
 * HttpRequestException on a non-success answer.
 */
using WeldaNia.Mobile.Models;

namespace WeldaNia.Mobile.Services;

public class PerfilService
{
    public Task<UserProfileModel> ObtenerPerfilAsync() =>
        AuthService.GetAsync<UserProfileModel>("api/perfil");

    public Task<InstitucionModel> ObtenerInstitucionAsync() =>
        AuthService.GetAsync<InstitucionModel>("api/institucion");
}
