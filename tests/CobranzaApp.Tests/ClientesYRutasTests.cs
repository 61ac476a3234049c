/*
 * Drives the client and group screens end to end against the in-process backend. Each test starts
 * a new boss session through Entorno, seeds routes, clients, loans and payments straight through
 * the REST classes, then acts on pages only through En, Pulsar and Escribir. It checks both what
 * the pages show and what the backend stores. Pages are reached through the MenuPage tabs, where
 * switching away and back is how the tests make a list load again, or by pushing them onto Nav
 * directly. ConfigurarListado and Averiar change server settings or a page's script URL, so a page
 * has to be reloaded or recreated before the change is seen.
 */
using System;
using System.Linq;
using CobranzaApp.DAL;
using CobranzaApp.Host;
using CobranzaApp.SAL;
using Plugin.Messaging;
using Xamarin.Forms;
using Xunit;

namespace CobranzaApp.Tests
{
    public class ClientesYRutasTests : Entorno
    {
        /// <summary>
        /// Switches the MenuPage that is on top of the stack to the given tab on the UI thread; the
        /// cast throws if any other page is on top, so callers must first pop back to the menu.
        /// </summary>
        private void Pestana(int indice)
        {
            var menu = (MenuPage)Nav.CurrentPage;
            En(() => menu.CurrentPage = menu.Children[indice]);
        }

        /// <summary>
        /// Reads the boss's listing settings from the backend, overwrites the three hide or show
        /// flags with the given Y/N strings and saves them. Single throws unless exactly one config
        /// row exists for that e-mail, and pages only reflect the change after they load again.
        /// </summary>
        private static void ConfigurarListado(string email, string ocultarPago, string soloHoy, string sinSaldo)
        {
            var config = new RestConfigInicial().obtenerMiConfigInicial(new ConfigInicial { CodigoUsuarioCreador = email }).Result.ConfigInicial.Single();
            config.OcultarClientesPago = ocultarPago;
            config.VerSoloClientesPaganHoy = soloHoy;
            config.OcultarClientesSinSaldo = sinSaldo;
            new RestConfigInicial().ActualizarConfigInicial(config).Wait();
        }

