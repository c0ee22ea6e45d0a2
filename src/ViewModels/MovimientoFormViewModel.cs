/*
 * Backs the cash movement form. The navigation query can switch it to edit mode. CargarAsync then
 * fetches all categories and, when editing, the movement. The save command validates the fields
 * and builds a new MovimientoModel to post or put. The categories offered are those whose Tipo
 * matches the selected Tipo; they are rebuilt whenever Tipo changes, which clears the selection.
 * Errors land in ErrorMessage and HasError, and a successful save or a cancel goes back one page.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WeldaNia.Mobile.Models;
using WeldaNia.Mobile.Services;

namespace WeldaNia.Mobile.ViewModels;

/// <summary>
/// New movement, or edit when the query brings a MovimientoId.
/// </summary>
public partial class MovimientoFormViewModel : ObservableObject, IQueryAttributable
{
    private readonly MovimientosService _movimientosService;
    private readonly CategoriasService _categoriasService;
    private Guid? _movimientoId;
    /// <summary>
    /// Every category fetched from the server; Categorias is filtered from this list without
    /// another call.
    /// </summary>
    private List<CategoriaModel> _todasLasCategorias = new();

    public List<string> Tipos { get; } = new() { "Ingreso", "Egreso" };

    [ObservableProperty]
    private string _titulo = "Nuevo movimiento";

    [ObservableProperty]
    private string _tipo = "Ingreso";

    [ObservableProperty]
    private ObservableCollection<CategoriaModel> _categorias = new();

    [ObservableProperty]
    private CategoriaModel? _categoriaSeleccionada;

    [ObservableProperty]
    private string _descripcion = string.Empty;

    [ObservableProperty]
    private string _monto = string.Empty;

    [ObservableProperty]
    private DateTime _fecha = DateTime.Today;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _hasError;

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    public MovimientoFormViewModel(MovimientosService movimientosService, CategoriasService categoriasService)
    {
        _movimientosService = movimientosService;
        _categoriasService = categoriasService;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("MovimientoId", out var id) && Guid.TryParse(id?.ToString(), out var guid))
        {
            _movimientoId = guid;
            Titulo = "Editar movimiento";
        }
    }

    /// <summary>
    /// Loads the categories and, when editing, the movement into the fields.
    /// </summary>
    public async Task CargarAsync()
    {
        IsLoading = true;
        HasError = false;
        try
        {
            // The default Tipo has not changed yet, so OnTipoChanged has not run; this explicit
            // call builds the first filtered list.
            _todasLasCategorias = await _categoriasService.ObtenerTodasAsync();
            ActualizarCategorias();
            if (_movimientoId.HasValue)
            {
                var movimiento = await _movimientosService.ObtenerPorIdAsync(_movimientoId.Value);
                // Tipo must be set before the category. A change of Tipo rebuilds the list and
                // clears the selection, which would wipe a category chosen earlier.
                Tipo = movimiento.Tipo;
                // Matched by Id within the filtered list. A category of another Tipo, or one the
                // server no longer returns, leaves the selection empty, and saving then asks for
                // one.
                CategoriaSeleccionada = Categorias.FirstOrDefault(c => c.Id == movimiento.CategoriaId);
                Descripcion = movimiento.Descripcion;
                Monto = movimiento.Monto.ToString();
                Fecha = movimiento.Fecha;
            }
        }
        catch (Exception ex)
        {
            MostrarError($"Error al cargar el movimiento: {ex.Message}");
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// The toolkit calls this only when the new value differs from the old, so choosing the same
    /// Tipo again keeps the selection.
    /// </summary>
    partial void OnTipoChanged(string value) => ActualizarCategorias();

    private void ActualizarCategorias()
    {
        // A new collection is assigned instead of editing the old one, so the Categorias change
        // notification reaches the bindings.
        Categorias = new ObservableCollection<CategoriaModel>(_todasLasCategorias.Where(c => c.Tipo == Tipo));
        // A category of the other kind would not fit the new Tipo, so the user has to choose
        // again.
        CategoriaSeleccionada = null;
    }

    [RelayCommand]
    private async Task GuardarAsync()
    {
        if (string.IsNullOrWhiteSpace(Descripcion))
        {
            MostrarError("Ingrese una descripción.");
            return;
        }
        // "150" and "0.5" pass, while "0", "-10" and non-numeric text fail.
        if (!decimal.TryParse(Monto, out var monto) || monto <= 0)
        {
            MostrarError("Ingrese un monto mayor a 0.");
            return;
        }
        if (CategoriaSeleccionada == null)
        {
            MostrarError("Seleccione una categoría.");
            return;
        }

        // A new movement carries Guid.Empty as its id. An edit carries the id from the query,
        // which ActualizarAsync also puts in the URL.
        var movimiento = new MovimientoModel
        {
            Id = _movimientoId ?? Guid.Empty,
            Fecha = Fecha,
            Descripcion = Descripcion.Trim(),
            Monto = monto,
            Tipo = Tipo,
            CategoriaId = CategoriaSeleccionada.Id,
            CategoriaNombre = CategoriaSeleccionada.Nombre
        };

        IsLoading = true;
        HasError = false;
        // EnviarAsync reports connection failures in the returned pair, so this needs no try
        // block.
        var (ok, error) = _movimientoId.HasValue
            ? await _movimientosService.ActualizarAsync(movimiento)
            : await _movimientosService.CrearAsync(movimiento);
        IsLoading = false;

        if (ok)
            await Shell.Current.GoToAsync("..");
        else
            MostrarError(error ?? "No se pudo guardar el movimiento.");
    }

    [RelayCommand]
    private Task CancelarAsync() => Shell.Current.GoToAsync("..");

    private void MostrarError(string mensaje)
    {
        ErrorMessage = mensaje;
        HasError = true;
    }
}
