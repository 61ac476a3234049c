/*
 * UI tests that drive the app's pages for a signed-in boss through expenses, initial capital,
 * capital deposits and withdrawals, the cash box and collectors. Each test starts a session with
 * IniciarSesionJefe and reaches pages from the menu or by opening them directly. It then types
 * into named controls, taps buttons and checks results in two places: the alerts raised and the
 * records read back through the REST clients. Blocking on .Result or .Wait() keeps each REST check
 * in step with the UI actions before it.
 */
using System;
using System.Linq;
using CobranzaApp.DAL;
using CobranzaApp.Host;
using CobranzaApp.SAL;
using Xamarin.Forms;
using Xunit;

namespace CobranzaApp.Tests
{
    public class GastosCapitalYCajaTests : Entorno
    {
        /// <summary>
        /// Taps the named entry on the MenuPage at the top of the navigation stack and returns
        /// whatever page that tap left current, so each caller gets the page it should act on.
        /// </summary>
        private Page DesdeElMenu(string item)
        {
            Pulsar(Menu((MenuPage)Nav.CurrentPage, item));
            return Actual;
        }

        /// <summary>
        /// Reads the expenses created by this user, blocking on the REST call; a null Gastos
        /// collection becomes an empty array so callers can use Length and Single without null
        /// checks.
        /// </summary>
        private static Gasto[] Gastos(string email) =>
            new RestGastos().ObtenerGastosPorCodigoUsuarioCreador(email).Result.Gastos?.ToArray() ?? new Gasto[0];

        [Fact]
        public void LosGastosSeCreanListanDelMasNuevoYSeEditanOEliminan()
        {
            var email = IniciarSesionJefe();
            // An expense from a fresh user is stored first, so the later checks show that the page
            // sends and lists only this boss's expenses.
            new RestGastos().CrearGasto(new Gasto { DetalleGasto = "Ajeno", ValorGasto = 9, FechaGasto = DateTime.Today, CodigoUsuarioCreador = NuevoEmail() }).Wait();
            var pagina = DesdeElMenu("Mis gastos");
            Pulsar(pagina, "btnAgregarGasto");
            // Validation runs in order: detail first, then value, so each empty field yields its
            // own alert before anything is saved.
            Assert.Equal("Debe ingresar el detalle del gasto", UltimaAlerta.Mensaje);
            Escribir(pagina, "detalleGastoEntry", "Gasolina");
            Pulsar(pagina, "btnAgregarGasto");
            Assert.Equal("Debe ingresar el valor del gasto", UltimaAlerta.Mensaje);
            Escribir(pagina, "valorGastoEntry", "20");
            Pulsar(pagina, "btnAgregarGasto");
            Escribir(pagina, "detalleGastoEntry", "Almuerzo");
            Escribir(pagina, "valorGastoEntry", "15");
            Pulsar(pagina, "btnAgregarGasto");
            // Both saved expenses belong to the boss, not to a collector, which is why IdCobrador
            // reads 0.
            Assert.Equal(new[] { ("Gasolina", 20m, 0), ("Almuerzo", 15m, 0) }, Gastos(email).Select(g => (g.DetalleGasto, g.ValorGasto, g.IdCobrador)));

            Pulsar(pagina, "btnVerGastos");
            var lista = Control<ListView>(Actual, "listViewlistaGastos");
            // The list shows the newest expense first, so Almuerzo, saved second, comes before
            // Gasolina.
            Assert.Equal(new[] { "Almuerzo", "Gasolina" }, Lista<Gasto>(lista).Select(g => g.DetalleGasto));
            // Selecting a row is what opens EditGastoPage; index 1 is Gasolina given the
            // newest-first order.
            En(() => lista.SelectedItem = Lista<Gasto>(lista)[1]);
            var edicion = Assert.IsType<EditGastoPage>(Actual);
            En(() => Control<DatePicker>(edicion, "fechaGastoDatePicker").Date = new DateTime(2026, 3, 5));
            Escribir(edicion, "valorGastoEntry", "25");
            // The note entry is what ends up in DetalleGasto, as the next assertion shows
            // ("Gasolina moto").
            Escribir(edicion, "notaGastoEntry", "Gasolina moto");
            Pulsar(edicion, "btnActualizarGasto");
            var gasolina = Gastos(email).Single(g => g.IdGasto == Lista<Gasto>(lista)[1].IdGasto);
            Assert.Equal(("Gasolina moto", 25m, new DateTime(2026, 3, 5)), (gasolina.DetalleGasto, gasolina.ValorGasto, gasolina.FechaGasto));

            // The list control is fetched again after the edit, because the current page is read
            // anew rather than reused.
            lista = Control<ListView>(Actual, "listViewlistaGastos");
            En(() => lista.SelectedItem = Lista<Gasto>(lista)[0]);
            // With the confirmation answered "no", deleting must leave both expenses; answered
            // "yes", the selected row (Almuerzo, index 0) is removed.
            Plataforma.RespuestaAlerta = false;
            Pulsar(Actual, "btnEliminarGasto");
            Assert.Equal(2, Gastos(email).Length);
            Plataforma.RespuestaAlerta = true;
            Pulsar(Actual, "btnEliminarGasto");
            Assert.Equal("Gasolina moto", Gastos(email).Single().DetalleGasto);
        }

