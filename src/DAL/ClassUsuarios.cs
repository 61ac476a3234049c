/*
 * Describes an app user account with credentials, access flag, device, codes, license type and
 * three timestamps. RootObject lists users beside an integer success field.
 */
using System;
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class Usuario
    {
       public string IdUsuario { get; set; }
        public string NombreUsuario { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string TieneAcceso { get; set; }
        public string Device { get; set; }
        public DateTime FechaRegistro { get; set; }
        public string CodigoUsuario { get; set; }
        public DateTime FechaCorte { get; set; }
        public DateTime FechaServidor { get; set; }
        public string TipoLicencia { get; set; }

    }
    /// <summary>
    /// RestUsuarios deserializes every user response into this type. A failed request yields a
    /// fresh instance with Usuarios null and success 0.
    /// </summary>
    public class RootObject
    {
        public List<Usuario> Usuarios { get; set; }
        public int success { get; set; }
    }
}
