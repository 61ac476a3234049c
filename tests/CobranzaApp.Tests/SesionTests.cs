/*
 * Covers the login, registration, boss session start, menu navigation, password change and
 * configuration screens, working through the app's pages and the REST classes. Some tests go
 * through the UI with Escribir and Pulsar. Others call ProcesarLoginJefe with a user shaped by
 * ComoLoEnviaElServidor, which skips the license check that blocks a normal login. Results are
 * checked in three places: recorded alerts, the current page, and the static Utilidades fields.
 * Stored data is then re-read through RestUsuarios or RestConfigInicial. Several tests change
 * shared static state: Utilidades values, Plataforma.RespuestaAlerta, or the COBRAPP_IMPRESORAS
 * environment variable.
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
    public class SesionTests : Entorno
    {
        [Fact]
        public void LoginMuestraElMensajeTresYPideUsuarioYContrasena()
        {
            var login = Actual;
            Assert.Equal("Bienvenido a CobrApp, ingrese con su usuario y contraseña.", Control<Label>(login, "lblMensajeAUsuarios").Text);

            // The user is checked before the password, so each empty field gets its own message.
            Escribir(login, "UsuarioEntry", "");
            Pulsar(login, "btnLogin");
            Assert.Equal("Debe ingresar el usuario", UltimaAlerta.Mensaje);

            Escribir(login, "UsuarioEntry", "alguien");
            Escribir(login, "ContraseñaEntry", "");
            Pulsar(login, "btnLogin");
            Assert.Equal("Debe ingresar la contraseña", UltimaAlerta.Mensaje);
        }

        [Fact]
        public void ElServidorNuncaConcedeLicenciaYUnaClaveErradaSeBorra()
        {
            var usuario = Registrar(NuevoEmail());
            var login = Actual;

            Escribir(login, "UsuarioEntry", usuario.NombreUsuario);
            Escribir(login, "ContraseñaEntry", usuario.Password);
            Pulsar(login, "btnLogin");
            // Correct credentials for a freshly registered user still stop at the license alert,
            // and the page stays on Login.
            Assert.Equal("Alerta de Licencia!", UltimaAlerta.Titulo);
            Assert.IsType<Login>(Actual);

            Escribir(login, "ContraseñaEntry", "otraClave99");
            Pulsar(login, "btnLogin");
            Assert.StartsWith("Datos incorrectos", UltimaAlerta.Mensaje);
            // A failed login clears the password field but leaves the user name as typed.
            Assert.Equal(string.Empty, Control<Entry>(login, "ContraseñaEntry").Text);
        }

        [Fact]
        public void RegistroValidaRechazaRepetidosYGuardaElUsuarioNuevo()
        {
            Pulsar(Actual, "RegistroBtn");
            var registro = Actual;
            // Fills all five registration fields and presses register, so each call below tests
            // one input combination.
            void Llenar(string usuario, string clave, string clave2, string email, string email2)
            {
                Escribir(registro, "UsuarioEntry", usuario);
                Escribir(registro, "ContraseñaEntry", clave);
                Escribir(registro, "ContraseñaVerificaEntry", clave2);
                Escribir(registro, "EmailEntry", email);
                Escribir(registro, "EmailVerificaEntry", email2);
                Pulsar(registro, "btnRegistrar");
            }

            var email = NuevoEmail();
            // The checks run in a fixed order: user length of at least 5, password with letters
            // and digits and at least 8 characters, password match, email format, then email
            // match. Each call breaks only the rule under test.
            Llenar("abc", "clave1234", "clave1234", email, email);
            Assert.Equal("El usuario debe tener mínimo 5 caracteres", UltimaAlerta.Mensaje);
            Llenar("nuevoUsuario", "solotexto", "solotexto", email, email);
            Assert.Equal("La contraseña debe contener números y letras y por lo menos 8 caracteres.", UltimaAlerta.Mensaje);
            Llenar("nuevoUsuario", "clave1234", "clave9999", email, email);
            Assert.Equal("Las contraseñas deben ser iguales", UltimaAlerta.Mensaje);
            Llenar("nuevoUsuario", "clave1234", "clave1234", "correo-malo", "correo-malo");
            Assert.Equal("Verifique que el correo electrónico sea correcto", UltimaAlerta.Mensaje);
            Llenar("nuevoUsuario", "clave1234", "clave1234", email, "otro" + email);
            Assert.Equal("Los correos electrónicos deben ser iguales", UltimaAlerta.Mensaje);

            var existente = Registrar(NuevoEmail());
            // An existing email is reported before the user name is considered. A taken name is
            // refused even with trailing spaces added.
            Llenar("otroNombre", "clave1234", "clave1234", existente.Email, existente.Email);
            Assert.StartsWith("Ya existe un usuario registrado con el correo " + existente.Email, UltimaAlerta.Mensaje);
            Llenar(existente.NombreUsuario, "clave1234", "clave1234", email, email);
            Assert.Equal("El usuario " + existente.NombreUsuario + " no está disponible, por favor intente con otro nombre de usuario.", UltimaAlerta.Mensaje);
            Llenar(existente.NombreUsuario + "  ", "clave1234", "clave1234", email, email);
            Assert.Contains(" no está disponible", UltimaAlerta.Mensaje);

            // The new name is derived from the unique email, so it is fresh on each run; this
            // needs the email to be at least 11 characters long.
            var nombre = "n" + email.Substring(1, 10);
            Llenar(nombre, "clave1234", "clave1234", email, email);
            Assert.Equal("Registro satisfactorio!", UltimaAlerta.Titulo);
            Assert.Contains("tu usuario es: " + nombre + " y tu contraseña es: clave1234", UltimaAlerta.Mensaje);
            var guardado = new RestUsuarios().ObtenerUsuarios().Result.Usuarios.Single(u => u.Email == email);
            Assert.Equal(nombre, guardado.NombreUsuario);
            Assert.Equal("clave1234", guardado.Password);
            // A new user is stored with the password as entered and the "gratis" license type, and
            // the app returns to Login.
            Assert.Equal("gratis", guardado.TipoLicencia);
            Assert.IsType<Login>(Actual);

            Pulsar(Actual, "RegistroBtn");
            registro = Actual;
            // Averiar is applied to the page's _client with BaseUrlObtenerUsuarios before
            // registering. One error is then expected, and the button must return to enabled with
            // its original caption.
            Averiar(registro, "_client", "BaseUrlObtenerUsuarios");
            email = NuevoEmail();
            Llenar("n" + email.Substring(1, 10), "clave1234", "clave1234", email, email);
            ErroresEsperados = 1;
            var boton = Control<Button>(registro, "btnRegistrar");
            Assert.Equal((true, "REGISTRAR USUARIO"), (boton.IsEnabled, boton.Text));
        }

        [Fact]
        public void ProcesarLoginJefeIniciaLaSesionCreaLaConfiguracionUnaVezYAbreElMenu()
        {
            var email = NuevoEmail();
            var usuario = ComoLoEnviaElServidor(Registrar(email));
            ProcesarLoginJefe(usuario);

            // Starting the session copies the user's email, role, numeric id and cut-off date into
            // Utilidades, and statement printing starts disabled ("N").
            Assert.Equal(email, Utilidades.Utilidades.CodUsuarioLogueado);
            Assert.Equal("Jefe", Utilidades.Utilidades.RolLogueado);
            Assert.Equal(int.Parse(usuario.IdUsuario), Utilidades.Utilidades.IdUsuario);
            Assert.Equal(usuario.FechaCorte, Utilidades.Utilidades.FechaDeCorte);
            Assert.Equal("N", Utilidades.Utilidades.HabilitaImpresionEstadoCuenta);
            var menu = Assert.IsType<MenuPage>(Actual.Parent);
            // The session opens a three-tab menu with the client list in front and exactly one
            // welcome alert.
            Assert.Equal(3, menu.Children.Count);
            Assert.IsType<ListaClientesPage>(Actual);
            Assert.Equal("Bienvenido!", Assert.Single(Alertas).Titulo);

            En(() => ((NavigationPage)App.MainPage).PopToRootAsync());
            // A second session start for the same boss must not add another initial configuration.
            // The single stored one has OmitirDomingos "Y".
            ProcesarLoginJefe(usuario);
            var config = new RestConfigInicial().obtenerMiConfigInicial(new ConfigInicial { CodigoUsuarioCreador = email }).Result;
            var unica = Assert.Single(config.ConfigInicial);
            Assert.Equal("Y", unica.OmitirDomingos);
        }

        [Fact]
        public void ElRecordatorioSaleLosCuatroDiasAntesDelCorteYElDiaDelCorte()
        {
            var usuario = ComoLoEnviaElServidor(Registrar(NuevoEmail()));
            string[] avisos = { "Tu licencia vence hoy", "Tu licencia vence en un día", "Tu licencia vence en dos días", "Tu licencia vence en tres días", "Tu licencia vence en cuatro días" };
            // Each pass sets the cut-off date 0 to 5 days after the server date. Days 0–4 must
            // each produce exactly one matching reminder, and day 5 produces none. Counting only
            // alerts added after antes keeps earlier passes out of the result.
            for (int dias = 0; dias <= 5; dias++)
            {
                En(() => ((NavigationPage)App.MainPage).PopToRootAsync());
                int antes = Alertas.Count;
                usuario.FechaCorte = usuario.FechaServidor.AddDays(dias);
                ProcesarLoginJefe(usuario);
                var nuevas = Alertas.Skip(antes).Where(a => a.Titulo == "Alerta!").ToList();
                if (dias < 5) Assert.StartsWith(avisos[dias], Assert.Single(nuevas).Mensaje);
                else Assert.Empty(nuevas);
                Assert.IsType<MenuPage>(((NavigationPage)App.MainPage).CurrentPage);
            }
        }

        [Fact]
        public void ElMenuAbreCadaPaginaYCerrarSesionVuelveAlLogin()
        {
            IniciarSesionJefe();
            var nav = (NavigationPage)App.MainPage;
            var menu = (MenuPage)nav.CurrentPage;
            (string item, Type pagina)[] items =
            {
                ("Mi Capital inicial", typeof(CapitalInicialPage)), ("Registrar ingreso a capital", typeof(IngresosCapitalPage)),
                ("Registrar retiro de capital", typeof(RetirosCapitalPage)), ("Administrar caja", typeof(ParametrosPage)),
                ("Mis gastos", typeof(GastosPage)), ("Ver clientes morosos", typeof(ListaClientesEnMoraPage)),
                ("Cambiar mi contraseña", typeof(EditUsuario)), ("Configuraciones", typeof(ConfigPage)),
            };
            // Each menu entry must push its own page type, and the test pops back to the menu
            // before trying the next one.
            foreach (var (item, pagina) in items)
            {
                Pulsar(Menu(menu, item));
                Assert.IsType(pagina, nav.CurrentPage);
                En(() => nav.PopAsync());
            }

            Pulsar(Menu(menu, "Mi fecha de corte"));
            Assert.Contains("Tu licencia vence el " + Utilidades.Utilidades.FechaDeCorte.ToString("dd-MM-yyyy"), UltimaAlerta.Mensaje);
            Pulsar(Menu(menu, "Videotutoriales"));
            Assert.Equal("Próximamente podrás ver video tutoriales de nuestra app.", UltimaAlerta.Mensaje);
            // A boss's menu has no "Mis cobradores" toolbar item.
            Assert.DoesNotContain(menu.ToolbarItems, t => t.Text == "Mis cobradores");

            // A stored password is set before logging out. The Login page must still show an empty
            // password field and a cleared NombreLoginExitoso.
            Utilidades.Utilidades.ContrasenaLoginExitoso = "guardada1";
            Pulsar(Menu(menu, "Cerrar sesión"));
            Assert.IsType<Login>(nav.CurrentPage);
            Assert.Equal(string.Empty, Utilidades.Utilidades.NombreLoginExitoso);
            Assert.Equal(string.Empty, Control<Entry>(nav.CurrentPage, "ContraseñaEntry").Text);
        }

        [Fact]
        public void CambiarContrasenaValidaYGuardaLaNuevaTrasConfirmar()
        {
            var email = IniciarSesionJefe();
            var menu = Actual.Parent as Page;
            Pulsar(Menu(menu, "Cambiar mi contraseña"));
            var pagina = Actual;
            Assert.Equal(Utilidades.Utilidades.NombreUsuario, Control<Label>(pagina, "lblNombreUsuario").Text);

            // The new password is checked before the confirmation. The minimum length of 6 is
            // checked before equality.
            Pulsar(pagina, "btnActualizarContrasena");
            Assert.Equal("Debe ingresar su nueva contraseña", UltimaAlerta.Mensaje);
            Escribir(pagina, "ContrasenaJefeEntry", "abc12");
            Pulsar(pagina, "btnActualizarContrasena");
            Assert.Equal("Debe confirmar su nueva contraseña", UltimaAlerta.Mensaje);
            Escribir(pagina, "ContrasenaJefeVerificaEntry", "abc12");
            Pulsar(pagina, "btnActualizarContrasena");
            Assert.Equal("La contraseña debe tener mínimo 6 caracteres", UltimaAlerta.Mensaje);
            Escribir(pagina, "ContrasenaJefeEntry", "nueva123");
            Pulsar(pagina, "btnActualizarContrasena");
            Assert.Equal("Las contraseñas deben ser iguales", UltimaAlerta.Mensaje);

            Escribir(pagina, "ContrasenaJefeVerificaEntry", "nueva123");
            // Refusing the confirmation dialog keeps the user on the same page without saving
            // anything.
            Plataforma.RespuestaAlerta = false;
            Pulsar(pagina, "btnActualizarContrasena");
            Assert.Equal("Confirmación", UltimaAlerta.Titulo);
            Assert.Same(pagina, Actual);

            Plataforma.RespuestaAlerta = true;
            // Accepting saves the new password and sends the user back to Login.
            Pulsar(pagina, "btnActualizarContrasena");
            var guardado = new RestUsuarios().ObtenerUsuarios().Result.Usuarios.Single(u => u.Email == email);
            Assert.Equal("nueva123", guardado.Password);
            Assert.IsType<Login>(Actual);
        }

        [Fact]
        public void ConfiguracionMuestraGuardaLasOpcionesYLaImpresora()
        {
            var email = NuevoEmail();
            var usuario = ComoLoEnviaElServidor(Registrar(email));
            ProcesarLoginJefe(usuario);
            Pulsar(Menu(Actual.Parent as Page, "Configuraciones"));
            var pagina = Actual;
            var impresoras = Control<Picker>(pagina, "pkrImpresoras");
            // With the environment variable at its preset value, the picker lists two printers. A
            // new boss starts with Sundays skipped and statement printing off.
            Assert.Equal(new[] { "Impresora 1", "Impresora 2" }, impresoras.ItemsSource.Cast<string>());
            Assert.True(Control<Switch>(pagina, "switchOmitirDomingos").IsToggled);
            Assert.False(Control<Switch>(pagina, "switchImpresionEstadoCuenta").IsToggled);

            En(() =>
            {
                Control<Switch>(pagina, "switchImpresionEstadoCuenta").IsToggled = true;
                Control<Switch>(pagina, "switchOcultarClientesSinSaldo").IsToggled = true;
                Control<Switch>(pagina, "switchOmitirDomingos").IsToggled = false;
                impresoras.SelectedItem = "Impresora 2";
            });
            Pulsar(pagina, "btnGuardarCambios");

            Assert.Equal("Configuración actualizada correctamente", Alertas.First(a => a.Titulo == "Confirmación").Mensaje);
            // Saving updates the Utilidades values at once, and the stored record keeps every
            // option as Y/N along with the chosen printer.
            Assert.Equal("Y", Utilidades.Utilidades.HabilitaImpresionEstadoCuenta);
            Assert.Equal("Impresora 2", Utilidades.Utilidades.NombreImpresora);
            var guardada = new RestConfigInicial().obtenerMiConfigInicial(new ConfigInicial { CodigoUsuarioCreador = email }).Result.ConfigInicial.Single();
            Assert.Equal(("Y", "Y", "N", "Impresora 2"), (guardada.ImprimirEstadoCuenta, guardada.OcultarClientesSinSaldo, guardada.OmitirDomingos, guardada.NombreImpresora));

            Pulsar(Menu(Actual.Parent as Page, "Cerrar sesión"));
            // The statics are reset after logout, so the next assertion proves a later session
            // start reloads them from the stored configuration.
            Utilidades.Utilidades.HabilitaImpresionEstadoCuenta = "N";
            Utilidades.Utilidades.NombreImpresora = "Seleccione una impresora...";
            ProcesarLoginJefe(usuario);
            Assert.Equal(("Y", "Impresora 2"), (Utilidades.Utilidades.HabilitaImpresionEstadoCuenta, Utilidades.Utilidades.NombreImpresora));

            // COBRAPP_IMPRESORAS feeds the printer list. The previous value is restored in
            // finally, so later tests see the list they expect even if this assertion fails.
            var impresorasAntes = Environment.GetEnvironmentVariable("COBRAPP_IMPRESORAS");
            Environment.SetEnvironmentVariable("COBRAPP_IMPRESORAS", "Impresora 1");
            try
            {
                Pulsar(Menu(Actual.Parent as Page, "Configuraciones"));
                Assert.Equal(new[] { "Impresora 1" }, Control<Picker>(Actual, "pkrImpresoras").ItemsSource.Cast<string>());
            }
            finally { Environment.SetEnvironmentVariable("COBRAPP_IMPRESORAS", impresorasAntes); }
        }
    }
}
