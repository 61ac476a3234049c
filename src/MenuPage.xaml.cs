/*
 * Main tabbed menu whose toolbar and menu handlers either push a new page onto the navigation
 * stack or show an alert. The logged-in role is read from the shared static
 * Utilidades.RolLogueado. When it equals "Cobrador", several handlers show the same access-denied
 * alert and return before navigating, and OnAppearing removes the clients tab. Logout clears the
 * stored login name and password in that static class and then returns to the root page. Handlers
 * are async void event callbacks, so their errors are either caught locally or not reported to the
 * caller.
 */
using CobranzaApp.Utilidades;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : TabbedPage
    {
        public MenuPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            try
            {
                // The base call runs first so the normal appearing behaviour happens before the
                // tab list is changed.
                base.OnAppearing();
                // Collectors do not see the clients tab: it is taken out of the tabs. Rechecked on
                // every appearance, so a role change to collector applies when it shows again.
                if (Utilidades.Utilidades.RolLogueado == "Cobrador")
                {
                    // If the tab was already removed on an earlier appearance, Remove finds
                    // nothing and the tabs stay as they are.
                    Children.Remove(pageListaClientesMenu);
                }
            }
            catch (Exception ex)
            {
                // OnAppearing is not async, so the alert's task is not awaited and the method
                // returns right away.
                DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The role check comes before the push; the return below keeps a collector from
            // reaching the parameters page.
            if (CobranzaApp.Utilidades.Utilidades.RolLogueado == "Cobrador") 
            {
                await DisplayAlert("Acceso denegado", "No tiene acceso a este módulo", "Aceptar");
                return;
            }
            await Navigation.PushAsync(new ParametrosPage());
        }

        async void ToolbarItem_Clicked_1(object sender, EventArgs e)
        {
            // Settings is open to every role, with no role check.
            await Navigation.PushAsync(new ConfigPage());
        }

        async void MenuMisCobradores_Clicked(object sender, EventArgs e)
        {
            if (CobranzaApp.Utilidades.Utilidades.RolLogueado == "Cobrador")
            {
                await DisplayAlert("Acceso denegado", "No tiene acceso a este módulo", "Aceptar");
                return;
            }
            // Roles that pass the check only get a "coming soon" notice, and nothing is opened.
            await DisplayAlert("Alerta!", "Esta funcionalidad estará disponible próximamente.", "Aceptar");
        }

        async void MenuGastos_Clicked(object sender, EventArgs e)
        {
            // Expenses is open to every role, with no role check.
            await Navigation.PushAsync(new GastosPage());
        }

        async void MenuInfoLicencia_Clicked(object sender, EventArgs e)
        {
            try
            {
                string fechaDeCorte;
                // Date drops the time part, and the format gives a two-digit day, a two-digit
                // month and a four-digit year, joined by hyphens.
                fechaDeCorte = Utilidades.Utilidades.FechaDeCorte.Date.ToString("dd-MM-yyyy");
                await DisplayAlert("FECHA DE CORTE", "Tu licencia vence el " + fechaDeCorte + ", recuerda realizar tu pago antes de la fecha de corte para evitar la suspensión del servicio.", "Aceptar");
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        async void MenuCambiarContrasena_Clicked(object sender, EventArgs e)
        {
            if (CobranzaApp.Utilidades.Utilidades.RolLogueado == "Cobrador")
            {
                await DisplayAlert("Acceso denegado", "No tiene acceso a este módulo", "Aceptar");
                return;
            }
            await Navigation.PushAsync(new EditUsuario());
        }

        async void menuCerrarSesion_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The stored credentials are cleared before leaving, so the root page is reached
                // with no saved name or password.
                Utilidades.Utilidades.NombreLoginExitoso = string.Empty;
                Utilidades.Utilidades.ContrasenaLoginExitoso = string.Empty;
                // PopToRootAsync discards every page pushed above the root, including this menu.
                await Navigation.PopToRootAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        async void MenuClientesEnMora_Clicked(object sender, EventArgs e)
        {
            if (CobranzaApp.Utilidades.Utilidades.RolLogueado == "Cobrador")
            {
                await DisplayAlert("Acceso denegado", "No tiene acceso a este módulo", "Aceptar");
                return;
            }
            await Navigation.PushAsync(new ListaClientesEnMoraPage());
        }

        async void ToolbarItem_Clicked_2(object sender, EventArgs e)
        {
            // Only shows a notice; no tutorial page is opened.
            await DisplayAlert("Alerta!", "Próximamente podrás ver video tutoriales de nuestra app.", "Aceptar");
        }

        async void MenuCapitalInicial_Clicked(object sender, EventArgs e)
        {
            if (CobranzaApp.Utilidades.Utilidades.RolLogueado == "Cobrador")
            {
                await DisplayAlert("Acceso denegado", "No tiene acceso a este módulo", "Aceptar");
                return;
            }
            await Navigation.PushAsync(new CapitalInicialPage());
        }

        async void MenuIngresoACapital_Clicked(object sender, EventArgs e)
        {
            if (CobranzaApp.Utilidades.Utilidades.RolLogueado == "Cobrador")
            {
                await DisplayAlert("Acceso denegado", "No tiene acceso a este módulo", "Aceptar");
                return;
            }
            await Navigation.PushAsync(new IngresosCapitalPage());
        }

        async void MenuRetiroDeCapital_Clicked(object sender, EventArgs e)
        {
            if (CobranzaApp.Utilidades.Utilidades.RolLogueado == "Cobrador")
            {
                await DisplayAlert("Acceso denegado", "No tiene acceso a este módulo", "Aceptar");
                return;
            }
            await Navigation.PushAsync(new RetirosCapitalPage());
        }
    }
}
