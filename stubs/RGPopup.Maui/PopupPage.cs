// Stand-in for RGPopup.Maui: a popup page, its animation settings and the popup stack.
using System.ComponentModel;
using System.Globalization;
using RGPopup.Maui.Animations;

namespace RGPopup.Maui.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public ScaleAnimation Animation { get; set; }
    }
}

namespace RGPopup.Maui.Enums
{
    public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }
}

namespace RGPopup.Maui.Animations
{
    using RGPopup.Maui.Converters.TypeConverters;
    using RGPopup.Maui.Enums;

    /// <summary>Settings of a popup's scale animation; nothing is drawn here, so they are kept only.</summary>
    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        [TypeConverter(typeof(EasingTypeConverter))]
        public Easing EasingIn { get; set; } = Easing.Linear;
        [TypeConverter(typeof(EasingTypeConverter))]
        public Easing EasingOut { get; set; } = Easing.Linear;
        public bool HasBackgroundAnimation { get; set; } = true;
    }
}

namespace RGPopup.Maui.Converters.TypeConverters
{
    /// <summary>Turns an easing's name, such as "SinOut", into that Easing.</summary>
    public class EasingTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var name = (value as string)?.Trim();
            var field = typeof(Easing).GetField(name ?? "", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            return field?.GetValue(null) as Easing ?? throw new FormatException($"Unknown easing {value}");
        }
    }
}

namespace RGPopup.Maui.Services
{
    using RGPopup.Maui.Pages;

    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();
    }

    /// <summary>The popups shown over the window's page, the last one on top.</summary>
    class PopupStackNavigation : IPopupNavigation
    {
        readonly List<PopupPage> stack = new();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (stack) return stack.ToList(); }
        }

        /// <summary>
        /// In this stub animate is ignored and the page is only added to a list, with
        /// Application.Current set as its parent when it has none; nothing is put on screen.
        /// RGPopup.Maui, unlike this stub, shows the popup over the current window and plays its
        /// animation.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page.Parent == null && Application.Current != null) page.Parent = Application.Current;
            lock (stack) stack.Add(page);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            lock (stack)
            {
                if (stack.Count == 0) throw new InvalidOperationException("No popup to close");
                stack.RemoveAt(stack.Count - 1);
            }
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            lock (stack) stack.Clear();
            return Task.CompletedTask;
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            lock (stack) stack.Remove(page);
            return Task.CompletedTask;
        }
    }
}

namespace RGPopup.Maui.Extensions
{
    public class PopupConfig
    {
        public Func<bool> BackPressHandler { get; set; }
        public bool FixKeyboardOverlap { get; set; }
    }

    public static class MauiAppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiRGPopup(this MauiAppBuilder builder, Action<PopupConfig> configure = null)
        {
            var config = new PopupConfig();
            configure?.Invoke(config);
            builder.Services.AddSingleton(config);
            return builder;
        }
    }
}
