/*
 * Describes a client with identity, contact, route, collector and balance fields, plus read-only
 * strings built from those fields for display. RootObjectClientes lists clients beside an integer
 * success field. The derived properties are computed on each read and store nothing.
 */
using System;
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class Cliente
    {
        public int IdCliente { get; set; }
        public string NumDocCliente { get; set; }
        public string NombresCliente { get; set; }
        public string ApellidosCliente { get; set; }
        public string DireccionCliente { get; set; }
        public string NumeroContactoCliente { get; set; }
        public DateTime FechaRegistroCliente { get; set; }
        public int Activo { get; set; }
        public int PosicionCliente { get; set; }
        public int IdRuta { get; set; }
        public string NombreRuta { get; set; }
        public string CodigoUsuarioCreador { get; set; }
        public int IdCobrador { get; set; }
        public decimal Saldo { get; set; }
        public string EmailCliente { get; set; }
        /// <summary>
        /// The loan id and days overdue are strings here, though Prestamo keeps its loan id as an
        /// int.
        /// </summary>
        public string IdPrestamo { get; set; }
        public string DiasDeMora { get; set; }
        /// <summary>
        /// string.Format writes a null part as empty, so a first name with a null surname yields
        /// that name followed by one space.
        /// </summary>
        public string NombreCompletoCliente
        {
            get
            {
                return string.Format("{0} {1}", NombresCliente, ApellidosCliente);

            }
        }
        public string FechaRegistroEdited
        {
            get
            {
                // Two-digit year here, unlike the four-digit dd-MM-yyyy used by the other records.
                return string.Format("{0:dd-MM-yy}", FechaRegistroCliente);

            }
        }
        public string SaldoClienteFormateado
        {
            get
            {
                return String.Format("{0:n}", Saldo);
            }
        }
        /// <summary>
        /// Joins id, full name, short date and the raw Activo number with single spaces, so id 7
        /// and Activo 1 print 7, the name, the date, then 1.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3}", IdCliente, NombreCompletoCliente, FechaRegistroEdited, Activo);
        }
    }
    public class RootObjectClientes
    {
        public List<Cliente> Clientes { get; set; }
        public int success { get; set; }
    }
}
