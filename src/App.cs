using Xamarin.Forms;

namespace CobranzaApp
{
    /// <summary>
    /// The start: every page navigates with PushAsync, and 'Cerrar sesión' pops to the root,
    /// which is Login.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            MainPage = new NavigationPage(new Login());
        }
    }
}
