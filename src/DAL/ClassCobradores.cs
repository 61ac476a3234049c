/*
 * Describes a collector's account: login, access flag, contact, integer commission percentage,
 * boss code and three timestamps. RootObjectCobradores lists collectors beside an integer success
 * field.
 */
using System;
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class Cobrador
    {
        public int IdCobrador { get; set; }
        public string NombreCobrador { get; set; }
        public string UsuarioApp { get; set; }
        public string PasswordApp { get; set; }
        public string TieneAcceso { get; set; }
        public string NumeroContactoCobrador { get; set; }
        /// <summary>
        /// A whole-number percentage here, while Pago carries PorcentajeComision as a string.
        /// </summary>
        public int PorcentajeComision { get; set; }
        public string EmailCobrador { get; set; }
        public string CodigoJefe { get; set; }
        public DateTime FechaCreacion { get; set; }
        public DateTime FechaCorte { get; set; }
        public DateTime FechaServidor { get; set; }
    }
    public class RootObjectCobradores
    {
        public List<Cobrador> Cobradores { get; set; }
        public int success { get; set; }
    }
}
