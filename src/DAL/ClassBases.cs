/*
 * Models a base amount in two shapes: BasesDTO is the local SQLite row, and Base is the fuller
 * record that also carries creator code and collector id. RootObjectBases lists Base records
 * beside an integer success field.
 */
using SQLite.Net.Attributes;
using System;
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class BasesDTO
    {
        /// <summary>
        /// SQLite.Net assigns this key on insert, and any value set before the insert is not used.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int IdBase { get; set; }
      
        public decimal ValorBase { get; set; }
        public DateTime FechaBase { get; set; }
        /// <summary>
        /// The hyphens are literal, not the culture's date separator: two-digit day, two-digit
        /// month, then four-digit year.
        /// </summary>
        public string FechaBaseEdited
        {
            get
            {
                return String.Format("{0:dd-MM-yyyy}", FechaBase);
            }
        }
    }
  
    public class Base
    {
        public int IdBase { get; set; } 
        public decimal ValorBase { get; set; }
        public DateTime FechaBase { get; set; }
        public string CodigoUsuarioCreador { get; set; }
        public int IdCobrador { get; set; }
        public string FechaBaseEdited
        {
            get
            {
                return String.Format("{0:dd-MM-yyyy}", FechaBase);
            }
        }
        /// <summary>
        /// Current-culture n format, so 1500 shows as 1,500.00 under en-US.
        /// </summary>
        public string ValorBaseFormateado
        {
            get
            {
                return String.Format("{0:n}", ValorBase);
            }
        }
    }
    public class RootObjectBases
    {
        public List<Base> Bases { get; set; }
        public int success { get; set; }
    }
}
