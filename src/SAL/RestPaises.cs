/*
 * Downloads the country list from the remote service as a RootObjectPaises. ObtenerPaises
 * delegates to GetAsJson, which sends one GET with a JSON Accept header and deserializes the body
 * only when the status is successful and the text is not blank.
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
    public class RestPaises
    {
        private static string miAmbiente = Utilidades.Utilidades.BaseUrlAmbiente;
        protected string BaseUrlObtenerPaises { get; set; } = miAmbiente + "obtenerPaises.php";
        public async Task<RootObjectPaises> ObtenerPaises()
        {
            return await GetAsJson();
        }
        protected async Task<RootObjectPaises> GetAsJson()
        {
            // Starting from an empty instance means a failed status or blank body yields this
            // object, never null from this path; a network error is not caught and reaches the
            // caller.
            var dataObjects = new RootObjectPaises();
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var response = await httpClient.GetAsync(BaseUrlObtenerPaises).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        dataObjects = await Task.Run(() => JsonConvert.DeserializeObject<RootObjectPaises>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return dataObjects;
        }
    }
}
