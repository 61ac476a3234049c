using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CobranzaApp.Host;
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

        /// <summary>No handler may have thrown on the main thread.</summary>
        public void Dispose() => Assert.Empty(Plataforma.Hilo.Errores);

        /// <summary>The alerts shown since the test began.</summary>
        protected List<Alerta> Alertas => Plataforma.Alertas.Skip(_primeraAlerta).ToList();

        protected Alerta UltimaAlerta => Alertas.LastOrDefault();

        protected Page Actual => Plataforma.PaginaActual(App);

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

        protected static void Escribir(Page pagina, string nombre, string texto) => En(() => Control<Entry>(pagina, nombre).Text = texto);
    }
}
