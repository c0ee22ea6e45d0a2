// Part of the server stand-in: the in-memory store, its seed and the monthly report.
using System.Collections.Concurrent;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace WeldaNia.Api;

public record Credenciales(string? Username, string? Password);

public record Categoria(Guid Id, string Nombre, string Tipo);

public class Usuario
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Username { get; set; } = "";
    public string? NombreCompleto { get; set; }
    public string? Email { get; set; }
    public string? Telefono { get; set; }
    public List<string> Roles { get; set; } = new();
}

public class Institucion
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Nombre { get; set; } = "";
    public string? NombreParroquia { get; set; }
    public string? Direccion { get; set; }
    public string? Ciudad { get; set; }
    public string? Telefono { get; set; }
    public string? Email { get; set; }
    public string? LogoPath { get; set; }
    public string? ResponsableNombre { get; set; }
    public string? ResponsableCargo { get; set; }
    public bool Activa { get; set; } = true;
}

public class Movimiento
{
    public Guid Id { get; set; }
    public DateTime Fecha { get; set; }
    public string? Descripcion { get; set; }
    public decimal Monto { get; set; }
    public string? Tipo { get; set; }
    public Guid CategoriaId { get; set; }
    public string? CategoriaNombre { get; set; }
}

public class ItemInventario
{
    public Guid Id { get; set; }
    public Guid InstitucionId { get; set; }
    public string? Nombre { get; set; }
    public string? Descripcion { get; set; }
    public string? Categoria { get; set; }
    public string? CodigoIdentificador { get; set; }
    public int Cantidad { get; set; }
    public string? Estado { get; set; }
    public string? NumeroSerie { get; set; }
    public decimal? ValorCompra { get; set; }
    public DateTime? FechaAdquisicion { get; set; }
    public string? Proveedor { get; set; }
    public string? FotoPath { get; set; }
    public string? Observaciones { get; set; }
    public DateTime FechaCreacion { get; set; }
    public DateTime FechaModificacion { get; set; }
}

public class Datos
{
    public const string Password = "capilla2026";

    public Usuario Usuario { get; } = new()
    {
        Username = "tesorero",
        NombreCompleto = "María Fernández",
        Email = "tesoreria@capilla.example",
        Roles = { "Tesorero" }
    };

    public Institucion Institucion { get; } = new()
    {
        Nombre = "Capilla San José",
        NombreParroquia = "Parroquia Nuestra Señora del Valle",
        Direccion = "Av. Belgrano 450",
        Ciudad = "Córdoba",
        Telefono = "0351 555-0142",
        Email = "capilla@capilla.example",
        ResponsableNombre = "Pbro. Juan Pérez",
        ResponsableCargo = "Párroco"
    };

    public List<Categoria> Categorias { get; } = new[]
    {
        ("Colecta", "Ingreso"), ("Donación", "Ingreso"), ("Eventos", "Ingreso"),
        ("Servicios", "Egreso"), ("Mantenimiento", "Egreso"), ("Insumos", "Egreso")
    }.Select(c => new Categoria(Guid.NewGuid(), c.Item1, c.Item2)).ToList();

    public ConcurrentDictionary<string, Usuario> Sesiones { get; } = new();
    public Dictionary<Guid, Movimiento> Movimientos { get; } = new();
    public Dictionary<Guid, ItemInventario> Inventario { get; } = new();

    /// <summary>Runs one read or write of the stores at a time.</summary>
    public T Lock<T>(Func<T> accion)
    {
        lock (this) return accion();
    }
}

public static class Reporte
{
    public static object Calcular(Datos data, int mes, int anio)
    {
        var inicio = new DateTime(anio, mes, 1);
        var delMes = data.Movimientos.Values.Where(m => m.Fecha >= inicio && m.Fecha < inicio.AddMonths(1))
            .OrderBy(m => m.Fecha).ToList();
        decimal Suma(IEnumerable<Movimiento> ms, string tipo) => ms.Where(m => m.Tipo == tipo).Sum(m => m.Monto);
        var anteriores = data.Movimientos.Values.Where(m => m.Fecha < inicio).ToList();
        var ingresos = Suma(delMes, "Ingreso");
        var egresos = Suma(delMes, "Egreso");
        var saldoAnterior = Suma(anteriores, "Ingreso") - Suma(anteriores, "Egreso");
        var hoy = DateTime.Today;

        return new
        {
            mes,
            anio,
            periodoExiste = delMes.Count > 0,
            periodoCerrado = delMes.Count > 0 && inicio.AddMonths(1) <= new DateTime(hoy.Year, hoy.Month, 1),
            totalIngresos = ingresos,
            totalEgresos = egresos,
            balance = ingresos - egresos,
            saldoAnterior,
            saldoEnCaja = saldoAnterior + ingresos - egresos,
            resumenPorCategoria = delMes.GroupBy(m => (m.CategoriaId, m.CategoriaNombre, m.Tipo))
                .Select(g => new { categoriaId = g.Key.CategoriaId, categoria = g.Key.CategoriaNombre, tipo = g.Key.Tipo, total = g.Sum(m => m.Monto) })
                .OrderBy(c => c.tipo).ThenBy(c => c.categoria).ToList(),
            movimientos = delMes.Select(m => new
            {
                m.Id, m.Fecha, m.Descripcion, m.Monto, m.Tipo, categoria = m.CategoriaNombre, userId = data.Usuario.Id
            }).ToList()
        };
    }

    /// <summary>The same report as a one-page (or longer) PDF document.</summary>
    public static byte[] Pdf(string institucion, dynamic r)
    {
        var lineas = new List<string>
        {
            institucion,
            $"Reporte mensual {r.mes:00}/{r.anio}",
            "",
            $"Ingresos: ${r.totalIngresos:N2}",
            $"Egresos: ${r.totalEgresos:N2}",
            $"Balance: ${r.balance:N2}",
            $"Saldo anterior: ${r.saldoAnterior:N2}",
            $"Saldo en caja: ${r.saldoEnCaja:N2}",
            "",
            "Resumen por categoría"
        };
        foreach (var c in r.resumenPorCategoria)
            lineas.Add($"{c.tipo} - {c.categoria}: ${c.total:N2}");
        lineas.Add("");
        lineas.Add("Movimientos");
        foreach (var m in r.movimientos)
            lineas.Add($"{m.Fecha:dd/MM/yyyy} {m.Tipo} {m.Descripcion} ({m.categoria}): ${m.Monto:N2}");

        var documento = new PdfDocument();
        var fuente = new XFont("DejaVu Sans", 11);
        XGraphics? pagina = null;
        double y = 0;
        foreach (var linea in lineas)
        {
            if (pagina == null || y > 800)
            {
                pagina = XGraphics.FromPdfPage(documento.AddPage());
                y = 50;
            }
            pagina.DrawString(linea, fuente, XBrushes.Black, new XPoint(50, y));
            y += 18;
        }
        using var salida = new MemoryStream();
        documento.Save(salida);
        return salida.ToArray();
    }
}
