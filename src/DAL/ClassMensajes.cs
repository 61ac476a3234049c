/*
 * Pairs a message id with its text, and RootObjectMensajes lists messages beside an integer
 * success field.
 */
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class Mensaje
    {
        public int IdMensaje { get; set; }  
        public string DetalleMensaje { get; set; }
    }
    public class RootObjectMensajes
    {
        public List<Mensaje> Mensajes { get; set; }
        public int success { get; set; }
    }
}
