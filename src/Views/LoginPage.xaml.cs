/*
 * Shows the login page with the LoginViewModel it is given as its binding context, so the page's
 * bindings read from that view model.
 */
using WeldaNia.Mobile.ViewModels;

namespace WeldaNia.Mobile.Views;

public partial class LoginPage : ContentPage
{
    public LoginPage(LoginViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
