/*
 * Lists collection routes either for an owner code or for one collector id. Creates, updates or
 * deletes a route by posting the whole Ruta as JSON and hands back the server's reply text. Every
 * request goes through RestJson.
 */
using CobranzaApp.DAL;
using System.Threading.Tasks;

namespace CobranzaApp.SAL
{
    public class RestRutas
    {
        /// <summary>
        /// Read once when the type is first used; each URL is this base plus a script name.
        /// </summary>
        private static string miAmbiente = Utilidades.Utilidades.BaseUrlAmbiente;
        protected string BaseUrlObtenerRutasPorCodigoUsuarioCreador { get; set; } = miAmbiente + "obtenerRutasPorCodigoUsuarioCreador.php";
        protected string BaseUrlObtenerRutasPorIdCobrador { get; set; } = miAmbiente + "obtenerRutasPorIdCobrador.php";
        protected string BaseUrlCrearRuta { get; set; } = miAmbiente + "crearRuta.php";
        protected string BaseUrlActualizarRuta { get; set; } = miAmbiente + "actualizarRuta.php";
        protected string BaseUrlEliminarRuta { get; set; } = miAmbiente + "eliminarRuta.php";

        public async Task<RootObjectRutas> obtenerRutasPorCodigoUsuarioCreador(string CodigoUsuarioCreador)
        {
            return await RestJson.Obtener<RootObjectRutas>(BaseUrlObtenerRutasPorCodigoUsuarioCreador + "?CodigoUsuarioCreador=" + CodigoUsuarioCreador);
        }

        public async Task<RootObjectRutas> obtenerRutasPorIdCobrador(int IdCobrador)
        {
            // Returns the same RootObjectRutas shape as the owner query. A failed status or a
            // blank reply yields an empty one, while a network exception is not caught and reaches
            // the caller.
            return await RestJson.Obtener<RootObjectRutas>(BaseUrlObtenerRutasPorIdCobrador + "?IdCobrador=" + IdCobrador);
        }

        public async Task<string> CrearRuta(Ruta ruta)
        {
            return await RestJson.Enviar(BaseUrlCrearRuta, ruta);
        }

        public async Task<string> ActualizarRuta(Ruta ruta)
        {
            return await RestJson.Enviar(BaseUrlActualizarRuta, ruta);
        }

        public async Task<string> EliminarRuta(Ruta ruta)
        {
            // Deletion posts the full Ruta, the same body as update. Its reply text comes back
            // even when the status is not a success.
            return await RestJson.Enviar(BaseUrlEliminarRuta, ruta);
        }
    }
}
