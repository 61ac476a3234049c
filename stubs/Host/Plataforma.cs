// Stand-in for the Android head's Xamarin.Forms platform: headless platform services, one main
// thread, recorded and answered alerts, Appearing/Disappearing as a phone sends them, and a text
// dump of the screen. No renderer: nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CobranzaApp.Host
{
    /// <summary>An alert that a page showed, and the answer it got.</summary>
    public class Alerta
    {
        public string Titulo { get; set; }
        public string Mensaje { get; set; }
        public string Aceptar { get; set; }
        public string Cancelar { get; set; }
        public bool Respuesta { get; set; }

        public override string ToString() => "[" + Titulo + "] " + Mensaje;
    }

    /// <summary>
    /// The main thread. It counts the async void handlers still running (their builders call
    /// OperationStarted/OperationCompleted), so a caller can wait until the screen is idle.
    /// </summary>
    public class HiloPrincipal : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _cola = new BlockingCollection<Action>();
        private readonly Thread _hilo;
        private int _pendientes;

        public List<Exception> Errores { get; } = new List<Exception>();

        public HiloPrincipal()
        {
            _hilo = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var accion in _cola.GetConsumingEnumerable())
                {
                    try { accion(); }
                    catch (Exception ex) { lock (Errores) Errores.Add(ex); Console.Error.WriteLine(ex); }
                    finally { Interlocked.Decrement(ref _pendientes); }
                }
            }) { IsBackground = true, Name = "HiloPrincipal" };
            _hilo.Start();
        }

        public bool EsHiloPrincipal => Thread.CurrentThread == _hilo;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref _pendientes);
            _cola.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (EsHiloPrincipal) d(state); else Ejecutar(() => d(state));
        }

        public override void OperationStarted() => Interlocked.Increment(ref _pendientes);

        public override void OperationCompleted() => Interlocked.Decrement(ref _pendientes);

        /// <summary>Runs the action on the main thread and waits until every handler it started has ended.</summary>
        public void Ejecutar(Action accion, int segundos = 30)
        {
            if (EsHiloPrincipal) { accion(); return; }
            Post(_ => accion(), null);
            var limite = DateTime.UtcNow.AddSeconds(segundos);
            while (Volatile.Read(ref _pendientes) > 0)
            {
                if (DateTime.UtcNow > limite)
                {
                    // A stuck screen is abandoned, so the next call starts from an idle count.
                    Interlocked.Exchange(ref _pendientes, 0);
                    throw new TimeoutException("La pantalla no terminó en " + segundos + " s");
                }
                Thread.Sleep(5);
            }
        }
    }

    internal class TickerHeadless : Ticker
    {
        private Timer _timer;

        protected override void EnableTimer() =>
            _timer = new Timer(_ => Plataforma.Hilo.Post(__ => SendSignals(), null), null, 0, 16);

        protected override void DisableTimer() => _timer?.Dispose();
    }

    internal class ServiciosPlataforma : IPlatformServices
    {
        public bool IsInvokeRequired => !Plataforma.Hilo.EsHiloPrincipal;
        /// <summary>
        /// Always Light, whereas the Android platform reports the theme the device is set to.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Plataforma.Hilo.Post(_ => action(), null);
        public Ticker CreateTicker() => new TickerHeadless();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size switch { NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 22, NamedSize.Title => 24, _ => 14 };
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            new System.Net.Http.HttpClient().GetStreamAsync(uri, cancellationToken);
        /// <summary>
        /// Throws, whereas the Android platform returns a store in the app's private files.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        /// <summary>
        /// Only records and prints the URI; on Android the platform starts an activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Plataforma.UrisAbiertas.Add(uri);
            Console.WriteLine("ABRIR " + uri);
        }
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Plataforma.Hilo.Post(__ => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
        }
        public void QuitApplication() { }
        /// <summary>
        /// Every view measures 100 by 20 whatever the constraints, whereas Android measures the
        /// native view, so layouts here are sized from these fixed numbers.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(100, 20));
    }

    internal class RecursosSistema : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public static class Plataforma
    {
        private static readonly PropertyInfo IsPlatformEnabled =
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        public static HiloPrincipal Hilo { get; private set; }
        public static List<Alerta> Alertas { get; } = new List<Alerta>();
        public static List<Uri> UrisAbiertas { get; } = new List<Uri>();

        /// <summary>What the next alerts answer: accept (true) unless the caller says otherwise.</summary>
        public static bool RespuestaAlerta { get; set; } = true;

        /// <summary>Sets up the headless platform and the app's services; once per process.</summary>
        public static void Iniciar()
        {
            if (Hilo != null) return;
            Hilo = new HiloPrincipal();
            Device.PlatformServices = new ServiciosPlataforma();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, RecursosSistema>();
            DependencyService.Register<IConfig, ConfigHost>();
            DependencyService.Register<BLL.IBlueToothService, BlueToothHost>();
            DependencyService.Register<BLL.IAdmobInterstitialAds, AnunciosHost>();
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Plataforma), Page.AlertSignalName, (pagina, args) =>
            {
                var alerta = new Alerta { Titulo = args.Title, Mensaje = args.Message, Aceptar = args.Accept, Cancelar = args.Cancel, Respuesta = RespuestaAlerta };
                lock (Alertas) Alertas.Add(alerta);
                Console.WriteLine("ALERTA " + alerta);
                args.SetResult(alerta.Respuesta);
            });
        }

        /// <summary>Creates the app on the main thread and shows its main page, as a phone does at start.</summary>
        public static App IniciarApp()
        {
            App app = null;
            Hilo.Ejecutar(() =>
            {
                app = new App();
                app.DescendantAdded += (s, e) => { if (e.Element is Page p) Habilitar(p); };
                Habilitar(app.MainPage);
                Habilitar(((NavigationPage)app.MainPage).RootPage);
                Mostrar(app.MainPage);
            });
            return app;
        }

        private static void Habilitar(Page pagina)
        {
            IsPlatformEnabled.SetValue(pagina, true);
            if (pagina is NavigationPage nav)
            {
                // As a phone's animated transition, each push or pop ends on a later turn of the main thread.
                var controlador = (INavigationPageController)nav;
                controlador.PushRequested += (s, e) => e.Task = Transicion();
                controlador.PopRequested += (s, e) => e.Task = Transicion();
                controlador.PopToRootRequested += (s, e) => e.Task = Transicion();
                nav.Pushed += (s, e) =>
                {
                    var pila = nav.Navigation.NavigationStack;
                    if (pila.Count > 1) ((IPageController)pila[pila.Count - 2]).SendDisappearing();
                    Mostrar(e.Page);
                };
                nav.Popped += (s, e) => { ((IPageController)e.Page).SendDisappearing(); Mostrar(nav.CurrentPage); };
                nav.PoppedToRoot += (s, e) =>
                {
                    foreach (var p in ((PoppedToRootEventArgs)e).PoppedPages) ((IPageController)p).SendDisappearing();
                    Mostrar(nav.CurrentPage);
                };
            }
            if (pagina is TabbedPage tabs)
            {
                Page anterior = tabs.CurrentPage;
                tabs.CurrentPageChanged += (s, e) =>
                {
                    if (anterior != null) ((IPageController)anterior).SendDisappearing();
                    anterior = tabs.CurrentPage;
                    ((IPageController)tabs.CurrentPage)?.SendAppearing();
                };
            }
        }

        private static Task<bool> Transicion()
        {
            var fin = new TaskCompletionSource<bool>();
            Hilo.Post(_ => fin.SetResult(true), null);
            return fin.Task;
        }

        private static void Mostrar(Page pagina) => ((IPageController)pagina).SendAppearing();

        /// <summary>Runs the action on the main thread and waits until the screen is idle.</summary>
        public static void Ejecutar(Action accion) => Hilo.Ejecutar(accion);

        /// <summary>The page on the screen: the top of the navigation, the selected tab inside a TabbedPage.</summary>
        public static Page PaginaActual(Application app)
        {
            Page pagina = app.MainPage;
            while (true)
            {
                if (pagina is NavigationPage nav) pagina = nav.CurrentPage;
                else if (pagina is TabbedPage tabs && tabs.CurrentPage != null) pagina = tabs.CurrentPage;
                else return pagina;
            }
        }

        /// <summary>What the screen holds: the page's title, its labels, entries and buttons.</summary>
        public static string Pantalla(Page pagina)
        {
            var texto = new StringBuilder("== " + pagina.Title + " (" + pagina.GetType().Name + ")\n");
            foreach (var elemento in Descendientes(pagina))
            {
                if (elemento is VisualElement v && !v.IsVisible) continue;
                switch (elemento)
                {
                    case Label l when !string.IsNullOrEmpty(l.Text): texto.AppendLine(l.Text); break;
                    case Entry e: texto.AppendLine("[" + e.Placeholder + ": " + e.Text + "]"); break;
                    case Button b: texto.AppendLine("<" + b.Text + ">"); break;
                }
            }
            return texto.ToString();
        }

        private static IEnumerable<Element> Descendientes(Element elemento)
        {
            foreach (var hijo in ((IElementController)elemento).LogicalChildren)
            {
                if (hijo is VisualElement v && !v.IsVisible) continue;
                yield return hijo;
                foreach (var nieto in Descendientes(hijo)) yield return nieto;
            }
        }
    }
}
