/*
 * Pairs a payment total on active loans with a collector id, and wraps such rows in a list beside
 * an integer success field.
 */
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class valorPagosDePrestamosActivos
    {
        public decimal valorPago { get; set; }
        public int idCobrador { get; set; }
    }
    public class RootObjectValorPagosDePrestamosActivos
    {
        public List<valorPagosDePrestamosActivos> valorPagosDePrestamosActivos { get; set; }
        public int success { get; set; }
    }
}
