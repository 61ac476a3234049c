/*
 * Code-behind for a page that edits one client record, moves it between routes and list positions,
 * deletes it, and links to its loan, payment and call actions. The constructor keeps the received
 * client along with its starting route and position. OnAppearing fills the form, loads the user's
 * routes into the picker and picks which loan button to show. The update handler validates the
 * form and copies it into the shared cliente object. It then renumbers the other clients'
 * positions through RestClientes before saving this client and leaving the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using Plugin.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditClientePage : ContentPage
    {
        /// <summary>
        /// REST helpers created once per page; each handler below awaits them on the UI thread.
        /// </summary>
        private RestClientes _restClientes;
        private RestRutas _restRutas;
        /// <summary>
        /// Routes loaded in OnAppearing and used as the picker's ItemsSource, so a picker index is
        /// also an index into this list. It is null until that load finishes.
        /// </summary>
        private List<Ruta> misRutas;
        /// <summary>
        /// Route the client had when the page opened. The update handler compares it with the
        /// picker selection to tell a move within one route from a move to another route.
        /// </summary>
        private int miIdRuta;
        /// <summary>
        /// Client id captured at construction; the delete handler builds its request from this
        /// value alone.
        /// </summary>
        private int _idCliente;
        private RestPrestamos _restPrestamos;
        /// <summary>
        /// Set only when the client has exactly one active loan and no finished ones. That is also
        /// the only case in which the pay button is made visible.
        /// </summary>
        private Prestamo miPrestamoActivo;
        private Cliente cliente;
        /// <summary>
        /// Position the client held when the page opened. It is the pivot for renumbering
        /// neighbours and is never updated after a save.
        /// </summary>
        private int posicionActual;
        /// <summary>
        /// Wires the buttons whose handlers are attached in code. The client object is kept by
        /// reference, so edits made on save also change the caller's instance.
        /// </summary>
        public EditClientePage(Cliente clienteRecibido)
        {
            _restClientes = new RestClientes();
            _restRutas = new RestRutas();
            _restPrestamos = new RestPrestamos();
            miIdRuta = clienteRecibido.IdRuta;
            _idCliente = clienteRecibido.IdCliente;
            InitializeComponent();
            
            cliente = clienteRecibido;
            cliente.IdCliente = clienteRecibido.IdCliente;
            posicionActual = clienteRecibido.PosicionCliente;
            actualizarButton.Clicked += ActualizarButton_Clicked;
            prestamosClienteButton.Clicked += PrestamosClienteButton_Clicked;
            btnCrearPrestamo.Clicked += BtnCrearPrestamo_Clicked;
        }

        /// <summary>
        /// Opens the loan-creation page for the current client; navigation errors are shown as an
        /// alert.
        /// </summary>
        private async void BtnCrearPrestamo_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new PrestamosPage(cliente));
            }
            catch (Exception exception)
            {
                await DisplayAlert("Error", exception.Message.ToString(), "Aceptar");
            }
        }

        /// <summary>
        /// Runs every time the page appears, so returning from a child page refills the form from
        /// cliente and re-queries routes and loans.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // cargarControles is async void and is not awaited; its own alert handles its
                // errors, and this method carries on at once.
                cargarControles();
                string codUserLogueado = Utilidades.Utilidades.CodUsuarioLogueado;
                // Routes are filtered by the logged-in user's code.
                RootObjectRutas rutas = await _restRutas.obtenerRutasPorCodigoUsuarioCreador(codUserLogueado);
                misRutas = rutas.Rutas;
                RutaPkr.ItemsSource = misRutas;
                // Picker rows display each route's NombreRuta, which the name-matching loop below
                // relies on.
                RutaPkr.ItemDisplayBinding = new Binding("NombreRuta");
                int indexItemPickerRuta = 0;
                bool encontrado = false;
                // Picks the picker entry whose display name equals the client's group name. The
                // counter stops at the first match; with no match nothing is selected.
                foreach (string nombreRuta in RutaPkr.Items)
                {
                    if (nombreRuta == cliente.NombreRuta)
                    {
                        encontrado = true;
                    }
                    else
                    {
                        indexItemPickerRuta++;
                    }

                    if (encontrado)
                    {
                        break;
                    }
                }

                // With no name match the picker stays empty (-1), and the update handler then
                // refuses to save until a route is chosen.
                RutaPkr.SelectedIndex = encontrado ? indexItemPickerRuta : -1;

                // The delete button is hidden for the "Cobrador" role; every other role keeps it
                // visible.
                if (Utilidades.Utilidades.RolLogueado == "Cobrador")
                {
                    btnEliminarCliente.IsVisible = false;
                }
                List<Prestamo> listaPrestamosActivos = new List<Prestamo>();
                List<Prestamo> listaPrestamosCancelados = new List<Prestamo>();
                RootObjectPrestamos rootObjectPrestamos = await _restPrestamos.obtenerPrestamosPorIdCliente(cliente.IdCliente.ToString());
                // When the response does not report success 1, neither button's visibility is
                // changed here.
                if (rootObjectPrestamos.success.Equals(1))
                {
                    foreach (var prestamo in rootObjectPrestamos.Prestamos)
                    {
                        // EstadoPrestamo 0 counts as active; any other value goes to the second
                        // list.
                        if (prestamo.EstadoPrestamo == 0)
                        {
                            listaPrestamosActivos.Add(prestamo);
                        }
                        else
                        {
                            listaPrestamosCancelados.Add(prestamo);
                        }
                    }

                    // Example: one active loan and zero others shows the pay button. Two active
                    // loans, or one active plus one finished, shows the loans-list button instead.
                    if (listaPrestamosActivos.Count == 1 && listaPrestamosCancelados.Count == 0)
                    {
                        miPrestamoActivo = listaPrestamosActivos.First();
                        pagarButton.IsVisible = true;
                        prestamosClienteButton.IsVisible = false;
                    }
                    else
                    {
                        pagarButton.IsVisible = false;
                        prestamosClienteButton.IsVisible = true;
                    }
                }
            }
            catch (Exception exception)
            {
                await DisplayAlert("Error", exception.Message.ToString(), "Aceptar");
            }
        }

        private async void PrestamosClienteButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new ListaPrestamosPage(cliente));
            }
            catch (Exception exception)
            {
                await DisplayAlert("Error", exception.Message.ToString(), "Aceptar");
            }
        }

        /// <summary>
        /// Checks required fields in a fixed order and stops at the first one that fails, focusing
        /// it. After that it renumbers neighbours and saves the client.
        /// </summary>
        private async void ActualizarButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(nombreClienteEntry.Text))
                {
                    await DisplayAlert("Alerta", "Debe ingresar el nombre del cliente", "Aceptar");
                    nombreClienteEntry.Focus();
                }
                else if (string.IsNullOrEmpty(apellidosClienteEntry.Text))
                {
                    await DisplayAlert("Alerta", "Debe ingresar apellidos del cliente", "Aceptar");
                    apellidosClienteEntry.Focus();
                }
                else if (string.IsNullOrEmpty(direccionClienteEntry.Text))
                {
                    await DisplayAlert("Alerta", "Debe ingresar dirección del cliente", "Aceptar");
                    direccionClienteEntry.Focus();
                }
                else if (string.IsNullOrEmpty(numeroContactoClienteEntry.Text))
                {
                    await DisplayAlert("Alerta", "Debe ingresar número de contacto", "Aceptar");
                    numeroContactoClienteEntry.Focus();
                }
                else if (RutaPkr.SelectedIndex == -1)
                {
                    await DisplayAlert("Alerta!", "Debe seleccionar una ruta", "Aceptar");
                    RutaPkr.Focus();
                }
                else if (string.IsNullOrEmpty(posicionEnListaEntry.Text))
                {
                    await DisplayAlert("Alerta", "Debe ingresar la posición en lista del cliente", "Aceptar");
                    posicionEnListaEntry.Focus();
                }
                else
                {
                    // The button is disabled while requests run. Every early return and the catch
                    // block put it back to enabled with its original caption.
                    actualizarButton.IsEnabled = false;
                    actualizarButton.Text = "Procesando..";

                    // These assignments change the shared cliente object before the position
                    // checks. A rejected position still leaves the edited values in memory.
                    cliente.NumDocCliente = numDocClienteEntry.Text;
                    cliente.NombresCliente = nombreClienteEntry.Text;
                    cliente.ApellidosCliente = apellidosClienteEntry.Text;
                    cliente.DireccionCliente = direccionClienteEntry.Text;
                    cliente.NumeroContactoCliente = numeroContactoClienteEntry.Text;
                    cliente.FechaRegistroCliente = fechaRegistroDatePicker.Date;
                    cliente.Activo = activoSwitch.IsToggled ? 1 : 0;
                    cliente.IdRuta = misRutas[RutaPkr.SelectedIndex].IdRuta;
                    // A non-numeric position makes int.Parse throw, and that lands in the catch
                    // block, which restores the button.
                    cliente.PosicionCliente = int.Parse(posicionEnListaEntry.Text);
                    cliente.EmailCliente = emailEntry.Text;


                    int posicionMaximaClienteNuevo;
                    string codUserLogueado = Utilidades.Utilidades.CodUsuarioLogueado;
                    List<Cliente> listaClientes = new List<Cliente>();
                    // Clients are fetched for the route now selected in the picker, which is the
                    // destination route.
                    RootObjectClientes rootObjectClientes = await _restClientes.obtenerClientesPorIdRuta(cliente.IdRuta.ToString());
                    listaClientes = rootObjectClientes.Clientes;
                    if (listaClientes != null)
                    {
                        // A null list means the route has no clients, and the maximum falls back
                        // to 1. An empty but non-null list makes Max throw, and the catch block
                        // handles it.
                        posicionMaximaClienteNuevo = listaClientes.Max(c => c.PosicionCliente);
                    }
                    else
                    {
                        posicionMaximaClienteNuevo = 1;
                    }

                    #region Se hacen validaciones si cliente cambia de ruta y posicion

                    // Same route: valid positions are 1 through the current maximum, since the
                    // client already holds one of them.
                    if (miIdRuta == misRutas[RutaPkr.SelectedIndex].IdRuta)
                    {
                        //No se cambia de ruta
                        if (cliente.PosicionCliente > posicionMaximaClienteNuevo || cliente.PosicionCliente <= 0)
                        {
                            await DisplayAlert("Alerta",
                                "La nueva posición del cliente para esta ruta no es permitida, no debe ser mayor a " +
                                posicionMaximaClienteNuevo + " ni menor a 1",
                                "Aceptar");
                            posicionEnListaEntry.Focus();
                            actualizarButton.IsEnabled = true;
                            actualizarButton.Text = "Actualizar datos del cliente";
                            return;
                        }
                        //si la nueva posicion es menor a la anterior
                        else
                        {
                            // Moving up: each client returned for the range between the new and
                            // old positions is shifted down one slot. For example, new 2 gives the
                            // returned clients 3, 4, 5 in the order received.
                            if (cliente.PosicionCliente < posicionActual)
                            {
                                RootObjectClientes rootObjectClientesPosicionDesdeNuevaAscendente = await _restClientes.obtenerClientesDesdePosicionNuevaAscendente(misRutas[RutaPkr.SelectedIndex].IdRuta.ToString(), cliente.PosicionCliente, posicionActual);
                                int nuevaPosicionParaActualizar = cliente.PosicionCliente + 1;
                                foreach (Cliente v in rootObjectClientesPosicionDesdeNuevaAscendente.Clientes)
                                {
                                    // Only the listed fields go into the fresh object that is sent
                                    // to the update call. Any other property keeps its default
                                    // value.
                                    var clienteAEditar = new Cliente
                                        {
                                        IdCliente = v.IdCliente,
                                        NombresCliente = v.NombresCliente,
                                        ApellidosCliente = v.ApellidosCliente,
                                        DireccionCliente = v.DireccionCliente,
                                        FechaRegistroCliente = v.FechaRegistroCliente,
                                        NumDocCliente = v.NumDocCliente,
                                        NumeroContactoCliente = v.NumeroContactoCliente,
                                        Activo = v.Activo,
                                        PosicionCliente = nuevaPosicionParaActualizar,
                                        IdRuta = misRutas[RutaPkr.SelectedIndex].IdRuta,
                                        Saldo = v.Saldo
                                    };
                                        // The next slot comes from the one just assigned, so
                                        // positions rise by one per returned client.
                                        nuevaPosicionParaActualizar = clienteAEditar.PosicionCliente + 1;
                                        await _restClientes.ActualizarCliente(clienteAEditar);
                                }
                            }
                            else if (cliente.PosicionCliente > posicionActual)
                            {
                                RootObjectClientes rootObjectClientesPosicionDesdeNuevaDescendente = await _restClientes.obtenerClientesDesdePosicionNuevaDescendente(misRutas[RutaPkr.SelectedIndex].IdRuta.ToString(), cliente.PosicionCliente, posicionActual);
                                int nuevaPosicionParaActualizar = cliente.PosicionCliente - 1;
                                foreach (Cliente v in rootObjectClientesPosicionDesdeNuevaDescendente.Clientes)
                                {
                                    var clienteAEditar = new Cliente
                                    {
                                        IdCliente = v.IdCliente,
                                        NombresCliente = v.NombresCliente,
                                        ApellidosCliente = v.ApellidosCliente,
                                        DireccionCliente = v.DireccionCliente,
                                        FechaRegistroCliente = v.FechaRegistroCliente,
                                        NumDocCliente = v.NumDocCliente,
                                        NumeroContactoCliente = v.NumeroContactoCliente,
                                        Activo = v.Activo,
                                        PosicionCliente = nuevaPosicionParaActualizar,
                                        IdRuta = misRutas[RutaPkr.SelectedIndex].IdRuta,
                                        Saldo = v.Saldo
                                    };
                                    // Descending counterpart of the step above. The server's
                                    // result order decides which client gets which slot.
                                    nuevaPosicionParaActualizar = clienteAEditar.PosicionCliente - 1;
                                    await _restClientes.ActualizarCliente(clienteAEditar);
                                }
                            }
                        }
                    }
                    else
                    {
                        //se cambio de ruta
                        if (cliente.PosicionCliente > (listaClientes != null ? posicionMaximaClienteNuevo + 1 : posicionMaximaClienteNuevo) || cliente.PosicionCliente <= 0)
                        {
                            await DisplayAlert("Alerta",
                                "La nueva posición del cliente para esta ruta no es permitida, no debe ser mayor a " + (listaClientes != null ? posicionMaximaClienteNuevo + 1 : posicionMaximaClienteNuevo) +
                                " ni menor a 1",
                                "Aceptar");
                            posicionEnListaEntry.Focus();
                            actualizarButton.IsEnabled = true;
                            actualizarButton.Text = "Actualizar datos del cliente";
                            return;
                        }
                        else
                        {
                            // First closes the gap in the old route. Clients after the old
                            // position move up by one, so with the client at 3, those at 4 and 5
                            // become 3 and 4.
                            RootObjectClientes rootObjectClientesPosicionDesdeNuevaHastaElUltimoVieja = await _restClientes.obtenerClientesDesdePosicionNuevaHastaElUltimo(miIdRuta.ToString(), posicionActual + 1);
                            if (rootObjectClientesPosicionDesdeNuevaHastaElUltimoVieja.success == 1)
                            {
                                int nuevaPosicionParaActualizar = posicionActual;
                                foreach (Cliente v in rootObjectClientesPosicionDesdeNuevaHastaElUltimoVieja.Clientes)
                                {
                                    var clienteAEditar = new Cliente
                                    {
                                        IdCliente = v.IdCliente,
                                        NombresCliente = v.NombresCliente,
                                        ApellidosCliente = v.ApellidosCliente,
                                        DireccionCliente = v.DireccionCliente,
                                        FechaRegistroCliente = v.FechaRegistroCliente,
                                        NumDocCliente = v.NumDocCliente,
                                        NumeroContactoCliente = v.NumeroContactoCliente,
                                        Activo = v.Activo,
                                        PosicionCliente = nuevaPosicionParaActualizar,
                                        IdRuta = miIdRuta,
                                        Saldo = v.Saldo
                                    };
                                    nuevaPosicionParaActualizar = clienteAEditar.PosicionCliente + 1;
                                    await _restClientes.ActualizarCliente(clienteAEditar);
                                }
                            }

                            // Then opens a slot in the new route. Every client from the chosen
                            // position onward moves down by one, so choosing 2 turns positions 2
                            // and 3 into 3 and 4.
                            RootObjectClientes rootObjectClientesPosicionDesdeNuevaHastaElUltimo = await _restClientes.obtenerClientesDesdePosicionNuevaHastaElUltimo(misRutas[RutaPkr.SelectedIndex].IdRuta.ToString(), cliente.PosicionCliente);
                            // The renumbering blocks run only on success 1. Other responses skip
                            // them, and the client is still saved below.
                            if (rootObjectClientesPosicionDesdeNuevaHastaElUltimo.success == 1)
                            {
                                int nuevaPosicionParaActualizar = cliente.PosicionCliente + 1;
                                foreach (Cliente v in rootObjectClientesPosicionDesdeNuevaHastaElUltimo.Clientes)
                                {
                                    var clienteAEditar = new Cliente
                                    {
                                        IdCliente = v.IdCliente,
                                        NombresCliente = v.NombresCliente,
                                        ApellidosCliente = v.ApellidosCliente,
                                        DireccionCliente = v.DireccionCliente,
                                        FechaRegistroCliente = v.FechaRegistroCliente,
                                        NumDocCliente = v.NumDocCliente,
                                        NumeroContactoCliente = v.NumeroContactoCliente,
                                        Activo = v.Activo,
                                        PosicionCliente = nuevaPosicionParaActualizar,
                                        IdRuta = misRutas[RutaPkr.SelectedIndex].IdRuta,
                                        Saldo = v.Saldo
                                    };
                                    nuevaPosicionParaActualizar = clienteAEditar.PosicionCliente + 1;
                                    await _restClientes.ActualizarCliente(clienteAEditar);
                                }
                            }
                        }
                    }

                    #endregion
                    // The client is saved after its neighbours. If an exception stops the
                    // renumbering partway, the updates already sent remain and the client keeps
                    // its old stored position.
                    string registroExitoso = await _restClientes.ActualizarCliente(cliente);
                    // The server's reply text is shown as-is. The page then pops back whatever
                    // that text says.
                    await DisplayAlert("Registro", registroExitoso, "Aceptar");
                    await Navigation.PopAsync();
                }
            }
            catch (Exception exception)
            {
                actualizarButton.IsEnabled = true;
                actualizarButton.Text = "Actualizar datos del cliente";
                await DisplayAlert("Error", exception.Message.ToString(), "Aceptar");
            }
        }

        /// <summary>
        /// Pushes a new menu page on top of this one without awaiting the navigation.
        /// </summary>
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new MenuPage());
        }

        /// <summary>
        /// Asks for confirmation, then deletes only when the server returns no loans for the
        /// client.
        /// </summary>
        private async void btnEliminarCliente_Clicked(object sender, EventArgs e)
        {
            try
            {
                bool answer = await DisplayAlert("Confirmación", "¿Realmente desea eliminar el cliente " + cliente.NombreCompletoCliente + "?", "Si", "No");
                if (answer)
                {
                    btnEliminarCliente.IsEnabled = false;
                    btnEliminarCliente.Text = "Procesando..";
                    // The delete request carries only the id captured at construction.
                    Cliente clienteAEliminar = new Cliente() { IdCliente = _idCliente };

                    RootObjectPrestamos rootObjectPrestamos = await _restPrestamos.obtenerPrestamosPorIdCliente(cliente.IdCliente.ToString());
                    // A null loan collection is treated as having no loans, and the client is
                    // deleted directly in the else branch.
                    if (rootObjectPrestamos.Prestamos != null)
                    {
                        List<Prestamo> listaPrestamos = new List<Prestamo>();
                        foreach (Prestamo prestamo in rootObjectPrestamos.Prestamos)
                        {
                            listaPrestamos.Add(prestamo);
                        }

                        // Any returned loan, whatever its state, blocks the delete.
                        if (listaPrestamos.Count > 0)
                        {
                            await DisplayAlert("Alerta!", "Para eliminar un cliente primero debe eliminar todos sus préstamos.", "Aceptar");
                            btnEliminarCliente.IsEnabled = true;
                            btnEliminarCliente.Text = "Eliminar cliente";
                        }
                        else
                        {
                            // The reply text is shown without checking it. The page then pushes
                            // the menu, so this edit page stays in the navigation stack below it.
                            string respuesta = await _restClientes.EliminarCliente(clienteAEliminar);
                            await DisplayAlert("Eliminación", respuesta, "Aceptar");
                            await Navigation.PushAsync(new MenuPage());
                            btnEliminarCliente.IsEnabled = true;
                            btnEliminarCliente.Text = "Eliminar cliente";
                        }
                    }
                    else
                    {
                        string respuesta = await _restClientes.EliminarCliente(clienteAEliminar);
                        await DisplayAlert("Eliminación", respuesta, "Aceptar");
                        await Navigation.PushAsync(new MenuPage());
                        btnEliminarCliente.IsEnabled = true;
                        btnEliminarCliente.Text = "Eliminar cliente";
                    }
                }
            }
            catch (Exception exception)
            {
                await DisplayAlert("Error", exception.Message.ToString(), "Aceptar");
            }
        }

        /// <summary>
        /// Passes the loan chosen in OnAppearing; the button is visible only when that field was
        /// set.
        /// </summary>
        private async void pagarButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new PagosPage(miPrestamoActivo, cliente));
            }
            catch (Exception exception)
            {
                await DisplayAlert("Error", exception.Message.ToString(), "Aceptar");
            }
        }

        /// <summary>
        /// Copies the client's stored values into the form controls. The route picker is filled
        /// separately in OnAppearing.
        /// </summary>
        private async void cargarControles()
        {
            try
            {
                numDocClienteEntry.Text = cliente.NumDocCliente;
                nombreClienteEntry.Text = cliente.NombresCliente;
                apellidosClienteEntry.Text = cliente.ApellidosCliente;
                direccionClienteEntry.Text = cliente.DireccionCliente;
                numeroContactoClienteEntry.Text = cliente.NumeroContactoCliente;
                emailEntry.Text = cliente.EmailCliente;
                fechaRegistroDatePicker.Date = cliente.FechaRegistroCliente;
                // The Activo flag maps 1 to on; any other value shows off, and the save writes
                // back 1 or 0.
                activoSwitch.IsToggled = cliente.Activo == 1;
                posicionEnListaEntry.Text = cliente.PosicionCliente.ToString();
            }
            catch (Exception e)
            {
                await DisplayAlert("Error", e.Message.ToString(), "Aceptar");
            }
        }

        /// <summary>
        /// Dials the number currently typed in the entry, which may be an unsaved edit. Nothing
        /// happens when the device reports it cannot place calls.
        /// </summary>
        private void BtnLlamarCliente_Clicked(object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
            {
                phoneDialer.MakePhoneCall(numeroContactoClienteEntry.Text);
            }
        }
    }
}
