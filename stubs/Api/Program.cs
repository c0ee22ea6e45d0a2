// Stand-in for the chapel's server, which can't be had here: a small in-memory ASP.NET Core app
// doing the real work of the contract in shared/DESIGN.md. It seeds one account, the institution
// and the categories; movements and inventory are whatever the user enters.

namespace WeldaNia.Api;

public static class ApiServer
{
    public static void Main(string[] args) => Build(args).Run();

    /// <summary>Listens on http://127.0.0.1:5080 unless --urls says otherwise.</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (builder.Configuration["urls"] == null)
            builder.WebHost.UseUrls("http://127.0.0.1:5080");
        var app = builder.Build();
        var data = new Datos();

        app.Use(async (context, next) =>
        {
            if (context.Request.Path != "/api/auth/login")
            {
                var header = context.Request.Headers.Authorization.ToString();
                if (!header.StartsWith("Bearer ") || !data.Sesiones.TryGetValue(header[7..], out var usuario))
                {
                    context.Response.StatusCode = 401;
                    await context.Response.WriteAsJsonAsync(new { message = "Sesión no válida. Inicie sesión nuevamente." });
                    return;
                }
                context.Items["usuario"] = usuario;
            }
            await next();
        });

        app.MapPost("/api/auth/login", (Credenciales c) =>
        {
            if (c.Username != data.Usuario.Username || c.Password != Datos.Password)
                return Error("Usuario o contraseña incorrectos.", 401);
            var token = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));
            data.Sesiones[token] = data.Usuario;
            return Results.Ok(new { token });
        });
        app.MapGet("/api/perfil", (HttpContext context) => context.Items["usuario"]);
        app.MapGet("/api/institucion", () => data.Institucion);
        app.MapGet("/api/categorias", () => data.Categorias);

        app.MapGet("/api/movimientos", (int? mes, int? anio) => data.Lock(() =>
            data.Movimientos.Values
                .Where(m => mes == null || (m.Fecha.Month == mes && m.Fecha.Year == anio))
                .OrderByDescending(m => m.Fecha).ToList()));
        app.MapGet("/api/movimientos/{id:guid}", (Guid id) =>
            data.Lock(() => data.Movimientos.GetValueOrDefault(id)) is { } m ? Results.Ok(m) : NoEncontrado());
        app.MapPost("/api/movimientos", (Movimiento m) => GuardarMovimiento(data, Guid.NewGuid(), m, true));
        app.MapPut("/api/movimientos/{id:guid}", (Guid id, Movimiento m) => GuardarMovimiento(data, id, m, false));
        app.MapDelete("/api/movimientos/{id:guid}", (Guid id) =>
            data.Lock(() => data.Movimientos.Remove(id)) ? Results.NoContent() : NoEncontrado());

        app.MapGet("/api/inventario", (string? categoria, string? busqueda) => data.Lock(() =>
            data.Inventario.Values
                .Where(i => string.IsNullOrEmpty(categoria) || i.Categoria == categoria)
                .Where(i => string.IsNullOrEmpty(busqueda) || new[] { i.Nombre, i.Descripcion, i.CodigoIdentificador, i.Proveedor }
                    .Any(t => t?.Contains(busqueda, StringComparison.OrdinalIgnoreCase) == true))
                .OrderBy(i => i.Nombre).ToList()));
        app.MapGet("/api/inventario/{id:guid}", (Guid id) =>
            data.Lock(() => data.Inventario.GetValueOrDefault(id)) is { } i ? Results.Ok(i) : NoEncontrado());
        app.MapPost("/api/inventario", (ItemInventario i) => GuardarItem(data, Guid.NewGuid(), i, true));
        app.MapPut("/api/inventario/{id:guid}", (Guid id, ItemInventario i) => GuardarItem(data, id, i, false));
        app.MapDelete("/api/inventario/{id:guid}", (Guid id) =>
            data.Lock(() => data.Inventario.Remove(id)) ? Results.NoContent() : NoEncontrado());

        app.MapGet("/api/reportes/mensual", (int mes, int anio) => data.Lock(() => Reporte.Calcular(data, mes, anio)));
        app.MapGet("/api/reportes/mensual/pdf", (int mes, int anio) =>
            Results.File(Reporte.Pdf(data.Institucion.Nombre, data.Lock(() => Reporte.Calcular(data, mes, anio))),
                "application/pdf", $"Reporte_{anio}_{mes:00}.pdf"));
        return app;
    }

    private static IResult Error(string message, int status = 400) => Results.Json(new { message }, statusCode: status);

    private static IResult NoEncontrado() => Error("No encontrado.", 404);

    private static IResult GuardarMovimiento(Datos data, Guid id, Movimiento m, bool nuevo)
    {
        var categoria = data.Categorias.FirstOrDefault(c => c.Id == m.CategoriaId);
        if (string.IsNullOrWhiteSpace(m.Descripcion)) return Error("La descripción es obligatoria.");
        if (m.Monto <= 0) return Error("El monto debe ser mayor a 0.");
        if (m.Tipo is not ("Ingreso" or "Egreso")) return Error("El tipo debe ser Ingreso o Egreso.");
        if (categoria == null) return Error("La categoría no existe.");

        m.Id = id;
        m.CategoriaNombre = categoria.Nombre;
        return data.Lock(() =>
        {
            if (!nuevo && !data.Movimientos.ContainsKey(id)) return NoEncontrado();
            data.Movimientos[id] = m;
            return nuevo ? Results.Created($"/api/movimientos/{id}", m) : Results.NoContent();
        });
    }

    private static IResult GuardarItem(Datos data, Guid id, ItemInventario i, bool nuevo)
    {
        if (string.IsNullOrWhiteSpace(i.Nombre)) return Error("El nombre es obligatorio.");
        if (i.Cantidad < 1) return Error("La cantidad debe ser al menos 1.");

        return data.Lock(() =>
        {
            if (!nuevo && !data.Inventario.ContainsKey(id)) return NoEncontrado();
            i.Id = id;
            i.InstitucionId = data.Institucion.Id;
            i.FechaModificacion = DateTime.Now;
            i.FechaCreacion = nuevo ? i.FechaModificacion : data.Inventario[id].FechaCreacion;
            data.Inventario[id] = i;
            return nuevo ? Results.Created($"/api/inventario/{id}", i) : Results.NoContent();
        });
    }
}