        /// <summary>
        /// Covers the whole group lifecycle: listing with a client count, validation of name before
        /// description, creation, renaming through selection, and deletion that is refused while a
        /// group still has clients.
        /// </summary>
        [Fact]
        public void LosGruposSeListanCreanActualizanYSoloSeEliminanVacios()
        {
            var email = IniciarSesionJefe();
            var norte = NuevaRuta(email, "Norte");
            var ana = NuevoCliente(email, norte, "Ana", 1);
            Pestana(1);
            var lista = Control<ListView>(Actual, "listaDeRutas");
            // CantidadClientes is compared as a string; Norte holds only Ana, so its count is "1".
            Assert.Equal(("Norte", "1"), Lista<Ruta>(lista).Select(r => (r.NombreRuta, r.CantidadClientes)).Single());

            Pulsar(Actual, "btnCrearRuta");
            var nueva = Actual;
            Pulsar(nueva, "agregarButton");
            // With both fields empty only the name message appears; the description message shows
            // up only once a name has been typed.
            Assert.Equal("Debes ingresar el nombre del grupo de clientes", UltimaAlerta.Mensaje);
            Escribir(nueva, "nombreRutaEntry", "Centro");
            Pulsar(nueva, "agregarButton");
            Assert.Equal("Debes ingresar la descripción del grupo de clientes", UltimaAlerta.Mensaje);
            Escribir(nueva, "descripcionRutaEntry", "Plaza");
            Pulsar(nueva, "agregarButton");
            // A valid save returns to the list, where Centro with 0 clients sorts before Norte by
            // name.
            Assert.IsType<ListaRutasPage>(Actual);
            lista = Control<ListView>(Actual, "listaDeRutas");
            Assert.Equal(new[] { ("Centro", "0"), ("Norte", "1") }, Lista<Ruta>(lista).Select(r => (r.NombreRuta, r.CantidadClientes)));

            // Selecting an item opens its edit page; Centro is index 0 in the name-sorted list.
            En(() => lista.SelectedItem = Lista<Ruta>(lista)[0]);
            var edicion = Assert.IsType<EditRutaPage>(Actual);
            Escribir(edicion, "nombreRutaEntry", "Sur");
            Pulsar(edicion, "btnActualizarRuta");
            Assert.Equal("Grupo actualizado correctamente", UltimaAlerta.Mensaje);
            // Confirms the rename on the backend, sorting the names so the check does not depend
            // on server order.
            var rutas = new RestRutas().obtenerRutasPorCodigoUsuarioCreador(email).Result.Rutas;
            Assert.Equal(new[] { "Norte", "Sur" }, rutas.Select(r => r.NombreRuta).OrderBy(n => n));
            // The update has already returned to the list, and clearing the selection must not
            // push another page.
            En(() => lista.SelectedItem = null);
            Assert.IsType<ListaRutasPage>(Actual);

            lista = Control<ListView>(Actual, "listaDeRutas");
            En(() => lista.SelectedItem = Lista<Ruta>(lista).Single(r => r.NombreRuta == "Norte"));
            Pulsar(Actual, "btnEliminarRuta");
            // Norte still holds Ana, so deletion is refused with a message and the edit page stays
            // open, which is why it is popped next.
            Assert.StartsWith("Para eliminar esta ruta", UltimaAlerta.Mensaje);
            En(() => Nav.PopAsync());
            lista = Control<ListView>(Actual, "listaDeRutas");
            En(() => lista.SelectedItem = Lista<Ruta>(lista).Single(r => r.NombreRuta == "Sur"));
            Pulsar(Actual, "btnEliminarRuta");
            // Sur has no clients, so it is deleted and only Norte is left on the backend.
            Assert.Equal("Grupo eliminado correctamente", UltimaAlerta.Mensaje);
            Assert.Equal("Norte", new RestRutas().obtenerRutasPorCodigoUsuarioCreador(email).Result.Rutas.Single().NombreRuta);

            // Deleting Ana on the backend empties Norte; switching to tab 0 and back to 1 makes
            // the route list reload so the delete is no longer refused.
            new RestClientes().EliminarCliente(ana).Wait();
            Pestana(0);
            Pestana(1);
            lista = Control<ListView>(Actual, "listaDeRutas");
            En(() => lista.SelectedItem = Lista<Ruta>(lista).Single());
            Pulsar(Actual, "btnEliminarRuta");
            Assert.Empty(Lista<Ruta>(Control<ListView>(Actual, "listaDeRutas")));
        }

        /// <summary>
        /// Opens a group's client list directly. Clients come out by position rather than by
        /// creation order, clients of other routes are excluded, the search bar filters them, and a
        /// failed fetch raises an Error alert.
        /// </summary>
        [Fact]
        public void LosClientesDeUnGrupoSalenPorPosicionFiltradosYSeBuscan()
        {
            var email = IniciarSesionJefe();
            var norte = NuevaRuta(email, "Norte");
            NuevoCliente(email, norte, "Beto", 2, 500);
            NuevoCliente(email, norte, "Ana", 1);
            NuevoCliente(email, NuevaRuta(email, "Sur"), "Otro", 1, 100);
            var pagina = new ListaClientesPorRutaPage(norte);
            En(() => Nav.PushAsync(pagina));
            var lista = Control<ListView>(pagina, "listaClientesPorRuta");
            // Beto was created first with position 2 and Ana second with position 1, so Ana leads.
            Assert.Equal(new[] { "Ana", "Beto" }, Lista<Cliente>(lista).Select(c => c.NombresCliente));

            // The lowercase "bet" still finds Beto, so the filter is expected to ignore letter
            // case.
            En(() => Control<SearchBar>(pagina, "buscador").Text = "bet");
            Assert.Equal("Beto", Lista<Cliente>(lista).Single().NombresCliente);
            // Points the clients-by-route script of the page's _restClientes at a port with no
            // listener, so the next search fails.
            Averiar(pagina, "_restClientes", "BaseUrlObtenerClientesPorIdRuta");
            En(() => Control<SearchBar>(pagina, "buscador").Text = "be");
            // Declares the provoked alert so the Error count in Dispose matches.
            ErroresEsperados = 1;
            Assert.Equal("Error", UltimaAlerta.Titulo);

            // With OcultarClientesSinSaldo at Y, Ana (saldo 0) must disappear. A new page is
            // pushed because the old one keeps the broken URL and the list it already loaded.
            ConfigurarListado(email, "N", "N", "Y");
            En(() => Nav.PopAsync());
            En(() => Nav.PushAsync(pagina = new ListaClientesPorRutaPage(norte)));
            Assert.Equal("Beto", Lista<Cliente>(Control<ListView>(pagina, "listaClientesPorRuta")).Single().NombresCliente);
        }

