using CobranzaApp.DAL;
using System.Threading.Tasks;

namespace CobranzaApp.SAL
{
    public class RestIngresosCapital
    {
        /// <summary>
        /// Read once when the type is first used; each URL is this base plus a script name.
        /// </summary>
        private static string miAmbiente = Utilidades.Utilidades.BaseUrlAmbiente;
        protected string BaseUrlCrearIngresoCapital { get; set; } = miAmbiente + "crearIngresoCapital.php";
        protected string BaseUrlObtenerIngresosCapital { get; set; } = miAmbiente + "obtenerIngresosCapital.php";

        public async Task<string> CrearIngresoCapital(IngresoCapital ingreso)
        {
            return await RestJson.Enviar(BaseUrlCrearIngresoCapital, ingreso);
        }

        public async Task<RootObjectIngresosCapital> ObtenerIngresosCapital(string CodigoUsuarioCreador)
        {
            return await RestJson.Obtener<RootObjectIngresosCapital>(BaseUrlObtenerIngresosCapital + "?CodigoUsuarioCreador=" + CodigoUsuarioCreador);
        }
    }
}