        [Fact]
        public void LaListaDeGastosAvisaSiFallaLaConsultaDelCobradorElegido()
        {
            var email = IniciarSesionJefe();
            // A collector is created for this boss so the picker has an entry at index 1 to
            // select.
            new RestCobradores().CrearCobrador(new Cobrador { NombreCobrador = "Rafa", UsuarioApp = "rafa" + email, PasswordApp = "clave1234", CodigoJefe = email }).Wait();
            var pagina = new ListaGastosPage();
            Abrir(pagina);
            // Averiar is applied to the page's _restGastos client under the named endpoint before
            // the selection. Choosing the collector must then end in an alert titled Error, with
            // the list no longer refreshing.
            Averiar(pagina, "_restGastos", "BaseUrlObtenerGastosPorIdCobrador");
            En(() => Control<Picker>(pagina, "pkrCobradores").SelectedIndex = 1);
            ErroresEsperados = 1;
            Assert.Equal("Error", UltimaAlerta.Titulo);
            Assert.False(Control<ListView>(pagina, "listViewlistaGastos").IsRefreshing);
        }

        [Fact]
        public void EnUnEquipoConPuntoDecimalLosGastosYElCapitalConservanSusDecimales()
        {
            var email = IniciarSesionJefe();
            // Every amount below carries a fraction written with a point. Each assertion compares
            // the stored decimal exactly, so a dropped or misread fraction would fail, such as
            // 5000.5 coming back as 50005 or 5000.
            ConPuntoDecimal(() =>
            {
                var pagina = DesdeElMenu("Mi Capital inicial");
                Escribir(pagina, "capitalInicialEntry", "5000.5");
                Pulsar(pagina, "btnGuardarCapitalInicial");
                Assert.Equal(5000.5m, new RestCapitalInicial().ObtenerCapitalInicial(email).Result.CapitalInicial.Single().ValorCapitalInicial);
                Escribir(pagina, "capitalInicialEntry", "7000.25");
                Pulsar(pagina, "btnActualizarCapitalInicial");
                Assert.Equal(7000.25m, new RestCapitalInicial().ObtenerCapitalInicial(email).Result.CapitalInicial.Single().ValorCapitalInicial);
                // Popping back to the menu before each new menu item keeps DesdeElMenu working,
                // since it expects a MenuPage on top.
                En(() => Nav.PopAsync());

                Escribir(pagina = DesdeElMenu("Registrar ingreso a capital"), "valorIngresoCapitalEntry", "100.5");
                Pulsar(pagina, "btnCrearIngresoCapital");
                Assert.Equal(100.5m, new RestIngresosCapital().ObtenerIngresosCapital(email).Result.IngresosCapital.Single().ValorIngresoCapital);
                En(() => Nav.PopAsync());
                Escribir(pagina = DesdeElMenu("Registrar retiro de capital"), "valorRetiroCapitalEntry", "40.75");
                Pulsar(pagina, "btnCrearRetiroCapital");
                Assert.Equal(40.75m, new RestRetirosCapital().ObtenerRetirosCapital(email).Result.RetirosCapital.Single().ValorRetiroCapital);
                En(() => Nav.PopAsync());

                pagina = DesdeElMenu("Mis gastos");
                Escribir(pagina, "detalleGastoEntry", "Gasolina");
                Escribir(pagina, "valorGastoEntry", "20.5");
                Pulsar(pagina, "btnAgregarGasto");
                Assert.Equal(20.5m, Gastos(email).Single().ValorGasto);
                Pulsar(pagina, "btnVerGastos");
                var lista = Control<ListView>(Actual, "listViewlistaGastos");
                // There is exactly one expense here, so Single both selects it and proves no other
                // row is listed.
                En(() => lista.SelectedItem = Lista<Gasto>(lista).Single());
                Escribir(Actual, "valorGastoEntry", "25.75");
                Pulsar(Actual, "btnActualizarGasto");
                Assert.Equal(25.75m, Gastos(email).Single().ValorGasto);
            });
        }

