/*
 * Describes a route with name, description, creator, optional collector and client count, with
 * RootObjectRutas listing routes beside an integer success field.
 */
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class Ruta
    {
        public int IdRuta { get; set; }
        public string NombreRuta { get; set; }
        public string DescripcionRuta { get; set; }
        public string CodigoUsuarioCreador { get; set; }
        /// <summary>
        /// Nullable, so a route can exist with no collector assigned.
        /// </summary>
        public int? IdCobrador { get; set; }
        public string NombreCobrador { get; set; }
        public string CantidadClientes { get; set; }


    }
    public class RootObjectRutas
    {
        public List<Ruta> Rutas { get; set; }
        public int success { get; set; }
    }
}
