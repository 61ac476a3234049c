/*
 * Row type for a loan stored through SQLite, with an auto-incremented key, the owning client's id,
 * amounts, term, a state flag and a read-only formatted date.
 */
using System;
using SQLite.Net.Attributes;
namespace CobranzaApp
{
    public class PrestamosDTO
    {
        [PrimaryKey, AutoIncrement]
        public int IdPrestamo { get; set; }
        public int IdCliente { get; set; }
        public DateTime FechaPrestamo { get; set; }
        public decimal ValorPrestamo { get; set; }
        public decimal Interes { get; set; }
        public int PlazoPrestamo { get; set; }
        public decimal CuotaPrestamo { get; set; }
        public decimal TotalPagarPrestamo { get; set; }
        public bool EstadoPrestamo { get; set; }
        /// <summary>
        /// Computed on each read from FechaPrestamo and never set directly; shown as day-month-year
        /// with hyphens.
        /// </summary>
        public string FechaPrestamoEdited
        {
            get
            {
                return string.Format("{0:dd-MM-yyyy}", FechaPrestamo);
            }
        }
    }
}
