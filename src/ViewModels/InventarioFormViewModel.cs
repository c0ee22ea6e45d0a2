/*
 * Backs the inventory item form. ApplyQueryAttributes switches to edit mode from the navigation
 * query, and CargarAsync, called by the page when it appears, fetches the item in that mode. The
 * save command validates the text fields, copies them onto the held item and either puts or posts
 * it. Numeric fields are held as text so any input can be typed; they are checked only on save.
 * Load and save errors go to ErrorMessage and HasError instead of being thrown, and a successful
 * save or a cancel goes back one page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WeldaNia.Mobile.Models;
using WeldaNia.Mobile.Services;

namespace WeldaNia.Mobile.ViewModels;

/// <summary>
/// New inventory item, or edit when the query brings an ItemId.
/// </summary>
public partial class InventarioFormViewModel : ObservableObject, IQueryAttributable
{
    private readonly InventarioService _inventarioService;
    /// <summary>
    /// Holds the server's copy when editing, or a new instance otherwise; saving sends this object
    /// rather than one built from scratch.
    /// </summary>
    private InventarioItemModel _item = new();
    /// <summary>
    /// Null means create; only ApplyQueryAttributes sets it.
    /// </summary>
    private Guid? _itemId;

    /// <summary>
    /// Fixed choices for Categoria; the field defaults to the first one, "Mueble".
    /// </summary>
    public List<string> Categorias { get; } = new()
    {
        "Mueble", "Liturgico", "Herramienta", "Vehiculo", "Inmueble", "Otro"
    };

    /// <summary>
    /// Fixed choices for Estado, whose default "Bueno" is the first entry.
    /// </summary>
    public List<string> Estados { get; } = new() { "Bueno", "Regular", "Malo", "DadoDeBaja" };

    [ObservableProperty]
    private string _titulo = "Nuevo ítem";

    [ObservableProperty]
    private string _nombre = string.Empty;

    [ObservableProperty]
    private string _descripcion = string.Empty;

    [ObservableProperty]
    private string _categoria = "Mueble";

    [ObservableProperty]
    private string _codigoIdentificador = string.Empty;

    /// <summary>
    /// Kept as text rather than int so the entry can hold anything while the user types;
    /// GuardarAsync parses it.
    /// </summary>
    [ObservableProperty]
    private string _cantidad = "1";

    [ObservableProperty]
    private string _estado = "Bueno";

    [ObservableProperty]
    private string _numeroSerie = string.Empty;

    [ObservableProperty]
    private string _valorCompra = string.Empty;

    [ObservableProperty]
    private DateTime? _fechaAdquisicion;

    [ObservableProperty]
    private string _proveedor = string.Empty;

    [ObservableProperty]
    private string _observaciones = string.Empty;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _hasError;

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    public InventarioFormViewModel(InventarioService inventarioService)
    {
        _inventarioService = inventarioService;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The id may arrive as a string or a Guid: ToString followed by TryParse accepts either. A
        // missing or unparsable value leaves the form in create mode.
        if (query.TryGetValue("ItemId", out var id) && Guid.TryParse(id?.ToString(), out var guid))
        {
            _itemId = guid;
            Titulo = "Editar ítem";
        }
    }

    /// <summary>
    /// When editing, loads the item into the fields; a new item keeps the defaults.
    /// </summary>
    public async Task CargarAsync()
    {
        // A new item has nothing to fetch, so the field defaults stay.
        if (!_itemId.HasValue) return;

        IsLoading = true;
        HasError = false;
        try
        {
            _item = await _inventarioService.ObtenerPorIdAsync(_itemId.Value);
            Nombre = _item.Nombre;
            Descripcion = _item.Descripcion ?? string.Empty;
            Categoria = _item.Categoria;
            CodigoIdentificador = _item.CodigoIdentificador ?? string.Empty;
            Cantidad = _item.Cantidad.ToString();
            Estado = _item.Estado;
            NumeroSerie = _item.NumeroSerie ?? string.Empty;
            // A missing value becomes an empty field, which GuardarAsync turns back into null.
            ValorCompra = _item.ValorCompra?.ToString() ?? string.Empty;
            FechaAdquisicion = _item.FechaAdquisicion;
            Proveedor = _item.Proveedor ?? string.Empty;
            Observaciones = _item.Observaciones ?? string.Empty;
        }
        catch (Exception ex)
        {
            MostrarError($"Error al cargar el ítem: {ex.Message}");
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    private async Task GuardarAsync()
    {
        if (string.IsNullOrWhiteSpace(Nombre))
        {
            MostrarError("Ingrese el nombre del ítem.");
            return;
        }
        // "3" passes. "0", "-2", "2.5" and a blank all fail: TryParse rejects non-integers and the
        // range check rejects anything below 1.
        if (!int.TryParse(Cantidad, out var cantidad) || cantidad < 1)
        {
            MostrarError("La cantidad debe ser un número entero mayor o igual a 1.");
            return;
        }
        decimal? valor = null;
        if (!string.IsNullOrWhiteSpace(ValorCompra))
        {
            // Parsed with the current culture, the same one ToString used on load, so a loaded
            // value reads back unchanged.
            if (!decimal.TryParse(ValorCompra, out var v))
            {
                MostrarError("El valor de compra debe ser un número.");
                return;
            }
            valor = v;
        }

        // Fields the form does not show (photo, institution, dates kept by the server) stay as loaded.
        _item.Nombre = Nombre.Trim();
        _item.Descripcion = Descripcion;
        _item.Categoria = Categoria;
        _item.CodigoIdentificador = CodigoIdentificador;
        _item.Cantidad = cantidad;
        _item.Estado = Estado;
        _item.NumeroSerie = NumeroSerie;
        _item.ValorCompra = valor;
        _item.FechaAdquisicion = FechaAdquisicion;
        _item.Proveedor = Proveedor;
        _item.Observaciones = Observaciones;

        // No try block is needed here because EnviarAsync catches connection failures and returns
        // them as the error text.
        IsLoading = true;
        HasError = false;
        var (ok, error) = _itemId.HasValue
            ? await _inventarioService.ActualizarAsync(_item)
            : await _inventarioService.CrearAsync(_item);
        IsLoading = false;

        // ".." pops back to the page that opened the form.
        if (ok)
            await Shell.Current.GoToAsync("..");
        else
            MostrarError(error ?? "No se pudo guardar el ítem.");
    }

    [RelayCommand]
    private Task CancelarAsync() => Shell.Current.GoToAsync("..");

    private void MostrarError(string mensaje)
    {
        ErrorMessage = mensaje;
        HasError = true;
    }
}
