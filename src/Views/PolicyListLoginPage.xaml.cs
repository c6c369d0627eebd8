/*
 * Code-behind page that only builds its XAML-declared layout on construction.
 */
using Prism.Behaviors;
using Prism.Ioc;
using Prism.Mvvm;
using JalsaVan.Converters;

namespace JalsaVan.Views;

public partial class PolicyListLoginPage : ContentPage
{
    public PolicyListLoginPage()
    {
        InitializeComponent();
    }
}
