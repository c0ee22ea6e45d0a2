/*
 * Inventory list page: binds to its injected view model and reloads the items each time the page
 * appears, so returning to it shows fresh data.
 */
using WeldaNia.Mobile.ViewModels;

namespace WeldaNia.Mobile.Views;

public partial class InventarioListPage : ContentPage
{
    private readonly InventarioListViewModel _viewModel;

    public InventarioListPage(InventarioListViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await _viewModel.CargarItemsAsync();
    }
}
