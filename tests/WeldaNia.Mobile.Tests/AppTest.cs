/*
 * Sets up every UI test against a real API server and a freshly started phone app. The first use
 * of the class picks a free loopback port and exports it through environment variables, along with
 * a per-process device folder. Each test then wipes that folder, starts ApiServer on the port and
 * starts the phone. Helpers read the shown page's view model, run commands followed by Settle, and
 * script login and movement entry. Test parallelization is disabled because all tests share the
 * port, the variables and the folder.
 */
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using WeldaNia.Api;
using WeldaNia.Device;
using WeldaNia.Mobile.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WeldaNia.Mobile.Tests;

/// <summary>
/// Each test gets a fresh server stand-in on the one loopback address the app was pointed at,
/// and the app started on the phone stand-in, whose dialogs are all accepted.
/// </summary>
public abstract class AppTest : IAsyncLifetime
{
    protected static readonly string DeviceDir = Path.Combine(Path.GetTempPath(), $"weldania-tests-{Environment.ProcessId}");
    private static readonly string Url = ElegirUrl();
    private WebApplication? _server;
    protected readonly StringWriter Screen = new();
    protected Phone Phone = null!;

    private static string ElegirUrl()
    {
        // Port 0 lets the OS pick a free port, and the listener is stopped right away so the
        // server can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        Environment.SetEnvironmentVariable("WELDANIA_API_URL", url);
        Environment.SetEnvironmentVariable("WELDANIA_DEVICE_DIR", DeviceDir);
        return url;
    }

    public async Task InitializeAsync()
    {
        // Clears whatever a previous test stored; within one test the folder survives Iniciar
        // restarts.
        if (Directory.Exists(DeviceDir))
            Directory.Delete(DeviceDir, true);
        _server = ApiServer.Build(new[] { "--urls", Url });
        await _server.StartAsync();
        Phone = Iniciar();
    }

    public async Task DisposeAsync() => await _server!.DisposeAsync();

    /// <summary>
    /// Twenty "si" lines answer the phone's prompts with yes, and the same Screen collects output
    /// across restarts.
    /// </summary>
    protected Phone Iniciar() => Phone.Start(new StringReader(string.Concat(Enumerable.Repeat("si\n", 20))), Screen);

    protected T Vm<T>() => Assert.IsType<T>(Phone.Shown!.BindingContext);

    /// <summary>Runs a command as a tap does, then lets the phone show where it leads.</summary>
    protected async Task Tap(CommunityToolkit.Mvvm.Input.IAsyncRelayCommand command, object? parameter = null)
    {
        await command.ExecuteAsync(parameter);
        Phone.Settle();
    }

    protected async Task<MovimientosListViewModel> IngresarAsync(string password = "capilla2026")
    {
        var login = Vm<LoginViewModel>();
        login.Username = "tesorero";
        login.Password = password;
        await Tap(login.LoginCommand);
        return Vm<MovimientosListViewModel>();
    }

    protected async Task<MovimientosListViewModel> RegistrarAsync(MovimientosListViewModel lista, string tipo,
        string categoria, string descripcion, decimal monto, DateTime fecha)
    {
        await Tap(lista.AgregarMovimientoCommand);
        var form = Vm<MovimientoFormViewModel>();
        form.Tipo = tipo;
        form.CategoriaSeleccionada = form.Categorias.Single(c => c.Nombre == categoria);
        form.Descripcion = descripcion;
        form.Monto = monto.ToString();
        form.Fecha = fecha;
        await Tap(form.GuardarCommand);
        return Vm<MovimientosListViewModel>();
    }
}
