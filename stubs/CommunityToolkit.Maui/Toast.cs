// Stand-in for CommunityToolkit.Maui: toasts, shown by whoever hosts the app (the Phone).
namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short, Long }

    public interface IToast
    {
        string Text { get; }
        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    using CommunityToolkit.Maui.Core;

    public class Toast : IToast
    {
        /// <summary>Set by the host: shows a toast's text.</summary>
        public static Action<string> Presenter { get; set; }

        public string Text { get; private init; }
        public ToastDuration Duration { get; private init; }
        public double TextSize { get; private init; }

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14)
            => new Toast { Text = message, Duration = duration, TextSize = textSize };

        public Task Show(CancellationToken token = default)
        {
            // Only the text reaches the host; duration, size and token are ignored, whereas the
            // toolkit shows a platform toast.
            Presenter?.Invoke(Text);
            return Task.CompletedTask;
        }
    }
}
