using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Device = Phone.Device;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalsaVan.Tests;

/// <summary>
/// The app started as the Phone starts it, on a fresh ApiServer running in this process on a
/// free loopback port, with a phone data folder of its own.
/// </summary>
public sealed class AppSession : IDisposable
{
    static readonly int Port = FreePort();

    static AppSession() => Environment.SetEnvironmentVariable("JALSAVAN_API_URL", $"http://127.0.0.1:{Port}/");

    readonly string dataFolder = Path.Combine(Path.GetTempPath(), "jalsavan-test-" + Guid.NewGuid().ToString("N"));

    public AppSession()
    {
        Server = ApiServer.ApiServerHost.Create(new[] { "--urls", $"http://127.0.0.1:{Port}" });
        Server.StartAsync().GetAwaiter().GetResult();
        Phone = Device.Start(dataFolder);
    }

    public WebApplication Server { get; }

    public Device Phone { get; private set; }

    /// <summary>Quits the app and starts it again on the same phone.</summary>
    public Device Restart() => Phone = Device.Start(dataFolder);

    public string Screen => Phone.Show();

    public List<string> Toasts => Phone.Screen.Toasts;

    /// <summary>What the app handed to the browser, launcher, mail or dialer.</summary>
    public List<string> Opened => Phone.Screen.Opened;

    /// <summary>Logs in on the login screen, reading the captcha off the screen.</summary>
    public void LogIn(string userName, string password)
    {
        Phone.Type("User Name", userName);
        Phone.Type("Password", password);
        Phone.Type("Enter Captcha", Captcha(Screen));
        Phone.Tap("(Login)");
    }

    public void Dispose()
    {
        Server.StopAsync().GetAwaiter().GetResult();
        ((IDisposable)Server).Dispose();
        try { Directory.Delete(dataFolder, true); } catch (IOException) { }
    }

    /// <summary>The captcha code shown on the login screen.</summary>
    public static string Captcha(string screen)
        => System.Text.RegularExpressions.Regex.Match(screen, @"^[A-Za-z0-9]{5}$", System.Text.RegularExpressions.RegexOptions.Multiline).Value;

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
