/*
 * Loads inventory items from InventarioService into a private master list, then builds the bound
 * Items collection from it by category and search text, with totals taken from the whole list.
 * Choosing a category or typing a search refilters the stored list without fetching again. Add,
 * edit, delete and logout commands navigate through Shell, and a successful delete reloads
 * everything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using WeldaNia.Mobile.Services;
using WeldaNia.Mobile.Models;

namespace WeldaNia.Mobile.ViewModels;

public partial class InventarioListViewModel : ObservableObject
{
    private readonly InventarioService _inventarioService;
    private readonly AuthService _authService;

    [ObservableProperty]
    private ObservableCollection<InventarioItemModel> _items = new();

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _hayItems;

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    [ObservableProperty]
    private bool _hasError;

    [ObservableProperty]
    private string _filtroCategoria = "Todas";

    [ObservableProperty]
    private string _searchQuery = string.Empty;

    [ObservableProperty]
    private int _totalItems;

    [ObservableProperty]
    private int _totalUnidades;

    [ObservableProperty]
    private decimal _valorTotalEstimado;

    /// <summary>
    /// Last fetched result; Items is always a filtered projection of this list, so filters can
    /// change without another service call.
    /// </summary>
    private List<InventarioItemModel> _todosLosItems = new();

    public ObservableCollection<string> CategoriasFiltro { get; } = new()
    {
        "Todas",
        "Mueble",
        "Liturgico",
        "Herramienta",
        "Vehiculo",
        "Inmueble",
        "Otro"
    };

    public InventarioListViewModel(InventarioService inventarioService, AuthService authService)
    {
        _inventarioService = inventarioService;
        _authService = authService;
    }

    [RelayCommand]
    public async Task CargarItemsAsync()
    {
        IsLoading = true;
        HasError = false;
        ErrorMessage = string.Empty;
        try
        {
            // The fetched list replaces the master list before filtering and totals run; if the
            // call throws, the previous list and Items stay as they were.
            _todosLosItems = await _inventarioService.ObtenerTodosAsync(null, null);
            AplicarFiltro();
            CalcularTotales();
        }
        catch (Exception ex)
        {
            ErrorMessage = $"Error al cargar inventario: {ex.Message}";
            HasError = true;
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    private async Task AgregarItemAsync()
    {
        await Shell.Current.GoToAsync("InventarioFormPage");
    }

    [RelayCommand]
    private async Task EditarItemAsync(InventarioItemModel item)
    {
        // Unlike AgregarItemAsync, this sends the item's Id as a string under the "ItemId"
        // navigation parameter.
        await Shell.Current.GoToAsync("InventarioFormPage", new Dictionary<string, object>
        {
            { "ItemId", item.Id.ToString() }
        });
    }

    [RelayCommand]
    private async Task EliminarItemAsync(InventarioItemModel item)
    {
        bool confirm = await Shell.Current.DisplayAlert(
            "Confirmar eliminación",
            $"¿Deseas eliminar el ítem '{item.Nombre}' del inventario?",
            "Sí, eliminar", "Cancelar");

        if (!confirm) return;

        IsLoading = true;
        var (ok, error) = await _inventarioService.EliminarAsync(item.Id);
        // IsLoading is cleared before the reload because CargarItemsAsync sets and clears it again
        // on its own.
        IsLoading = false;

        if (ok)
        {
            await CargarItemsAsync();
        }
        else
        {
            await Shell.Current.DisplayAlert("Error", error ?? "No se pudo eliminar el ítem.", "OK");
        }
    }

    [RelayCommand]
    private void SeleccionarCategoria(string categoria)
    {
        FiltroCategoria = categoria;
        AplicarFiltro();
    }

    [RelayCommand]
    private void Logout()
    {
        _authService.Logout();
        // The "//" prefix makes this an absolute Shell route.
        Shell.Current.GoToAsync("//LoginPage");
    }

    private void AplicarFiltro()
    {
        var filtrados = _todosLosItems.AsEnumerable();

        // "Todas" switches the category filter off; otherwise case is ignored, so "mueble" matches
        // "Mueble".
        if (!string.IsNullOrWhiteSpace(FiltroCategoria) && FiltroCategoria != "Todas")
        {
            filtrados = filtrados.Where(i =>
                i.Categoria.Equals(FiltroCategoria, StringComparison.OrdinalIgnoreCase));
        }

        if (!string.IsNullOrWhiteSpace(SearchQuery))
        {
            // The query is trimmed and lowercased once, then matched as a substring of four
            // lowercased fields, where a null field counts as no match; " Silla " matches a Nombre
            // of "SILLA plegable".
            var q = SearchQuery.Trim().ToLowerInvariant();
            filtrados = filtrados.Where(i =>
                (i.Nombre?.ToLowerInvariant().Contains(q) ?? false) ||
                (i.Descripcion?.ToLowerInvariant().Contains(q) ?? false) ||
                (i.CodigoIdentificador?.ToLowerInvariant().Contains(q) ?? false) ||
                (i.Proveedor?.ToLowerInvariant().Contains(q) ?? false));
        }

        // A new collection replaces Items instead of being edited in place, and HayItems follows
        // the filtered count.
        Items = new ObservableCollection<InventarioItemModel>(filtrados.ToList());
        HayItems = Items.Count > 0;
    }

    private void CalcularTotales()
    {
        // Totals use the unfiltered list. Items (Cantidad 2, ValorCompra 10) and (Cantidad 3, no
        // ValorCompra) give TotalItems 2, TotalUnidades 5 and ValorTotalEstimado 20.
        TotalItems = _todosLosItems.Count;
        TotalUnidades = _todosLosItems.Sum(i => i.Cantidad);
        ValorTotalEstimado = _todosLosItems
            .Where(i => i.ValorCompra.HasValue)
            .Sum(i => i.ValorCompra!.Value * i.Cantidad);
    }

    /// <summary>
    /// The toolkit calls this each time SearchQuery takes a new value, so the list refilters on
    /// every change.
    /// </summary>
    partial void OnSearchQueryChanged(string value)
    {
        AplicarFiltro();
    }
}
