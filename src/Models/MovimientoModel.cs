/*
 * Plain data shapes for one cash movement and one category as the server sends and receives them,
 * plus helpers for showing a movement. MovimientoFormViewModel matches a category's Tipo against
 * the movement's Tipo, so only categories of that kind are offered.
 */
namespace WeldaNia.Mobile.Models
{
    public class MovimientoModel
    {
        public Guid Id                  { get; set; }
        public DateTime Fecha           { get; set; }
        public string Descripcion       { get; set; } = string.Empty;
        public decimal Monto            { get; set; }
        public string Tipo              { get; set; } = string.Empty;
        public Guid CategoriaId         { get; set; }
        public string CategoriaNombre   { get; set; } = string.Empty;

        public string FechaFormatted    => Fecha.ToString("dd/MM/yyyy");
        /// <summary>
        /// Formats with the current culture, e.g. 1234.5 becomes "$1,234.50" under a culture that
        /// uses a comma group separator.
        /// </summary>
        public string MontoFormatted    => $"${Monto:N2}";
        /// <summary>
        /// Any Tipo other than exactly "Ingreso", including an empty one, gets the down arrow here
        /// and the red colour below.
        /// </summary>
        public string TipoIcon          => Tipo == "Ingreso" ? "⬆" : "⬇";

        public Microsoft.Maui.Graphics.Color TipoColor =>
            Tipo == "Ingreso"
                ? Microsoft.Maui.Graphics.Color.FromArgb("#2E7D32")
                : Microsoft.Maui.Graphics.Color.FromArgb("#C62828");
    }

    public class CategoriaModel
    {
        public Guid Id                  { get; set; }
        public string Nombre            { get; set; } = string.Empty;
        public string Tipo              { get; set; } = string.Empty;
    }
}
