using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using CobranzaApp.DAL;
using CobranzaApp.Host;
using CobranzaApp.SAL;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CobranzaApp.Tests
{
    /// <summary>
    /// One in-process backend for the whole run, the headless host, and a fresh App per test.
    /// BaseUrlAmbiente points at the backend before any SAL class is touched.
    /// </summary>
    public abstract class Entorno : IDisposable
    {
        private static readonly Lazy<bool> Inicio = new Lazy<bool>(() =>
        {
            Utilidades.Utilidades.BaseUrlAmbiente = Server.Servidor.IniciarAsync().GetAwaiter().GetResult();
            Plataforma.Iniciar();
            return true;
        });

        protected App App { get; }
        private readonly int _primeraAlerta;

        protected Entorno()
        {
            _ = Inicio.Value;
            Plataforma.RespuestaAlerta = true;
            Plataforma.Hilo.Errores.Clear();
            _primeraAlerta = Plataforma.Alertas.Count;
            App = Plataforma.IniciarApp();
        }

        /// <summary>The 'Error' alerts that a test provokes on purpose.</summary>
        protected int ErroresEsperados { get; set; }

        /// <summary>No handler may have thrown on the main thread, nor a page have shown an 'Error' alert it was not meant to.</summary>
        public void Dispose()
        {
            Assert.Empty(Plataforma.Hilo.Errores);
            Assert.Equal(ErroresEsperados, Alertas.Count(a => a.Titulo == "Error"));
        }

        /// <summary>The steps run as on a device whose culture writes decimals with a dot.</summary>
        protected static void ConPuntoDecimal(Action pasos)
        {
            var cultura = CultureInfo.DefaultThreadCurrentCulture;
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
            try { pasos(); }
            finally { CultureInfo.DefaultThreadCurrentCulture = cultura; }
        }

        /// <summary>
        /// One script of a SAL object that a page holds in a field fails from now on: the network is
        /// down (nothing listens on that port), or with sinScript the backend lacks the script.
        /// </summary>
        protected static void Averiar(object pagina, string campo, string propiedad, bool sinScript = false)
        {
            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            var sinRed = "http://127.0.0.1:" + ((IPEndPoint)escucha.LocalEndpoint).Port + "/";
            escucha.Stop();
            var sal = pagina.GetType().GetField(campo, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pagina);
            sal.GetType().GetProperty(propiedad, BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(sal, (sinScript ? Utilidades.Utilidades.BaseUrlAmbiente : sinRed) + "noExiste.php");
        }

        /// <summary>The alerts shown since the test began.</summary>
        protected List<Alerta> Alertas => Plataforma.Alertas.Skip(_primeraAlerta).ToList();

        protected Alerta UltimaAlerta => Alertas.LastOrDefault();

        protected Page Actual => Plataforma.PaginaActual(App);

        protected NavigationPage Nav => (NavigationPage)App.MainPage;

        protected void Abrir(Page pagina) => En(() => Nav.PushAsync(pagina));

        /// <summary>An amount as the pages show it, in the culture Login sets.</summary>
        protected static string N(decimal valor) => string.Format(new System.Globalization.CultureInfo("es-ES"), "{0:n}", valor);

        protected static string Texto(Page pagina, string nombre) => Control<Label>(pagina, nombre).Text;

        protected static void En(Action accion) => Plataforma.Ejecutar(accion);

        /// <summary>A named control: from the XAML name scope, else the page's field of that name.</summary>
        protected static T Control<T>(Page pagina, string nombre) where T : class
        {
            T control = null;
            En(() => control = pagina.FindByName<T>(nombre)
                ?? pagina.GetType().GetField(nombre, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(pagina) as T);
            Assert.NotNull(control);
            return control;
        }

        protected static void Pulsar(Button boton) => En(() => boton.SendClicked());

        protected static void Pulsar(Page pagina, string nombre) => Pulsar(Control<Button>(pagina, nombre));

        protected static void Pulsar(ToolbarItem item) => En(() => ((IMenuItemController)item).Activate());

        protected static ToolbarItem Menu(Page pagina, string texto)
        {
            var item = pagina.ToolbarItems.FirstOrDefault(t => t.Text == texto);
            Assert.NotNull(item);
            return item;
        }

        /// <summary>A new boss e-mail for each test: the session lives in Utilidades' statics.</summary>
        protected static string NuevoEmail() => "j" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@prueba.com";

        /// <summary>Registers a user on the backend, as RegistroPage stores it.</summary>
        protected static Usuario Registrar(string email, string password = "clave1234")
        {
            var usuario = new Usuario
            {
                NombreUsuario = "u" + email.Substring(1, 10), Email = email, Password = password, TieneAcceso = "Y", Device = "",
                FechaRegistro = DateTime.Now, CodigoUsuario = email, FechaCorte = DateTime.Today.AddDays(40), TipoLicencia = "gratis"
            };
            new RestUsuarios().CrearUsuario(usuario).GetAwaiter().GetResult();
            return usuario;
        }

        /// <summary>The user as the sign-in script sends it back (it never grants a licence).</summary>
        protected static Usuario ComoLoEnviaElServidor(Usuario usuario)
        {
            var respuesta = new RestUsuarios().obtenerUsuario(usuario).GetAwaiter().GetResult();
            Assert.Equal(1, respuesta.success);
            return respuesta.Usuarios.Single();
        }

        /// <summary>Behind the licence check: Login's own ProcesarLoginJefe with the user the server sends.</summary>
        protected void ProcesarLoginJefe(Usuario delServidor)
        {
            var login = (Login)((NavigationPage)App.MainPage).RootPage;
            var metodo = typeof(Login).GetMethod("ProcesarLoginJefe", BindingFlags.Instance | BindingFlags.NonPublic);
            En(async () => await (System.Threading.Tasks.Task)metodo.Invoke(login, new object[] { delServidor }));
        }

        /// <summary>A new boss's session, started by ProcesarLoginJefe; returns his e-mail.</summary>
        protected string IniciarSesionJefe()
        {
            var email = NuevoEmail();
            ProcesarLoginJefe(ComoLoEnviaElServidor(Registrar(email)));
            Assert.IsType<MenuPage>(((NavigationPage)App.MainPage).CurrentPage);
            return email;
        }

        protected static Ruta NuevaRuta(string email, string nombre)
        {
            new RestRutas().CrearRuta(new Ruta { NombreRuta = nombre, DescripcionRuta = "Zona " + nombre, CodigoUsuarioCreador = email, IdCobrador = 0 }).Wait();
            return new RestRutas().obtenerRutasPorCodigoUsuarioCreador(email).Result.Rutas.Last(r => r.NombreRuta == nombre);
        }

        protected static Cliente NuevoCliente(string email, Ruta ruta, string nombre, int posicion, decimal saldo = 0)
        {
            new RestClientes().CrearCliente(new Cliente
            {
                NombresCliente = nombre, ApellidosCliente = "Pérez", DireccionCliente = "Calle 1", NumeroContactoCliente = "3001234567", Activo = 1,
                FechaRegistroCliente = DateTime.Today, PosicionCliente = posicion, IdRuta = ruta.IdRuta, CodigoUsuarioCreador = email, Saldo = saldo, EmailCliente = "c@prueba.com"
            }).Wait();
            return Clientes(email).Last(c => c.NombresCliente == nombre);
        }

        protected static Prestamo NuevoPrestamo(string email, Cliente cliente, decimal valor, decimal interes = 20, DateTime? fecha = null)
        {
            var prestamos = new RestPrestamos();
            prestamos.CrearPrestamo(new Prestamo
            {
                IdCliente = cliente.IdCliente, FechaPrestamo = fecha ?? DateTime.Today, ValorPrestamo = valor, Interes = interes, ValorCapital = valor,
                TotalPagarPrestamo = valor + valor * interes / 100, TipoCobro = "Cobro semanal", CodigoUsuarioCreador = email
            }).Wait();
            return prestamos.obtenerPrestamosPorIdCliente(cliente.IdCliente.ToString()).Result.Prestamos.OrderBy(p => p.IdPrestamo).Last();
        }

        protected static void NuevoPago(string email, Prestamo prestamo, string tipo, decimal valor, DateTime? fecha = null, string nota = null) =>
            new RestPagos().CrearPago(new Pago { IdPrestamo = prestamo.IdPrestamo, FechaPago = fecha ?? DateTime.Today, TipoPago = tipo, ValorPago = valor, NotaPago = nota, CodigoUsuarioCreador = email }).Wait();

        protected static List<Pago> Pagos(Prestamo prestamo) =>
            new RestPagos().obtenerPagosPorIdPrestamo(prestamo.IdPrestamo.ToString()).Result.Pagos ?? new List<Pago>();

        protected static Prestamo Releer(Prestamo prestamo) =>
            new RestPrestamos().obtenerPrestamosPorId(prestamo.IdPrestamo.ToString()).Result.Prestamos.Single();

        protected static List<Cliente> Clientes(string email) =>
            new RestClientes().obtenerClientesPorCodigoUsuarioCreador(email).Result.Clientes ?? new List<Cliente>();

        protected static List<T> Lista<T>(ListView lista) => lista.ItemsSource?.Cast<T>().ToList() ?? new List<T>();

        protected static void Escribir(Page pagina, string nombre, string texto) => En(() => Control<Entry>(pagina, nombre).Text = texto);
    }
}
