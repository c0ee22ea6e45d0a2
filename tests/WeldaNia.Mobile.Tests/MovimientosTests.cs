/*
 * Tests the movements list reached after login: form validation, monthly totals, type and month
 * filters, editing, deletion through a confirmation, and the monthly PDF written to the device
 * cache folder.
 */
using WeldaNia.Mobile.ViewModels;
using Xunit;

namespace WeldaNia.Mobile.Tests;

public class MovimientosTests : AppTest
{
    private static readonly DateTime Hoy = DateTime.Today;
    /// <summary>
    /// Last day of the previous month: the first of this month minus one day, e.g. 29 February when
    /// today is in March of a leap year.
    /// </summary>
    private static readonly DateTime MesPasado = new DateTime(Hoy.Year, Hoy.Month, 1).AddDays(-1);

    [Fact]
    public async Task Record_ListsMonthWithTotals_FiltersByType_MovesMonth_AndListsAll()
    {
        var lista = await IngresarAsync();
        Assert.False(lista.HayMovimientos);

        await Tap(lista.AgregarMovimientoCommand);
        var form = Vm<MovimientoFormViewModel>();
        form.CategoriaSeleccionada = form.Categorias.Single(c => c.Nombre == "Colecta");
        form.Monto = "100";
        await Tap(form.GuardarCommand);
        // Description is checked before amount, and an amount of 0 is rejected as not above zero.
        Assert.Equal("Ingrese una descripción.", form.ErrorMessage);
        form.Descripcion = "Colecta";
        form.Monto = "0";
        await Tap(form.GuardarCommand);
        Assert.Equal("Ingrese un monto mayor a 0.", form.ErrorMessage);
        // A failed save leaves the same form on screen.
        Assert.Same(form, Vm<MovimientoFormViewModel>());
        await Tap(form.CancelarCommand);

        lista = await RegistrarAsync(Vm<MovimientosListViewModel>(), "Ingreso", "Colecta", "Colecta dominical", 1500m, Hoy);
        lista = await RegistrarAsync(lista, "Egreso", "Servicios", "Luz", 400m, Hoy);
        lista = await RegistrarAsync(lista, "Ingreso", "Donación", "Donación", 300m, MesPasado);

        var meses = new[] { "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio", "Agosto",
            "Septiembre", "Octubre", "Noviembre", "Diciembre" };
        Assert.Equal($"{meses[Hoy.Month - 1]} {Hoy.Year}", lista.MesNombre);
        Assert.Equal(new[] { "Colecta dominical", "Luz" }, lista.Movimientos.Select(m => m.Descripcion).Order());
        Assert.Equal((1500m, 400m), (lista.Resumen.TotalIngresos, lista.Resumen.TotalEgresos));
        Assert.Equal(1100m, lista.Resumen.Balance);
        // Balance is 1500 − 400 = 1100 for this month; the cash balance adds last month's 300
        // donation, giving 1400.
        Assert.Equal(1400m, lista.Resumen.SaldoEnCaja);
        Assert.Equal(lista.Resumen.SaldoEnCajaFormatted, lista.SaldoTotalCajaFormatted);

        lista.FiltrarIngresosCommand.Execute(null);
        Assert.Equal("Colecta dominical", Assert.Single(lista.Movimientos).Descripcion);
        lista.FiltrarTodosCommand.Execute(null);

        // MesAnterior is awaited and reloads the list for the previous month, where only the
        // donation falls.
        await Tap(lista.MesAnteriorCommand);
        Assert.Equal($"{meses[MesPasado.Month - 1]} {MesPasado.Year}", lista.MesNombre);
        Assert.Equal("Donación", Assert.Single(lista.Movimientos).Descripcion);
        Assert.Equal(300m, lista.Resumen.TotalIngresos);

        // Turning the month filter off lists all three movements, and Draw writes the screen so
        // its label can be checked.
        await Tap(lista.AlternarFiltroMesCommand);
        Assert.Equal(3, lista.Movimientos.Count);
        Phone.Draw();
        Assert.Contains("] Todos los meses", Screen.ToString());
    }

    [Fact]
    public async Task Edit_ChangesAmount_AndDelete_AsksThenRemoves()
    {
        var lista = await RegistrarAsync(await IngresarAsync(), "Egreso", "Mantenimiento", "Pintura", 250m, Hoy);

        await Tap(lista.EditarMovimientoCommand, lista.Movimientos.Single());
        var form = Vm<MovimientoFormViewModel>();
        Assert.Equal(("Pintura", "Mantenimiento"), (form.Descripcion, form.CategoriaSeleccionada?.Nombre));
        form.Monto = "275";
        await Tap(form.GuardarCommand);
        lista = Vm<MovimientosListViewModel>();
        // Saving the edit replaces the amount rather than adding a movement.
        Assert.Equal(275m, lista.Movimientos.Single().Monto);

        await Tap(lista.EliminarMovimientoCommand, lista.Movimientos.Single());
        Assert.Contains("Confirmar eliminación", Screen.ToString());
        Assert.False(lista.HayMovimientos);
    }

    [Fact]
    public async Task MonthPdf_IsWrittenAndOpened()
    {
        var lista = await RegistrarAsync(await IngresarAsync(), "Ingreso", "Colecta", "Colecta", 80m, Hoy);
        await Tap(lista.DescargarReporteMesCommand);

        // The PDF lands in the device folder's cache subfolder, named by year and two-digit month,
        // and the phone logs an "abre:" line for it.
        var path = Path.Combine(DeviceDir, "cache", $"Reporte_{Hoy.Year}_{Hoy.Month:00}.pdf");
        Assert.StartsWith("%PDF", File.ReadAllText(path));
        Assert.Contains($"abre: {path}", Screen.ToString());
    }
}
