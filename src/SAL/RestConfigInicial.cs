using CobranzaApp.DAL;
using System.Threading.Tasks;

namespace CobranzaApp.SAL
{
    public class RestConfigInicial
    {
        /// <summary>
        /// Read once when the type is first used; each URL is this base plus a script name.
        /// </summary>
        private static string miAmbiente = Utilidades.Utilidades.BaseUrlAmbiente;
        protected string BaseUrlObtenerMiConfigInicial { get; set; } = miAmbiente + "obtenerMiConfigInicial.php";
        protected string BaseUrlCrearConfigInicial { get; set; } = miAmbiente + "crearConfigInicial.php";
        protected string BaseUrlActualizarConfigInicial { get; set; } = miAmbiente + "actualizarConfigInicial.php";

        /// <summary>
        /// Obtener la configuración del dueño indicado (CodigoUsuarioCreador e IdCobrador)
        /// </summary>
        public async Task<RootObjectConfigInicial> obtenerMiConfigInicial(ConfigInicial config)
        {
            return await RestJson.Obtener<RootObjectConfigInicial>(BaseUrlObtenerMiConfigInicial + "?CodigoUsuarioCreador=" + config.CodigoUsuarioCreador + "&IdCobrador=" + config.IdCobrador);
        }

        public async Task<string> CrearConfigInicial(ConfigInicial config)
        {
            return await RestJson.Enviar(BaseUrlCrearConfigInicial, config);
        }

        public async Task<string> ActualizarConfigInicial(ConfigInicial config)
        {
            return await RestJson.Enviar(BaseUrlActualizarConfigInicial, config);
        }
    }
}