        /// <summary>
        /// The new-client form validates its fields in a fixed order, puts the new client after the
        /// last position of the chosen group, and opens the loan page once the client is saved.
        /// </summary>
        [Fact]
        public void UnClienteNuevoValidaVaDeUltimoEnSuGrupoYAbreSuPrestamo()
        {
            var email = IniciarSesionJefe();
            // Vacia is created before Norte, so the picker lists Vacia at index 0 and Norte at
            // index 1.
            NuevaRuta(email, "Vacia");
            var norte = NuevaRuta(email, "Norte");
            NuevoCliente(email, norte, "Ana", 1);
            NuevoCliente(email, norte, "Beto", 2);
            Pulsar(Actual, "btnCrearCliente");
            var pagina = Assert.IsType<ClientesPage>(Actual);
            var picker = Control<Picker>(pagina, "RutaPkr");

            Pulsar(pagina, "agregarButton");
            // On an empty form the name is checked first.
            Assert.Equal("Debe ingresar el nombre del cliente", UltimaAlerta.Mensaje);
            Escribir(pagina, "nombreClienteEntry", "Carla");
            Escribir(pagina, "apellidosClienteEntry", "Díaz");
            Escribir(pagina, "direccionClienteEntry", "Calle 9");
            Pulsar(pagina, "agregarButton");
            // With name, surname and address filled in, the phone number is checked before the
            // group.
            Assert.Equal("Debe ingresar número de contacto", UltimaAlerta.Mensaje);
            Escribir(pagina, "numeroContactoClienteEntry", "3100000000");
            Pulsar(pagina, "agregarButton");
            Assert.Equal("Debe seleccionar un grupo", UltimaAlerta.Mensaje);

            En(() => picker.SelectedIndex = 1);
            Pulsar(pagina, "agregarButton");
            // Looks up the last alert titled Registro rather than the last alert overall.
            Assert.Equal("Cliente creado correctamente", Alertas.Last(a => a.Titulo == "Registro").Mensaje);
            var carla = Clientes(email).Single(c => c.NombresCliente == "Carla");
            // Norte already holds positions 1 and 2, so Carla gets 3 and carries the route's name.
            Assert.Equal((norte.IdRuta, 3, "Norte"), (carla.IdRuta, carla.PosicionCliente, carla.NombreRuta));
            Assert.IsType<PrestamosPage>(Actual);

            // Back from the loan page, the same form is on top, its picker still lists both
            // groups, and its button is enabled again with its original text.
            En(() => Nav.PopAsync());
            Assert.Same(pagina, Actual);
            Assert.Equal(2, picker.Items.Count);
            var boton = Control<Button>(pagina, "agregarButton");
            Assert.Equal((true, "Crear cliente"), (boton.IsEnabled, boton.Text));
            // A fresh form picks Vacia at index 0; that group is empty, so Dora gets position 1.
            En(() => Nav.PushAsync(pagina = new ClientesPage()));
            picker = Control<Picker>(pagina, "RutaPkr");
            Escribir(pagina, "nombreClienteEntry", "Dora");
            Escribir(pagina, "apellidosClienteEntry", "Gil");
            Escribir(pagina, "direccionClienteEntry", "Calle 2");
            Escribir(pagina, "numeroContactoClienteEntry", "3200000000");
            En(() => picker.SelectedIndex = 0);
            Pulsar(pagina, "agregarButton");
            Assert.Equal(1, Clientes(email).Single(c => c.NombresCliente == "Dora").PosicionCliente);
        }

