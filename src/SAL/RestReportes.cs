/*
 * Fetches three reports for one owner and date range: loans, payments and profit. Each is parsed
 * from the backend's JSON into its own root object. All three build their query with one shared
 * helper, so they send the same three parameters in the same order.
 */
using CobranzaApp.DAL;
using System.Threading.Tasks;

namespace CobranzaApp.SAL
{
    public class RestReportes
    {
        /// <summary>
        /// Read once when the type is first used; each URL is this base plus a script name.
        /// </summary>
        private static string miAmbiente = Utilidades.Utilidades.BaseUrlAmbiente;
        protected string BaseUrlObtenerRptPrestamos { get; set; } = miAmbiente + "obtenerRptPrestamos.php";
        protected string BaseUrlObtenerRptPagos { get; set; } = miAmbiente + "obtenerRptPagos.php";
        protected string BaseUrlObtenerUtilidadPorCodigoUsuarioCreadorYFechas { get; set; } = miAmbiente + "obtenerUtilidadPorCodigoUsuarioCreadorYFechas.php";

        /// <summary>
        /// For example, ("U1", "d1", "d2") gives
        /// "?CodigoUsuarioCreador=U1&amp;FechaDesde=d1&amp;FechaHasta=d2". Values are inserted as
        /// given, and a null becomes empty text.
        /// </summary>
        private static string Parametros(string CodigoUsuarioCreador, string FechaDesde, string FechaHasta)
        {
            return "?CodigoUsuarioCreador=" + CodigoUsuarioCreador + "&FechaDesde=" + FechaDesde + "&FechaHasta=" + FechaHasta;
        }

        public async Task<RootObjectRptPrestamos> ObtenerRptPrestamos(string CodigoUsuarioCreador, string FechaDesde, string FechaHasta)
        {
            // A failed status or a blank body returns a new, empty report rather than null, so an
            // empty report and a failed request look alike to the caller.
            return await RestJson.Obtener<RootObjectRptPrestamos>(BaseUrlObtenerRptPrestamos + Parametros(CodigoUsuarioCreador, FechaDesde, FechaHasta));
        }

        public async Task<RootObjectRptPagos> ObtenerRptPagos(string CodigoUsuarioCreador, string FechaDesde, string FechaHasta)
        {
            return await RestJson.Obtener<RootObjectRptPagos>(BaseUrlObtenerRptPagos + Parametros(CodigoUsuarioCreador, FechaDesde, FechaHasta));
        }

        public async Task<RootObjectUtilidad> obtenerUtilidadPorCodigoUsuarioCreadorYFechas(string CodigoUsuarioCreador, string FechaDesde, string FechaHasta)
        {
            return await RestJson.Obtener<RootObjectUtilidad>(BaseUrlObtenerUtilidadPorCodigoUsuarioCreadorYFechas + Parametros(CodigoUsuarioCreador, FechaDesde, FechaHasta));
        }
    }
}
