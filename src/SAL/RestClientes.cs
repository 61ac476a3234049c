/*
 * Wraps the server's client endpoints in async calls that build an HTTP request, send it, and hand
 * back either the raw reply text or a deserialized object. Three write calls (create, update,
 * delete) serialize a whole Cliente to JSON, POST it, and return the response body as a string.
 * Each read call is a public method that awaits a protected worker of the same shape. The worker
 * opens its own HttpClient, asks for JSON, builds a query URL from its arguments, and turns the
 * body into RootObjectClientes or RootObjectSaldo. Every target address comes from a protected
 * property built from the static base plus a script file name.
 */
using CobranzaApp.DAL;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CobranzaApp.SAL
{
    /// <summary>
    /// Instances carry only the URL properties. Each call creates and disposes its own HttpClient
    /// inside a using block, so no connection object lives longer than one request. The properties
    /// have protected setters, so a derived class can point a call elsewhere. Each method reads its
    /// property at call time, so a reassignment affects later calls only.
    /// </summary>
    public class RestClientes
    {
        /// <summary>
        /// Read once when the type is first initialized, which happens before any instance property
        /// initializer runs, so every URL property starts with this value. A later change to
        /// Utilidades.BaseUrlAmbiente does not reach instances built afterwards, because this field
        /// is not read again. File names are appended with no separator, so the base must already
        /// be absolute and end in a slash. Both new Uri(string) and an HttpClient without a
        /// BaseAddress reject relative addresses.
        /// </summary>
        private static string miAmbiente = CobranzaApp.Utilidades.Utilidades.BaseUrlAmbiente;

        /// <summary>
        /// Nothing to set up here: the URL properties are filled by their initializers before this
        /// body runs.
        /// </summary>
        public RestClientes()
        {
        }

        /// <summary>
        /// Crear cliente nuevo en la base de datos en el servidor
        /// </summary>
        /// <returns></returns>
        public async Task<string> CrearCliente(Cliente cliente)
        {
            //convert to JSON
            string jsonCliente = JsonConvert.SerializeObject(cliente);

            // The serialized Cliente becomes the request body, encoded as UTF-8 and labelled
            // application/json in the Content-Type header. The server receives every field
            // Json.NET wrote, not just an identifier.
            var content = new StringContent(jsonCliente, Encoding.UTF8, "application/json");

            // The client is disposed when the block ends. The body is read before that, while the
            // response is still usable.
            using (var client = new HttpClient())
            {
                // The status code is not checked, so a 4xx or 5xx reply still reaches the next
                // line and its body is returned as the result. A network failure or an invalid
                // address surfaces as an exception from this await, and nothing in this method
                // catches it.
                var response = await client.PostAsync(BaseUrlCrearCliente, content);
                // Reads the body through .Result instead of awaiting, so this line waits
                // synchronously for the content task. The string is whatever the server wrote: for
                // example a message, an identifier or an empty string. The caller has to interpret
                // it.
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Actualizar cliente en la base de datos en el servidor
        /// </summary>
        /// <param name="cliente"></param>
        /// <returns></returns>
        public async Task<string> ActualizarCliente(Cliente cliente)
        {
            //convert to JSON
            string jsonCliente = JsonConvert.SerializeObject(cliente);

            // Builds the body the same way as CrearCliente; only the target URL differs.
            var content = new StringContent(jsonCliente, Encoding.UTF8, "application/json");

            // Uses the same per-call client and disposal as the create call.
            using (var client = new HttpClient())
            {
                // As in CrearCliente, failures reported through the status code are not separated
                // from success. The caller sees only the returned text.
                var response = await client.PostAsync(BaseUrlActualizarCliente, content);
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Obtener todos los clientes
        /// </summary>
        /// <returns>RootObjectClientes</returns>
        public async Task<RootObjectClientes> ObtenerClientes()
        {
            // Forwards to the protected worker and awaits it. The worker holds all request and
            // parsing logic, so this method adds nothing but the public entry point.
            return await GetAsJsonClientes();
        }
        protected async Task<RootObjectClientes> GetAsJsonClientes()
        {
            // Starts as an empty RootObjectClientes, so a failed status or a blank body still
            // returns an object rather than null.
            RootObjectClientes returnValue = new RootObjectClientes();
            using (var client = new HttpClient())
            {
                // Clear and then Add leave application/json as the only Accept value this request
                // sends.
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // This endpoint takes no query string. ConfigureAwait(false) lets the rest of the
                // method continue on a pool thread instead of the caller's context. A caller that
                // then touches UI state is brought back to its own context by its own await, not
                // by this one.
                HttpResponseMessage response = await client.GetAsync(BaseUrlObtenerClientes).ConfigureAwait(continueOnCapturedContext: false);
                // Any non-2xx status skips reading and parsing, and the empty object from above is
                // returned.
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    // A body that is empty or only whitespace is treated as no data, and the empty
                    // default is kept.
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // Parsing runs on a pool thread through Task.Run. Malformed JSON throws
                        // out of this await and out of the public method, since nothing here
                        // catches it. A body holding exactly the JSON literal null deserializes to
                        // null and replaces the empty default.
                        returnValue = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectClientes>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return returnValue;
        }






        /// <summary>
        /// Obtener la lista de los clientes que pagaran hoy del usuario creador indicado
        /// </summary>
        /// <param name="CodigoUsuarioCreador"></param>
        /// <returns>RootObjectClientes</returns>
        public async Task<RootObjectClientes> ObtenerClientesConPagosHoy(string CodigoUsuarioCreador)
        {
            // Forwards the creator code unchanged to the worker below.
            return await GetAsJsonClientesConPagosHoy(CodigoUsuarioCreador);
        }
        protected async Task<RootObjectClientes> GetAsJsonClientesConPagosHoy(string CodigoUsuarioCreador)
        {
            // Same empty default as GetAsJsonClientes, returned on a non-success status or a blank
            // body.
            RootObjectClientes returnValue = new RootObjectClientes();
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The URL is built by plain concatenation. string.Format receives the finished
                // string and no arguments, so it returns it unchanged as long as the text holds no
                // braces. Example: with CodigoUsuarioCreador "U1", the request goes to the base
                // followed by obtenerClientesConPagosHoy.php?CodigoUsuarioCreador=U1. A null code
                // leaves the parameter value empty.
                var Url = new Uri(string.Format(BaseUrlObtenerClientesConPagosHoy + "?CodigoUsuarioCreador=" + CodigoUsuarioCreador));
                // Same non-capturing await as the other reads.
                HttpResponseMessage response = await client.GetAsync(Url).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // Parses and handles failures the same way as GetAsJsonClientes.
                        returnValue = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectClientes>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return returnValue;
        }




        /// <summary>
        /// Obtener los clientes desde la posicion nueva en adelante
        /// </summary>
        /// <param name="IdRuta"></param>
        /// <param name="PosicionNueva"></param>
        /// <param name="PosicionVieja"></param>
        /// <returns></returns>
        public async Task<RootObjectClientes> obtenerClientesDesdePosicionNuevaAscendente(string IdRuta, int PosicionNueva, int PosicionVieja)
        {
            // Passes all three values through unchanged. Any meaning of the two positions is
            // decided by the server, not here.
            return await GetAsJsonObtenerClientesDesdePosicionNuevaAscendente(IdRuta, PosicionNueva, PosicionVieja);
        }
        protected async Task<RootObjectClientes> GetAsJsonObtenerClientesDesdePosicionNuevaAscendente(string IdRuta, int PosicionNueva, int PosicionVieja)
        {
            // Empty default list, kept when the server fails or sends nothing.
            RootObjectClientes returnValue = new RootObjectClientes();
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Example: IdRuta "4", PosicionNueva 2 and PosicionVieja 6 produce
                // obtenerClientesDesdePosicionNuevaAscendentePorRuta.php?IdRuta=4&PosicionNueva=2&PosicionVieja=6
                // after the base. The ints become text through concatenation. No check of range or
                // order between the two positions is made before sending.
                var Url = new Uri(string.Format(BaseUrlObtenerClientesDesdePosicionNuevaAscendentePorRuta + "?IdRuta=" + IdRuta + "&PosicionNueva=" + PosicionNueva + "&PosicionVieja=" + PosicionVieja));
                HttpResponseMessage response = await client.GetAsync(Url).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // Same deserialization into RootObjectClientes as the other list reads.
                        // The order of the list is whatever order the server returned.
                        returnValue = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectClientes>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return returnValue;
        }




        /// <summary>
        /// Obtener los clientes desde la posicion nueva en orden descendente
        /// </summary>
        /// <param name="IdRuta"></param>
        /// <param name="PosicionNueva"></param>
        /// <param name="PosicionVieja"></param>
        /// <returns></returns>
        public async Task<RootObjectClientes> obtenerClientesDesdePosicionNuevaDescendente(string IdRuta, int PosicionNueva, int PosicionVieja)
        {
            // Forwards to the descending worker with the same three arguments as the ascending
            // call.
            return await GetAsJsonObtenerClientesDesdePosicionNuevaDescendente(IdRuta, PosicionNueva, PosicionVieja);
        }
        protected async Task<RootObjectClientes> GetAsJsonObtenerClientesDesdePosicionNuevaDescendente(string IdRuta, int PosicionNueva, int PosicionVieja)
        {
            RootObjectClientes returnValue = new RootObjectClientes();
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The query has the same shape as the ascending call; only the script name
                // differs. Any ordering of the returned list comes from the server, since nothing
                // here sorts it.
                var Url = new Uri(string.Format(BaseUrlObtenerClientesDesdePosicionNuevaDescendentePorRuta + "?IdRuta=" + IdRuta + "&PosicionNueva=" + PosicionNueva + "&PosicionVieja=" + PosicionVieja));
                HttpResponseMessage response = await client.GetAsync(Url).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // The parsed list is returned as received, with no re-sorting on this
                        // side.
                        returnValue = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectClientes>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return returnValue;
        }




        //REST SERVICES//
        /// <summary>
        /// Obtener los clientes desde la posicion nueva hasta el ultimo
        /// </summary>
        /// <param name="IdRuta"></param>
        /// <param name="PosicionNueva"></param>
        /// <returns></returns>
        public async Task<RootObjectClientes> obtenerClientesDesdePosicionNuevaHastaElUltimo(string IdRuta, int PosicionNueva)
        {
            // Forwards only the route and the new position; no old position is involved in this
            // query.
            return await GetAsJsonObtenerClientesDesdePosicionNuevaHastaElUltimo(IdRuta, PosicionNueva);
        }
        protected async Task<RootObjectClientes> GetAsJsonObtenerClientesDesdePosicionNuevaHastaElUltimo(string IdRuta, int PosicionNueva)
        {
            RootObjectClientes returnValue = new RootObjectClientes();
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Example: IdRuta "4" and PosicionNueva 2 produce
                // obtenerClientesDesdePosicionNuevaHastaElUltimoPorRuta.php?IdRuta=4&PosicionNueva=2
                // after the base.
                var Url = new Uri(string.Format(BaseUrlObtenerClientesDesdePosicionNuevaHastaElUltimoPorRuta + "?IdRuta=" + IdRuta + "&PosicionNueva=" + PosicionNueva));
                HttpResponseMessage response = await client.GetAsync(Url).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // Same parsing and failure handling as the other route-based reads.
                        returnValue = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectClientes>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return returnValue;
        }




        /// <summary>
        /// Obtener los clientes dependiendo del codigo de usuario creador
        /// </summary>
        /// <param name="CodigoUsuarioCreador"></param>
        /// <returns></returns>
        public async Task<RootObjectClientes> obtenerClientesPorCodigoUsuarioCreador(string CodigoUsuarioCreador)
        {
            // Forwards the creator code unchanged. Its worker is named Obtener rather than GetAs
            // but follows the same pattern.
            return await ObtenerJsonClientesPorCodigoUsuarioCreador(CodigoUsuarioCreador);
        }
        protected async Task<RootObjectClientes> ObtenerJsonClientesPorCodigoUsuarioCreador(string CodigoUsuarioCreador)
        {
            RootObjectClientes returnValue = new RootObjectClientes();
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Example: code "U1" produces
                // obtenerClientesPorCodigoUsuarioCreador.php?CodigoUsuarioCreador=U1 after the
                // base.
                var Url = new Uri(string.Format(BaseUrlObtenerClientesPorCodigoUsuarioCreador + "?CodigoUsuarioCreador=" + CodigoUsuarioCreador));
                HttpResponseMessage response = await client.GetAsync(Url).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // A reply of the JSON literal null replaces the empty default with null
                        // here too.
                        returnValue = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectClientes>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Obtener los clientes dependiendo de idCobrador
        /// </summary>
        /// <param name="_idCobrador"></param>
        /// <returns></returns>
        public async Task<RootObjectClientes> obtenerClientesPorIdCobrador(string _idCobrador)
        {
            // Forwards the collector id unchanged.
            return await ObtenerJsonClientesPorIdCobrador(_idCobrador);
        }
        protected async Task<RootObjectClientes> ObtenerJsonClientesPorIdCobrador(string _idCobrador)
        {
            RootObjectClientes returnValue = new RootObjectClientes();
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The query key sent is IdCobrador, whatever the local parameter is called.
                // Example: "12" produces obtenerClientesPorIdCobrador.php?IdCobrador=12.
                var Url = new Uri(string.Format(BaseUrlObtenerClientesPorIdCobrador + "?IdCobrador=" + _idCobrador));
                HttpResponseMessage response = await client.GetAsync(Url).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // Same deserialization and failure handling as the other list reads.
                        returnValue = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectClientes>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return returnValue;
        }


        /// <summary>
        /// Obtener los clientes dependiendo de la ruta
        /// </summary>
        /// <param name="IdRuta"></param>
        /// <returns></returns>
        public async Task<RootObjectClientes> obtenerClientesPorIdRuta(string IdRuta)
        {
            // Forwards the route id unchanged.
            return await ObtenerJsonClientesPorIdRuta(IdRuta);
        }
        protected async Task<RootObjectClientes> ObtenerJsonClientesPorIdRuta(string IdRuta)
        {
            RootObjectClientes returnValue = new RootObjectClientes();
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Example: IdRuta "4" produces obtenerClientesPorIdRuta.php?IdRuta=4 after the
                // base.
                var Url = new Uri(string.Format(BaseUrlObtenerClientesPorIdRuta + "?IdRuta=" + IdRuta));
                HttpResponseMessage response = await client.GetAsync(Url).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // Same parsing and failure handling as the other list reads.
                        returnValue = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectClientes>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return returnValue;
        }


        /// <summary>
        /// Eliminar un cliente en el servidor
        /// </summary>
        /// <param name="cliente"></param>
        /// <returns></returns>
        public async Task<string> EliminarCliente(Cliente cliente)
        {
            //convert to JSON
            string jsonCliente = JsonConvert.SerializeObject(cliente);

            // The whole serialized Cliente is sent for deletion, not only its key. The server
            // picks the fields it needs from the JSON.
            var content = new StringContent(jsonCliente, Encoding.UTF8, "application/json");

            using (var client = new HttpClient())
            {
                // As with create and update, a non-success status is not detected here. Its body
                // is returned like any other reply.
                var response = await client.PostAsync(BaseUrlEliminarCliente, content);
                // Waits synchronously on the content task, as in the other write calls, and
                // returns the raw text.
                return response.Content.ReadAsStringAsync().Result;
            }
        }


        /// <summary>
        /// Obtener los clientes que pertenezcan al codigo de usuario del creador y que paguen hoy
        /// </summary>
        /// <returns>RootObjectClientes</returns>
        public async Task<RootObjectClientes> ObtenerClientesQuePaganHoy(string CodigoUsuarioCreador)
        {
            // Forwards the creator code unchanged.
            return await GetAsJsonClientesQuePaganHoy(CodigoUsuarioCreador);
        }
        protected async Task<RootObjectClientes> GetAsJsonClientesQuePaganHoy(string CodigoUsuarioCreador)
        {
            RootObjectClientes returnValue = new RootObjectClientes();
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The query matches the ConPagosHoy call key for key; only the script name
                // differs. Example: "U1" produces
                // obtenerClientesQuePaganHoy.php?CodigoUsuarioCreador=U1.
                var Url = new Uri(string.Format(BaseUrlObtenerClientesQuePaganHoy + "?CodigoUsuarioCreador=" + CodigoUsuarioCreador));
                HttpResponseMessage response = await client.GetAsync(Url).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // Same parsing and failure handling as the other list reads.
                        returnValue = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectClientes>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return returnValue;
        }



        /// <summary>
        /// En el servidor obtener el saldo del cliente
        /// </summary>
        /// <returns>Saldo</returns> total de los pagos - total de las compras
        public async Task<RootObjectSaldo> obtenerSaldoDelCliente(string idCliente)
        {
            // Returns a RootObjectSaldo rather than a client list. The balance itself is computed
            // on the server, not here.
            return await ObtenerJsonSaldoDelCliente(idCliente);
        }
        protected async Task<RootObjectSaldo> ObtenerJsonSaldoDelCliente(string idCliente)
        {
            // Starts as an empty RootObjectSaldo. A failed status or a blank body therefore yields
            // the type's default values rather than null.
            RootObjectSaldo returnValue = new RootObjectSaldo();
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The query key is IdCliente. Example: "30" produces
                // obtenerSaldoDelCliente.php?IdCliente=30 after the base.
                var Url = new Uri(string.Format(BaseUrlObtenerSaldoDelCliente + "?IdCliente=" + idCliente));
                HttpResponseMessage response = await client.GetAsync(Url).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // Deserializes into RootObjectSaldo instead of RootObjectClientes. The
                        // body must match that shape, or Json.NET fills only the fields it
                        // recognizes.
                        returnValue = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectSaldo>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Obtener los clientes morosos
        /// </summary>
        /// <param name="CodigoUsuarioCreador"></param>
        /// <returns></returns>
        public async Task<RootObjectClientes> obtenerClientesMorososPorCodigoUsuarioCreador(string CodigoUsuarioCreador)
        {
            // Forwards the creator code unchanged.
            return await ObtenerJsonClientesMorososPorCodigoUsuarioCreador(CodigoUsuarioCreador);
        }
        protected async Task<RootObjectClientes> ObtenerJsonClientesMorososPorCodigoUsuarioCreador(string CodigoUsuarioCreador)
        {
            RootObjectClientes returnValue = new RootObjectClientes();
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Example: "U1" produces
                // obtenerClientesMorososPorCodigoUsuarioCreador.php?CodigoUsuarioCreador=U1 after
                // the base. Which clients count as overdue is decided by the server.
                var Url = new Uri(string.Format(BaseUrlObtenerClientesMorososPorCodigoUsuarioCreador + "?CodigoUsuarioCreador=" + CodigoUsuarioCreador));
                HttpResponseMessage response = await client.GetAsync(Url).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // Same parsing and failure handling as the other list reads.
                        returnValue = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectClientes>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return returnValue;
        }


        /// <summary>
        /// URL para crear cliente
        /// </summary>
        protected string BaseUrlCrearCliente { get; set; } = miAmbiente + "crearCliente.php";

        /// <summary>
        /// URL para obtener todos los clientes
        /// </summary>
        protected string BaseUrlObtenerClientes { get; set; } = miAmbiente + "obtenerClientes.php";

        /// <summary>
        /// URL para obtener los clientes que pagaran el dia de hoy
        /// </summary>
        protected string BaseUrlObtenerClientesConPagosHoy { get; set; } = miAmbiente + "obtenerClientesConPagosHoy.php";

        /// <summary>
        /// URL para obtener la lista de clientes desde la posicion nueva en adelante
        /// </summary>
        protected string BaseUrlObtenerClientesDesdePosicionNuevaAscendentePorRuta { get; set; } = miAmbiente + "obtenerClientesDesdePosicionNuevaAscendentePorRuta.php";

        /// <summary>
        /// URL para obtener la lista de clientes desde la posicion nueva en orden descendente
        /// </summary>
        protected string BaseUrlObtenerClientesDesdePosicionNuevaDescendentePorRuta { get; set; } = miAmbiente + "obtenerClientesDesdePosicionNuevaDescendentePorRuta.php";

        /// <summary>
        /// URL para obtener la lista de clientes desde la posicion nueva hasta el ultimo
        /// </summary>
        protected string BaseUrlObtenerClientesDesdePosicionNuevaHastaElUltimoPorRuta { get; set; } = miAmbiente + "obtenerClientesDesdePosicionNuevaHastaElUltimoPorRuta.php";

        /// <summary>
        /// URL para actualizar cliente
        /// </summary>
        protected string BaseUrlActualizarCliente { get; set; } = miAmbiente + "actualizarCliente.php";

        /// <summary>
        /// URL para obtener los clientes por codigo de usuario creador
        /// </summary>
        protected string BaseUrlObtenerClientesPorCodigoUsuarioCreador { get; set; } = miAmbiente + "obtenerClientesPorCodigoUsuarioCreador.php";

        /// <summary>
        /// URL para obtener los clientes de determinado cobrador
        /// </summary>
        protected string BaseUrlObtenerClientesPorIdCobrador { get; set; } = miAmbiente + "obtenerClientesPorIdCobrador.php";

        /// <summary>
        /// URL para obtener los clientes de determinada ruta
        /// </summary>
        protected string BaseUrlObtenerClientesPorIdRuta { get; set; } = miAmbiente + "obtenerClientesPorIdRuta.php";

        /// <summary>
        /// URL para eliminar cliente
        /// </summary>
        protected string BaseUrlEliminarCliente { get; set; } = miAmbiente + "eliminarCliente.php";

        /// <summary>
        /// URL para obtener la lista de clientes que paguen hoy
        /// </summary>
        protected string BaseUrlObtenerClientesQuePaganHoy { get; set; } = miAmbiente + "obtenerClientesQuePaganHoy.php";

        /// <summary>
        /// URL para obtener los clientes por codigo de usuario creador con su saldo
        /// </summary>
        protected string BaseUrlObtenerClientesPorCodigoUsuarioCreadorSaldo { get; set; } = miAmbiente + "obtenerClientesPorCodigoUsuarioCreadorSaldoFull.php";

        /// <summary>
        /// URL para obtener el saldo del cliente
        /// </summary>
        protected string BaseUrlObtenerSaldoDelCliente { get; set; } = miAmbiente + "obtenerSaldoDelCliente.php";

        /// <summary>
        /// URL para obtener los clientes morosos del cobrador
        /// </summary>
        protected string BaseUrlObtenerClientesMorososPorCodigoUsuarioCreador { get; set; } = miAmbiente + "obtenerClientesMorososPorCodigoUsuarioCreador.php";
    }
}
