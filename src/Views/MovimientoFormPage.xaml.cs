/*
 * Binds the page to the MovimientoFormViewModel it is given and awaits that view model's
 * CargarAsync each time the page appears, so the form is reloaded on every return to it.
 */
using WeldaNia.Mobile.ViewModels;

namespace WeldaNia.Mobile.Views;

public partial class MovimientoFormPage : ContentPage
{
    private readonly MovimientoFormViewModel _viewModel;

    public MovimientoFormPage(MovimientoFormViewModel viewModel)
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