        [Fact]
        public void ElCapitalInicialSePideSeGuardaYSeActualiza()
        {
            var email = IniciarSesionJefe();
            var pagina = DesdeElMenu("Mi Capital inicial");
            // Opening the page with no stored capital prompts for one immediately.
            Assert.Equal("Debes ingresar tu capital inicial.", UltimaAlerta.Mensaje);
            Escribir(pagina, "capitalInicialEntry", "5000");
            Pulsar(pagina, "btnGuardarCapitalInicial");
            var capital = new RestCapitalInicial().ObtenerCapitalInicial(email).Result.CapitalInicial.Single();
            Assert.Equal(5000m, capital.ValorCapitalInicial);
            // The label uses the "n" number format of the current culture, so the expected text is
            // built with the same format instead of a literal.
            Assert.Equal(string.Format("{0:n}", 5000m), Texto(pagina, "lblValorCapitalInicial"));

            Escribir(pagina, "capitalInicialEntry", "7000");
            Pulsar(pagina, "btnActualizarCapitalInicial");
            Assert.Equal(7000m, new RestCapitalInicial().ObtenerCapitalInicial(email).Result.CapitalInicial.Single().ValorCapitalInicial);
            Assert.Equal(string.Format("{0:n}", 7000m), Texto(pagina, "lblValorCapitalInicial"));
        }

        [Fact]
        public void LosIngresosYRetirosDeCapitalSeRegistranYListan()
        {
            IniciarSesionJefe();
            // Deposits and withdrawals share one flow. Control names, list names and the row
            // property are built from tipo, for example "valorIngresoCapitalEntry" and
            // "lstIngresosCapital".
            foreach (var (item, tipo, vacio) in new[] { ("Registrar ingreso a capital", "Ingreso", "Aún no tiene ingresos a capital registrados."),
                ("Registrar retiro de capital", "Retiro", "Aún no tiene retiros de capital registrados.") })
            {
                var pagina = DesdeElMenu(item);
                Assert.Equal(vacio, UltimaAlerta.Mensaje);
                foreach (var valor in new[] { "100", "250" })
                {
                    // The day is value / 50, so the 100 entry is dated the 2nd and the 250 entry
                    // the 5th, making 250 the newer record.
                    En(() => Control<DatePicker>(pagina, "fecha" + tipo + "CapitalDatePicker").Date = new DateTime(2026, 2, int.Parse(valor) / 50));
                    Escribir(pagina, "valor" + tipo + "CapitalEntry", valor);
                    Pulsar(pagina, "btnCrear" + tipo + "Capital");
                }
                var lista = Control<ListView>(pagina, "lst" + tipo + "sCapital");
                // Rows are read by reflection on the property named "Valor" + tipo + "Capital", so
                // one line serves both row types.
                var filas = lista.ItemsSource.Cast<object>().Select(f => (decimal)f.GetType().GetProperty("Valor" + tipo + "Capital").GetValue(f)).ToArray();
                // Newest first: 250 (day 5) comes before 100 (day 2).
                Assert.Equal(new[] { 250m, 100m }, filas);
                En(() => Nav.PopAsync());
            }
        }

