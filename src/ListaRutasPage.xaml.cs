/*
 * Lists client groups (Ruta) for the logged-in user and lets them open one for editing or start a
 * new one. The constructor sets the row template and attaches the selection and create handlers
 * once. OnAppearing reloads the list every time the page becomes visible, so changes made on
 * pushed pages show on return. Boss users load groups by their creator code; every other role
 * loads by collector id, and the Cobrador role also has the create button hidden.
 */
using System;
using System.Linq;
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListaRutasPage : ContentPage
    {
        /// <summary>
        /// A single REST client is used for both ways of loading groups.
        /// </summary>
        private RestRutas _restRutas;

        public ListaRutasPage()
        {
            _restRutas = new RestRutas();
            InitializeComponent();
            listaDeRutas.ItemTemplate = new DataTemplate(typeof(RutaTemplate));
            listaDeRutas.HasUnevenRows = true;
            // The handlers are attached only here, because OnAppearing runs repeatedly and would
            // otherwise add them again.
            listaDeRutas.ItemSelected += ListaRutas_ItemSelected;
            btnCrearRuta.Clicked += BtnCrearRuta_Clicked;
        }

        /// <summary>
        /// Opens the edit page for the tapped group; SelectedItem is cast to Ruta, so the list must
        /// hold only Ruta items. A cleared selection opens nothing, and the selection is cleared
        /// after the push so the same group can be tapped again.
        /// </summary>
        private async void ListaRutas_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem == null) return;
                await Navigation.PushAsync(new EditRutaPage((Ruta)e.SelectedItem));
                listaDeRutas.SelectedItem = null;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        /// <summary>
        /// Opens the group creation page; when it is popped, OnAppearing reloads this list.
        /// </summary>
        private void BtnCrearRuta_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new RutasPage());
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                listaDeRutas.IsRefreshing = true;

                var rolLogueado = Utilidades.Utilidades.RolLogueado;

                // Nothing in this page makes the button visible again once hidden.
                if (rolLogueado == Utilidades.Enum.Roles.Cobrador.ToString())
                    btnCrearRuta.IsVisible = false;

                // Only one of these two values is filled, depending on which role branch runs.
                var CodUser = string.Empty;
                var idCobrador = 0;

                RootObjectRutas resultRutas;

                // Any role other than Jefe, not only Cobrador, takes the collector branch below.
                if (rolLogueado == Utilidades.Enum.Roles.Jefe.ToString())
                {
                    CodUser = Utilidades.Utilidades.CodUsuarioLogueado;
                    resultRutas = await _restRutas.obtenerRutasPorCodigoUsuarioCreador(CodUser);

                    // Groups are shown sorted by name; when success is not 1 the list is emptied
                    // and a notice is shown.
                    if(resultRutas.success.Equals(1))
                        listaDeRutas.ItemsSource = resultRutas.Rutas.OrderBy(c => c.NombreRuta);
                    else
                    {
                        listaDeRutas.ItemsSource = null;
                        await DisplayAlert("Alerta!", "Aún no existen grupos de clientes registrados.", "Aceptar");
                    }
                }
                else
                {
                    idCobrador = Utilidades.Utilidades.IdCobradorLogueado;

                    resultRutas = await _restRutas.obtenerRutasPorIdCobrador(idCobrador);

                    // Same rule as the boss branch: sorted by name on success, otherwise the list
                    // is emptied and a notice is shown.
                    if (resultRutas.success.Equals(1))
                        listaDeRutas.ItemsSource = resultRutas.Rutas.OrderBy(c => c.NombreRuta);
                    else
                    {
                        listaDeRutas.ItemsSource = null;
                        await DisplayAlert("Alerta!", "Aún no tienes grupos de clientes asignados, comunicate con tu jefe para que te asigne un grupo de clientes", "Aceptar");
                    }
                }

                // The indicator is turned off after either outcome; the catch block turns it off
                // as well.
                listaDeRutas.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                listaDeRutas.IsRefreshing = false;

                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Pushes a new MenuPage onto the stack instead of popping back to an existing one.
            Navigation.PushAsync(new MenuPage());
        }


    }
}
