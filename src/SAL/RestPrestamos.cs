/*
 * Wraps the loan endpoints of the remote service in the same way as RestPagos: a new HttpClient
 * per call, URLs made from the shared base address plus a script name, and results either as reply
 * text or a RootObjectPrestamos. Create, update, capital-and-interest update and delete POST the
 * full Prestamo as UTF-8 JSON and return the reply body without looking at the status code. Each
 * read pairs a public method with a protected one that sends a GET. That method deserializes only
 * a successful, non-blank reply and otherwise returns an empty RootObjectPrestamos.
 */
using CobranzaApp.DAL;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using CobranzaApp.Utilidades;

namespace CobranzaApp.SAL
{
    public class RestPrestamos
    {
        /// <summary>
        /// Taken once from Utilidades.BaseUrlAmbiente at type initialization, before any instance
        /// initializer below runs, so each endpoint string starts with that address.
        /// </summary>
        private static string miAmbiente = Utilidades.Utilidades.BaseUrlAmbiente;
        protected string BaseUrlCrearPrestamo { get; set; } = miAmbiente + "crearPrestamo.php";
        protected string BaseUrlActualizarPrestamo { get; set; } = miAmbiente + "actualizarPrestamo.php";
        /// <summary>
        /// A separate script from actualizarPrestamo.php; the client posts the same full Prestamo
        /// to both, so the difference lies only in the target URL.
        /// </summary>
        protected string BaseUrlActualizarCapitalEInteres { get; set; } = miAmbiente + "actualizarCapitalEInteres.php";
        protected string BaseUrlObtenerPrestamos { get; set; } = miAmbiente + "obtenerPrestamos.php";
        protected string BaseUrlObtenerPrestamosPorIdCliente { get; set; } = miAmbiente + "obtenerPrestamosPorIdCliente.php";
        protected string BaseUrlObtenerPrestamosDelDiaPorCodigoUsuarioCreador { get; set; } = miAmbiente + "obtenerPrestamosDelDiaPorCodigoUsuarioCreador.php";
        protected string BaseUrlObtenerPrestamosPorId { get; set; } = miAmbiente + "obtenerPrestamosPorId.php";
        protected string BaseUrlEliminarPrestamo { get; set; } = miAmbiente + "eliminarPrestamo.php";
        protected string BaseUrlObtenerPrestamosPorFechasYCodigoUsuarioCreador { get; set; } = miAmbiente + "obtenerPrestamosPorFechasYCodigoUsuarioCreador.php";

