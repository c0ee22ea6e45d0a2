/*
 * Fetches every category from the server; a non-success answer throws HttpRequestException
 * carrying the server's message.
 */
using WeldaNia.Mobile.Models;

namespace WeldaNia.Mobile.Services;

public class CategoriasService
{
    public Task<List<CategoriaModel>> ObtenerTodasAsync() =>
        AuthService.GetAsync<List<CategoriaModel>>("api/categorias");
}
