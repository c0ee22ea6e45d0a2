/*
 * Backs the monthly report screen. MesActual picks the month, and the load command replaces
 * Reporte with the server's summary for that month. Read-only properties pass Reporte's values to
 * the view, and each is announced when Reporte changes. The month arrows move MesActual and
 * reload, the PDF command downloads and opens the same month, and logout clears the shared session
 * token.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WeldaNia.Mobile.Models;
using WeldaNia.Mobile.Services;

namespace WeldaNia.Mobile.ViewModels;

public partial class ReportesViewModel : ObservableObject
{
    private readonly ReportesService _reportesService;
    private readonly AuthService _authService;

    /// <summary>
    /// Starts on day 1 of the current month, so AddMonths keeps the day at 1.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(MesNombre))]
    private DateTime _mesActual = new(DateTime.Today.Year, DateTime.Today.Month, 1);

    /// <summary>
    /// Every wrapper property below reads from this object, so each is named here to refresh when a
    /// new report is assigned.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PeriodoCerrado), nameof(TotalIngresosFormatted), nameof(TotalEgresosFormatted),
        nameof(BalanceFormatted), nameof(SaldoAnteriorFormatted), nameof(SaldoEnCajaFormatted),
        nameof(BalanceColor), nameof(SaldoEnCajaColor), nameof(ResumenPorCategoria), nameof(HasCategorias))]
    private ReporteMensualModel _reporte = new();

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _hasError;

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    [ObservableProperty]
    private bool _isDownloadingPdf;

    /// <summary>
    /// Shares the list screen's month names, so both screens show the same label.
    /// </summary>
    public string MesNombre => MovimientosListViewModel.NombreMes(MesActual);
    public bool PeriodoCerrado => Reporte.PeriodoCerrado;
    public string TotalIngresosFormatted => Reporte.TotalIngresosFormatted;
    public string TotalEgresosFormatted => Reporte.TotalEgresosFormatted;
    public string BalanceFormatted => Reporte.BalanceFormatted;
    public string SaldoAnteriorFormatted => Reporte.SaldoAnteriorFormatted;
    public string SaldoEnCajaFormatted => Reporte.SaldoEnCajaFormatted;
    public Color BalanceColor => Reporte.BalanceColor;
    public Color SaldoEnCajaColor => Reporte.SaldoEnCajaColor;
    public List<ReporteCategoriaModel> ResumenPorCategoria => Reporte.ResumenPorCategoria;
    public bool HasCategorias => Reporte.ResumenPorCategoria.Count > 0;

    public ReportesViewModel(ReportesService reportesService, AuthService authService)
    {
        _reportesService = reportesService;
        _authService = authService;
    }

    [RelayCommand]
    public async Task CargarReporteAsync()
    {
        IsLoading = true;
        HasError = false;
        ErrorMessage = string.Empty;
        try
        {
            // On failure the previous report stays and only the error fields change.
            Reporte = await _reportesService.ObtenerReporteMensualAsync(MesActual.Month, MesActual.Year);
        }
        catch (Exception ex)
        {
            ErrorMessage = $"Error al cargar el reporte: {ex.Message}";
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
        // Moves, for example, from 1 March to 1 February and then reloads; MesActual changes even
        // if the load fails.
        MesActual = MesActual.AddMonths(-1);
        return CargarReporteAsync();
    }

    [RelayCommand]
    private Task MesSiguienteAsync()
    {
        MesActual = MesActual.AddMonths(1);
        return CargarReporteAsync();
    }

    [RelayCommand]
    private async Task DescargarPdfAsync()
    {
        IsDownloadingPdf = true;
        try
        {
            // The file is opened with MesNombre as its title. A failed download or open shows an
            // alert, and the finally block clears the busy flag.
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
        // Clears the token before leaving so no later request carries it.
        Shell.Current.GoToAsync("//LoginPage");
    }
}
