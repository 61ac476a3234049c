/*
 * Fetches, creates and updates app users over HTTP, using endpoints built from a shared base
 * address. Each read builds a fresh HttpClient that asks for JSON and sends a GET. A non-blank
 * body from a success response is deserialized into a RootObject off the calling thread; any other
 * response yields an empty RootObject. Writes post the Usuario as UTF-8 JSON and return the raw
 * response text. The public read methods only forward to protected helpers that do the work.
 */
using CobranzaApp;
using CobranzaApp.DAL;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
namespace CobranzaApp.SAL
{
    public class RestUsuarios
    {
        public async Task<RootObject> ObtenerUsuarios()
        {
      
                    return await GetAsJson(); 
          

        }

        protected async Task<RootObject> GetAsJson() //Retrieve json formated user data and convert 
                                                     //it to user objects using Json.Net
        {
            // Returned as is when the status is not a success or the body is blank, so callers get
            // Usuarios null and success 0 rather than an exception. Network errors and malformed
            // JSON still throw.
            RootObject rootObject = new RootObject();
            using (var client = new HttpClient())
            {
                // Clears any inherited Accept values before asking only for application/json.
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                // ConfigureAwait(false) lets the rest of the method run off the caller's context,
                // such as the UI thread.
                HttpResponseMessage response =
                    await client.GetAsync(BaseUrlObtenerUsuarios).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    String json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!(string.IsNullOrWhiteSpace(json)))
                    {
                        // Task.Run moves parsing to the thread pool, so a large body does not
                        // block the awaiting thread.
                        rootObject = await Task.Run(() =>
                            JsonConvert.DeserializeObject<RootObject>(json)).ConfigureAwait(false);
                    }
                }
            }
            return rootObject;
        }

        public async Task<string> CrearUsuario(Usuario usuario)
        {
            // Json.NET writes every public property of the Usuario, Password included, into the
            // request body.
            var stringContent = new StringContent(JsonConvert.SerializeObject(usuario),Encoding.UTF8, "application/json");
            using (var httpClient = new HttpClient())
            {

                // No Accept header is set and no status is checked: the body is returned whatever
                // the status code.
                var httpResponse = await httpClient.PostAsync(BaseUrlInsert, stringContent);
                var resultado = httpResponse.Content.ReadAsStringAsync().Result;
                return resultado;

            }

        }

        /// <summary>
        /// Passes the code through unchanged; a null code is sent as an empty parameter.
        /// </summary>
        public async Task<RootObject> obtenerUsuariosPorCodigoUsuarioCreador(string CodigoUsuario)
        {
            return await ObtenerJsonUsuariosPorCodigoUsuarioCreador(CodigoUsuario);

        }

        protected async Task<RootObject> ObtenerJsonUsuariosPorCodigoUsuarioCreador(string CodigoUsuario) 
        {
            RootObject rootObject = new RootObject();
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                // Null becomes empty and the value is percent-encoded, so a code containing a
                // space, such as ab cd, is sent as ab%20cd. The finished URL is then passed to
                // string.Format as its format text.
                Uri myurl = new Uri(string.Format(BaseUrlObtenerUsuariosPorCodigoUsuario + "?CodigoUsuario=" + Uri.EscapeDataString(CodigoUsuario ?? string.Empty), string.Empty));

                HttpResponseMessage response =
                    await client.GetAsync(myurl).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    String json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!(string.IsNullOrWhiteSpace(json)))
                    {
                        rootObject = await Task.Run(() =>
                            JsonConvert.DeserializeObject<RootObject>(json)).ConfigureAwait(false);
                    }
                }
            }
            return rootObject;
        }

        public async Task<RootObject> obtenerUsuario(Usuario _usuario)
        {
            return await ObtenerJsonUsuario(_usuario);

        }

        protected async Task<RootObject> ObtenerJsonUsuario(Usuario _usuario) 
        {
            RootObject rootObject = new RootObject();
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                // Name and password both travel in the query string, each escaped and with null
                // mapped to empty, so a name a&b becomes a%26b and stays one parameter. A null
                // _usuario throws before any request is sent.
                Uri myurl = new Uri(string.Format(BaseUrlObtenerUsuario + "?Usuario=" + Uri.EscapeDataString(_usuario.NombreUsuario ?? string.Empty) + "&Password=" + Uri.EscapeDataString(_usuario.Password ?? string.Empty), string.Empty));

                HttpResponseMessage response =
                    await client.GetAsync(myurl).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    String json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!(string.IsNullOrWhiteSpace(json)))
                    {
                        rootObject = await Task.Run(() =>
                            JsonConvert.DeserializeObject<RootObject>(json)).ConfigureAwait(false);
                    }
                }
            }
            return rootObject;
        }

        //ActualizarUsuario
        public async Task<string> ActualizarUsuario(Usuario usuario)
        {
            // Works like CrearUsuario but posts to the update endpoint; the caller must parse the
            // returned text itself.
            var stringContent = new StringContent(JsonConvert.SerializeObject(usuario), Encoding.UTF8, "application/json");
            using (var httpClient = new HttpClient())
            {

                var httpResponse = await httpClient.PostAsync(BaseUrlActualizarUsuario, stringContent);
                var resultado = httpResponse.Content.ReadAsStringAsync().Result;
                return resultado;

            }

        }


        /// <summary>
        /// Protected and settable, so a subclass can point any call elsewhere; each value is read
        /// when its request is built.
        /// </summary>
        protected string BaseUrlObtenerUsuarios { get; set; } = miAmbiente + "obtenerUsuarios.php";
        protected string BaseUrlInsert { get; set; } = miAmbiente + "crearUsuario.php";
        protected string BaseUrlObtenerUsuariosPorCodigoUsuario { get; set; } = miAmbiente+"obtenerUsuariosPorCodigoUsuario.php";
        protected string BaseUrlObtenerUsuario { get; set; } = miAmbiente + "obtenerUsuario.php";
        protected string BaseUrlActualizarUsuario { get; set; } = miAmbiente + "actualizarUsuario.php";

        /// <summary>
        /// Static, so it is set before any instance initializer above reads it, even though it is
        /// declared after them.
        /// </summary>
        private static string miAmbiente = CobranzaApp.Utilidades.Utilidades.BaseUrlAmbiente;
    
    }
}
