/*
 * Holds one customer row for the SQLite table created from this class, plus read-only properties
 * that format stored values for display.
 */
using System;
using System.Collections.Generic;
using SQLite.Net.Attributes;

namespace CobranzaApp
{
    public class ClientesDTO
    {
        //indica que este campo es la clave primaria y se auto incrementará
        [PrimaryKey, AutoIncrement]
        public int IdCliente { get; set; }
        public string NumDocCliente { get; set; }
        public string NombresCliente { get; set; }
        public string ApellidosCliente { get; set; }
        public string DireccionCliente { get; set; }
        public string NumeroContactoCliente { get; set; }
        /// <summary>
        /// Computed on each read. For example, "Ana" and "Ruiz" give "Ana Ruiz".
        /// </summary>
        public string NombreCompletoCliente { get { return string.Format("{0} {1}", NombresCliente, ApellidosCliente); } }
        public DateTime FechaRegistroCliente { get; set; }
        /// <summary>
        /// Two-digit day, month and year joined by hyphens.
        /// </summary>
        public string FechaRegistroEdited { get { return string.Format("{0:dd-MM-yy}", FechaRegistroCliente); } }
        public bool Activo { get; set; }
        /// <summary>
        /// The customer's place in the route order; DataAccess filters and sorts on it when
        /// reordering.
        /// </summary>
        public int PosicionCliente { get; set; }
      
        //Presenting values in List - sólo de referencia
        public override string ToString()
        {
            // Joins the id, full name, short date and Activo (True or False) with spaces.
            return string.Format("{0} {1} {2} {3}",
                IdCliente, NombreCompletoCliente,
                FechaRegistroEdited,
                Activo);
        }
    }
}
