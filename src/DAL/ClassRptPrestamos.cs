/*
 * Flattens a loan into a report row with id, date, client names, amount, creator and collector,
 * plus display strings for the date and the amount. RootObjectRptPrestamos lists these rows beside
 * an integer success field.
 */
using System;
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class rptPrestamo
    {
        public int IdPrestamo { get; set; }
        public DateTime FechaPrestamo { get; set; }
        public string NombresCliente { get; set; }
        public decimal ValorPrestamo { get; set; }
        public string CodigoUsuarioCreador { get; set; }
        public int IdCobrador { get; set; }
        public string FechaPrestamoEdited
        {
            get
            {
                return String.Format("{0:dd-MM-yyyy}", FechaPrestamo);
            }
        }
        /// <summary>
        /// The n format yields current-culture grouping and two decimals, so 1200 shows as 1,200.00
        /// under en-US.
        /// </summary>
        public string ValorPrestamoFormateado
        {
            get
            {
                return String.Format("{0:n}", ValorPrestamo);
            }
        }
    }
    public class RootObjectRptPrestamos
    {
        public List<rptPrestamo> rptPrestamos { get; set; }
        public int success { get; set; }
    }
}
