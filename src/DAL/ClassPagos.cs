/*
 * Models a payment in two shapes: PagosDTO is the local SQLite row with an auto-assigned key and a
 * ConsecutivoPago counter. Pago adds type, note, creator, collector, commission and creation time.
 * RootObjectPagos lists Pago records beside an integer success field.
 */
using SQLite.Net.Attributes;
using System;
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class PagosDTO
    {
        /// <summary>
        /// SQLite.Net assigns the key on insert; the value set before the insert is not used.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int IdPago { get; set; }
        public int IdPrestamo { get; set; }
        public DateTime FechaPago { get; set; }
        public decimal ValorPago { get; set; }
        public int ConsecutivoPago { get; set; }
        public string FechaPagoEdited
        {
            get
            {
                return String.Format("{0:dd-MM-yyyy}", FechaPago);
            }
        }
    }
    public class Pago
    {
        public int IdPago { get; set; }
        public int IdPrestamo { get; set; }
        public DateTime FechaPago { get; set; }

        public string TipoPago { get; set; }
        public decimal ValorPago { get; set; }
        public string NotaPago { get; set; }
        public string CodigoUsuarioCreador { get; set; }
        public int IdCobrador { get; set; }

        /// <summary>
        /// Carried as a string, unlike the int percentage on Cobrador.
        /// </summary>
        public string PorcentajeComision { get; set; }
      
        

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
        /// <summary>
        /// Separate from FechaPago, and it is the only timestamp here that gets a time-of-day
        /// display.
        /// </summary>
        public DateTime FechaCreacion { get; set; }

        public string FechaCreacionEdited
        {
            get
            {
                // HH is the 24-hour clock, so half past two in the afternoon shows as 14:30:00
                // after the date.
                return String.Format("{0:dd-MM-yyyy HH:mm:ss}", FechaCreacion);
            }
        }

    }
    public class RootObjectPagos
    {
        public List<Pago> Pagos { get; set; }
        public int success { get; set; }
    }
}
