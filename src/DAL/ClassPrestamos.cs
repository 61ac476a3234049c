/*
 * Describes a loan: client, modality, date, principal, interest, installment count and amount,
 * total due, status, collection type, creator, capital, collector and due date.
 * RootObjectPrestamos lists loans beside an integer success field.
 */
using System;
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class Prestamo
    {
        public int IdPrestamo { get; set; }
        public int IdCliente { get; set; }
        public string ModalidadPrestamo { get; set; }
        public DateTime FechaPrestamo { get; set; }
        public decimal ValorPrestamo { get; set; }
        /// <summary>
        /// Interest, CuotaPrestamo and TotalPagarPrestamo are stored as given; nothing in this
        /// class derives one from the others.
        /// </summary>
        public decimal Interes { get; set; }
        public int CantidadCuotasPrestamo { get; set; }
        public decimal CuotaPrestamo { get; set; }
        public decimal TotalPagarPrestamo { get; set; }
        /// <summary>
        /// Status is a plain int, and this class gives no meaning to its values.
        /// </summary>
        public int EstadoPrestamo { get; set; }
        public string TipoCobro { get; set; }
        public string CodigoUsuarioCreador { get; set; }
        public decimal ValorCapital { get; set; }

        public int IdCobrador { get; set; }
        public DateTime FechaVencimiento { get; set; }
        public string FechaPrestamoEdited
        {
            get
            {
                return String.Format("{0:dd-MM-yyyy}", FechaPrestamo);
            }
        }
        public string ValorPrestamoFormateado
        {
            get
            {
                return String.Format("{0:n}", ValorPrestamo);
            }
        }
    }
    public class RootObjectPrestamos
    {
        public List<Prestamo> Prestamos { get; set; }
        public int success { get; set; }
    }
}
