/*
 * Binds the page to the PerfilViewModel it is given and awaits CargarPerfilAsync each time the
 * page appears, so the profile is fetched again on every visit.
 */
using WeldaNia.Mobile.ViewModels;

namespace WeldaNia.Mobile.Views;

public partial class PerfilPage : ContentPage
{
    private readonly PerfilViewModel _viewModel;

    public PerfilPage(PerfilViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await _viewModel.CargarPerfilAsync();
    }
}