        /// <summary>
        /// The all-clients tab lists every client of this boss across groups, filtered by the three
        /// listing flags and by the search bar, and never shows another boss's clients.
        /// </summary>
        [Fact]
        public void TodosMisClientesSeOrdenanFiltranSegunLaConfiguracionYSeBuscan()
        {
            var email = IniciarSesionJefe();
            var sur = NuevaRuta(email, "Sur");
            var norte = NuevaRuta(email, "Norte");
            NuevoCliente(email, norte, "Ana", 2);
            var beto = NuevoCliente(email, norte, "Beto", 1, 300);
            NuevoCliente(email, sur, "Caro", 1, 100);
            // Ajeno belongs to another e-mail and must never be listed.
            NuevoCliente(NuevoEmail(), sur, "Ajeno", 1);
            var listaClientes = (ListaClientesPage)((MenuPage)Nav.CurrentPage).Children[0];
            // Switching to tab 1 and back to 0 makes the list load again after backend changes.
            void Recargar() { Pestana(1); Pestana(0); }
            var lista = Control<ListView>(listaClientes, "listaListView2");
            Recargar();
            // Caro, Beto, Ana fits ordering by group creation and then by position: Sur was
            // created first, and Beto sits before Ana in Norte.
            Assert.Equal(new[] { "Caro", "Beto", "Ana" }, Lista<Cliente>(lista).Select(c => c.NombresCliente));

            ConfigurarListado(email, "N", "N", "Y");
            Recargar();
            // Hiding clients without saldo drops Ana, the only one at 0.
            Assert.Equal(new[] { "Caro", "Beto" }, Lista<Cliente>(lista).Select(c => c.NombresCliente));

            var prestamos = new RestPrestamos();
            // Beto gets a weekly loan dated ten days ago; with only today's payers shown, he is
            // the one client left, since Caro has saldo but no loan.
            prestamos.CrearPrestamo(new Prestamo { IdCliente = beto.IdCliente, FechaPrestamo = DateTime.Today.AddDays(-10), ValorPrestamo = 300, TipoCobro = "Cobro semanal", CodigoUsuarioCreador = email }).Wait();
            ConfigurarListado(email, "N", "Y", "N");
            Recargar();
            Assert.Equal("Beto", Lista<Cliente>(lista).Single().NombresCliente);

            // A payment dated now takes Beto off today's list, leaving it empty, and the page
            // shows its empty-list message.
            new RestPagos().CrearPago(new Pago { IdPrestamo = prestamos.obtenerPrestamosPorIdCliente(beto.IdCliente.ToString()).Result.Prestamos.Single().IdPrestamo,
                FechaPago = DateTime.Now, TipoPago = "Pago de interés", ValorPago = 10, CodigoUsuarioCreador = email }).Wait();
            Recargar();
            Assert.Equal("No hay clientes con pagos pendientes para el día de hoy.", UltimaAlerta.Mensaje);
            Assert.Empty(Lista<Cliente>(lista));
            // Hiding clients who have paid drops Beto and shows Caro and Ana in their usual order.
            ConfigurarListado(email, "Y", "N", "N");
            Recargar();
            Assert.Equal(new[] { "Caro", "Ana" }, Lista<Cliente>(lista).Select(c => c.NombresCliente));

            // "an" matches only Ana among the listed names.
            En(() => Control<SearchBar>(listaClientes, "buscador").Text = "an");
            Assert.Equal("Ana", Lista<Cliente>(lista).Single().NombresCliente);

            // Selecting a client opens EditClientePage; after it is popped, clearing the selection
            // must not push another page.
            En(() => lista.SelectedItem = Lista<Cliente>(lista).Single());
            Assert.IsType<EditClientePage>(Actual);
            En(() => Nav.PopAsync());
            En(() => lista.SelectedItem = null);
            Assert.IsType<ListaClientesPage>(Actual);
            // Breaks the fetch by creator so the next search produces the one expected Error
            // alert.
            Averiar(listaClientes, "_restClientes", "BaseUrlObtenerClientesPorCodigoUsuarioCreador");
            En(() => Control<SearchBar>(listaClientes, "buscador").Text = "a");
            ErroresEsperados = 1;
            Assert.Equal("Error", UltimaAlerta.Titulo);
        }

