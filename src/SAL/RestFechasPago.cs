/*
 * Calls the backend's payment-date scripts for one loan. A GET by loan id is parsed into a
 * RootObjectFechasPago. Two POSTs send a FechasPago as JSON to create or update it and return the
 * server's reply text unparsed.
 */
using CobranzaApp.DAL;
using System.Threading.Tasks;

namespace CobranzaApp.SAL
{
    public class RestFechasPago
    {
        /// <summary>
        /// Read once when the type is first used; each URL is this base plus a script name.
        /// </summary>
        private static string miAmbiente = Utilidades.Utilidades.BaseUrlAmbiente;
        protected string BaseUrlObtenerFechasPagoPorIdPrestamo { get; set; } = miAmbiente + "obtenerFechasPagoPorIdPrestamo.php";
        protected string BaseUrlCrearFechasPago { get; set; } = miAmbiente + "crearFechasPago.php";
        protected string BaseUrlActualizarFechasPago { get; set; } = miAmbiente + "actualizarFechasPago.php";

        public async Task<RootObjectFechasPago> obtenerFechasPagoPorIdPrestamo(int IdPrestamo)
        {
            // IdPrestamo 7 requests obtenerFechasPagoPorIdPrestamo.php?IdPrestamo=7. A failed
            // status or a blank body gives a new, empty root object, not null.
            return await RestJson.Obtener<RootObjectFechasPago>(BaseUrlObtenerFechasPagoPorIdPrestamo + "?IdPrestamo=" + IdPrestamo);
        }

        public async Task<string> CrearFechasPago(FechasPago fechasPago)
        {
            return await RestJson.Enviar(BaseUrlCrearFechasPago, fechasPago);
        }

        public async Task<string> ActualizarFechasPago(FechasPago fechasPago)
        {
            return await RestJson.Enviar(BaseUrlActualizarFechasPago, fechasPago);
        }
    }
}
