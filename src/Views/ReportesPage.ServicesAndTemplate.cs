using WeldaNia.Mobile.Models;
using WeldaNia.Mobile.Services;

namespace WeldaNia.Mobile.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ReportesPage : ContentPage
{
    private readonly ReportesService _service;

    public ReportesPage()
    {
        InitializeComponent();
        _service = new ReportesService();

#if ANDROID
        if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is Android.App.Activity activity)
            _exportService = new PlatformExportService(activity);
#elif WINDOWS
        if (Microsoft.Maui.Controls.Application.Current?.Windows.FirstOrDefault()?.Handler?.PlatformView is Microsoft.UI.Xaml.Window w)
            _exportService = new PlatformExportService(w);
#endif
    }

    private static DataTemplate CrearPlantillaCategoria() => new DataTemplate(() =>
    {
        var grid = new Grid
        {
            Padding = new Thickness(8),
            ColumnSpacing = 8,
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            }
        };

        var indicador = new BoxView { WidthRequest = 8, HeightRequest = 8, VerticalOptions = LayoutOptions.Center };
        indicador.SetBinding(BoxView.ColorProperty, static (ReporteCategoriaModel m) => m.TipoColor);

        var tipo = new Label { VerticalOptions = LayoutOptions.Center };
        tipo.SetBinding(Label.TextProperty, static (ReporteCategoriaModel m) => m.Tipo);

        var categoria = new Label { VerticalOptions = LayoutOptions.Center };
        categoria.SetBinding(Label.TextProperty, static (ReporteCategoriaModel m) => m.Categoria);

        var total = new Label { VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.End };
        total.SetBinding(Label.TextProperty, static (ReporteCategoriaModel m) => m.TotalFormatted);
        total.SetBinding(Label.TextColorProperty, static (ReporteCategoriaModel m) => m.TipoColor);

        grid.Add(indicador, 0, 0);
        grid.Add(tipo, 1, 0);
        grid.Add(categoria, 2, 0);
        grid.Add(total, 3, 0);

        return grid;
    });
}
