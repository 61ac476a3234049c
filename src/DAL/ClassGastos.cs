/*
 * Models an expense in two shapes: GastosDTO is the local SQLite row with an auto-assigned key,
 * and Gasto adds the collector id and a formatted amount. RootObjectGastos lists Gasto records
 * beside an integer success field.
 */
using SQLite.Net.Attributes;
using System;
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class GastosDTO
    {   
        /// <summary>
        /// SQLite.Net assigns the key on insert; whatever value is set before the insert is not
        /// used.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int IdGasto { get; set; }
        public string DetalleGasto { get; set; }
        public decimal ValorGasto { get; set; }
        public DateTime FechaGasto { get; set; }
        public string CodigoUsuarioCreador { get; set; }
       
        /// <summary>
        /// Literal hyphens: two-digit day and month, then the four-digit year.
        /// </summary>
        public string FechaGastoEdited
        {
            get
            {
                return String.Format("{0:dd-MM-yyyy}", FechaGasto);
            }
        }

    }
    public class Gasto
    {
        public int IdGasto { get; set; }
        public string DetalleGasto { get; set; }
        public decimal ValorGasto { get; set; }
        public DateTime FechaGasto { get; set; }
        public string CodigoUsuarioCreador { get; set; }
        public int IdCobrador { get; set; }
        public string FechaGastoEdited
        {
            get
            {
                return String.Format("{0:dd-MM-yyyy}", FechaGasto);
            }
        }
        /// <summary>
        /// Current-culture n format with two decimals, so 2500 becomes 2,500.00 under en-US.
        /// </summary>
        public string ValorGastoFormateado
        {
            get
            {
                return String.Format("{0:n}", ValorGasto);
            }
        }
    }
    public class RootObjectGastos
    {
        public List<Gasto> Gastos { get; set; }
        public int success { get; set; }
    }
}
