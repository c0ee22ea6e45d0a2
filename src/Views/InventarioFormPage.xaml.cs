/*
 * Inventory form page: binds to its injected view model and asks it to load each time the page
 * appears, which fetches only in edit mode.
 */
using WeldaNia.Mobile.ViewModels;

namespace WeldaNia.Mobile.Views;

public partial class InventarioFormPage : ContentPage
{
    private readonly InventarioFormViewModel _viewModel;

    public InventarioFormPage(InventarioFormViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await _viewModel.CargarAsync();
    }
}
