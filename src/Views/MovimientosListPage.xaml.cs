/*
 * Builds a page in code that shows money movements, with month navigation, monthly income, expense
 * and balance totals, the cash total, type filters, a list with swipe-to-edit or delete, and an
 * add button. Every control binds by property or command name to the MovimientosListViewModel that
 * the constructor sets as BindingContext, so renaming a view-model member breaks that binding
 * without a compile error. Data is reloaded through CargarMovimientosAsync whenever the page
 * appears. Converters are resolved by key, first from page resources and then from application
 * resources.
 */
using WeldaNia.Mobile.Models;
using WeldaNia.Mobile.ViewModels;

namespace WeldaNia.Mobile.Views;

public partial class MovimientosListPage : ContentPage
{
    private readonly MovimientosListViewModel _viewModel;

    public MovimientosListPage(MovimientosListViewModel viewModel)
    {
        InitializeComponent();
        // The field keeps the view model so OnAppearing can call it directly instead of casting
        // BindingContext.
        BindingContext = _viewModel = viewModel;
    }

    /// <summary>
    /// Runs each time the page becomes visible, not only the first time, so the list is fetched
    /// again on every return to this page.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await _viewModel.CargarMovimientosAsync();
    }

    /// <summary>
    /// The root grid has five rows: month bar, summary, filters, content (the only Star row, so it
    /// takes the leftover height) and the add button. The content row stacks loading, error, empty
    /// and list views in one cell, and each is shown or hidden by its own bound flag.
    /// </summary>
    private void InitializeComponent()
    {
        Title = "Movimientos";
        BackgroundColor = Color.FromArgb("#F0F4FF");

        var azulOscuro = Color.FromArgb("#0D47A1");
        var azul = Color.FromArgb("#1565C0");
        var celeste = Color.FromArgb("#B3D4FF");
        var celesteClaro = Color.FromArgb("#E3F2FD");
        var gris = Color.FromArgb("#666666");

        var inverseBool = ObtenerConverter("InverseBoolConverter");
        var filtroColor = ObtenerConverter("FiltroColorConverter");

        // Barra de herramientas
        var pdfItem = new ToolbarItem { Text = "PDF" };
        pdfItem.SetBinding(MenuItem.CommandProperty, "DescargarReporteMesCommand");
        ToolbarItems.Add(pdfItem);

        var salirItem = new ToolbarItem { Text = "Salir" };
        salirItem.SetBinding(MenuItem.CommandProperty, "LogoutCommand");
        ToolbarItems.Add(salirItem);

        var root = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            },
            RowSpacing = 0
        };

        // Fila 0: navegación de mes
        var navegacionFrame = new Frame
        {
            BackgroundColor = azulOscuro,
            CornerRadius = 0,
            Padding = new Thickness(12, 8),
            HasShadow = false
        };
        Grid.SetRow(navegacionFrame, 0);

        var navegacionGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            },
            ColumnSpacing = 6,
            VerticalOptions = LayoutOptions.Center
        };

        var mesAnteriorButton = CrearBotonMes("◀", "MesAnteriorCommand", azul);
        Grid.SetColumn(mesAnteriorButton, 0);
        navegacionGrid.Children.Add(mesAnteriorButton);

        var mesStack = new VerticalStackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(mesStack, 1);
        var mesLabel = new Label
        {
            TextColor = Colors.White,
            FontAttributes = FontAttributes.Bold,
            FontSize = 15,
            HorizontalOptions = LayoutOptions.Center
        };
        mesLabel.SetBinding(Label.TextProperty, "MesNombre");
        mesStack.Children.Add(mesLabel);
        navegacionGrid.Children.Add(mesStack);

        var mesSiguienteButton = CrearBotonMes("▶", "MesSiguienteCommand", azul);
        Grid.SetColumn(mesSiguienteButton, 2);
        navegacionGrid.Children.Add(mesSiguienteButton);

        var filtroMesButton = new Button
        {
            TextColor = Colors.White,
            FontSize = 11,
            FontAttributes = FontAttributes.Bold,
            CornerRadius = 14,
            HeightRequest = 36,
            Padding = new Thickness(8, 0)
        };
        Grid.SetColumn(filtroMesButton, 3);
        filtroMesButton.Text = "Todos los meses";
        filtroMesButton.SetBinding(Button.CommandProperty, "AlternarFiltroMesCommand");
        filtroMesButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("FiltrarPorMes", converter: filtroColor, converterParameter: "False"));
        navegacionGrid.Children.Add(filtroMesButton);

        navegacionFrame.Content = navegacionGrid;
        root.Children.Add(navegacionFrame);

        // Fila 1: resumen del mes
        var resumenFrame = new Frame
        {
            BackgroundColor = azul,
            CornerRadius = 0,
            Padding = new Thickness(16, 10),
            HasShadow = false
        };
        Grid.SetRow(resumenFrame, 1);

        var resumenStack = new VerticalStackLayout { Spacing = 8 };

        var totalesGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 8
        };

        var ingresosStack = new VerticalStackLayout { HorizontalOptions = LayoutOptions.Center };
        Grid.SetColumn(ingresosStack, 0);
        ingresosStack.Children.Add(CrearTituloResumen("Ingresos Mes", celeste));
        var ingresosLabel = new Label
        {
            TextColor = Color.FromArgb("#69F0AE"),
            FontAttributes = FontAttributes.Bold,
            FontSize = 13,
            HorizontalOptions = LayoutOptions.Center
        };
        ingresosLabel.SetBinding(Label.TextProperty, "TotalIngresosFormatted");
        ingresosStack.Children.Add(ingresosLabel);
        totalesGrid.Children.Add(ingresosStack);

        var balanceStack = new VerticalStackLayout { HorizontalOptions = LayoutOptions.Center };
        Grid.SetColumn(balanceStack, 1);
        balanceStack.Children.Add(CrearTituloResumen("Balance Mes", celeste));
        var balanceLabel = new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = 15,
            HorizontalOptions = LayoutOptions.Center
        };
        balanceLabel.SetBinding(Label.TextProperty, "BalanceFormatted");
        balanceLabel.SetBinding(Label.TextColorProperty, "BalanceColor");
        balanceStack.Children.Add(balanceLabel);
        totalesGrid.Children.Add(balanceStack);

        var egresosStack = new VerticalStackLayout { HorizontalOptions = LayoutOptions.Center };
        Grid.SetColumn(egresosStack, 2);
        egresosStack.Children.Add(CrearTituloResumen("Egresos Mes", celeste));
        var egresosLabel = new Label
        {
            TextColor = Color.FromArgb("#FF6E6E"),
            FontAttributes = FontAttributes.Bold,
            FontSize = 13,
            HorizontalOptions = LayoutOptions.Center
        };
        egresosLabel.SetBinding(Label.TextProperty, "TotalEgresosFormatted");
        egresosStack.Children.Add(egresosLabel);
        totalesGrid.Children.Add(egresosStack);

        resumenStack.Children.Add(totalesGrid);

        var saldoFrame = new Frame
        {
            BackgroundColor = azulOscuro,
            CornerRadius = 8,
            Padding = new Thickness(10, 6),
            HasShadow = false
        };
        var saldoGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
            VerticalOptions = LayoutOptions.Center
        };

        var saldoTituloStack = new HorizontalStackLayout
        {
            Spacing = 6,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(saldoTituloStack, 0);
        saldoTituloStack.Children.Add(new Label
        {
            Text = "💵",
            FontSize = 12,
            VerticalOptions = LayoutOptions.Center
        });
        saldoTituloStack.Children.Add(new Label
        {
            Text = "Saldo Total en Caja:",
            TextColor = celesteClaro,
            FontSize = 12,
            FontAttributes = FontAttributes.Bold,
            VerticalOptions = LayoutOptions.Center
        });
        saldoGrid.Children.Add(saldoTituloStack);

        var saldoLabel = new Label
        {
            TextColor = Colors.White,
            FontAttributes = FontAttributes.Bold,
            FontSize = 14,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(saldoLabel, 1);
        saldoLabel.SetBinding(Label.TextProperty, "SaldoTotalCajaFormatted");
        saldoGrid.Children.Add(saldoLabel);

        saldoFrame.Content = saldoGrid;
        resumenStack.Children.Add(saldoFrame);

        resumenFrame.Content = resumenStack;
        root.Children.Add(resumenFrame);

        // Fila 2: filtros por tipo y PDF
        var filtrosGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
            Padding = new Thickness(12, 8),
            BackgroundColor = Colors.White
        };
        Grid.SetRow(filtrosGrid, 2);

        var filtrosStack = new HorizontalStackLayout
        {
            Spacing = 6,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(filtrosStack, 0);
        filtrosStack.Children.Add(CrearBotonFiltro("Todos", "FiltrarTodosCommand", "Todos", filtroColor));
        filtrosStack.Children.Add(CrearBotonFiltro("Ingresos", "FiltrarIngresosCommand", "Ingreso", filtroColor));
        filtrosStack.Children.Add(CrearBotonFiltro("Egresos", "FiltrarEgresosCommand", "Egreso", filtroColor));
        filtrosGrid.Children.Add(filtrosStack);

        var descargarPdfButton = new Button
        {
            Text = "📥 PDF",
            BackgroundColor = celesteClaro,
            TextColor = azul,
            FontAttributes = FontAttributes.Bold,
            FontSize = 11,
            CornerRadius = 16,
            HeightRequest = 32,
            Padding = new Thickness(10, 0)
        };
        Grid.SetColumn(descargarPdfButton, 1);
        descargarPdfButton.SetBinding(Button.CommandProperty, "DescargarReporteMesCommand");
        descargarPdfButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsDownloadingPdf", converter: inverseBool));
        filtrosGrid.Children.Add(descargarPdfButton);

        root.Children.Add(filtrosGrid);

        // Fila 3: contenido
        var contenidoGrid = new Grid();
        Grid.SetRow(contenidoGrid, 3);

        var cargandoStack = new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center
        };
        cargandoStack.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
        cargandoStack.Children.Add(new ActivityIndicator
        {
            IsRunning = true,
            Color = azul
        });
        cargandoStack.Children.Add(new Label
        {
            Text = "Cargando movimientos...",
            TextColor = gris,
            Margin = new Thickness(0, 8, 0, 0)
        });
        contenidoGrid.Children.Add(cargandoStack);

        var errorStack = new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            Padding = new Thickness(32),
            Spacing = 12
        };
        errorStack.SetBinding(VisualElement.IsVisibleProperty, "HasError");
        errorStack.Children.Add(new Label
        {
            Text = "⚠",
            FontSize = 48,
            HorizontalOptions = LayoutOptions.Center
        });
        var errorLabel = new Label
        {
            TextColor = Colors.Red,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center
        };
        errorLabel.SetBinding(Label.TextProperty, "ErrorMessage");
        errorStack.Children.Add(errorLabel);
        var reintentarButton = new Button
        {
            Text = "Reintentar",
            BackgroundColor = azul,
            TextColor = Colors.White,
            CornerRadius = 10
        };
        reintentarButton.SetBinding(Button.CommandProperty, "CargarMovimientosCommand");
        errorStack.Children.Add(reintentarButton);
        contenidoGrid.Children.Add(errorStack);

        var vacioStack = new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            Padding = new Thickness(32),
            Spacing = 12
        };
        vacioStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("HayMovimientos", converter: inverseBool));
        vacioStack.Children.Add(new Label
        {
            Text = "💰",
            FontSize = 48,
            HorizontalOptions = LayoutOptions.Center
        });
        vacioStack.Children.Add(new Label
        {
            Text = "No hay movimientos en este período",
            TextColor = gris,
            FontSize = 16,
            HorizontalOptions = LayoutOptions.Center
        });
        contenidoGrid.Children.Add(vacioStack);

        var movimientosView = new CollectionView
        {
            SelectionMode = SelectionMode.None,
            ItemTemplate = new DataTemplate(CrearPlantillaMovimiento)
        };
        movimientosView.SetBinding(ItemsView.ItemsSourceProperty, "Movimientos");
        movimientosView.SetBinding(VisualElement.IsVisibleProperty, "HayMovimientos");
        contenidoGrid.Children.Add(movimientosView);

        root.Children.Add(contenidoGrid);

        // Fila 4: nuevo movimiento
        var nuevoButton = new Button
        {
            Text = "+ Nuevo Movimiento",
            BackgroundColor = azul,
            TextColor = Colors.White,
            FontAttributes = FontAttributes.Bold,
            CornerRadius = 0,
            HeightRequest = 52
        };
        Grid.SetRow(nuevoButton, 4);
        nuevoButton.SetBinding(Button.CommandProperty, "AgregarMovimientoCommand");
        root.Children.Add(nuevoButton);

        Content = root;
    }

    /// <summary>
    /// Makes a round 36 by 36 step button whose command is looked up by name on the binding
    /// context.
    /// </summary>
    private static Button CrearBotonMes(string texto, string comando, Color fondo)
    {
        var button = new Button
        {
            Text = texto,
            BackgroundColor = fondo,
            TextColor = Colors.White,
            FontSize = 13,
            CornerRadius = 16,
            WidthRequest = 36,
            HeightRequest = 36,
            Padding = new Thickness(0)
        };
        button.SetBinding(Button.CommandProperty, comando);
        return button;
    }

    /// <summary>
    /// Small centered caption placed above each total in the summary row.
    /// </summary>
    private static Label CrearTituloResumen(string texto, Color color)
    {
        return new Label
        {
            Text = texto,
            TextColor = color,
            FontSize = 11,
            HorizontalOptions = LayoutOptions.Center
        };
    }

    private static Button CrearBotonFiltro(string texto, string comando, string tipo, IValueConverter filtroColor)
    {
        var button = new Button
        {
            Text = texto,
            TextColor = Colors.White,
            FontSize = 11,
            CornerRadius = 16,
            HeightRequest = 32,
            Padding = new Thickness(10, 0)
        };
        button.SetBinding(Button.CommandProperty, comando);
        button.SetBinding(VisualElement.BackgroundColorProperty, new Binding("FiltroTipo", converter: filtroColor, converterParameter: tipo));
        return button;
    }

    /// <summary>
    /// Item template of the list, as in MovimientosListPage.xaml: swipe items Editar / Eliminar bound
    /// to the page's view model, then the card with type badge, description, category, date and amount.
    /// </summary>
    private static object CrearPlantillaMovimiento()
    {
        // Inside the template the BindingContext is a single movement, so the commands are taken
        // from the nearest ancestor whose BindingContext is a MovimientosListViewModel.
        var viewModelSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext,
            typeof(MovimientosListViewModel));

        var editarItem = new SwipeItem { Text = "Editar", BackgroundColor = Color.FromArgb("#1565C0") };
        editarItem.SetBinding(MenuItem.CommandProperty, new Binding("EditarMovimientoCommand", source: viewModelSource));
        // Binding to "." passes the whole movement item as the command parameter.
        editarItem.SetBinding(MenuItem.CommandParameterProperty, ".");

        var eliminarItem = new SwipeItem { Text = "Eliminar", BackgroundColor = Color.FromArgb("#C62828") };
        eliminarItem.SetBinding(MenuItem.CommandProperty, new Binding("EliminarMovimientoCommand", source: viewModelSource));
        eliminarItem.SetBinding(MenuItem.CommandParameterProperty, ".");

        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
            ColumnSpacing = 12
        };

        // Indicador de tipo
        var tipoFrame = new Frame
        {
            CornerRadius = 22,
            HeightRequest = 44,
            WidthRequest = 44,
            Padding = new Thickness(0),
            HasShadow = false
        };
        // The same TipoColor also colors the amount, so the badge and the amount always match.
        tipoFrame.SetBinding(VisualElement.BackgroundColorProperty, "TipoColor");
        var tipoLabel = new Label
        {
            FontSize = 20,
            TextColor = Colors.White,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        tipoLabel.SetBinding(Label.TextProperty, "TipoIcon");
        tipoFrame.Content = tipoLabel;
        Grid.SetColumn(tipoFrame, 0);
        grid.Children.Add(tipoFrame);

        // Info del movimiento
        var infoStack = new VerticalStackLayout { VerticalOptions = LayoutOptions.Center, Spacing = 2 };
        Grid.SetColumn(infoStack, 1);
        var descripcionLabel = new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = 14,
            TextColor = Color.FromArgb("#212121"),
            LineBreakMode = LineBreakMode.TailTruncation
        };
        descripcionLabel.SetBinding(Label.TextProperty, "Descripcion");
        infoStack.Children.Add(descripcionLabel);
        var categoriaLabel = new Label { FontSize = 12, TextColor = Color.FromArgb("#666666") };
        categoriaLabel.SetBinding(Label.TextProperty, "CategoriaNombre");
        infoStack.Children.Add(categoriaLabel);
        var fechaLabel = new Label { FontSize = 11, TextColor = Color.FromArgb("#999999") };
        fechaLabel.SetBinding(Label.TextProperty, "FechaFormatted");
        infoStack.Children.Add(fechaLabel);
        grid.Children.Add(infoStack);

        // Monto
        var montoLabel = new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = 15,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(montoLabel, 2);
        montoLabel.SetBinding(Label.TextProperty, "MontoFormatted");
        montoLabel.SetBinding(Label.TextColorProperty, "TipoColor");
        grid.Children.Add(montoLabel);

        // RightItems appear when the card is swiped toward the left, showing Editar first and then
        // Eliminar.
        return new SwipeView
        {
            RightItems = new SwipeItems { editarItem, eliminarItem },
            Content = new Frame
            {
                Margin = new Thickness(12, 4),
                Padding = new Thickness(12),
                CornerRadius = 12,
                BackgroundColor = Colors.White,
                HasShadow = true,
                Content = grid
            }
        };
    }

    /// <summary>
    /// Returns null when the key is in neither dictionary. A value under the key that is not an
    /// IValueConverter makes the cast throw InvalidCastException.
    /// </summary>
    private IValueConverter ObtenerConverter(string key)
    {
        // Page resources are checked first, so a page-level entry takes precedence over an
        // application entry with the same key.
        if (Resources.TryGetValue(key, out var local))
            return (IValueConverter)local;

        var app = Application.Current;
        if (app != null && app.Resources.TryGetValue(key, out var global))
            return (IValueConverter)global;

        return null;
    }
}
