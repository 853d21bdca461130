/*
 * Part of the console stand-in for the WinUI host: the platform services that plain net10.0
 * leaves unimplemented. App data and preferences live in a folder (setting CBT_APPDATA), packaged
 * files are read beside the build output, the browser, share sheet, alerts and quitting become
 * console lines, and a do-nothing handler stands in for the native views.
 */
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Storage;

namespace ClientCBTMobile.ConsoleHost;

internal sealed class HostFileSystem(string appData) : IFileSystem
{
    public string AppDataDirectory => appData;
    public string CacheDirectory => Path.Combine(appData, "cache");

    public Task<Stream> OpenAppPackageFileAsync(string filename)
        => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename)
        => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

/// <summary>
/// Preferences kept as a small JSON file of invariant strings in the app data folder.
/// </summary>
internal sealed class HostPreferences(string appData) : IPreferences
{
    private readonly string _file = Path.Combine(appData, "preferences.json");
    private readonly object _gate = new();

    private Dictionary<string, string> Load()
        => File.Exists(_file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_file))! : new();

    private static string Key(string key, string? sharedName) => sharedName == null ? key : sharedName + "/" + key;

    public bool ContainsKey(string key, string? sharedName = null)
    {
        lock (_gate) return Load().ContainsKey(Key(key, sharedName));
    }

    public void Remove(string key, string? sharedName = null) => Change(all => all.Remove(Key(key, sharedName)));

    public void Clear(string? sharedName = null)
        => Change(all => all.Keys.Where(k => sharedName == null ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList().ForEach(k => all.Remove(k)));

    /// <summary>
    /// Any value is stored as its invariant string here, whereas MAUI's Preferences accepts only a
    /// fixed set of types and throws NotSupportedException for others.
    /// </summary>
    public void Set<T>(string key, T value, string? sharedName = null)
        => Change(all => all[Key(key, sharedName)] = Convert.ToString(value, CultureInfo.InvariantCulture)!);

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        lock (_gate)
            return Load().TryGetValue(Key(key, sharedName), out var text)
                ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
    }

    private void Change(Action<Dictionary<string, string>> change)
    {
        lock (_gate)
        {
            var all = Load();
            change(all);
            File.WriteAllText(_file, JsonSerializer.Serialize(all));
        }
    }
}

internal sealed class HostLauncher : ILauncher
{
    /// <summary>
    /// CanOpenAsync answers true for every URI here, whereas MAUI's launcher asks the platform
    /// whether some app can handle the URI's scheme.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

    public Task<bool> OpenAsync(Uri uri)
    {
        Console.WriteLine($"BROWSER {uri}");
        return Task.FromResult(true);
    }

    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        Console.WriteLine($"BROWSER {request.File!.FullPath}");
        return Task.FromResult(true);
    }

    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

internal sealed class HostShare : IShare
{
    public Task RequestAsync(ShareTextRequest request) => Print(request.Title, request.Text ?? request.Uri);

    public Task RequestAsync(ShareFileRequest request) => Print(request.Title, request.File!.FullPath);

    public Task RequestAsync(ShareMultipleFilesRequest request)
        => Print(request.Title, string.Join(", ", request.Files!.Select(f => f.FullPath)));

    private static Task Print(string? title, string? what)
    {
        Console.WriteLine($"SHARE {title}: {what}");
        return Task.CompletedTask;
    }
}

/// <summary>
/// The services MAUI asks the native side for; it adds the alert presenter to the app's own.
/// </summary>
internal sealed class HostContext(IServiceProvider services, Func<Page, AlertArguments, Task<bool>> alert)
    : IMauiContext, IServiceProvider, IKeyedServiceProvider
{
    public IServiceProvider Services => this;
    public IMauiHandlersFactory Handlers => services.GetRequiredService<IMauiHandlersFactory>();

    public object? GetService(Type serviceType) => services.GetService(serviceType);

    public object? GetKeyedService(Type serviceType, object? serviceKey)
        => serviceKey as string == "Microsoft.Maui.Controls.DisplayAlert"
            ? alert
            : (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey)
        => GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} for {serviceKey}");
}

/// <summary>
/// A native view that draws nothing; Invoke passes commands such as "Terminate" on.
/// </summary>
internal sealed class HostHandler(IMauiContext context, Action<string>? onInvoke = null) : IViewHandler
{
    public IElement? VirtualView { get; private set; }
    IView? IViewHandler.VirtualView => VirtualView as IView;
    public IMauiContext? MauiContext { get; private set; } = context;
    public object? PlatformView => null;
    public object? ContainerView => null;
    public bool HasContainer { get; set; }

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object? args = null) => onInvoke?.Invoke(command);
    public void DisconnectHandler() => VirtualView = null;
    /// <summary>
    /// Every view measures as zero size here and lays nothing out, unlike the platform handlers,
    /// which measure and arrange native controls.
    /// </summary>
    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
    public void PlatformArrange(Rect frame) { }
}

internal static class Essentials
{
    /// <summary>
    /// FileSystem.SetCurrent and the other setters are internal, so they are called by reflection.
    /// </summary>
    public static void Install(string appData)
    {
        Directory.CreateDirectory(appData);
        Set(typeof(FileSystem), "SetCurrent", new HostFileSystem(appData));
        Set(typeof(Preferences), "SetDefault", new HostPreferences(appData));
        Set(typeof(Launcher), "SetDefault", new HostLauncher());
        Set(typeof(Share), "SetDefault", new HostShare());
    }

    private static void Set(Type type, string method, object implementation)
        => type.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)!.Invoke(null, [implementation]);
}
