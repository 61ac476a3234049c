/*
 * Describes a capital withdrawal by id, date, amount and creator, with display strings for the
 * date and the amount. RootObjectRetirosCapital lists withdrawals beside an integer Success field,
 * spelled with a capital letter.
 */
using System;
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class RetiroCapital
    {
        public int IdRetiroCapital { get; set; }
        public DateTime FechaRetiroCapital { get; set; }
        public decimal ValorRetiroCapital { get; set; }
        public string CodigoUsuarioCreador { get; set; }
        public string FechaRetiroCapitalEdited
        {
            get
            {
                return String.Format("{0:dd-MM-yyyy}", FechaRetiroCapital);
            }
        }
        /// <summary>
        /// The n format gives current-culture grouping and two decimals, so 750 shows as 750.00.
        /// </summary>
        public string ValorRetiroCapitalFormateado
        {
            get
            {
                return String.Format("{0:n}", ValorRetiroCapital);
            }
        }
    }
    public class RootObjectRetirosCapital
    {
        public List<RetiroCapital> RetirosCapital { get; set; }
        public int Success { get; set; }
    }
}
