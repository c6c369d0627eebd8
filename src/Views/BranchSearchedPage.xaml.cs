/*
 * MAUI page code-behind whose constructor only builds the XAML-declared layout via
 * InitializeComponent.
 */
using Microsoft.Maui.Controls;

namespace JalsaVan.Views
{
    public partial class BranchSearchedPage : ContentPage
    {
        public BranchSearchedPage() => InitializeComponent();
    }
}
