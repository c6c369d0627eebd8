// The phone itself: starts the app as a device would and lets a person (or a test) use it.
using CommunityToolkit.Maui.Alerts;
using Prism.Navigation;
using Prism.Services;
using RGPopup.Maui.Pages;
using RGPopup.Maui.Services;

namespace Phone;

public sealed class Device
{
    Device(Screen screen, Window window)
    {
        Screen = screen;
        Window = window;
    }

    static Device last;

    public Screen Screen { get; }

    public Window Window { get; }

    /// <summary>Starts the app with its data (preferences, files) in the given folder.</summary>
    public static Device Start(string dataFolder, TextWriter echo = null)
    {
        // A phone restarted while the last app waited on the user: that dialog or picker is dismissed.
        last?.Screen.Dismiss();
        var ui = UiThread.Instance;
        var screen = new Screen();
        if (echo != null) screen.EchoTo(echo);
        var window = ui.Invoke(() =>
        {
            new PhonePlatform(dataFolder, screen).Install();
            Toast.Presenter = screen.Toast;
            PageDialogService.Presenter = screen.ShowDialog;
            PopupNavigation.Instance.PopAllAsync(false);
            var app = JalsaVan.MauiProgram.CreateMauiApp();
            var application = app.Services.GetRequiredService<IApplication>();
            return (Window)application.CreateWindow(new ActivationState(new MauiContext(app.Services)));
        });
        var device = last = new Device(screen, window);
        device.Settle();
        return device;
    }

    /// <summary>The page the user sees.</summary>
    public Page Top => UiThread.Instance.Invoke(() => PageNavigationService.TopPage(Window));

    /// <summary>Waits until the app has nothing left to do, or waits on the user.</summary>
    public void Settle(int timeoutMs = 15000)
    {
        var ui = UiThread.Instance;
        var deadline = Environment.TickCount64 + timeoutMs;
        var calm = 0;
        while (Environment.TickCount64 < deadline && calm < 3)
        {
            Thread.Sleep(15);
            var waitingOnUser = ui.IsQuiet && (Screen.Dialog?.Choice.Task.IsCompleted == false || Screen.FileRequest?.File.Task.IsCompleted == false);
            calm = ui.IsIdle || waitingOnUser ? calm + 1 : 0;
        }
    }

    /// <summary>The screen as text; each usable thing has a handle in brackets.</summary>
    public string Show()
    {
        Settle();
        return UiThread.Instance.Invoke(() => Screen.Render(PageNavigationService.TopPage(Window)));
    }

    /// <summary>
    /// Runs one typed action and answers what went wrong, or null:
    /// tap N | type N text | pick N item | date N dd/MM/yyyy | back | open PageName | file [path] | network on|off
    /// </summary>
    public string Do(string line)
    {
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return null;
        string error;
        switch (parts[0].ToLowerInvariant())
        {
            case "tap" or "type" or "pick" or "date" when parts.Length >= 2 && int.TryParse(parts[1], out var handle):
                error = UiThread.Instance.Invoke(() =>
                {
                    var control = Screen.Controls.FirstOrDefault(c => c.Handle == handle);
                    return control == null ? $"no handle {handle}: show the screen again" : Screen.Use(control, parts.Length > 2 ? parts[2] : null);
                });
                break;
            case "back":
                error = UiThread.Instance.Invoke(PressBack);
                break;
            case "open" when parts.Length >= 2:
                error = UiThread.Instance.Invoke(() => OpenByName(parts[1]));
                break;
            case "network" when parts.Length == 2 && parts[1] is "on" or "off":
                SetNetwork(parts[1] == "on");
                error = null;
                break;
            case "file":
                var request = Screen.FileRequest;
                if (request == null) return "nothing asks for a file";
                request.Answer(line.Trim().Length > 4 ? line.Trim()[5..] : null);
                error = null;
                break;
            default:
                return "unknown action";
        }
        Settle();
        return error;
    }

    /// <summary>Uses the first control whose text contains the given text (and is of the kind, if named).</summary>
    public void Use(string text, string value = null, string kind = null)
    {
        Show();
        var control = Screen.Controls.FirstOrDefault(c => (kind == null || c.Kind == kind) && c.Text.Equals(text, StringComparison.OrdinalIgnoreCase))
            ?? Screen.Controls.FirstOrDefault(c => (kind == null || c.Kind == kind) && c.Text.Contains(text, StringComparison.OrdinalIgnoreCase))
            ?? throw new InvalidOperationException($"Nothing on the screen reads \"{text}\":\n{Show()}");
        var error = UiThread.Instance.Invoke(() => Screen.Use(control, value));
        if (error != null) throw new InvalidOperationException(error);
        Settle();
    }

    public void Tap(string text) => Use(text);

    public void Type(string placeholder, string value) => Use(placeholder, value, "entry");

    public void Pick(string pickerTitle, string item) => Use(pickerTitle, item, "picker");

    public void Choose(string button) => Use(button, null, "choice");

    public void Back()
    {
        var error = UiThread.Instance.Invoke(PressBack);
        if (error != null) throw new InvalidOperationException(error);
        Settle();
    }

    public void OpenPage(string name)
    {
        var error = UiThread.Instance.Invoke(() => OpenByName(name));
        if (error != null) throw new InvalidOperationException(error);
        Settle();
    }

    /// <summary>Takes the phone off the network (false) or back on it (true).</summary>
    public void SetNetwork(bool online) => ((PhonePlatform)Connectivity.Current).SetNetwork(online);

    public void AnswerFile(string path)
    {
        Settle();
        (Screen.FileRequest ?? throw new InvalidOperationException("Nothing asks for a file")).Answer(path);
        Settle();
    }

    // The hardware back button: the page may handle it; otherwise its navigation goes back.
    string PressBack()
    {
        var top = PageNavigationService.TopPage(Window);
        if (top == null) return "no page";
        if (top.SendBackButtonPressed()) return null;
        if (top is PopupPage popup)
        {
            PopupNavigation.Instance.RemovePageAsync(popup);
            return null;
        }
        var navigation = PageNavigationService.For(top);
        if (navigation == null) return "this page cannot go back";
        navigation.GoBackAsync();
        return null;
    }

    // A deep link: the page is opened by its registered name from the page on top.
    string OpenByName(string name)
    {
        if (NavigationRegistry.Find(name) == null) return $"no page is registered as {name}";
        var navigation = PageNavigationService.For(PageNavigationService.TopPage(Window));
        if (navigation == null) return "no page to open it from";
        navigation.NavigateAsync(name);
        return null;
    }
}
