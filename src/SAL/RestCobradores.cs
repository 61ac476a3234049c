/*
 * Wraps the backend's collector scripts. Each URL is the environment base, read once, plus a
 * script name. Lookups add their value to a query string and go through RestJson.Obtener, which
 * returns an empty root object when the reply fails or is blank. Create and update post the
 * Cobrador as JSON through RestJson.Enviar and return the reply text.
 */
using CobranzaApp.DAL;
using System.Threading.Tasks;

namespace CobranzaApp.SAL
{
    public class RestCobradores
    {
        /// <summary>
        /// Read once when the type is first used; each URL is this base plus a script name.
        /// </summary>
        private static string miAmbiente = Utilidades.Utilidades.BaseUrlAmbiente;
        /// <summary>
        /// These URLs are protected instance properties with setters, so Entorno.Averiar can
        /// redirect one script of a page's instance by reflection.
        /// </summary>
        protected string BaseUrlObtenerCobradoresPorCodigoJefe { get; set; } = miAmbiente + "obtenerCobradoresPorCodigoJefe.php";
        protected string BaseUrlObtenerCobradorPorUsuario { get; set; } = miAmbiente + "obtenerCobradorPorUsuario.php";
        protected string BaseUrlCrearCobrador { get; set; } = miAmbiente + "crearCobrador.php";
        protected string BaseUrlActualizarCobrador { get; set; } = miAmbiente + "actualizarCobrador.php";

        public async Task<RootObjectCobradores> obtenerCobradoresPorCodigoJefe(string CodigoJefe)
        {
            return await RestJson.Obtener<RootObjectCobradores>(BaseUrlObtenerCobradoresPorCodigoJefe + "?CodigoJefe=" + CodigoJefe);
        }

        /// <summary>
        /// Busca el usuario entre los cobradores de todos los jefes
        /// </summary>
        public async Task<RootObjectCobradores> obtenerCobradorPorUsuario(string UsuarioApp)
        {
            return await RestJson.Obtener<RootObjectCobradores>(BaseUrlObtenerCobradorPorUsuario + "?UsuarioApp=" + UsuarioApp);
        }

        public async Task<string> CrearCobrador(Cobrador cobrador)
        {
            // Enviar returns the reply text whatever the HTTP status, so callers get it unchecked.
            return await RestJson.Enviar(BaseUrlCrearCobrador, cobrador);
        }

        public async Task<string> ActualizarCobrador(Cobrador cobrador)
        {
            return await RestJson.Enviar(BaseUrlActualizarCobrador, cobrador);
        }
    }
}
