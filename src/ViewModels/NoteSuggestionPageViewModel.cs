/*
 * Empty bindable view model with no state or behavior of its own.
 */
namespace JalsaVan.ViewModels
{
    public class NoteSuggestionPageViewModel : Prism.Mvvm.BindableBase
    {
    }
}
