/*
 * Monthly report data, meaning totals, balance, carried-over and cash balances, a per-category
 * summary and a movement list, each with formatted text and sign-based colours for display.
 */
namespace WeldaNia.Mobile.Models
{
    public class ReporteMensualModel
    {
        public int Mes                  { get; set; }
        public int Anio                 { get; set; }
        public bool PeriodoExiste       { get; set; }
        public bool PeriodoCerrado      { get; set; }
        public decimal TotalIngresos    { get; set; }
        public decimal TotalEgresos     { get; set; }
        /// <summary>
        /// Balance and SaldoEnCaja are taken as supplied; nothing here derives them from the
        /// totals.
        /// </summary>
        public decimal Balance          { get; set; }
        public decimal SaldoAnterior    { get; set; }
        public decimal SaldoEnCaja      { get; set; }

        /// <summary>
        /// Each formatted value puts a dollar sign before a culture-dependent N2 number, so -50
        /// renders as "$-50.00" where the culture uses a leading minus.
        /// </summary>
        public string TotalIngresosFormatted => $"${TotalIngresos:N2}";
        public string TotalEgresosFormatted  => $"${TotalEgresos:N2}";
        public string BalanceFormatted       => $"${Balance:N2}";
        public string SaldoAnteriorFormatted => $"${SaldoAnterior:N2}";
        public string SaldoEnCajaFormatted   => $"${SaldoEnCaja:N2}";

        /// <summary>
        /// Zero counts as non-negative and takes the same colour as a surplus.
        /// </summary>
        public Microsoft.Maui.Graphics.Color BalanceColor =>
            Balance >= 0
                ? Microsoft.Maui.Graphics.Color.FromArgb("#2E7D32")
                : Microsoft.Maui.Graphics.Color.FromArgb("#C62828");

        /// <summary>
        /// Follows the same zero rule as BalanceColor, but non-negative cash uses a different
        /// colour from the one BalanceColor uses.
        /// </summary>
        public Microsoft.Maui.Graphics.Color SaldoEnCajaColor =>
            SaldoEnCaja >= 0
                ? Microsoft.Maui.Graphics.Color.FromArgb("#1565C0")
                : Microsoft.Maui.Graphics.Color.FromArgb("#C62828");

        /// <summary>
        /// The lists start empty, so a report built without them binds to empty lists rather than
        /// null.
        /// </summary>
        public List<ReporteCategoriaModel> ResumenPorCategoria { get; set; } = new();
        public List<ReporteMovimientoModel> Movimientos        { get; set; } = new();
    }

    public class ReporteCategoriaModel
    {
        public Guid CategoriaId         { get; set; }
        public string Categoria         { get; set; } = string.Empty;
        public string Tipo              { get; set; } = string.Empty;
        public decimal Total            { get; set; }

        public string TotalFormatted    => $"${Total:N2}";

        /// <summary>
        /// Only the exact text "Ingreso" gets the income colour; any other Tipo, including an empty
        /// one, is coloured like an expense.
        /// </summary>
        public Microsoft.Maui.Graphics.Color TipoColor =>
            Tipo == "Ingreso"
                ? Microsoft.Maui.Graphics.Color.FromArgb("#2E7D32")
                : Microsoft.Maui.Graphics.Color.FromArgb("#C62828");
    }

    public class ReporteMovimientoModel
    {
        public Guid Id                  { get; set; }
        public DateTime Fecha           { get; set; }
        public string Descripcion       { get; set; } = string.Empty;
        public decimal Monto            { get; set; }
        public string Tipo              { get; set; } = string.Empty;
        public string Categoria         { get; set; } = string.Empty;
        public Guid UserId              { get; set; }

        /// <summary>
        /// Uses a fixed day-first pattern and drops the time part.
        /// </summary>
        public string FechaFormatted    => Fecha.ToString("dd/MM/yyyy");
        public string MontoFormatted    => $"${Monto:N2}";
    }
}
