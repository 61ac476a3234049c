/*
 * Wraps the payment endpoints of the remote service: each method builds a URL from the shared base
 * address and a fixed script name, makes one HTTP call with a new HttpClient, and hands back
 * either the raw reply text or a deserialized RootObjectPagos. Writes (create, update, delete one,
 * delete by loan) POST an object as UTF-8 JSON and return the response body whatever the status
 * code. Reads pair a public method with a protected one that sends a GET, checks for success and a
 * non-blank body, and otherwise returns an empty RootObjectPagos. No state is shared between calls
 * beyond the endpoint strings.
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
    public class RestPagos
    {
        /// <summary>
        /// Copied once from Utilidades.BaseUrlAmbiente when the class is first used; the endpoint
        /// properties below are built from it per instance, so a later change to BaseUrlAmbiente is
        /// not seen here.
        /// </summary>
        private static string miAmbiente = Utilidades.Utilidades.BaseUrlAmbiente;
        /// <summary>
        /// Each endpoint is the base address plus a script name, e.g. BaseUrlAmbiente +
        /// "crearPago.php"; the protected setters let a subclass point a call elsewhere.
        /// </summary>
        protected string BaseUrlCrearPago { get; set; } = miAmbiente + "crearPago.php";
        protected string BaseUrlActualizarPago { get; set; } = miAmbiente + "actualizarPago.php";
        protected string BaseUrlObtenerPagos { get; set; } = miAmbiente + "obtenerPagos.php";
        protected string BaseUrlObtenerPagosPorIdPrestamo { get; set; } = miAmbiente + "obtenerPagosPorIdPrestamo.php";
        protected string BaseUrlObtenerPagosDelDiaPorCodigoUsuarioCreador { get; set; } = miAmbiente + "obtenerPagosDelDiaPorCodigoUsuarioCreador.php";
        protected string BaseUrlObtenerPagosPorFechasYCodigoUsuarioCreador { get; set; } = miAmbiente + "obtenerPagosPorFechasYCodigoUsuarioCreador.php";
        protected string BaseUrlObtenerPagosPorFechasYIdCobrador { get; set; } = miAmbiente + "obtenerPagosPorFechasYIdCobrador.php";
        protected string BaseUrlEliminarPagosPorIdPrestamo { get; set; } = miAmbiente + "eliminarPagosPorIdPrestamo.php";
        protected string BaseUrlEliminarPago { get; set; } = miAmbiente + "eliminarPago.php";

        /// <summary>
        /// Sends the whole Pago serialized by Json.NET in the POST body and returns the reply text
        /// as is, so the caller must interpret whatever the server writes; the status code is not
        /// checked.
        /// </summary>
        public async Task<string> CrearPago(Pago pago)
        {
            var json = new StringContent(JsonConvert.SerializeObject(pago), Encoding.UTF8, "application/json");
            using (var httpClient = new HttpClient())
            {
                var httpResponse = await httpClient.PostAsync(BaseUrlCrearPago, json);
                return httpResponse.Content.ReadAsStringAsync().Result;
            }
        }
        /// <summary>
        /// Same request shape as CrearPago, sent to actualizarPago.php instead; the full Pago is
        /// posted and the reply text returned unchecked.
        /// </summary>
        public async Task<string> ActualizarPago(Pago pago)
        {
            var json = new StringContent(JsonConvert.SerializeObject(pago), Encoding.UTF8, "application/json");
            using (var httpClient = new HttpClient())
            {
                var httpResponse = await httpClient.PostAsync(BaseUrlActualizarPago, json);
                return httpResponse.Content.ReadAsStringAsync().Result;
            }
        }
        public async Task<RootObjectPagos> ObtenerPagos()
        {
            return await GetAsJsonPagos();
        }
        protected async Task<RootObjectPagos> GetAsJsonPagos()
        {
            // Left as a new, empty RootObjectPagos when the status is not successful or the body
            // is blank, so callers get an object rather than null in those cases.
            var dataObjects = new RootObjectPagos();
            using (var httpClient = new HttpClient())
            {
                // A fresh client is made per call, so clearing and then adding makes JSON the only
                // accepted media type.
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var response = await httpClient.GetAsync(BaseUrlObtenerPagos).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // Deserialization runs on a thread-pool task, and ConfigureAwait(false)
                        // keeps the continuation off the caller's synchronization context; a body
                        // that is not valid JSON for RootObjectPagos throws from here and is not
                        // caught.
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectPagos>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return dataObjects;
        }
        /// <summary>
        /// Lower-case public name, but it behaves like the other readers: it just awaits the
        /// protected query method.
        /// </summary>
        public async Task<RootObjectPagos> obtenerPagosPorIdPrestamo(string IdPrestamo)
        {
            return await ObtenerJsonPagosPorIdPrestamo(IdPrestamo);
        }
        protected async Task<RootObjectPagos> ObtenerJsonPagosPorIdPrestamo(string IdPrestamo)
        {
            var dataObjects = new RootObjectPagos();
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // IdPrestamo is appended as given: for "15" the request goes to BaseUrlAmbiente +
                // "obtenerPagosPorIdPrestamo.php?IdPrestamo=15".
                Uri uri = new Uri(string.Format($"{BaseUrlObtenerPagosPorIdPrestamo}?IdPrestamo=" + IdPrestamo));
                var response = await httpClient.GetAsync(uri).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectPagos>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return dataObjects;
        }
        public async Task<RootObjectPagos> ObtenerPagosDelDiaPorCodigoUsuarioCreador(string CodigoUsuarioCreador)
        {
            return await ObtenerJsonPagosDelDiaPorCodigoUsuarioCreador(CodigoUsuarioCreador);
        }
        /// <summary>
        /// No date is sent with this request; only CodigoUsuarioCreador goes in the query string.
        /// </summary>
        protected async Task<RootObjectPagos> ObtenerJsonPagosDelDiaPorCodigoUsuarioCreador(string CodigoUsuarioCreador)
        {
            var dataObjects = new RootObjectPagos();
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                Uri uri = new Uri(string.Format($"{BaseUrlObtenerPagosDelDiaPorCodigoUsuarioCreador}?CodigoUsuarioCreador=" + CodigoUsuarioCreador));
                var response = await httpClient.GetAsync(uri).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectPagos>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return dataObjects;
        }
        public async Task<RootObjectPagos> ObtenerPagosPorFechaYCodigoUsuarioCreador(string CodigoUsuarioCreador, string FechaDesde, string FechaHasta)
        {
            return await ObtenerJsonPagosPorFechaYCodigoUsuarioCreador(CodigoUsuarioCreador, FechaDesde, FechaHasta);
        }
        protected async Task<RootObjectPagos> ObtenerJsonPagosPorFechaYCodigoUsuarioCreador(string CodigoUsuarioCreador, string FechaDesde, string FechaHasta)
        {
            var dataObjects = new RootObjectPagos();
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Parameters are joined in a fixed order with no reformatting, so FechaDesde and
                // FechaHasta must already be in the form the script expects; e.g. "A1", "X", "Y"
                // gives ...?CodigoUsuarioCreador=A1&FechaDesde=X&FechaHasta=Y.
                Uri uri = new Uri(string.Format($"{BaseUrlObtenerPagosPorFechasYCodigoUsuarioCreador}?CodigoUsuarioCreador=" + CodigoUsuarioCreador + "&FechaDesde=" + FechaDesde + "&FechaHasta=" + FechaHasta));
                var response = await httpClient.GetAsync(uri).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectPagos>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return dataObjects;
        }
        public async Task<RootObjectPagos> ObtenerPagosPorFechasYIdCobrador(string IdCobrador, string FechaDesde, string FechaHasta)
        {
            return await ObtenerJsonPagosPorFechasYIdCobrador(IdCobrador, FechaDesde, FechaHasta);
        }
        /// <summary>
        /// Same shape as the creator-code query but filters by collector id; the three values go
        /// into the query string unchanged and in this order.
        /// </summary>
        protected async Task<RootObjectPagos> ObtenerJsonPagosPorFechasYIdCobrador(string IdCobrador, string FechaDesde, string FechaHasta)
        {
            var dataObjects = new RootObjectPagos();
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                Uri uri = new Uri(string.Format($"{BaseUrlObtenerPagosPorFechasYIdCobrador}?IdCobrador=" + IdCobrador + "&FechaDesde=" + FechaDesde + "&FechaHasta=" + FechaHasta));
                var response = await httpClient.GetAsync(uri).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectPagos>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return dataObjects;
        }
        /// <summary>
        /// Posts the whole Prestamo, not a Pago, to the delete-by-loan endpoint, so every
        /// serialized loan field is sent; the reply text is returned without a status check.
        /// </summary>
        public async Task<string> EliminarPagosPorIdPrestamo(Prestamo prestamo)
        {
            var json = new StringContent(JsonConvert.SerializeObject(prestamo), Encoding.UTF8, "application/json");
            using (var httpClient = new HttpClient())
            {
                var httpResponse = await httpClient.PostAsync(BaseUrlEliminarPagosPorIdPrestamo, json);
                return httpResponse.Content.ReadAsStringAsync().Result;
            }
        }
        /// <summary>
        /// Posts the serialized Pago to the single-delete endpoint and returns the reply body as
        /// text, with no status check.
        /// </summary>
        public async Task<string> EliminarPago(Pago pago)
        {
            var json = new StringContent(JsonConvert.SerializeObject(pago), Encoding.UTF8, "application/json");
            using (var httpClient = new HttpClient())
            {
                var httpResponse = await httpClient.PostAsync(BaseUrlEliminarPago, json);
                return httpResponse.Content.ReadAsStringAsync().Result;
            }
        }
    }
}