        /// <summary>
        /// Serializes the Prestamo with Json.NET and posts it; whatever text the server returns is
        /// handed back unchanged.
        /// </summary>
        public async Task<string> CrearPrestamo(Prestamo prestamo)
        {
            var json = new StringContent(JsonConvert.SerializeObject(prestamo), Encoding.UTF8, "application/json");
            using (var httpClient = new HttpClient())
            {
                // The response is kept in x only to read its body; status and headers are ignored.
                var x = await httpClient.PostAsync(BaseUrlCrearPrestamo, json);
                return x.Content.ReadAsStringAsync().Result;
            }
        }
        public async Task<string> ActualizarPrestamo(Prestamo prestamo)
        {
            // Same POST shape as CrearPrestamo, aimed at actualizarPrestamo.php.
            var json = new StringContent(JsonConvert.SerializeObject(prestamo), Encoding.UTF8, "application/json");
            using (var httpClient = new HttpClient())
            {
                var x = await httpClient.PostAsync(BaseUrlActualizarPrestamo, json);
                return x.Content.ReadAsStringAsync().Result;
            }
        }
        /// <summary>
        /// Identical in form to ActualizarPrestamo except for the endpoint; callers choose between
        /// them by which script should receive the loan.
        /// </summary>
        public async Task<string> ActualizarCapitalEInteres(Prestamo prestamo)
        {
            var json = new StringContent(JsonConvert.SerializeObject(prestamo), Encoding.UTF8, "application/json");
            using (var httpClient = new HttpClient())
            {
                var x = await httpClient.PostAsync(BaseUrlActualizarCapitalEInteres, json);
                return x.Content.ReadAsStringAsync().Result;
            }
        }
        public async Task<RootObjectPrestamos> ObtenerPrestamos()
        {
            return await GetAsJsonPrestamos();
        }
        protected async Task<RootObjectPrestamos> GetAsJsonPrestamos()
        {
            // Stays an empty RootObjectPrestamos unless the reply is successful and non-blank, so
            // a failed status reaches the caller as an empty result, not an exception or null.
            var dataObjects = new RootObjectPrestamos();
            using (var httpClient = new HttpClient())
            {
                // Each call gets its own client, so after Clear the Accept header lists JSON only.
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var response = await httpClient.GetAsync(BaseUrlObtenerPrestamos).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // Json.NET runs on a thread-pool task; malformed JSON throws here and
                        // propagates, since nothing in this method catches it.
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectPrestamos>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return dataObjects;
        }
        public async Task<RootObjectPrestamos> obtenerPrestamosPorIdCliente(string IdCliente)
        {
            return await ObtenerJsonPrestamosPorIdCliente(IdCliente);
        }
        protected async Task<RootObjectPrestamos> ObtenerJsonPrestamosPorIdCliente(string IdCliente)
        {
            var dataObjects = new RootObjectPrestamos();
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // IdCliente is concatenated unchanged: "42" yields BaseUrlAmbiente +
                // "obtenerPrestamosPorIdCliente.php?IdCliente=42".
                Uri uri = new Uri(string.Format($"{BaseUrlObtenerPrestamosPorIdCliente}?IdCliente=" + IdCliente));
                var response = await httpClient.GetAsync(uri).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectPrestamos>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return dataObjects;
        }
        public async Task<RootObjectPrestamos> ObtenerPrestamosDelDiaPorCodigoUsuarioCreador(string CodigoUsuarioCreador)
        {
            return await ObtenerJsonPrestamosDelDiaPorCodigoUsuarioCreador(CodigoUsuarioCreador);
        }
        /// <summary>
        /// Follows the same empty-on-failure rule as the other readers in this class.
        /// </summary>
        protected async Task<RootObjectPrestamos> ObtenerJsonPrestamosDelDiaPorCodigoUsuarioCreador(string CodigoUsuarioCreador)
        {
            var dataObjects = new RootObjectPrestamos();
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Only CodigoUsuarioCreador is sent; no date is part of the request.
                Uri uri = new Uri(string.Format($"{BaseUrlObtenerPrestamosDelDiaPorCodigoUsuarioCreador}?CodigoUsuarioCreador=" + CodigoUsuarioCreador));
                var response = await httpClient.GetAsync(uri).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectPrestamos>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return dataObjects;
        }
        /// <summary>
        /// Returns the same collection type as the list queries, so a single loan comes back inside
        /// RootObjectPrestamos rather than as a lone Prestamo.
        /// </summary>
        public async Task<RootObjectPrestamos> obtenerPrestamosPorId(string IdPrestamo)
        {
            return await ObtenerJsonPrestamosPorId(IdPrestamo);
        }
        protected async Task<RootObjectPrestamos> ObtenerJsonPrestamosPorId(string IdPrestamo)
        {
            var dataObjects = new RootObjectPrestamos();
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // For IdPrestamo "15" the URL becomes BaseUrlAmbiente +
                // "obtenerPrestamosPorId.php?IdPrestamo=15".
                Uri uri = new Uri(string.Format($"{BaseUrlObtenerPrestamosPorId}?IdPrestamo=" + IdPrestamo));
                var response = await httpClient.GetAsync(uri).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectPrestamos>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return dataObjects;
        }
        /// <summary>
        /// Posts the whole serialized Prestamo to the delete script and returns its reply text;
        /// RestPagos.EliminarPagosPorIdPrestamo is a separate call that this method does not make.
        /// </summary>
        public async Task<string> EliminarPrestamo(Prestamo prestamo)
        {
            var json = new StringContent(JsonConvert.SerializeObject(prestamo), Encoding.UTF8, "application/json");
            using (var httpClient = new HttpClient())
            {
                var x = await httpClient.PostAsync(BaseUrlEliminarPrestamo, json);
                return x.Content.ReadAsStringAsync().Result;
            }
        }
        /// <summary>
        /// Public entry for the date-range query; it only awaits the protected method below.
        /// </summary>
        public async Task<RootObjectPrestamos> ObtenerPrestamosPorFechasYCodigoUsuarioCreador(string CodigoUsuarioCreador, string FechaDesde, string FechaHasta)
        {
            return await ObtenerJsonPrestamosPorFechasYCodigoUsuarioCreador(CodigoUsuarioCreador, FechaDesde, FechaHasta);
        }
        protected async Task<RootObjectPrestamos> ObtenerJsonPrestamosPorFechasYCodigoUsuarioCreador(string CodigoUsuarioCreador, string FechaDesde, string FechaHasta)
        {
            var dataObjects = new RootObjectPrestamos();
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The three values are appended in this fixed order without reformatting, so the
                // dates must already be strings in the form the script reads; e.g. "A1", "X", "Y"
                // gives ...?CodigoUsuarioCreador=A1&FechaDesde=X&FechaHasta=Y.
                Uri uri = new Uri(string.Format($"{BaseUrlObtenerPrestamosPorFechasYCodigoUsuarioCreador}?CodigoUsuarioCreador=" + CodigoUsuarioCreador + "&FechaDesde=" + FechaDesde + "&FechaHasta=" + FechaHasta));
                var response = await httpClient.GetAsync(uri).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectPrestamos>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return dataObjects;
        }
    }
}
