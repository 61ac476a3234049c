/*
 * Code-behind for a Xamarin.Forms page whose layout is declared in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HerramientasPage : ContentPage
    {
        public HerramientasPage()
        {
            // Builds the page's XAML-declared controls, which are compiled at build time.
            InitializeComponent();
        }
    }
}
