/*
 * A user record with credentials, access flag, device and registration date. Unlike Usuario, it
 * carries no SQLite attributes and no code, cut-off, server-time or license fields.
 */
using System;

namespace CobranzaApp.DAL
{
    public class UsuariosDTO
    {
        public string IdUsuario { get; set; }
        public string NombreUsuario { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string TieneAcceso { get; set; }
        public string Device { get; set; }
        public DateTime FechaRegistro { get; set; }
    }
}