        [Fact]
        public void LaCajaInicialSeCreaSeListaYSeActualizaLaUltima()
        {
            var email = IniciarSesionJefe();
            var pagina = DesdeElMenu("Administrar caja");
            Assert.Equal("Debe ingresar el valor de su caja inicial", Texto(pagina, "lblBaseInicial"));
            Escribir(pagina, "baseInicialEntry", "800");
            Pulsar(pagina, "btnGuardarBasInicial");
            var caja = new RestBases().ObtenerBasesPorCodigoUsuarioCreador(email).Result.Bases.Single();
            // The boss's own first cash box is saved with FechaBase left at DateTime.MinValue and
            // IdCobrador 0.
            Assert.Equal((800m, DateTime.MinValue, 0), (caja.ValorBase, caja.FechaBase, caja.IdCobrador));

            // A second record is added through REST, and the page is reopened so it loads both.
            new RestBases().CrearBase(new Base { ValorBase = 900, FechaBase = DateTime.Today, CodigoUsuarioCreador = email }).Wait();
            En(() => Nav.PopAsync());
            pagina = DesdeElMenu("Administrar caja");
            Assert.Equal(new[] { 800m, 900m }, Lista<Base>(Control<ListView>(pagina, "listaBases")).Select(b => b.ValorBase));
            Escribir(pagina, "baseInicialEntry", "950");
            Pulsar(pagina, "btnActualizarBasInicial");
            // Updating changes only the last record: 900 becomes 950 while the first 800 stays,
            // both in storage and in the list.
            Assert.Equal(new[] { 800m, 950m }, new RestBases().ObtenerBasesPorCodigoUsuarioCreador(email).Result.Bases.Select(b => b.ValorBase));
            Assert.Equal(new[] { 800m, 950m }, Lista<Base>(Control<ListView>(pagina, "listaBases")).Select(b => b.ValorBase));

            foreach (var nombre in new[] { "Rafael", "Nuria" })
                new RestCobradores().CrearCobrador(new Cobrador { NombreCobrador = nombre, UsuarioApp = nombre + email, PasswordApp = "clave1234", CodigoJefe = email }).Wait();
            En(() => Nav.PopAsync());
            pagina = DesdeElMenu("Administrar caja");
            var cobradores = Control<Picker>(pagina, "pkrCobradores");
            // Picker index 1 is the first collector created; a cash box of 500 is saved for them.
            En(() => cobradores.SelectedIndex = 1);
            Escribir(pagina, "baseInicialEntry", "500");
            Pulsar(pagina, "btnGuardarBasInicial");
            En(() => cobradores.SelectedIndex = 2);
            // The second collector has no cash box. Selecting them raises the notice and leaves
            // the create button visible and enabled.
            Assert.Equal("El cobrador aún no tiene caja registrada.", UltimaAlerta.Mensaje);
            var crear = Control<Button>(pagina, "btnGuardarBasInicial");
            Assert.Equal((true, true), (crear.IsVisible, crear.IsEnabled));
        }

