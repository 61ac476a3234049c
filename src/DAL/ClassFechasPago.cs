/*
 * Ties a single Fechas string to a loan id, and RootObjectFechasPago lists such rows beside an
 * integer success field.
 */
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class FechasPago
    {
        public int Id { get; set; }
        public int IdPrestamo { get; set; }
        public string Fechas { get; set; }

    }
    public class RootObjectFechasPago
    {
        public List<FechasPago> FechasPago { get; set; }
        public int success { get; set; }
    }
}
