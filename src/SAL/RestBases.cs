/*
 * Wraps the server's endpoints for creating, updating and reading bases over HTTP. Every endpoint
 * URL is the shared environment prefix from Utilidades plus a script name, set per instance from a
 * static field. Create and update serialize a Base to JSON, POST it and hand back the raw response
 * body as text. Each read has a public Obtener method that only awaits a protected GetAsJson
 * helper, which sends a GET, sometimes with one query parameter, and deserializes the body into a
 * RootObjectBases. Each call opens and disposes its own HttpClient, so requests share no state.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Newtonsoft.Json;

using CobranzaApp.DAL;

namespace CobranzaApp.SAL
{
    public class RestBases
    {
        #region Utilidades

        /// <summary>
        /// URL properties are protected and settable, so a derived class can point any endpoint
        /// elsewhere; each starts as the prefix joined directly to the script name.
        /// </summary>
        protected string BaseUrlCrearBase { get; set; }
            = miAmbiente + "crearBase.php";

        protected string BaseUrlActualizarBase { get; set; }
            = miAmbiente + "actualizarBase.php";

        protected string BaseUrlObtenerBases { get; set; }
            = miAmbiente + "obtenerBases.php";

        protected string BaseUrlObtenerBasesPorCodigoUsuarioCreador { get; set; }
            = miAmbiente + "obtenerBasesPorCodigoUsuarioCreador.php";

        protected string BaseUrlObtenerBasesPorIdCobrador { get; set; }
            = miAmbiente + "obtenerBasesPorIdCobrador.php";

        protected string BaseUrlObtenerUltimaBasePorCodigoUsuarioCreador { get; set; }
            = miAmbiente + "obtenerUltimaBasePorCodigoUsuarioCreador.php";

        protected string BaseUrlObtenerUltimaBasePorIdCobrador { get; set; }
            = miAmbiente + "obtenerUltimaBasePorIdCobrador.php";

        /// <summary>
        /// Being static, this is initialized before any instance property initializer reads it; the
        /// prefix must already end with the separator the script names need, since none is added
        /// when they are joined.
        /// </summary>
        private static string miAmbiente = CobranzaApp.Utilidades.Utilidades.BaseUrlAmbiente;

        #endregion Utilidades

        #region Métodos de Acceso a Datos RESTful

        #region Row Actions

        /// <summary>
        /// Crear base
        /// </summary>
        public async Task<string> CrearBase(Base miBase)
        {
            // The whole Base is serialized with Json.NET default settings and sent as a UTF-8
            // application/json body.
            StringContent myCarContent
                = new StringContent(JsonConvert.SerializeObject(miBase),
                    System.Text.Encoding.UTF8,
                    "application/json");

            using (var myhttpClient = new HttpClient())
            {
                HttpResponseMessage response
                    = await myhttpClient.PostAsync(BaseUrlCrearBase, myCarContent);

                // The body is returned whatever the status code, so a server error message reaches
                // the caller as an ordinary string; callers must read the text to tell success
                // from failure.
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Same flow as CrearBase, posted to the update script, and the body is likewise returned
        /// regardless of status.
        /// </summary>
        public async Task<string> ActualizarBase(Base miBase)
        {
            StringContent myCarContent
                = new StringContent(JsonConvert.SerializeObject(miBase),
                    System.Text.Encoding.UTF8,
                    "application/json");

            using (var myhttpClient = new HttpClient())
            {
                HttpResponseMessage response
                    = await myhttpClient.PostAsync(BaseUrlActualizarBase, myCarContent);

                return response.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Obtener Bases
        /// </summary>
        public async Task<RootObjectBases> ObtenerBases()
        {
            return await GetAsJsonBases();
        }

        /// <summary>
        /// Starting from an empty RootObjectBases means a failed status or a blank body yields that
        /// empty object instead of null or an exception.
        /// </summary>
        protected async Task<RootObjectBases> GetAsJsonBases()
        {
            RootObjectBases dataObjects = new RootObjectBases();

            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders
                    .Accept
                    .Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // ConfigureAwait(false) lets the remainder of this method run without returning to
                // the caller's synchronization context; the caller's own await still resumes where
                // it started.
                HttpResponseMessage response = await client.GetAsync(BaseUrlObtenerBases).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // Deserialization runs on a pool thread through Task.Run; a body that is
                        // the JSON literal null replaces the empty default with null, and
                        // malformed JSON throws from here.
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectBases>(json)).ConfigureAwait(false);
                    }
                }
            }

            return dataObjects;
        }

        public async Task<RootObjectBases> ObtenerUltimaBasePorCodigoUsuarioCreador(string CodigoUsuarioCreador)
        {
            return await GetAsJsonUltimaBasePorCodigoUsuarioCreador(CodigoUsuarioCreador);
        }

        protected async Task<RootObjectBases> GetAsJsonUltimaBasePorCodigoUsuarioCreador(string CodigoUsuarioCreador)
        {
            RootObjectBases dataObjects = new RootObjectBases();

            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders
                    .Accept
                    .Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // The code is appended with no URL escaping, and the whole string is used as the
                // format pattern with string.Empty as an unused argument, so a code containing a
                // brace makes string.Format throw FormatException. A null code becomes an empty
                // value, giving a URL ending in "?CodigoUsuarioCreador=".
                var uri = new Uri(string.Format(BaseUrlObtenerUltimaBasePorCodigoUsuarioCreador
                    + "?CodigoUsuarioCreador="
                    + CodigoUsuarioCreador, string.Empty));

                // Non-success status codes fall through to the empty default; only transport
                // failures surface as exceptions from this call.
                HttpResponseMessage response = await client.GetAsync(uri).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectBases>(json)).ConfigureAwait(false);
                    }
                }
            }

            return dataObjects;
        }

        public async Task<RootObjectBases> ObtenerUltimaBasePorIdCobrador(int _idCobrador)
        {
            return await GetAsJsonUltimaBasePorIdCobrador(_idCobrador);
        }

        /// <summary>
        /// Same steps as the creator-code lookup, keyed by the integer collector id, whose digits
        /// cannot break the format pattern.
        /// </summary>
        protected async Task<RootObjectBases> GetAsJsonUltimaBasePorIdCobrador(int _idCobrador)
        {
            RootObjectBases dataObjects = new RootObjectBases();

            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders
                    .Accept
                    .Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // The id is written as plain digits, e.g. 42 gives a URL ending in
                // "?IdCobrador=42".
                var uri = new Uri(string.Format(BaseUrlObtenerUltimaBasePorIdCobrador
                    + "?IdCobrador="
                    + _idCobrador.ToString(), string.Empty));

                HttpResponseMessage response = await client.GetAsync(uri).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectBases>(json)).ConfigureAwait(false);
                    }
                }
            }

            return dataObjects;
        }

        public async Task<RootObjectBases> ObtenerBasesPorCodigoUsuarioCreador(string CodigoUsuarioCreador)
        {
            return await GetAsJsonBasesPorCodigoUsuarioCreador(CodigoUsuarioCreador);
        }

        /// <summary>
        /// Same GET-and-deserialize steps as the last-base lookup by creator code, against the list
        /// endpoint, with the same escaping and brace rules for the code.
        /// </summary>
        protected async Task<RootObjectBases> GetAsJsonBasesPorCodigoUsuarioCreador(string CodigoUsuarioCreador)
        {
            RootObjectBases dataObjects = new RootObjectBases();

            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders
                    .Accept
                    .Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var uri = new Uri(string.Format(BaseUrlObtenerBasesPorCodigoUsuarioCreador
                    + "?CodigoUsuarioCreador="
                    + CodigoUsuarioCreador, string.Empty));

                HttpResponseMessage response = await client.GetAsync(uri).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectBases>(json)).ConfigureAwait(false);
                    }
                }
            }

            return dataObjects;
        }

        public async Task<RootObjectBases> ObtenerBasesPorIdCobrador(int _idCobrador)
        {
            return await GetAsJsonBasesPorIdCobrador(_idCobrador);
        }

        /// <summary>
        /// Same as the last-base lookup by collector id, against the list endpoint; single and list
        /// lookups both return the same RootObjectBases wrapper.
        /// </summary>
        protected async Task<RootObjectBases> GetAsJsonBasesPorIdCobrador(int _idCobrador)
        {
            RootObjectBases dataObjects = new RootObjectBases();

            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders
                    .Accept
                    .Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var uri = new Uri(string.Format(BaseUrlObtenerBasesPorIdCobrador
                    + "?IdCobrador="
                    + _idCobrador.ToString(), string.Empty));

                HttpResponseMessage response = await client.GetAsync(uri).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectBases>(json)).ConfigureAwait(false);
                    }
                }
            }

            return dataObjects;
        }

        #endregion Row Actions

        #endregion Métodos de Acceso a Datos RESTful
    }
}
