/*
 * Wraps three server endpoints for initial capital: a JSON POST to create, a JSON POST to update,
 * and a GET filtered by creator code that deserializes into RootObjectCapitalInicial. URLs are the
 * shared environment prefix plus a script name, and each call uses its own HttpClient, so calls
 * share no state.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Newtonsoft.Json;

using CobranzaApp.DAL;

namespace CobranzaApp.SAL
{
    public class RestCapitalInicial
    {
        #region Utilidades

        protected string BaseUrlCrearCapitalInicial { get; set; }
            = miAmbiente + "crearCapitalInicial.php";

        protected string BaseUrlObtenerCapitalInicial { get; set; }
                = miAmbiente + "obtenerCapitalInicial.php";

        protected string BaseUrlActualizarCapitalInicial { get; set; }
                = miAmbiente + "actualizarCapitalInicial.php";

        /// <summary>
        /// This static field is initialized before the instance URL initializers that read it;
        /// prefix and script names are joined with no separator added.
        /// </summary>
        private static string miAmbiente = CobranzaApp.Utilidades.Utilidades.BaseUrlAmbiente;

        #endregion Utilidades

        #region Métodos de Acceso a Datos RESTful

        #region Row Actions

        /// <summary>
        /// Crear Capital Inicial
        /// </summary>
        public async Task<string> CrearCapitalInicial(CapitalInicial miCapitalInicial)
        {
            StringContent myCarContent
                = new StringContent(JsonConvert.SerializeObject(miCapitalInicial),
                    System.Text.Encoding.UTF8,
                    "application/json");

            using (var myhttpClient = new HttpClient())
            {
                HttpResponseMessage response
                    = await myhttpClient.PostAsync(BaseUrlCrearCapitalInicial, myCarContent);

                // The response body is returned as text for any status code, so failures must be
                // recognized from the returned string.
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Obtener Capital Inicial
        /// </summary>
        public async Task<RootObjectCapitalInicial> ObtenerCapitalInicial(string _codigoUsuarioCreador)
        {
            return await GetAsJsonCapitalInicial(_codigoUsuarioCreador);
        }

        protected async Task<RootObjectCapitalInicial> GetAsJsonCapitalInicial(string _codigoUsuarioCreador)
        {
            // This empty default is what comes back on a non-success status or blank body; a body
            // of the JSON literal null yields null instead.
            RootObjectCapitalInicial dataObjects = new RootObjectCapitalInicial();

            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders
                    .Accept
                    .Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // The code is concatenated unescaped and the result is used as a format pattern,
                // so a brace in the code throws FormatException; a null code sends an empty value.
                var uri = new Uri(string.Format(BaseUrlObtenerCapitalInicial
                    + "?CodigoUsuarioCreador="
                    + _codigoUsuarioCreador, string.Empty));

                HttpResponseMessage response = await client.GetAsync(uri).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // Malformed JSON throws here, on the pool thread started by Task.Run, and
                        // the exception surfaces through the awaited call.
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectCapitalInicial>(json)).ConfigureAwait(false);
                    }
                }
            }

            return dataObjects;
        }

        /// <summary>
        /// Mirrors CrearCapitalInicial against the update script, returning the raw body regardless
        /// of status.
        /// </summary>
        public async Task<string> ActualizarCapitalInicial(CapitalInicial miCapitalInicial)
        {
            StringContent myCarContent
                = new StringContent(JsonConvert.SerializeObject(miCapitalInicial),
                    System.Text.Encoding.UTF8,
                    "application/json");

            using (var myhttpClient = new HttpClient())
            {
                HttpResponseMessage response
                    = await myhttpClient.PostAsync(BaseUrlActualizarCapitalInicial, myCarContent);

                return response.Content.ReadAsStringAsync().Result;
            }
        }

        #endregion Row Actions

        #endregion Métodos de Acceso a Datos RESTful
    }
}
