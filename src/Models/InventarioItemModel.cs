/*
 * An inventory item record with read-only helpers that turn its quantity, purchase value,
 * acquisition date, state and category into display text, colours and icons.
 */
namespace WeldaNia.Mobile.Models
{
    public class InventarioItemModel
    {
        public Guid Id                          { get; set; }
        public Guid InstitucionId               { get; set; }
        public string Nombre                    { get; set; } = string.Empty;
        public string Descripcion               { get; set; }
        public string Categoria                 { get; set; } = "Mueble";
        public string CodigoIdentificador       { get; set; }
        public int Cantidad                     { get; set; } = 1;
        public string Estado                    { get; set; } = "Bueno";
        public string NumeroSerie               { get; set; }
        public decimal? ValorCompra             { get; set; }
        public DateTime? FechaAdquisicion       { get; set; }
        public string Proveedor                 { get; set; }
        public string FotoPath                  { get; set; }
        public string Observaciones             { get; set; }
        public DateTime FechaCreacion           { get; set; }
        public DateTime FechaModificacion       { get; set; }

        // Helpers UI
        public string CantidadFormatted         => $"{Cantidad} {(Cantidad == 1 ? "unidad" : "unidades")}";
        /// <summary>
        /// N2 gives two decimals with the current culture's separators; for example, 1234.5 shows
        /// as "$1,234.50" under a culture using comma grouping, and null shows "Sin valor".
        /// </summary>
        public string ValorCompraFormatted      => ValorCompra.HasValue ? $"${ValorCompra.Value:N2}" : "Sin valor";
        /// <summary>
        /// A missing acquisition date shows a dash.
        /// </summary>
        public string FechaAdquisicionFormatted => FechaAdquisicion.HasValue
            ? FechaAdquisicion.Value.ToString("dd/MM/yyyy") : "-";

        /// <summary>
        /// State text is matched exactly and case-sensitively; any value outside the four known
        /// states, including null, falls to the default colour.
        /// </summary>
        public Microsoft.Maui.Graphics.Color EstadoColor => Estado switch
        {
            "Bueno"      => Microsoft.Maui.Graphics.Color.FromArgb("#2E7D32"),
            "Regular"    => Microsoft.Maui.Graphics.Color.FromArgb("#EF6C00"),
            "Malo"       => Microsoft.Maui.Graphics.Color.FromArgb("#C62828"),
            "DadoDeBaja" => Microsoft.Maui.Graphics.Color.FromArgb("#616161"),
            _            => Microsoft.Maui.Graphics.Color.FromArgb("#1565C0"),
        };

        /// <summary>
        /// Only "DadoDeBaja" is rewritten with spaces; every other state is shown as stored.
        /// </summary>
        public string EstadoLabel => Estado == "DadoDeBaja" ? "Dado de baja" : Estado;

        /// <summary>
        /// Unknown or null categories get the generic box icon.
        /// </summary>
        public string CategoriaIcon => Categoria switch
        {
            "Mueble"      => "🪑",
            "Inmueble"    => "🏛️",
            "Liturgico"   => "✝️",
            "Herramienta" => "🔧",
            "Vehiculo"    => "🚗",
            _             => "📦",
        };
    }
}
