using CobranzaApp.DAL;
using System.Threading.Tasks;

namespace CobranzaApp.SAL
{
    public class RestRetirosCapital
    {
        /// <summary>
        /// Read once when the type is first used; each URL is this base plus a script name.
        /// </summary>
        private static string miAmbiente = Utilidades.Utilidades.BaseUrlAmbiente;
        protected string BaseUrlCrearRetiroCapital { get; set; } = miAmbiente + "crearRetiroCapital.php";
        protected string BaseUrlObtenerRetirosCapital { get; set; } = miAmbiente + "obtenerRetirosCapital.php";

        public async Task<string> CrearRetiroCapital(RetiroCapital retiro)
        {
            return await RestJson.Enviar(BaseUrlCrearRetiroCapital, retiro);
        }

        public async Task<RootObjectRetirosCapital> ObtenerRetirosCapital(string CodigoUsuarioCreador)
        {
            return await RestJson.Obtener<RootObjectRetirosCapital>(BaseUrlObtenerRetirosCapital + "?CodigoUsuarioCreador=" + CodigoUsuarioCreador);
        }
    }
}
