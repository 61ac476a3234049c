/*
 * Describes a capital deposit by id, date, amount and creator code, with display strings for the
 * date and the amount. RootObjectIngresosCapital lists deposits beside an integer success field.
 */
using System;
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class IngresoCapital
    {
        public int IdIngresoCapital { get; set; }
        public DateTime FechaIngresoCapital { get; set; }
        public decimal ValorIngresoCapital { get; set; }
        public string CodigoUsuarioCreador { get; set; }

        public string FechaIngresoCapitalEdited
        {
            get
            {
                return String.Format("{0:dd-MM-yyyy}",FechaIngresoCapital);
            }
        }
        /// <summary>
        /// The n format applies current-culture grouping and two decimals, so 10000 shows as
        /// 10,000.00 under en-US.
        /// </summary>
        public string ValorIngresoCapitalFormateado
        {
            get
            {
                return String.Format("{0:n}", ValorIngresoCapital);
            }
        }
    }
    public class RootObjectIngresosCapital
    {
        public List<IngresoCapital> IngresosCapital { get; set; }
        public int success { get; set; }
    }
}
