// Part of the phone stand-in: what the platform gives a MAUI app (dispatcher, do-nothing
// handlers, dialogs, Preferences, SecureStorage, FileSystem, Launcher), kept in files under one folder.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace WeldaNia.Device;

/// <summary>Runs dispatched work at once on the calling thread.</summary>
class InlineDispatcher : IDispatcherProvider, IDispatcher
{
    public IDispatcher GetForCurrentThread() => this;
    public bool IsDispatchRequired => false;
    public bool Dispatch(Action action) { action(); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        // The delayed action runs on a thread-pool thread, not on a UI thread as with MAUI's
        // dispatcher.
        Task.Delay(delay).ContinueWith(_ => action());
        return true;
    }
    /// <summary>
    /// MAUI returns a working IDispatcherTimer here; this stub throws instead.
    /// </summary>
    public IDispatcherTimer CreateTimer() => throw new NotSupportedException("No timers on this device.");
}

/// <summary>Makes a window, shell or page count as shown.</summary>
class NullWindowHandler() : ElementHandler<IElement, object>(new PropertyMapper<IElement, NullWindowHandler>())
{
    /// <summary>
    /// The platform element is a bare object and the mapper is empty, so no property change reaches
    /// any native control, unlike MAUI handlers, which create and update real platform views.
    /// </summary>
    protected override object CreatePlatformElement() => new();
}

class NullViewHandler() : ViewHandler<IView, object>(new PropertyMapper<IView, NullViewHandler>())
{
    protected override object CreatePlatformView() => new();
}

/// <summary>The app's services, plus the keyed service that answers DisplayAlert.</summary>
class DeviceServices(IServiceProvider app, Func<string, string, bool> answer) : IKeyedServiceProvider
{
    public object? GetService(Type serviceType) => app.GetService(serviceType);

    public object? GetKeyedService(Type serviceType, object? serviceKey) =>
        serviceKey as string == "Microsoft.Maui.Controls.DisplayAlert"
            ? new Func<Page, AlertArguments, Task<bool>>((_, a) => Task.FromResult(answer(a.Title, a.Message)))
            : (app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType}");
}

/// <summary>A dictionary of strings kept as JSON in one file.</summary>
class FileStore(string path)
{
    private readonly Dictionary<string, string> _values = File.Exists(path)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))!
        : new();

    public string? this[string key]
    {
        get { lock (_values) return _values.GetValueOrDefault(key); }
        set
        {
            lock (_values)
            {
                if (value == null) _values.Remove(key); else _values[key] = value;
                File.WriteAllText(path, JsonSerializer.Serialize(_values));
            }
        }
    }

    public void Clear()
    {
        lock (_values) _values.Clear();
        File.Delete(path);
    }
}

class DevicePreferences(FileStore store) : IPreferences
{
    public bool ContainsKey(string key, string? sharedName = null) => store[key] != null;
    public void Remove(string key, string? sharedName = null) => store[key] = null;
    public void Clear(string? sharedName = null) => store.Clear();
    /// <summary>
    /// The sharedName argument is ignored: every name shares one file, while MAUI keeps a separate
    /// store for each shared name.
    /// </summary>
    public void Set<T>(string key, T value, string? sharedName = null) =>
        store[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        store[key] is { } text ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
}

/// <summary>
/// Values are kept as plain JSON text, whereas MAUI's SecureStorage encrypts them with the
/// platform's key store.
/// </summary>
class DeviceSecureStorage(FileStore store) : ISecureStorage
{
    public Task<string?> GetAsync(string key) => Task.FromResult(store[key]);
    public Task SetAsync(string key, string value) { store[key] = value; return Task.CompletedTask; }
    public bool Remove(string key) { var had = store[key] != null; store[key] = null; return had; }
    public void RemoveAll() => store.Clear();
}

class DeviceFileSystem(string folder) : IFileSystem
{
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(folder, "cache")).FullName;
    public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(folder, "data")).FullName;
    /// <summary>
    /// No file is bundled here: existence is always false and opening throws FileNotFoundException,
    /// unlike MAUI, which reads files packaged with the app.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) => throw new FileNotFoundException(filename);
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(false);
}

/// <summary>Opens nothing: says what it was asked to open.</summary>
class DeviceLauncher(TextWriter output) : ILauncher
{
    /// <summary>
    /// Any URI counts as openable, whereas MAUI asks the platform whether some app can handle it.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) => Abrir(uri.ToString());
    public Task<bool> OpenAsync(OpenFileRequest request) => Abrir(request.File!.FullPath);
    public Task<bool> TryOpenAsync(Uri uri) => Abrir(uri.ToString());

    private Task<bool> Abrir(string what)
    {
        output.WriteLine($"(el teléfono abre: {what})");
        return Task.FromResult(true);
    }
}

static class Platform
{
    /// <summary>The Essentials set their implementations through internal static methods.</summary>
    public static void SetDefault(Type type, string method, object implementation) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!
            .Invoke(null, new[] { implementation });
}
