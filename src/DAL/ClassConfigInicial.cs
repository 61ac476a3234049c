/*
 * Holds per-collector settings for statement printing, the printer name, and which clients to hide
 * or show. RootObjectConfigInicial lists these settings beside an integer success field.
 */
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class ConfigInicial
    {
        public int IdConfigInicial { get; set; }
        /// <summary>
        /// Each option is a string rather than a bool, and this class sets no allowed values.
        /// </summary>
        public string ImprimirEstadoCuenta { get; set; }
        public string NombreImpresora { get; set; }
        public string OcultarClientesPago { get; set; }
        public string VerSoloClientesPaganHoy { get; set; }
        public string OmitirDomingos { get; set; }
        public string OcultarClientesSinSaldo { get; set; }
        public string CodigoUsuarioCreador { get; set; }

        public int IdCobrador { get; set; }

    }
    public class RootObjectConfigInicial
    {
        public List<ConfigInicial> ConfigInicial { get; set; }
        public int success { get; set; }
    }
}
