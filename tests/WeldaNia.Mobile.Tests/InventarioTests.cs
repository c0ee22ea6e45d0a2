/*
 * Tests the inventory tab, reached by logging in and sending the "tab Inventario" command. One
 * test walks the add form's validation, where each save reports only the first failing field, then
 * checks totals, the category filter and search. The other test edits an item and deletes it
 * through a confirmation.
 */
using WeldaNia.Mobile.ViewModels;
using Xunit;

namespace WeldaNia.Mobile.Tests;

public class InventarioTests : AppTest
{
    private async Task<InventarioListViewModel> AgregarAsync(InventarioListViewModel lista, string nombre,
        string categoria, string cantidad, string valor)
    {
        await Tap(lista.AgregarItemCommand);
        var form = Vm<InventarioFormViewModel>();
        (form.Nombre, form.Categoria, form.Cantidad, form.ValorCompra) = (nombre, categoria, cantidad, valor);
        await Tap(form.GuardarCommand);
        return Vm<InventarioListViewModel>();
    }

    private async Task<InventarioListViewModel> AbrirAsync()
    {
        await IngresarAsync();
        Phone.Execute("tab Inventario");
        Phone.Settle();
        return Vm<InventarioListViewModel>();
    }

    [Fact]
    public async Task Add_ValidatesFields_ThenListsWithTotals_FiltersByCategory_AndSearches()
    {
        var lista = await AbrirAsync();
        await Tap(lista.AgregarItemCommand);
        var form = Vm<InventarioFormViewModel>();
        await Tap(form.GuardarCommand);
        Assert.Equal("Ingrese el nombre del ítem.", form.ErrorMessage);
        (form.Nombre, form.Cantidad) = ("Cáliz", "0");
        await Tap(form.GuardarCommand);
        Assert.Equal("La cantidad debe ser un número entero mayor o igual a 1.", form.ErrorMessage);
        (form.Cantidad, form.ValorCompra) = ("2", "mucho");
        await Tap(form.GuardarCommand);
        Assert.Equal("El valor de compra debe ser un número.", form.ErrorMessage);
        await Tap(form.CancelarCommand);

        lista = await AgregarAsync(Vm<InventarioListViewModel>(), "Cáliz", "Liturgico", "2", "150");
        lista = await AgregarAsync(lista, "Banca", "Mueble", "10", "");
        // Two items, 2 + 10 = 12 units, and 300 = 2 × 150, so value counts per unit and Banca,
        // with no value entered, adds nothing. The cancelled form saved nothing.
        Assert.Equal((2, 12, 300m), (lista.TotalItems, lista.TotalUnidades, lista.ValorTotalEstimado));

        lista.SeleccionarCategoriaCommand.Execute("Liturgico");
        Assert.Equal("Cáliz", Assert.Single(lista.Items).Nombre);
        lista.SeleccionarCategoriaCommand.Execute("Todas");
        // Search matches "ban" against "Banca", so it ignores case and matches part of the name.
        lista.SearchQuery = "ban";
        Assert.Equal("Banca", Assert.Single(lista.Items).Nombre);
    }

    [Fact]
    public async Task Edit_ChangesState_AndDelete_AsksThenRemoves()
    {
        var lista = await AgregarAsync(await AbrirAsync(), "Banca", "Mueble", "10", "");
        var creado = lista.Items.Single();

        await Tap(lista.EditarItemCommand, creado);
        var form = Vm<InventarioFormViewModel>();
        Assert.Equal(("Banca", "10"), (form.Nombre, form.Cantidad));
        form.Estado = "Regular";
        await Tap(form.GuardarCommand);
        lista = Vm<InventarioListViewModel>();
        var editado = lista.Items.Single();
        // Editing keeps the original creation date.
        Assert.Equal(("Regular", creado.FechaCreacion), (editado.Estado, editado.FechaCreacion));

        await Tap(lista.EliminarItemCommand, editado);
        // The confirmation prompt is answered by one of the "si" lines, and its text lands in
        // Screen.
        Assert.Contains("¿Deseas eliminar el ítem 'Banca'", Screen.ToString());
        Assert.False(lista.HayItems);
    }
}
