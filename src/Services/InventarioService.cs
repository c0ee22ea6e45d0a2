/*
 * Wraps the inventory endpoints. Reads go through AuthService.GetAsync and throw
 * HttpRequestException on failure. Create, update and delete go through EnviarAsync and return an
 * (ok, error) pair instead of throwing.
 */
using WeldaNia.Mobile.Models;

namespace WeldaNia.Mobile.Services;

public class InventarioService
{
    /// <summary>
    /// Null or blank filters are left out of the query.
    /// </summary>
    public Task<List<InventarioItemModel>> ObtenerTodosAsync(string? categoria, string? busqueda)
    {
        // Each filter is escaped on its own, so "silla roja" is sent as busqueda=silla%20roja and
        // cannot break the query.
        var filtros = new List<string>();
        if (!string.IsNullOrWhiteSpace(categoria))
            filtros.Add($"categoria={Uri.EscapeDataString(categoria)}");
        if (!string.IsNullOrWhiteSpace(busqueda))
            filtros.Add($"busqueda={Uri.EscapeDataString(busqueda)}");
        // With both filters the URL is api/inventario?categoria=Mueble&busqueda=silla; with none
        // it is plain api/inventario.
        var query = filtros.Count > 0 ? "?" + string.Join("&", filtros) : string.Empty;
        return AuthService.GetAsync<List<InventarioItemModel>>("api/inventario" + query);
    }

    public Task<InventarioItemModel> ObtenerPorIdAsync(Guid id) =>
        AuthService.GetAsync<InventarioItemModel>($"api/inventario/{id}");

    public Task<(bool, string?)> CrearAsync(InventarioItemModel item) =>
        AuthService.EnviarAsync(HttpMethod.Post, "api/inventario", item);

    public Task<(bool, string?)> ActualizarAsync(InventarioItemModel item) =>
        AuthService.EnviarAsync(HttpMethod.Put, $"api/inventario/{item.Id}", item);

    public Task<(bool ok, string? error)> EliminarAsync(Guid id) =>
        AuthService.EnviarAsync(HttpMethod.Delete, $"api/inventario/{id}");
}
