/*
 * MAUI page that builds its XAML layout on construction and adds nothing beyond the base appearing
 * behavior.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using JalsaVan.ViewModels;
using Prism;
using Prism.Events;

namespace JalsaVan.Views
{
    public partial class FileUploadListPage : ContentPage
    {
        public FileUploadListPage()
        {
            // Builds the controls declared in the paired XAML; any XAML-named control is unset
            // until this runs.
            InitializeComponent();
        }
       
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
