/*
 * Lets the logged-in user create a client group and optionally assign one of their collectors to
 * it. Each time the page appears, it fetches the collectors for the logged-in user's code and
 * binds them to the picker. The add button's handler checks the name and description, builds a
 * Ruta from the fields, sends it through RestRutas, shows the returned text, clears the form and
 * returns to the previous page. Any exception on either path is shown in an alert.
 */
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RutasPage : ContentPage
    {
        private RestRutas _restRutas;
        private RestCobradores _restCobradores;

        /// <summary>
        /// This list is filled only from a load whose success is 1 and is used as the picker's
        /// ItemsSource, so a picker index maps straight into it. Before any such load it is null,
        /// and the picker has no items to select.
        /// </summary>
        List<Cobrador> misCobradores;
        public RutasPage()
        {
            _restRutas = new RestRutas();
            _restCobradores = new RestCobradores();

            InitializeComponent();
            // The handler is subscribed after InitializeComponent, which creates agregarButton.
            agregarButton.Clicked += AgregarButton_Clicked;
        }

        private async void AgregarButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // IsNullOrEmpty lets a whitespace-only name through, and the description check
                // below behaves the same way.
                if (string.IsNullOrEmpty(nombreRutaEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debes ingresar el nombre del grupo de clientes", "Aceptar");
                    nombreRutaEntry.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(descripcionRutaEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debes ingresar la descripción del grupo de clientes", "Aceptar");
                    descripcionRutaEntry.Focus();
                    return;
                }

                // Disabling the button blocks a second tap while the request runs. Only the catch
                // re-enables it, since on success the page is popped.
                agregarButton.IsEnabled = false;
                agregarButton.Text = "Procesando..";

                // IdCobrador is 0 when nothing is picked. Picking the third collector gives
                // SelectedIndex 2, and so misCobradores[2].IdCobrador.
                var nuevaRuta = new Ruta()
                {
                    NombreRuta = nombreRutaEntry.Text,
                    DescripcionRuta = descripcionRutaEntry.Text,
                    CodigoUsuarioCreador = Utilidades.Utilidades.CodUsuarioLogueado,
                    IdCobrador = pkrCobrador.SelectedItem  == null ? 0 : misCobradores[pkrCobrador.SelectedIndex].IdCobrador
                };

                var result = await _restRutas.CrearRuta(nuevaRuta);
                await DisplayAlert("Registro", result, "Aceptar");
                nombreRutaEntry.Text = string.Empty;
                descripcionRutaEntry.Text = string.Empty;
                pkrCobrador.SelectedIndex = -1;
                await Navigation.PopAsync();
            }
            catch(Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                agregarButton.IsEnabled = true;
                agregarButton.Text = "Crear grupo";
            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                string codUsu = Utilidades.Utilidades.CodUsuarioLogueado;
                var cobradores = await _restCobradores.obtenerCobradoresPorCodigoJefe(codUsu);
                if (cobradores.success == 1)
                {
                    misCobradores = cobradores.Cobradores;
                    // The old ItemsSource is dropped before the new one is set, so the page can
                    // reload its collectors each time it appears.
                    pkrCobrador.ItemsSource = null;
                    pkrCobrador.ItemsSource = misCobradores;
                    pkrCobrador.ItemDisplayBinding = new Binding("NombreCobrador");
                }
            }
            catch(Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }
    }
}
