/*
 * Runs one login session end to end. Empty fields fail locally, a wrong password shows the
 * server's message and stays on LoginPage, and a good one opens the Movimientos tab. Restarts then
 * show whether the credentials were remembered.
 */
using WeldaNia.Mobile.ViewModels;
using WeldaNia.Mobile.Views;
using Xunit;

namespace WeldaNia.Mobile.Tests;

public class LoginTests : AppTest
{
    [Fact]
    public async Task SignIn_ChecksFields_ShowsServerMessage_AndRemembersOnlyWhenAsked()
    {
        var login = Vm<LoginViewModel>();
        await Tap(login.LoginCommand);
        Assert.Equal("Ingrese usuario y contraseña.", login.ErrorMessage);

        login.Username = "tesorero";
        login.Password = "mala";
        await Tap(login.LoginCommand);
        Assert.True(login.HasError);
        Assert.Equal("Usuario o contraseña incorrectos.", login.ErrorMessage);
        Assert.IsType<LoginPage>(Phone.Shown);

        await IngresarAsync();
        Assert.IsType<MovimientosListPage>(Phone.Shown);
        Assert.Equal("Movimientos", Phone.Shell.CurrentItem.CurrentItem.Title);

        // Restarting reuses the device folder, so saved credentials reappear; after unchecking
        // RecordarUsuario they are gone.
        Phone = Iniciar();
        login = Vm<LoginViewModel>();
        Assert.Equal(("tesorero", "capilla2026"), (login.Username, login.Password));

        login.RecordarUsuario = false;
        await Tap(login.LoginCommand);
        Phone = Iniciar();
        login = Vm<LoginViewModel>();
        Assert.Equal((false, "", ""), (login.RecordarUsuario, login.Username, login.Password));
    }
}
