/*
 * Reaches the monthly report endpoints. The summary is read as JSON through AuthService.GetAsync.
 * The PDF is fetched as raw bytes on the shared client and written to disk.
 */
using WeldaNia.Mobile.Models;

namespace WeldaNia.Mobile.Services;

public class ReportesService
{
    public Task<ReporteMensualModel> ObtenerReporteMensualAsync(int mes, int anio) =>
        AuthService.GetAsync<ReporteMensualModel>($"api/reportes/mensual?mes={mes}&anio={anio}");

    /// <summary>
    /// Saves the month's PDF under the app's cache folder and returns its path.
    /// </summary>
    public async Task<string> DescargarPdfMensualAsync(int mes, int anio)
    {
        // Uses the client directly because the body is a file, not JSON; on failure only the
        // status code is reported, not the server's message.
        var response = await AuthService.Http.GetAsync($"api/reportes/mensual/pdf?mes={mes}&anio={anio}");
        if (!response.IsSuccessStatusCode)
            throw new HttpRequestException($"No se pudo descargar el PDF ({(int)response.StatusCode}).");

        // For mes 3 and anio 2026 the file is Reporte_2026_03.pdf; downloading the same month
        // again overwrites it.
        var path = Path.Combine(FileSystem.CacheDirectory, $"Reporte_{anio}_{mes:00}.pdf");
        await File.WriteAllBytesAsync(path, await response.Content.ReadAsByteArrayAsync());
        return path;
    }
}