        /// <summary>
        /// Pushes an edit page for the given client on the UI thread and returns it so the test can
        /// fill in its controls.
        /// </summary>
        private EditClientePage AbrirCliente(Cliente cliente)
        {
            var pagina = new EditClientePage(cliente);
            En(() => Nav.PushAsync(pagina));
            return pagina;
        }

        /// <summary>
        /// Editing a client checks the new position against the size of the target group and, on
        /// save, shifts the other clients so each group keeps positions 1 to n without gaps.
        /// </summary>
        [Fact]
        public void LaFichaDelClienteActualizaMueveDePosicionYDeGrupo()
        {
            var email = IniciarSesionJefe();
            var norte = NuevaRuta(email, "Norte");
            var sur = NuevaRuta(email, "Sur");
            // Norte gets N1 to N4 at positions 1 to 4, and Sur gets S1 and S2.
            for (int i = 1; i <= 4; i++) NuevoCliente(email, norte, "N" + i, i);
            NuevoCliente(email, sur, "S1", 1);
            NuevoCliente(email, sur, "S2", 2);
            // Reads a group's names from the backend ordered by position and joins them into one
            // string to compare.
            string Orden(Ruta r) => string.Join(",", Clientes(email).Where(c => c.IdRuta == r.IdRuta).OrderBy(c => c.PosicionCliente).Select(c => c.NombresCliente));

            var pagina = AbrirCliente(Clientes(email).Single(c => c.NombresCliente == "N4"));
            Escribir(pagina, "posicionEnListaEntry", "9");
            Pulsar(pagina, "actualizarButton");
            // Position 9 is above Norte's 4 clients, so the save is refused, the page stays on top
            // and N4 keeps position 4.
            Assert.StartsWith("La nueva posición del cliente para esta ruta no es permitida, no debe ser mayor a 4", UltimaAlerta.Mensaje);
            Assert.Same(pagina, Actual);
            Assert.Equal(4, Clientes(email).Single(c => c.NombresCliente == "N4").PosicionCliente);

            Escribir(pagina, "posicionEnListaEntry", "2");
            Escribir(pagina, "nombreClienteEntry", "Nora");
            En(() => Control<DatePicker>(pagina, "fechaRegistroDatePicker").Date = new DateTime(2024, 11, 5));
            Pulsar(pagina, "actualizarButton");
            Assert.Equal("Cliente actualizado correctamente", UltimaAlerta.Mensaje);
            // Moving N4, now Nora, from 4 to 2 shifts N2 and N3 down one place, turning
            // N1,N2,N3,N4 into N1,Nora,N2,N3; the new registration date is stored too.
            Assert.Equal("N1,Nora,N2,N3", Orden(norte));
            Assert.Equal(new DateTime(2024, 11, 5), Clientes(email).Single(c => c.NombresCliente == "Nora").FechaRegistroCliente.Date);

            pagina = AbrirCliente(Clientes(email).Single(c => c.NombresCliente == "N1"));
            Escribir(pagina, "posicionEnListaEntry", "3");
            Pulsar(pagina, "actualizarButton");
            // Moving N1 from 1 to 3 shifts Nora and N2 up one place, turning N1,Nora,N2,N3 into
            // Nora,N2,N1,N3.
            Assert.Equal("Nora,N2,N1,N3", Orden(norte));

            pagina = AbrirCliente(Clientes(email).Single(c => c.NombresCliente == "N2"));
            // Index 1 selects Sur, which has 2 clients, so a newcomer may take at most position 3;
            // 5 is refused and Norte stays unchanged.
            En(() => Control<Picker>(pagina, "RutaPkr").SelectedIndex = 1);
            Escribir(pagina, "posicionEnListaEntry", "5");
            Pulsar(pagina, "actualizarButton");
            Assert.StartsWith("La nueva posición del cliente para esta ruta no es permitida, no debe ser mayor a 3", UltimaAlerta.Mensaje);
            Assert.Equal("Nora,N2,N1,N3", Orden(norte));
            Escribir(pagina, "posicionEnListaEntry", "2");
            Pulsar(pagina, "actualizarButton");
            // Moving N2 into Sur at position 2 closes its gap in Norte and pushes S2 to 3, while
            // S2's other fields, such as its e-mail, stay as they were.
            Assert.Equal("Nora,N1,N3", Orden(norte));
            Assert.Equal("S1,N2,S2", Orden(sur));
            Assert.Equal("c@prueba.com", Clientes(email).Single(c => c.NombresCliente == "S2").EmailCliente);
        }

