/*
 * Loads and saves the per-user collection settings shown on this page. On appearing it fills the
 * printer picker from the Bluetooth service, decides by role which creator code and collector id
 * apply, fetches config rows over REST and keeps the matching one in the Configuracion field. It
 * then maps each "N"/other flag onto a switch. Saving turns the switches back into "Y"/"N", sends
 * the update with the loaded IdConfigInicial, copies the print settings into shared Utilidades
 * state and opens the menu. The info buttons only show fixed explanations.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CobranzaApp.BLL;
using CobranzaApp.DAL;
using System.Linq;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;


namespace CobranzaApp
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigPage : ContentPage
    {
        RestConfigInicial _restConfigInicial;
        /// <summary>
        /// Starts as an empty instance and stays that way if no row matches. Saving reads its
        /// IdConfigInicial, so the save depends on OnAppearing having loaded it first.
        /// </summary>
        ConfigInicial Configuracion = new ConfigInicial();
        public ConfigPage()
        {
            _restConfigInicial = new RestConfigInicial();
            InitializeComponent();

            btnGuardarCambios.Clicked += BtnGuardarCambios_Clicked;
        }


        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                var devices = DependencyService.Get<IBlueToothService>().GetDeviceList();
                // The printer picker is filled whenever a device is listed, even a single one.
                if (devices.Count > 0)
                {
                    pkrImpresoras.ItemsSource = devices.ToList();
                    pkrImpresoras.IsVisible = true;
                }

                string codUser = string.Empty;
                // The "Jefe" role keeps idCobrador at 0 and uses its own code. Any other role
                // pairs the boss's code with its own collector id, and the filter below matches
                // rows on exactly that pair.
                int idCobrador = 0;
                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    codUser = Utilidades.Utilidades.CodUsuarioLogueado;
                }
                else
                {
                    codUser = Utilidades.Utilidades.CodigoJefe;
                    idCobrador = Utilidades.Utilidades.IdCobradorLogueado;
                }

                var config = new ConfigInicial()
                {
                    CodigoUsuarioCreador = codUser,
                    IdCobrador = idCobrador
                };

                var result = await _restConfigInicial.obtenerMiConfigInicial(config);

                // Any success value other than 1 leaves Configuracion as it was, so the switches
                // show the previous or default values.
                if (result.success.Equals(1))
                {
                    // Each match overwrites Configuracion, so if several rows match, the last one
                    // wins.
                    foreach (var item in result.ConfigInicial.Where(a => a.CodigoUsuarioCreador.Equals(codUser) && a.IdCobrador == idCobrador))
                    {
                        Configuracion = item;
                    }
                }

                // Only an exact "N" turns a switch off. Any other value, "Y" or null, turns it on;
                // the next lines follow the same rule.
                switchImpresionEstadoCuenta.IsToggled = Configuracion.ImprimirEstadoCuenta == "N" ? false : true;
                // An empty name selects the placeholder text. A null name is not equal to
                // string.Empty, so it sets SelectedItem to null.
                pkrImpresoras.SelectedItem = (Configuracion.NombreImpresora == string.Empty ? "Seleccione una impresora..." : Configuracion.NombreImpresora);
                // This overrides the device-count visibility set above, so the print flag alone
                // decides whether the picker shows.
                pkrImpresoras.IsVisible = Configuracion.ImprimirEstadoCuenta == "N" ? false : true;
                switchAllClients.IsToggled = Configuracion.OcultarClientesPago == "N" ? false : true;
                switchAllClients2.IsToggled = Configuracion.VerSoloClientesPaganHoy == "N" ? false : true;
                switchOmitirDomingos.IsToggled = Configuracion.OmitirDomingos == "N" ? false : true;
                switchOcultarClientesSinSaldo.IsToggled = Configuracion.OcultarClientesSinSaldo == "N" ? false : true;
            }
            catch (Exception ex)
            {
                // Any failure, from the Bluetooth lookup, the REST call or mapping a null row
                // field, ends loading here. Controls not yet set keep their current state.
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        async void BtnGuardarCambios_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The button is disabled so a second tap cannot send a duplicate update while the
                // first is pending. On success leaving the page by navigation ends the flow; the
                // error path re-enables it.
                btnGuardarCambios.IsEnabled = false;
                btnGuardarCambios.Text = "Procesando..";

                // Only IdConfigInicial is copied from the loaded row. The creator code and
                // collector id are not set on this object.
                var miConfigInicial = new ConfigInicial()
                {
                    IdConfigInicial = Configuracion.IdConfigInicial,
                    ImprimirEstadoCuenta = switchImpresionEstadoCuenta.IsToggled ? "Y" : "N",
                    NombreImpresora = pkrImpresoras.SelectedItem == null ? "" : pkrImpresoras.SelectedItem.ToString(),
                    OcultarClientesPago = switchAllClients.IsToggled ? "Y" : "N",
                    VerSoloClientesPaganHoy = switchAllClients2.IsToggled ? "Y" : "N",
                    OmitirDomingos = switchOmitirDomingos.IsToggled ? "Y" : "N",
                    OcultarClientesSinSaldo = switchOcultarClientesSinSaldo.IsToggled ? "Y" : "N",
                };

                var mensaje = await _restConfigInicial.ActualizarConfigInicial(miConfigInicial);

                // The shared print settings change only once the update call returns without
                // throwing, whatever message it returns.
                Utilidades.Utilidades.HabilitaImpresionEstadoCuenta = miConfigInicial.ImprimirEstadoCuenta;
                Utilidades.Utilidades.NombreImpresora = miConfigInicial.NombreImpresora;

                await DisplayAlert("Confirmación", mensaje, "Aceptar");
                // A new MenuPage is pushed onto the navigation stack instead of returning to an
                // existing one.
                await Navigation.PushAsync(new MenuPage());
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                // Restores the button so the user can retry after the error.
                btnGuardarCambios.IsEnabled = true;
                btnGuardarCambios.Text = "Guardar";
            }
        }

        /// <summary>
        /// DisplayAlert is not awaited in this and the other info handlers, so each handler returns
        /// at once while the alert stays open.
        /// </summary>
        void BtnInfoMostrarClientesPaganHoy_Clicked(object sender, EventArgs e)
        {
            DisplayAlert("Información", "Si activas esta opción, en la lista de clientes solamente se mostrarán aquellos que tienen fecha de pago el día de hoy.", "Aceptar");
        }
        void BtnInfoOcultarClienteCuandoRealizaPago_Clicked(object sender, EventArgs e)
        {
            DisplayAlert("Información", "Si activas esta opción, cada que se registre un abono a un cliente se ocultará de la lista. Al siguiente día volverá a mostrarse.", "Aceptar");
        }
        void BtnInfoOmitirDomingos_Clicked(object sender, EventArgs e)
        {
            DisplayAlert("Información", "Si activas esta opción, cuando se crea un préstamo de cobro diario, no se creará fecha de pago para los días Domingos. Esta opción viene activada por defecto.", "Aceptar");
        }

        void BtnInfoOcultarClientesSinSaldo_Clicked(object sender, EventArgs e)
        {
            DisplayAlert("Información", "Si activas esta opción, los clientes que no deben dinero o no tienen préstamos activos no se mostrarán en la lista.", "Aceptar");
        }

        void BtnInfoImpresionEstadoCuenta_Clicked(object sender, EventArgs e)
        {
            DisplayAlert("Información", "Esta opción aún se encuentra en versión de pruebas. Si activas esta opción, se habilita el botón para imprimir el estado de cuenta mediante una impresora bluetooth. También debes seleccionar la impresora y guardar los cambios en este módulo. Debes activar el bluetooth de tu dispositivo.", "Aceptar");
        }

    }
}
