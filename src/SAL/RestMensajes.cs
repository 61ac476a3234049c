/*
 * Fetches one message record from the remote service by its id and turns the JSON reply into a
 * RootObjectMensajes. The public method only delegates to a protected one. That method builds the
 * query URL, sends a GET asking for JSON, and deserializes the body only when the status is
 * successful and the text is not blank. On any other status, or a blank body, the caller gets a
 * freshly constructed empty RootObjectMensajes rather than null.
 */
using CobranzaApp.DAL;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CobranzaApp.Utilidades;

namespace CobranzaApp.SAL
{
    public class RestMensajes
    {
        private static string miAmbiente = Utilidades.Utilidades.BaseUrlAmbiente;
        protected string BaseUrlObtenerMensajePorId { get; set; } = miAmbiente + "obtenerMensaje.php";
        public async Task<RootObjectMensajes> ObtenerMensajePorId(string IdMensaje)
        {
            return await GetAsJsonMensajesPorId(IdMensaje);
        }
        protected async Task<RootObjectMensajes> GetAsJsonMensajesPorId(string IdMensaje)
        {
            var dataObjects = new RootObjectMensajes();
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The id is appended as given, so IdMensaje "7" gives BaseUrlAmbiente +
                // "obtenerMensaje.php?IdMensaje=7".
                Uri uri = new Uri(string.Format($"{BaseUrlObtenerMensajePorId}?IdMensaje=" + IdMensaje));
                var response = await httpClient.GetAsync(uri).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectMensajes>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return dataObjects;
        }
    }
}
