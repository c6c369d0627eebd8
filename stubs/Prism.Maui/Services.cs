// Stand-in for Prism for .NET MAUI: page dialogs, shown by whoever hosts the app (the Phone).
namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }

    public class PageDialogService : IPageDialogService
    {
        /// <summary>
        /// Set by the host: shows a dialog (title, message, buttons) and completes with the button
        /// the user chose. Without a host every dialog answers its last button.
        /// </summary>
        public static Func<string, string, string[], Task<string>> Presenter { get; set; }

        static Task<string> Show(string title, string message, string[] buttons)
            => Presenter?.Invoke(title, message, buttons) ?? Task.FromResult(buttons.LastOrDefault());

        public Task DisplayAlertAsync(string title, string message, string cancelButton)
            => Show(title, message, new[] { cancelButton });

        public async Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
            => await Show(title, message, new[] { acceptButton, cancelButton }) == acceptButton;

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
            => Show(title, null, otherButtons.Append(destroyButton).Append(cancelButton).Where(b => b != null).ToArray());
    }
}
