/*
 * Pairs a total amount due on active loans with a collector id, and wraps such rows in a list
 * beside an integer success field.
 */
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class totalPagarPrestamosActivos
    {
        public decimal totalPagarPrestamo { get; set; }
        public int idCobrador { get; set; }
    }
    public class RootObjectTotalPagarPrestamosActivos
    {
        public List<totalPagarPrestamosActivos> totalPagarPrestamosActivos { get; set; }
        public int success { get; set; }
    }
}
