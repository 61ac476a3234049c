using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace CobranzaApp.SAL
{
    /// <summary>
    /// The request pattern of the SAL classes: one HttpClient per call; a GET gives an empty root
    /// object when the reply fails or is blank; a POST sends the object as UTF-8 JSON and returns
    /// the reply's text.
    /// </summary>
    internal static class RestJson
    {
        public static async Task<T> Obtener<T>(string url) where T : new()
        {
            T returnValue = new T();
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                HttpResponseMessage response = await client.GetAsync(new Uri(url)).ConfigureAwait(continueOnCapturedContext: false);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        returnValue = await Task.Run(() => JsonConvert.DeserializeObject<T>(json)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            return returnValue;
        }

        public static async Task<string> Enviar(string url, object objeto)
        {
            var content = new StringContent(JsonConvert.SerializeObject(objeto), Encoding.UTF8, "application/json");
            using (var client = new HttpClient())
            {
                var response = await client.PostAsync(url, content);
                return await response.Content.ReadAsStringAsync();
            }
        }
    }
}
