// Stand-in for Prism for .NET MAUI: BindableBase and the view model locator.
using System.ComponentModel;
using System.Runtime.CompilerServices;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public enum ViewModelLocatorBehavior { Automatic, Disabled, Forced }

    /// <summary>Whether navigation gives a page the view model registered with it.</summary>
    public static class ViewModelLocator
    {
        /// <summary>
        /// Only the value Disabled changes anything in this stub; Prism's locator can also find a
        /// view model by naming convention when none is registered with the page.
        /// </summary>
        public static readonly BindableProperty AutowireViewModelProperty = BindableProperty.CreateAttached(
            "AutowireViewModel", typeof(ViewModelLocatorBehavior), typeof(ViewModelLocator), ViewModelLocatorBehavior.Automatic);

        public static ViewModelLocatorBehavior GetAutowireViewModel(BindableObject view) => (ViewModelLocatorBehavior)view.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject view, ViewModelLocatorBehavior value) => view.SetValue(AutowireViewModelProperty, value);
    }
}