        [Fact]
        public void LosCobradoresSeListanCreanConSusReglasYSeEditan()
        {
            var email = IniciarSesionJefe();
            var menu = (MenuPage)Nav.CurrentPage;
            // The boss's menu has no toolbar item mentioning cobradores, so the list page is
            // opened directly.
            Assert.DoesNotContain(menu.ToolbarItems, t => t.Text.Contains("cobradores"));
            Abrir(new ListaCobradoresPage());
            Assert.Equal("Aún no tienes cobradores registrados", UltimaAlerta.Mensaje);
            var otro = "otro" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // A collector of another boss takes the username otro, which the form must later
            // reject for Pedro.
            new RestCobradores().CrearCobrador(new Cobrador { NombreCobrador = "De otro jefe", UsuarioApp = otro, PasswordApp = "clave1234", CodigoJefe = NuevoEmail() }).Wait();

            Pulsar(Actual, "btnCrearCobrador");
            var pagina = Assert.IsType<CobradoresPage>(Actual);
            Pulsar(pagina, "agregarButton");
            Assert.Equal("Debe ingresar el nombre del cobrador", UltimaAlerta.Mensaje);
            Escribir(pagina, "nombreCobradorEntry", "Pedro");
            Escribir(pagina, "usuarioAppEntry", "ped");
            Pulsar(pagina, "agregarButton");
            // "ped" has 3 characters, below the 5 the form requires.
            Assert.Equal("El usuario debe tener mínimo 5 caracteres", UltimaAlerta.Mensaje);
            Escribir(pagina, "usuarioAppEntry", otro);
            Escribir(pagina, "passwordAppEntry", "12345678");
            Pulsar(pagina, "agregarButton");
            // "12345678" is digits only, so it fails the rule of numbers and letters with at least
            // 8 characters; "pedro1234" passes it.
            Assert.Equal("La contraseña debe contener números y letras y por lo menos 8 caracteres.", UltimaAlerta.Mensaje);
            Escribir(pagina, "passwordAppEntry", "pedro1234");
            Pulsar(pagina, "agregarButton");
            // Every other field is valid now, so the only complaint left is the username already
            // in use elsewhere.
            Assert.StartsWith("El usuario que ingresaste para este cobrador no está permitido", UltimaAlerta.Mensaje);

            var usuario = "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Escribir(pagina, "usuarioAppEntry", usuario);
            Escribir(pagina, "porcentajeComisionEntry", "10");
            Pulsar(pagina, "agregarButton");
            var lista = Control<ListView>(Assert.IsType<ListaCobradoresPage>(Actual), "listaDeCobradores");
            var pedro = Lista<Cobrador>(lista).Single();
            // A new collector is stored with TieneAcceso "Y", the typed commission and the
            // signed-in boss as CodigoJefe.
            Assert.Equal(("Pedro", usuario, "Y", 10, email), (pedro.NombreCobrador, pedro.UsuarioApp, pedro.TieneAcceso, pedro.PorcentajeComision, pedro.CodigoJefe));
            StackLayout fila = null;
            // The row template is instantiated inside En to check its layout stacks vertically.
            En(() => fila = (StackLayout)((ViewCell)lista.ItemTemplate.CreateContent()).View);
            Assert.Equal(StackOrientation.Vertical, fila.Orientation);

            En(() => lista.SelectedItem = pedro);
            var edicion = Assert.IsType<EditCobradorPage>(Actual);
            // A non-numeric commission fails the update. The button must come back enabled with
            // its normal text.
            Escribir(edicion, "porcentajeComisionEntry", "diez");
            Pulsar(edicion, "btnActualizarCobrador");
            ErroresEsperados = 1;
            var actualizar = Control<Button>(edicion, "btnActualizarCobrador");
            Assert.Equal((true, "Actualizar datos del cobrador"), (actualizar.IsEnabled, actualizar.Text));
            Escribir(edicion, "porcentajeComisionEntry", "10");
            Escribir(edicion, "nombreCobradorEntry", "Pedro Gil");
            En(() => Control<Switch>(edicion, "switchTieneAcceso").IsToggled = false);
            Pulsar(edicion, "btnActualizarCobrador");
            var guardado = new RestCobradores().obtenerCobradoresPorCodigoJefe(email).Result.Cobradores.Single();
            // Turning the access switch off stores "N", and the username is kept unchanged.
            Assert.Equal(("Pedro Gil", "N", usuario), (guardado.NombreCobrador, guardado.TieneAcceso, guardado.UsuarioApp));

            // RutasPage stays under the collectors list. After that list is popped, the route
            // page's collector picker must show the renamed collector.
            var rutas = new RutasPage();
            Abrir(rutas);
            Abrir(new ListaCobradoresPage());
            En(() => Nav.PopAsync());
            Assert.Equal(new[] { "Pedro Gil" }, Control<Picker>(rutas, "pkrCobrador").Items);
        }
    }
}
