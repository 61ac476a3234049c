/*
 * Flattens a payment into a report row: the client names held in one field, beside payment id,
 * date, amount, note, creator and collector, with display strings. RootObjectRptPagos lists these
 * rows under a lowercase rptPagos beside an integer success field.
 */
using System;
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class rptPago
    {
        public int IdPago { get; set; }
        public DateTime FechaPago { get; set; }
        public string NombresCliente { get; set; }
        public decimal ValorPago { get; set; }
        public string NotaPago { get; set; }
        public string CodigoUsuarioCreador { get; set; }
        public int IdCobrador { get; set; }
        /// <summary>
        /// Two-digit day and month, then a four-digit year, separated by hyphens.
        /// </summary>
        public string FechaPagoEdited
        {
            get
            {
                return String.Format("{0:dd-MM-yyyy}", FechaPago);
            }
        }
        public string ValorPagoFormateado
        {
            get
            {
                return String.Format("{0:n}", ValorPago);
            }
        }
    }
    public class RootObjectRptPagos
    {
        public List<rptPago> rptPagos { get; set; }
        public int success { get; set; }
    }
}