        /// <summary>
        /// Edit pages must not preselect a group or a collector that belongs to another boss, and
        /// an update with no group selected is refused.
        /// </summary>
        [Fact]
        public void LasFichasNoEligenUnGrupoNiUnCobradorAjenos()
        {
            var email = IniciarSesionJefe();
            NuevaRuta(email, "Norte");
            NuevaRuta(email, "Sur");
            // Zoe belongs to this boss but sits in a route of another e-mail, so the picker of
            // this boss's routes has nothing to select.
            var zoe = NuevoCliente(email, NuevaRuta(NuevoEmail(), "Ajena"), "Zoe", 1);
            var pagina = AbrirCliente(zoe);
            Assert.Equal(-1, Control<Picker>(pagina, "RutaPkr").SelectedIndex);
            Pulsar(pagina, "actualizarButton");
            Assert.Equal("Debe seleccionar una ruta", UltimaAlerta.Mensaje);
            // The refused update leaves Zoe's route on the backend as it was.
            Assert.Equal(zoe.IdRuta, Clientes(email).Single(c => c.NombresCliente == "Zoe").IdRuta);

            var cobradores = new RestCobradores();
            cobradores.CrearCobrador(new Cobrador { NombreCobrador = "Rafa", UsuarioApp = "rafa" + email, PasswordApp = "clave1234", CodigoJefe = email }).Wait();
            var otroJefe = NuevoEmail();
            cobradores.CrearCobrador(new Cobrador { NombreCobrador = "Ajeno", UsuarioApp = "ajeno" + email, PasswordApp = "clave1234", CodigoJefe = otroJefe }).Wait();
            var ruta = NuevaRuta(email, "Centro");
            // Centro is pointed at the other boss's collector on the backend and then read again,
            // so the edit page gets the stored value; its collector picker must stay unselected.
            ruta.IdCobrador = cobradores.obtenerCobradoresPorCodigoJefe(otroJefe).Result.Cobradores.Single().IdCobrador;
            new RestRutas().ActualizarRuta(ruta).Wait();
            var edicion = new EditRutaPage(new RestRutas().obtenerRutasPorCodigoUsuarioCreador(email).Result.Rutas.Single(r => r.NombreRuta == "Centro"));
            Abrir(edicion);
            Assert.Equal(-1, Control<Picker>(edicion, "pkrCobrador").SelectedIndex);
        }

