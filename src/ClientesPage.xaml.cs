/*
 * Lets the logged-in user register a client under one of their groups (routes), then goes straight
 * to the loan page for that client. Each time the page appears, it fetches the routes for the
 * current role, stores them in misRutas and fills the picker. The create button handler later
 * indexes misRutas with the picker's SelectedIndex, and the two stay aligned only because the
 * picker's ItemsSource is that same list. The handler validates the form, asks the server for the
 * route's clients to compute the next position, and sends the new client. It then clears the form,
 * looks up the newest client and pushes PrestamosPage with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;

using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientesPage : ContentPage
    {
        /// <summary>
        /// REST wrappers are created once in the constructor and reused for every call the page
        /// makes.
        /// </summary>
        private RestClientes _restClientes;
        private RestRutas _restRutas;
        /// <summary>
        /// Routes shown in RutaPkr are set in OnAppearing and read by position in the click
        /// handler, so their order must match the picker's items.
        /// </summary>
        private List<Ruta> misRutas;
        /// <summary>
        /// Exposed for XAML binding, which works because the constructor sets BindingContext to the
        /// page itself.
        /// </summary>
        public string BannerId { get; set; }
        public ClientesPage()
        {
            _restClientes = new RestClientes();
            _restRutas = new RestRutas();
            BannerId = Utilidades.Utilidades.BannerId;
            InitializeComponent();
            // Set after InitializeComponent so that bindings declared in XAML resolve against this
            // page's properties, such as BannerId.
            BindingContext = this;
            agregarButton.Clicked += AgregarButton_Clicked;
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Restores the button each time the page is shown, since the create handler leaves
                // it disabled after a successful save and navigation.
                agregarButton.IsEnabled = true;
                agregarButton.Text = "Crear cliente";
                if (Utilidades.Utilidades.TipoLicencia == "pago")
                {
                    SLModuloPublicidad.IsVisible = false;
                }
                // A "Jefe" sees the routes he created, looked up by his user code; any other role
                // sees the routes assigned to his collector id.
                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    string codUser = Utilidades.Utilidades.CodUsuarioLogueado;
                    var response = await _restRutas.obtenerRutasPorCodigoUsuarioCreador(codUser);
                    misRutas = response.Rutas;

                    // Clearing the source first and then assigning the new list rebuilds the
                    // picker from the freshly fetched routes on every appearance, instead of
                    // keeping the previous set.
                    RutaPkr.ItemsSource = null;
                    RutaPkr.Title = "Seleccione un grupo";
                    RutaPkr.ItemsSource = misRutas;
                    RutaPkr.ItemDisplayBinding = new Binding("NombreRuta");
                }
                else
                {
                    int idCobrador = Utilidades.Utilidades.IdCobradorLogueado;

                    var response = await _restRutas.obtenerRutasPorIdCobrador(idCobrador);
                    misRutas = response.Rutas;

                    RutaPkr.ItemsSource = null;
                    RutaPkr.Title = "Seleccione un grupo";
                    RutaPkr.ItemsSource = misRutas;
                    RutaPkr.ItemDisplayBinding = new Binding("NombreRuta");
                }
            }
            catch (Exception ex)
            {
                // Any failure in loading the routes ends here with its message and leaves the
                // picker as it was.
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        private async void AgregarButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Checks run in form order and stop at the first empty field, focusing it;
                // document number and email are not checked.
                if (string.IsNullOrEmpty(nombreClienteEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar el nombre del cliente", "Aceptar");
                    nombreClienteEntry.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(apellidosClienteEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar apellidos del cliente", "Aceptar");
                    apellidosClienteEntry.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(direccionClienteEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar dirección del cliente", "Aceptar");
                    direccionClienteEntry.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(numeroContactoClienteEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar número de contacto", "Aceptar");
                    numeroContactoClienteEntry.Focus();
                    return;
                }
                // SelectedIndex is -1 while nothing is chosen, and misRutas is indexed with it
                // below.
                if (RutaPkr.SelectedIndex == -1)
                {
                    await DisplayAlert("Alerta!", "Debe seleccionar un grupo", "Aceptar");
                    RutaPkr.Focus();
                    return;
                }

                // Disabling the button keeps a second tap from creating the same client twice
                // while the server calls run. On success the page navigates away and the button
                // is given back when the page appears again; the error path re-enables it.
                agregarButton.IsEnabled = false;
                agregarButton.Text = "Procesando..";

                List<Cliente> clientes = new List<Cliente>();

                // For a Jefe the client belongs to his own code; for other roles it belongs to
                // their boss's code.
                string codUser;

                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    codUser = Utilidades.Utilidades.CodUsuarioLogueado;
                }
                else
                {
                    codUser = Utilidades.Utilidades.CodigoJefe;
                }

                var allClients = await _restClientes.obtenerClientesPorIdRuta(misRutas[RutaPkr.SelectedIndex].IdRuta.ToString());

                int posicionCliente = 0;
                
                if (allClients.success.Equals(1))
                {
                    clientes = allClients.Clientes;

                    if (clientes.Count > 0)
                    {
                        // The new client goes after the last one, so existing positions 1, 2 and 5
                        // give 6.
                        posicionCliente = clientes.Max(c => c.PosicionCliente) + 1;

                    }
                }
                else
                {
                    // When the server does not report success for the route, the client starts the
                    // list at position 1.
                    posicionCliente = 1;
                }

              

                Cliente newCliente = new Cliente
                {
                    NumDocCliente = numDocClienteEntry.Text,
                    NombresCliente = nombreClienteEntry.Text,
                    ApellidosCliente = apellidosClienteEntry.Text,
                    FechaRegistroCliente = fechaRegistroDatePicker.Date,
                    DireccionCliente = direccionClienteEntry.Text,
                    NumeroContactoCliente = numeroContactoClienteEntry.Text,
                    Activo = activoSwitch.IsToggled ? 1 : 0,
                    PosicionCliente = posicionCliente,
                    IdRuta = misRutas[RutaPkr.SelectedIndex].IdRuta,
                    CodigoUsuarioCreador = (Utilidades.Utilidades.RolLogueado == "Jefe") ? codUser : Utilidades.Utilidades.CodigoJefe,
                    IdCobrador = (Utilidades.Utilidades.RolLogueado == "Jefe") ? 0 : Utilidades.Utilidades.IdCobradorLogueado,
                    EmailCliente = emailEntry.Text
                };




                // The returned text is shown unchanged in the confirmation alert below.
                var result = await _restClientes.CrearCliente(newCliente);

                await DisplayAlert("Registro", result, "Aceptar");

                //limpiando campos
                numDocClienteEntry.Text = string.Empty;
                nombreClienteEntry.Text = string.Empty;
                apellidosClienteEntry.Text = string.Empty;
                // Resets the fields to their defaults: today's date and an active switch.
                fechaRegistroDatePicker.Date = DateTime.Now;
                direccionClienteEntry.Text = string.Empty;
                numeroContactoClienteEntry.Text = string.Empty;
                emailEntry.Text = string.Empty;
                activoSwitch.IsToggled = true;


                // After creation the newest client is taken to be the one with the highest
                // IdCliente among those of the code it was stored under; if the list comes back
                // empty, FirstOrDefault yields null and that null is passed to PrestamosPage.
                string codUsuario = newCliente.CodigoUsuarioCreador;
                var allClientes = await _restClientes.obtenerClientesPorCodigoUsuarioCreador(codUsuario);
                var clientesOrderById = from cliente in allClientes.Clientes
                                        orderby cliente.IdCliente descending
                                        select cliente;
                Cliente selectedCliente = clientesOrderById.FirstOrDefault();

                // The loan page receives the client found above rather than newCliente, so it
                // carries the IdCliente from the server's list.
                await Navigation.PushAsync(new PrestamosPage(selectedCliente));
            }
            catch (Exception ex)
            {
                // Re-enables the button so the user can retry after correcting the problem.
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                agregarButton.IsEnabled = true;
                agregarButton.Text = "CREAR CLIENTE";
            }
        }
    }
}
