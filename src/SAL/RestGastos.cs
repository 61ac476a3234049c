/*
 * Wraps the backend's expense scripts. Create, update and delete each POST the whole Gasto as JSON
 * and return the server's reply text as is, with no status check. Four queries fetch a
 * RootObjectGastos, either by owner code or by collector id, and two of them are limited to a
 * from–to range given as strings. All traffic goes through RestJson, so a failed or blank reply
 * reads as an empty result.
 */
using CobranzaApp.DAL;
using System.Threading.Tasks;

namespace CobranzaApp.SAL
{
    public class RestGastos
    {
        /// <summary>
        /// Read once when the type is first used; each URL is this base plus a script name.
        /// </summary>
        private static string miAmbiente = Utilidades.Utilidades.BaseUrlAmbiente;
        protected string BaseUrlCrearGasto { get; set; } = miAmbiente + "crearGasto.php";
        protected string BaseUrlActualizarGasto { get; set; } = miAmbiente + "actualizarGasto.php";
        protected string BaseUrlEliminarGasto { get; set; } = miAmbiente + "eliminarGasto.php";
        protected string BaseUrlObtenerGastosPorCodigoUsuarioCreador { get; set; } = miAmbiente + "obtenerGastosPorCodigoUsuarioCreador.php";
        protected string BaseUrlObtenerGastosPorIdCobrador { get; set; } = miAmbiente + "obtenerGastosPorIdCobrador.php";
        protected string BaseUrlObtenerGastosPorFechasYCodigoUsuarioCreador { get; set; } = miAmbiente + "obtenerGastosPorFechasYCodigoUsuarioCreador.php";
        protected string BaseUrlObtenerGastosPorFechasYIdCobrador { get; set; } = miAmbiente + "obtenerGastosPorFechasYIdCobrador.php";

        public async Task<string> CrearGasto(Gasto gasto)
        {
            return await RestJson.Enviar(BaseUrlCrearGasto, gasto);
        }

        public async Task<string> ActualizarGasto(Gasto gasto)
        {
            return await RestJson.Enviar(BaseUrlActualizarGasto, gasto);
        }

        /// <summary>
        /// Delete posts the same full serialized Gasto as create and update; only the script
        /// differs.
        /// </summary>
        public async Task<string> EliminarGasto(Gasto gasto)
        {
            return await RestJson.Enviar(BaseUrlEliminarGasto, gasto);
        }

        public async Task<RootObjectGastos> ObtenerGastosPorCodigoUsuarioCreador(string CodigoUsuarioCreador)
        {
            // The code goes into the query unchanged. For example, "U1" gives
            // ...?CodigoUsuarioCreador=U1, and a null code sends an empty value.
            return await RestJson.Obtener<RootObjectGastos>(BaseUrlObtenerGastosPorCodigoUsuarioCreador + "?CodigoUsuarioCreador=" + CodigoUsuarioCreador);
        }

        public async Task<RootObjectGastos> ObtenerGastosPorIdCobrador(int IdCobrador)
        {
            return await RestJson.Obtener<RootObjectGastos>(BaseUrlObtenerGastosPorIdCobrador + "?IdCobrador=" + IdCobrador);
        }

        public async Task<RootObjectGastos> ObtenerGastosPorFechasYCodigoUsuarioCreador(string CodigoUsuarioCreador, string FechaDesde, string FechaHasta)
        {
            // FechaDesde and FechaHasta are neither parsed nor checked here; they reach the script
            // in whatever text form the caller built.
            return await RestJson.Obtener<RootObjectGastos>(BaseUrlObtenerGastosPorFechasYCodigoUsuarioCreador + "?CodigoUsuarioCreador=" + CodigoUsuarioCreador + "&FechaDesde=" + FechaDesde + "&FechaHasta=" + FechaHasta);
        }

        public async Task<RootObjectGastos> ObtenerGastosPorFechasYIdCobrador(int IdCobrador, string FechaDesde, string FechaHasta)
        {
            // IdCobrador 12 with the range strings d1 and d2 gives
            // ...?IdCobrador=12&FechaDesde=d1&FechaHasta=d2.
            return await RestJson.Obtener<RootObjectGastos>(BaseUrlObtenerGastosPorFechasYIdCobrador + "?IdCobrador=" + IdCobrador + "&FechaDesde=" + FechaDesde + "&FechaHasta=" + FechaHasta);
        }
    }
}