        /// <summary>
        /// The client page keeps the pay and loans buttons hidden while the client has no loans,
        /// dials the client's number, and changes which buttons show once loans exist.
        /// </summary>
        [Fact]
        public void LaFichaLlamaAlClienteYMuestraLosBotonesSegunSusPrestamos()
        {
            var email = IniciarSesionJefe();
            var ana = NuevoCliente(email, NuevaRuta(email, "Norte"), "Ana", 1);
            var pagina = AbrirCliente(ana);
            Assert.False(Control<Button>(pagina, "pagarButton").IsVisible);
            Assert.False(Control<Button>(pagina, "prestamosClienteButton").IsVisible);
            Pulsar(pagina, "btnLlamarCliente");
            // The last line of the Messaging record file must hold the call to the contact number
            // NuevoCliente sets.
            Assert.EndsWith("LLAMADA 3001234567", System.IO.File.ReadAllLines(Messaging.Registro).Last());
            Pulsar(pagina, "btnCrearPrestamo");
            Assert.IsType<PrestamosPage>(Actual);
            En(() => Nav.PopAsync());

            var prestamos = new RestPrestamos();
            // With an active weekly loan, the client page reopened after popping shows a pay
            // button that leads to PagosPage.
            prestamos.CrearPrestamo(new Prestamo { IdCliente = ana.IdCliente, FechaPrestamo = DateTime.Today, ValorPrestamo = 100, TipoCobro = "Cobro semanal", CodigoUsuarioCreador = email }).Wait();
            En(() => Nav.PopAsync());
            pagina = AbrirCliente(ana);
            Pulsar(pagina, "pagarButton");
            Assert.IsType<PagosPage>(Actual);

            // After a second loan with EstadoPrestamo 1 is added and PagosPage is popped, the same
            // page hides the pay button and its loans button opens the loan list.
            prestamos.CrearPrestamo(new Prestamo { IdCliente = ana.IdCliente, FechaPrestamo = DateTime.Today, ValorPrestamo = 50, EstadoPrestamo = 1, CodigoUsuarioCreador = email }).Wait();
            En(() => Nav.PopAsync());
            Assert.False(Control<Button>(pagina, "pagarButton").IsVisible);
            Pulsar(pagina, "prestamosClienteButton");
            Assert.IsType<ListaPrestamosPage>(Actual);
        }

        /// <summary>
        /// Delinquent clients come only from active loans that are past their collection day, and
        /// DiasDeMora counts the days past it.
        /// </summary>
        [Fact]
        public void LosMorososSonLosPrestamosActivosPasadosDeSuDiaDeCobro()
        {
            var email = IniciarSesionJefe();
            var norte = NuevaRuta(email, "Norte");
            var ana = NuevoCliente(email, norte, "Ana", 1);
            var beto = NuevoCliente(email, norte, "Beto", 2);
            var menu = (MenuPage)Nav.CurrentPage;
            // With no loans the menu entry shows a no-results message; the page it pushed is
            // popped before the next check.
            Pulsar(Menu(menu, "Ver clientes morosos"));
            Assert.Equal("No se encontraron clientes morosos.", UltimaAlerta.Mensaje);
            En(() => Nav.PopAsync());

            var prestamos = new RestPrestamos();
            // Ana's weekly loan from 10 days ago is 3 days past its 7-day collection. Beto's loan
            // from 3 days ago is not yet due, and his 40-day-old one has EstadoPrestamo 1 and is
            // left out.
            prestamos.CrearPrestamo(new Prestamo { IdCliente = ana.IdCliente, FechaPrestamo = DateTime.Today.AddDays(-10), ValorPrestamo = 100, TipoCobro = "Cobro semanal", CodigoUsuarioCreador = email }).Wait();
            prestamos.CrearPrestamo(new Prestamo { IdCliente = beto.IdCliente, FechaPrestamo = DateTime.Today.AddDays(-3), ValorPrestamo = 100, TipoCobro = "Cobro semanal", CodigoUsuarioCreador = email }).Wait();
            prestamos.CrearPrestamo(new Prestamo { IdCliente = beto.IdCliente, FechaPrestamo = DateTime.Today.AddDays(-40), ValorPrestamo = 100, TipoCobro = "Cobro semanal", EstadoPrestamo = 1, CodigoUsuarioCreador = email }).Wait();
            Pulsar(Menu(menu, "Ver clientes morosos"));
            var moroso = Lista<Cliente>(Control<ListView>(Actual, "listViewClientesEnMora")).Single();
            Assert.Equal(("Ana", "3"), (moroso.NombresCliente, moroso.DiasDeMora));
        }
    }
}
