// The phone's platform services: what MAUI's Essentials would ask the device for. On plain
// net10.0 they throw, so the phone supplies them; what would leave the app (browser, launcher,
// e-mail, dialer) is shown on the screen instead.
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls.Internals;

namespace Phone;

/// <summary>
/// Supplies the Essentials services from inside the process. Preferences live in a JSON file under
/// the data folder. Browser, launcher, e-mail and dialer calls only add a line to the screen and
/// report success, where MAUI's own implementations hand them to the platform.
/// </summary>
public sealed class PhonePlatform : IConnectivity, IPreferences, IVersionTracking, IDeviceInfo, IAppInfo,
    IBrowser, ILauncher, IEmail, IPhoneDialer, IFilePicker, IMediaPicker, IFileSystem, IFontNamedSizeService
{
    readonly string dataFolder;
    readonly string preferencesFile;
    readonly Dictionary<string, string> preferences;
    readonly Screen screen;

    public PhonePlatform(string dataFolder, Screen screen)
    {
        this.dataFolder = dataFolder;
        this.screen = screen;
        Directory.CreateDirectory(dataFolder);
        Directory.CreateDirectory(CacheDirectory);
        Directory.CreateDirectory(AppDataDirectory);
        preferencesFile = Path.Combine(dataFolder, "preferences.json");
        preferences = File.Exists(preferencesFile)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(preferencesFile))
            : new Dictionary<string, string>();
    }

    /// <summary>Hands these services to MAUI, whose setters are internal on plain net10.0.</summary>
    public void Install()
    {
        Set(typeof(Connectivity), "SetCurrent", (IConnectivity)this);
        Set(typeof(Preferences), "SetDefault", (IPreferences)this);
        Set(typeof(VersionTracking), "SetDefault", (IVersionTracking)this);
        Set(typeof(DeviceInfo), "SetCurrent", (IDeviceInfo)this);
        Set(typeof(AppInfo), "SetCurrent", (IAppInfo)this);
        Set(typeof(Browser), "SetDefault", (IBrowser)this);
        Set(typeof(Launcher), "SetDefault", (ILauncher)this);
        Set(typeof(Email), "SetDefault", (IEmail)this);
        Set(typeof(PhoneDialer), "SetDefault", (IPhoneDialer)this);
        Set(typeof(FilePicker), "SetDefault", (IFilePicker)this);
        Set(typeof(MediaPicker), "SetDefault", (IMediaPicker)this);
        Set(typeof(FileSystem), "SetCurrent", (IFileSystem)this);
        DependencyService.RegisterSingleton<IFontNamedSizeService>(this);
    }

    static void Set(Type type, string method, object implementation)
        => type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new[] { implementation });

    // Connectivity: the phone is online until it is taken off the network.
    public NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;
    public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

    /// <summary>Takes the phone off the network or back on it, telling the app on its UI thread.</summary>
    public void SetNetwork(bool online) => UiThread.Instance.Invoke(() =>
    {
        NetworkAccess = online ? NetworkAccess.Internet : NetworkAccess.None;
        ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
    });

    // Preferences, kept in a file so that they survive a restart.
    public bool ContainsKey(string key, string sharedName = null) => preferences.ContainsKey(Key(key, sharedName));

    public void Remove(string key, string sharedName = null)
    {
        lock (preferences) preferences.Remove(Key(key, sharedName));
        SavePreferences();
    }

    public void Clear(string sharedName = null)
    {
        lock (preferences) foreach (var key in preferences.Keys.Where(k => k.StartsWith((sharedName ?? "") + "/")).ToList()) preferences.Remove(key);
        SavePreferences();
    }

    public void Set<T>(string key, T value, string sharedName = null)
    {
        // Any T is stored as its JSON text, whereas MAUI's Preferences accepts only a fixed set of
        // types and throws NotSupportedException for others.
        lock (preferences) preferences[Key(key, sharedName)] = JsonSerializer.Serialize(value);
        SavePreferences();
    }

    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        lock (preferences)
            return preferences.TryGetValue(Key(key, sharedName), out var json) ? JsonSerializer.Deserialize<T>(json) : defaultValue;
    }

    static string Key(string key, string sharedName) => (sharedName ?? "") + "/" + key;

    void SavePreferences()
    {
        lock (preferences) File.WriteAllText(preferencesFile, JsonSerializer.Serialize(preferences));
    }

    // The installed app's version.
    public const string AppVersion = "1.0";
    /// <summary>
    /// Track records nothing and every first-launch question answers false, so the version history
    /// stays at one entry, whereas MAUI's VersionTracking records each launch.
    /// </summary>
    public void Track() { }
    public bool IsFirstLaunchEver => false;
    public bool IsFirstLaunchForCurrentVersion => false;
    public bool IsFirstLaunchForCurrentBuild => false;
    public string CurrentVersion => AppVersion;
    public string CurrentBuild => "1";
    public string PreviousVersion => null;
    public string PreviousBuild => null;
    public string FirstInstalledVersion => AppVersion;
    public string FirstInstalledBuild => "1";
    public IReadOnlyList<string> VersionHistory => new[] { AppVersion };
    public IReadOnlyList<string> BuildHistory => new[] { "1" };
    public bool IsFirstLaunchForVersion(string version) => false;
    public bool IsFirstLaunchForBuild(string build) => false;

    // The device.
    public string Model => "Console Phone";
    public string Manufacturer => "Console";
    string IDeviceInfo.Name => "Console Phone";
    string IDeviceInfo.VersionString => "14";
    Version IDeviceInfo.Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;

    // Named font sizes (FontSize="Micro" and the like), in Android's points.
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Caption => 12,
        NamedSize.Medium => 17,
        NamedSize.Body or NamedSize.Subtitle => 16,
        NamedSize.Large => 22,
        NamedSize.Title => 24,
        NamedSize.Header => 96,
        _ => 14,
    };

    // The app's package.
    public string PackageName => "com.jalsavan.app";
    string IAppInfo.Name => "JalsaVan";
    string IAppInfo.VersionString => AppVersion;
    Version IAppInfo.Version => new(1, 0);
    public string BuildString => "1";
    /// <summary>
    /// This body is empty, whereas MAUI opens the app's page in the system settings.
    /// </summary>
    public void ShowSettingsUI() { }
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

    // What leaves the app is shown on the screen.
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        screen.Leave("browser", uri.OriginalString);
        return Task.FromResult(true);
    }

    /// <summary>
    /// This always answers true, whereas MAUI asks the platform whether some app can handle the
    /// URI.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

    public Task<bool> OpenAsync(Uri uri)
    {
        screen.Leave("launcher", uri.OriginalString);
        return Task.FromResult(true);
    }

    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        screen.Leave("launcher", request.File.FullPath);
        return Task.FromResult(true);
    }

    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);

    /// <summary>
    /// E-mail compose here, like dialing below, is always reported as supported, whatever the host.
    /// </summary>
    public bool IsComposeSupported => true;

    public Task ComposeAsync(EmailMessage message)
    {
        screen.Leave("e-mail", $"to {string.Join(", ", message?.To ?? new List<string>())}; subject {message?.Subject}; {message?.Body}");
        return Task.CompletedTask;
    }

    public bool IsSupported => true;

    public void Open(string number) => screen.Leave("dialer", number);

    // Files and photos: the user types the path of a file on this machine.
    public Task<FileResult> PickAsync(PickOptions options = null) => screen.AskFile(options?.PickerTitle ?? "Pick a file");

    public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
    {
        var file = await PickAsync(options);
        return file == null ? Array.Empty<FileResult>() : new[] { file };
    }

    public bool IsCaptureSupported => true;
    public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => screen.AskFile(options?.Title ?? "Pick a photo");
    public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => (await PickPhotoAsync(options)) is { } f ? new List<FileResult> { f } : new List<FileResult>();
    public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => screen.AskFile(options?.Title ?? "Take a photo");
    public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => screen.AskFile(options?.Title ?? "Pick a video");
    public async Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => (await PickVideoAsync(options)) is { } f ? new List<FileResult> { f } : new List<FileResult>();
    public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => screen.AskFile(options?.Title ?? "Record a video");

    // Folders of the app, under the phone's data folder.
    public string CacheDirectory => Path.Combine(dataFolder, "cache");
    public string AppDataDirectory => Path.Combine(dataFolder, "appdata");
    /// <summary>
    /// Package files are read from the program's own folder, not from an app package.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}
