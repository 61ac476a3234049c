/*
 * Lets a user view and edit one route, with what they can do depending on the logged-in role. Each
 * time the page appears, a "Jefe" user gets their collectors loaded into the picker, and the
 * route's name, description and collector are then shown. Other roles see the same fields, but the
 * collector picker and the update and delete buttons are hidden and the add-client button is
 * shown. Update checks the entries, writes them and the picked collector's id into the route
 * object, sends it through RestRutas and goes back. Delete is refused while the route still has
 * clients.
 */
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditRutaPage : ContentPage
    {
        /// <summary>
        /// The route being edited. Update and delete write to and send this object.
        /// </summary>
        Ruta ruta;
        RestRutas _restRutas;
        RestCobradores _restCobradores;
        /// <summary>
        /// Same list and order as the picker's ItemsSource, so a picker index also indexes this
        /// list. It is only filled on the "Jefe" path.
        /// </summary>
        List<Cobrador> misCobradores;

        public EditRutaPage(Ruta rutaRecibida)
        {
            _restRutas = new RestRutas();
            _restCobradores = new RestCobradores();
            
            InitializeComponent();
            ruta = rutaRecibida;
        }

        /// <summary>
        /// Runs on every appearance, so the collector list and the controls are reloaded from the
        /// route each time. Any exception is shown in an alert.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    string codJefeLogueado = Utilidades.Utilidades.CodUsuarioLogueado;
                    // The collectors must be loaded and bound before cargarControles runs, because
                    // it matches the route's collector against pkrCobrador.Items.
                    misCobradores = (await _restCobradores.obtenerCobradoresPorCodigoJefe(codJefeLogueado)).Cobradores;
                    pkrCobrador.ItemsSource = misCobradores;
                    pkrCobrador.ItemDisplayBinding = new Binding("NombreCobrador");
                    cargarControles();
                }
                else
                {
                    // Here the picker has no items, so the loop in cargarControles does not run
                    // and the selection stays at -1.
                    cargarControles();
                    pkrCobrador.IsVisible = false;
                    SLBtnActualizarDatos.IsVisible = false;
                    SLBtnEliminarRuta.IsVisible = false;
                    SLAgregarClienteEnRuta.IsVisible = true;
                }
            }
            catch (Exception excp)
            {
                await DisplayAlert("Error", excp.Message.ToString(), "Aceptar");
            }
        }


        private void cargarControles()
        {
            nombreRutaEntry.Text = ruta.NombreRuta;
            descripcionRutaEntry.Text = ruta.DescripcionRuta;
            // i ends as the picker index of the route's collector. A null collector name, or one
            // not in the list, gives -1, which clears the picker selection.
            int i = 0;
            bool bandera = false;
            // Example: with items "A", "B", "C" and a route collector of "B", "A" does not match
            // and i becomes 1, then "B" matches and the loop breaks, so SelectedIndex is 1.
            foreach (string item in pkrCobrador.Items)
            {
                if (ruta.NombreCobrador == null)
                {
                    bandera = true;
                    i = -1;
                }
                else if (item == ruta.NombreCobrador)
                {
                    bandera = true;
                }
                else
                {
                    i++;
                }
                if (bandera)
                {
                    break;
                }
            }
            // If no item matched, bandera is still false and the selection is cleared.
            pkrCobrador.SelectedIndex = bandera ? i : -1;

        }


        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Not awaited, so navigation errors are not caught here.
            Navigation.PushAsync(new MenuPage());
        }

        private async void btnVerClientesRuta_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new ListaClientesPorRutaPage(ruta));
            }
            catch (Exception excp)
            {
                await DisplayAlert("Error", excp.Message.ToString(), "Aceptar");
            }
        }

        private async void btnActualizarRuta_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The name is checked before the description, and focus moves to the first empty
                // entry.
                if (string.IsNullOrEmpty(nombreRutaEntry.Text))
                {
                    await DisplayAlert("Alerta", "Debe ingresar el nombre de la ruta", "Aceptar");
                    nombreRutaEntry.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(descripcionRutaEntry.Text))
                {
                    await DisplayAlert("Alerta", "Debe ingresar la descripción de la ruta", "Aceptar");
                    descripcionRutaEntry.Focus();
                    return;
                }
                // The button stays disabled while the request runs, so repeated taps cannot send
                // the same update twice.
                btnActualizarRuta.IsEnabled = false;
                btnActualizarRuta.Text = "Procesando..";
                ruta.NombreRuta = nombreRutaEntry.Text;
                ruta.DescripcionRuta = descripcionRutaEntry.Text;
                // With no collector picked the id sent is 0. Otherwise the picker index is mapped
                // to an id, e.g. SelectedIndex 2 takes the third collector's IdCobrador.
                ruta.IdCobrador = pkrCobrador.SelectedItem == null ? 0 : misCobradores[pkrCobrador.SelectedIndex].IdCobrador;
                string result = await _restRutas.ActualizarRuta(ruta);
                await DisplayAlert("Registro", result, "Aceptar");
                // The page is popped after the server's message is shown. The button is reset
                // afterwards.
                await Navigation.PopAsync();
                btnActualizarRuta.IsEnabled = true;
                btnActualizarRuta.Text = "ACTUALIZAR RUTA";
            }
            catch (Exception excp)
            {
                await DisplayAlert("Error", excp.Message.ToString(), "Aceptar");
                btnActualizarRuta.IsEnabled = true;
                btnActualizarRuta.Text = "ACTUALIZAR RUTA";
            }
        }

        private async void btnEliminarRuta_Clicked(object sender, EventArgs e)
        {
            try
            {
                btnEliminarRuta.IsEnabled = false;
                btnEliminarRuta.Text = "Procesando..";
                // CantidadClientes is a string. A null or non-numeric value makes int.Parse throw,
                // which the catch reports before re-enabling the button.
                if (int.Parse(ruta.CantidadClientes) != 0)
                {
                    await DisplayAlert("Alerta!", "Para eliminar esta ruta, primero debe asociar sus clientes a otras rutas.", "Aceptar");
                    btnEliminarRuta.IsEnabled = true;
                    btnEliminarRuta.Text = "ELIMINAR RUTA";
                    return;
                }
                string result = await _restRutas.EliminarRuta(ruta);
                await DisplayAlert("Registro", result, "Aceptar");
                await Navigation.PopAsync();
                btnEliminarRuta.IsEnabled = true;
                btnEliminarRuta.Text = "ELIMINAR RUTA";
            }
            catch (Exception excp)
            {
                await DisplayAlert("Error", excp.Message.ToString(), "Aceptar");
                btnEliminarRuta.IsEnabled = true;
                btnEliminarRuta.Text = "ELIMINAR RUTA";
            }
        }

        private void btnAgregarClienteEnRuta_Clicked(object sender, EventArgs e)
        {
            // Opens the client page without passing this route, and the call is not awaited.
            Navigation.PushAsync(new ClientesPage());
        }
    }
}
