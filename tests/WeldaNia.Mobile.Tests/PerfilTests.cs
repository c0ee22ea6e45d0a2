/*
 * Checks the profile tab's user and institution data. It then checks that logging out returns to
 * LoginPage and leaves later loads without a valid session.
 */
using WeldaNia.Mobile.ViewModels;
using WeldaNia.Mobile.Views;
using Xunit;

namespace WeldaNia.Mobile.Tests;

public class PerfilTests : AppTest
{
    [Fact]
    public async Task Profile_ShowsUserAndInstitution_AndSalirEndsTheSession()
    {
        await IngresarAsync();
        Phone.Execute("tab Perfil");
        Phone.Settle();
        var perfil = Vm<PerfilViewModel>();
        Assert.Equal(("María Fernández", "tesorero", "Tesorero"),
            (perfil.Perfil!.DisplayName, perfil.Perfil.Username, perfil.Perfil.RolesFormatted));
        Assert.Equal(("Capilla San José", ""), (perfil.Institucion!.Nombre, perfil.Institucion.LogoFullUrl));

        perfil.LogoutCommand.Execute(null);
        Phone.Settle();
        Assert.IsType<LoginPage>(Phone.Shown);

        Phone.Execute("tab Movimientos");
        Phone.Settle();
        var lista = Vm<MovimientosListViewModel>();
        // The movements tab now fails to load and shows a session error.
        Assert.True(lista.HasError);
        Assert.StartsWith("Error al cargar movimientos: Sesión no válida", lista.ErrorMessage);
    }
}
