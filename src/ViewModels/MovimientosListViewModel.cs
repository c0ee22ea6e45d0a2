/*
 * Backs the movement list. It loads the movements of the chosen month, or all of them, together
 * with that month's summary, then shows them narrowed by type. The type filter works on the list
 * kept from the last load. Month changes, the month toggle and deletes call the server again.
 * Other commands open the form, download the month's PDF and sign out by clearing the shared
 * session token.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WeldaNia.Mobile.Models;
using WeldaNia.Mobile.Services;

namespace WeldaNia.Mobile.ViewModels;

public partial class MovimientosListViewModel : ObservableObject
{
    /// <summary>
    /// Indexed by Month - 1, so January (1) reads entry 0 and December (12) reads entry 11.
    /// </summary>
    private static readonly string[] NombresMeses =
    {
        "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio",
        "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre"
    };

    private readonly MovimientosService _movimientosService;
    private readonly ReportesService _reportesService;
    private readonly AuthService _authService;

    [ObservableProperty]
    private ObservableCollection<MovimientoModel> _movimientos = new();

    [ObservableProperty]
    private bool _hayMovimientos;

    [ObservableProperty]
    private string _filtroTipo = "Todos";

    [ObservableProperty]
    private bool _filtrarPorMes = true;

    /// <summary>
    /// Starts on day 1 of the current month and only moves by AddMonths, so it stays on day 1 and
    /// no day is ever clipped.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(MesNombre))]
    private DateTime _mesActual = new(DateTime.Today.Year, DateTime.Today.Month, 1);

    /// <summary>
    /// The summary properties below only read this object, so replacing it must notify each of
    /// them.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TotalIngresosFormatted), nameof(TotalEgresosFormatted),
        nameof(BalanceFormatted), nameof(BalanceColor), nameof(SaldoTotalCajaFormatted))]
    private ReporteMensualModel _resumen = new();

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _hasError;

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    [ObservableProperty]
    private bool _isDownloadingPdf;

    /// <summary>
    /// Last successful load; the type filter works on it without calling the server.
    /// </summary>
    private List<MovimientoModel> _todosLosMovimientos = new();

    public string MesNombre => NombreMes(MesActual);
    public string TotalIngresosFormatted => Resumen.TotalIngresosFormatted;
    public string TotalEgresosFormatted => Resumen.TotalEgresosFormatted;
    public string BalanceFormatted => Resumen.BalanceFormatted;
    public Color BalanceColor => Resumen.BalanceColor;
    public string SaldoTotalCajaFormatted => Resumen.SaldoEnCajaFormatted;

    public MovimientosListViewModel(MovimientosService movimientosService, ReportesService reportesService,
        AuthService authService)
    {
        _movimientosService = movimientosService;
        _reportesService = reportesService;
        _authService = authService;
    }

    /// <summary>
    /// Spanish month name and year, e.g. "Diciembre 2026".
    /// </summary>
    internal static string NombreMes(DateTime mes) => $"{NombresMeses[mes.Month - 1]} {mes.Year}";

    [RelayCommand]
    public async Task CargarMovimientosAsync()
    {
        IsLoading = true;
        HasError = false;
        ErrorMessage = string.Empty;
        try
        {
            // With the month filter off every movement is fetched, but the summary below still
            // covers MesActual.
            _todosLosMovimientos = FiltrarPorMes
                ? await _movimientosService.ObtenerAsync(MesActual.Month, MesActual.Year)
                : await _movimientosService.ObtenerAsync();
            // Fetched after the list; AplicarFiltro runs only when both calls succeed.
            Resumen = await _reportesService.ObtenerReporteMensualAsync(MesActual.Month, MesActual.Year);
            AplicarFiltro();
        }
        catch (Exception ex)
        {
            ErrorMessage = $"Error al cargar movimientos: {ex.Message}";
            HasError = true;
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    private Task MesAnteriorAsync()
    {
        // From 1 January 2026 this steps to 1 December 2025, and MesNombre updates through its
        // change notification.
        MesActual = MesActual.AddMonths(-1);
        return CargarMovimientosAsync();
    }

    [RelayCommand]
    private Task MesSiguienteAsync()
    {
        MesActual = MesActual.AddMonths(1);
        return CargarMovimientosAsync();
    }

    [RelayCommand]
    private Task AlternarFiltroMesAsync()
    {
        // Reloads at once so the list matches the toggle.
        FiltrarPorMes = !FiltrarPorMes;
        return CargarMovimientosAsync();
    }

    [RelayCommand]
    private void FiltrarTodos() => SeleccionarTipo("Todos");

    [RelayCommand]
    private void FiltrarIngresos() => SeleccionarTipo("Ingreso");

    [RelayCommand]
    private void FiltrarEgresos() => SeleccionarTipo("Egreso");

    [RelayCommand]
    private async Task AgregarMovimientoAsync()
    {
        await Shell.Current.GoToAsync("MovimientoFormPage");
    }

    [RelayCommand]
    private async Task EditarMovimientoAsync(MovimientoModel movimiento)
    {
        // The id is passed as text, and the form parses it back with Guid.TryParse.
        await Shell.Current.GoToAsync("MovimientoFormPage", new Dictionary<string, object>
        {
            { "MovimientoId", movimiento.Id.ToString() }
        });
    }

    [RelayCommand]
    private async Task EliminarMovimientoAsync(MovimientoModel movimiento)
    {
        // Nothing is sent unless the user confirms.
        bool confirm = await Shell.Current.DisplayAlert(
            "Confirmar eliminación",
            $"¿Deseas eliminar el movimiento '{movimiento.Descripcion}'?",
            "Sí, eliminar", "Cancelar");

        if (!confirm) return;

        IsLoading = true;
        // EliminarAsync does not throw, so IsLoading is reset without a finally block.
        var (ok, error) = await _movimientosService.EliminarAsync(movimiento.Id);
        IsLoading = false;

        if (ok)
        {
            // A full reload refreshes both the list and the month's totals after the delete.
            await CargarMovimientosAsync();
        }
        else
        {
            await Shell.Current.DisplayAlert("Error", error ?? "No se pudo eliminar el movimiento.", "OK");
        }
    }

    [RelayCommand]
    private async Task DescargarReporteMesAsync()
    {
        IsDownloadingPdf = true;
        try
        {
            // A failed download throws from ReportesService and ends in the alert below; the
            // finally block clears the busy flag in either case.
            var path = await _reportesService.DescargarPdfMensualAsync(MesActual.Month, MesActual.Year);
            await Launcher.OpenAsync(new OpenFileRequest(MesNombre, new ReadOnlyFile(path)));
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error", ex.Message, "OK");
        }
        finally
        {
            IsDownloadingPdf = false;
        }
    }

    [RelayCommand]
    private void Logout()
    {
        _authService.Logout();
        // The token is cleared first so no later request carries it. The absolute route resets
        // navigation to the login page, and the call is not awaited.
        Shell.Current.GoToAsync("//LoginPage");
    }

    private void SeleccionarTipo(string tipo)
    {
        FiltroTipo = tipo;
        AplicarFiltro();
    }

    private void AplicarFiltro()
    {
        var filtrados = FiltroTipo == "Todos"
            ? _todosLosMovimientos
            : _todosLosMovimientos.Where(m => m.Tipo == FiltroTipo).ToList();
        Movimientos = new ObservableCollection<MovimientoModel>(filtrados);
        // Kept in step with the shown list so an empty state can be bound.
        HayMovimientos = Movimientos.Count > 0;
    }
}
