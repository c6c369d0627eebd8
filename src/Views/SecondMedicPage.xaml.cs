namespace JalsaVan.Views
{
    public partial class SecondMedicPage : ContentPage
    {
        public SecondMedicPage()
        {
            // Prism autowiring supplies the BindingContext.
            InitializeComponent();
        }
    }
}
