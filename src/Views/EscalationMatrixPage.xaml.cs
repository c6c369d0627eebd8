/*
 * Code-behind for a compiled XAML content page whose constructor only loads its markup.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace JalsaVan.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EscalationMatrixPage : ContentPage
{
    public EscalationMatrixPage()
    {
        
        // Any exception from loading the markup is discarded, so constructing the page still
        // completes.
        try
        {
            this.InitializeComponent();
        }
        catch (Exception)
        {
        }
    }
}
