/*
 * Builds the monthly financial report screen in code and binds every control by property name to
 * the ReportesViewModel. The view model becomes the BindingContext only after the layout exists,
 * and each time the page appears it reloads the report through CargarReporteAsync. CrearFila
 * produces the title/value rows of the summary section.
 */
using WeldaNia.Mobile.ViewModels;
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace WeldaNia.Mobile.Views;

/// <summary>
/// Pagina de reportes financieros mensuales con navegacion por mes y export PDF
/// </summary>
public partial class ReportesPage : ContentPage
{
    /// <summary>
    /// Constructor con inyeccion de dependencias, recibe el ViewModel via DI del contenedor
    /// </summary>
    /// <param name="viewModel">Instancia del ReportesViewModel resuelta por DI</param>
    public ReportesPage(ReportesViewModel viewModel)
    {
        InitializeComponent();
        // Bindings created in InitializeComponent resolve once this context is set, and child
        // controls inherit it.
        BindingContext = viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, so returning to the page reloads the report.
        if (BindingContext is ReportesViewModel viewModel)
            await viewModel.CargarReporteAsync();
    }

    /// <summary>
    /// Construye la interfaz de la pagina y sus enlaces al ViewModel
    /// </summary>
    private void InitializeComponent()
    {
        var invertedBool = new InvertedBoolConverter();

        // Cierre de sesion
        var logoutItem = new ToolbarItem { Text = "Salir" };
        logoutItem.SetBinding(MenuItem.CommandProperty, nameof(ReportesViewModel.LogoutCommand));
        ToolbarItems.Add(logoutItem);

        // Navegacion por mes
        var mesAnteriorButton = new Button { Text = "<" };
        mesAnteriorButton.SetBinding(Button.CommandProperty, nameof(ReportesViewModel.MesAnteriorCommand));

        var mesNombreLabel = new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = 18,
            HorizontalTextAlignment = TextAlignment.Center
        };
        mesNombreLabel.SetBinding(Label.TextProperty, nameof(ReportesViewModel.MesNombre));

        var periodoCerradoLabel = new Label
        {
            Text = "Periodo cerrado",
            FontSize = 12,
            HorizontalTextAlignment = TextAlignment.Center
        };
        periodoCerradoLabel.SetBinding(IsVisibleProperty, nameof(ReportesViewModel.PeriodoCerrado));

        var mesSiguienteButton = new Button { Text = ">" };
        mesSiguienteButton.SetBinding(Button.CommandProperty, nameof(ReportesViewModel.MesSiguienteCommand));

        var navegacionGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
            ColumnSpacing = 8
        };
        navegacionGrid.Add(mesAnteriorButton, 0, 0);
        navegacionGrid.Add(new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            Children = { mesNombreLabel, periodoCerradoLabel }
        }, 1, 0);
        navegacionGrid.Add(mesSiguienteButton, 2, 0);

        // Carga y errores
        var loadingIndicator = new ActivityIndicator();
        loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(ReportesViewModel.IsLoading));
        loadingIndicator.SetBinding(IsVisibleProperty, nameof(ReportesViewModel.IsLoading));

        var errorLabel = new Label { TextColor = Colors.Red };
        errorLabel.SetBinding(IsVisibleProperty, nameof(ReportesViewModel.HasError));
        errorLabel.SetBinding(Label.TextProperty, nameof(ReportesViewModel.ErrorMessage));

        // Resumen del mes
        var saldoEnCajaRow = CrearFila("Saldo en caja", nameof(ReportesViewModel.SaldoEnCajaFormatted), nameof(ReportesViewModel.SaldoEnCajaColor));
        var ingresosRow = CrearFila("Ingresos", nameof(ReportesViewModel.TotalIngresosFormatted));
        var egresosRow = CrearFila("Egresos", nameof(ReportesViewModel.TotalEgresosFormatted));
        var saldoAnteriorRow = CrearFila("Saldo anterior", nameof(ReportesViewModel.SaldoAnteriorFormatted));
        var balanceRow = CrearFila("Balance", nameof(ReportesViewModel.BalanceFormatted), nameof(ReportesViewModel.BalanceColor));

        // Resumen por categoria
        var categoriasView = new CollectionView { ItemTemplate = CrearPlantillaCategoria() };
        categoriasView.SetBinding(IsVisibleProperty, nameof(ReportesViewModel.HasCategorias));
        categoriasView.SetBinding(ItemsView.ItemsSourceProperty, nameof(ReportesViewModel.ResumenPorCategoria));

        var sinCategoriasLabel = new Label
        {
            Text = "Sin movimientos por categoria",
            HorizontalTextAlignment = TextAlignment.Center
        };
        sinCategoriasLabel.SetBinding(IsVisibleProperty, new Binding(nameof(ReportesViewModel.HasCategorias), converter: invertedBool));

        // Descarga del PDF
        var descargarPdfButton = new Button { Text = "Descargar PDF" };
        descargarPdfButton.SetBinding(IsEnabledProperty, new Binding(nameof(ReportesViewModel.IsDownloadingPdf), converter: invertedBool));
        descargarPdfButton.SetBinding(Button.CommandProperty, nameof(ReportesViewModel.DescargarPdfCommand));

        var pdfIndicator = new ActivityIndicator();
        pdfIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(ReportesViewModel.IsDownloadingPdf));

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = 16,
                Spacing = 12,
                Children =
                {
                    navegacionGrid,
                    loadingIndicator,
                    errorLabel,
                    saldoEnCajaRow,
                    ingresosRow,
                    egresosRow,
                    saldoAnteriorRow,
                    balanceRow,
                    categoriasView,
                    sinCategoriasLabel,
                    descargarPdfButton,
                    pdfIndicator
                }
            }
        };
    }

    /// <summary>
    /// Crea una fila con titulo y valor enlazado, opcionalmente con color enlazado
    /// </summary>
    private static Grid CrearFila(string titulo, string valorPath, string? colorPath = null)
    {
        var valorLabel = new Label
        {
            FontAttributes = FontAttributes.Bold,
            HorizontalTextAlignment = TextAlignment.End
        };
        valorLabel.SetBinding(Label.TextProperty, valorPath);
        // Only the cash balance and balance rows pass a color path, while the other rows keep the
        // default text color.
        if (colorPath != null)
        {
            valorLabel.SetBinding(Label.TextColorProperty, colorPath);
        }

        // The Star column gives the title the leftover width, and the Auto column fits the value
        // against the right edge.
        var fila = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        fila.Add(new Label { Text = titulo }, 0, 0);
        fila.Add(valorLabel, 1, 0);
        // The row has no BindingContext of its own and inherits the page's once it is added to the
        // stack.
        return fila;
    }
}
