/*
 * Wraps the movement endpoints on the shared session client. Reads throw HttpRequestException with
 * the server's message, while writes answer (ok, error) from EnviarAsync and do not throw.
 */
using WeldaNia.Mobile.Models;

namespace WeldaNia.Mobile.Services;

public class MovimientosService
{
    /// <summary>
    /// A month's movements, newest first; all of them when no month is given.
    /// </summary>
    public Task<List<MovimientoModel>> ObtenerAsync(int? mes = null, int? anio = null) =>
        AuthService.GetAsync<List<MovimientoModel>>(mes.HasValue
            ? $"api/movimientos?mes={mes}&anio={anio}"
            : "api/movimientos");

    public Task<MovimientoModel> ObtenerPorIdAsync(Guid id) =>
        AuthService.GetAsync<MovimientoModel>($"api/movimientos/{id}");

    public Task<(bool, string?)> CrearAsync(MovimientoModel movimiento) =>
        AuthService.EnviarAsync(HttpMethod.Post, "api/movimientos", movimiento);

    /// <summary>
    /// The id goes in the URL and the whole movement goes as the JSON body, so Id must already be
    /// set.
    /// </summary>
    public Task<(bool, string?)> ActualizarAsync(MovimientoModel movimiento) =>
        AuthService.EnviarAsync(HttpMethod.Put, $"api/movimientos/{movimiento.Id}", movimiento);

    public Task<(bool, string?)> EliminarAsync(Guid id) =>
        AuthService.EnviarAsync(HttpMethod.Delete, $"api/movimientos/{id}");
}
