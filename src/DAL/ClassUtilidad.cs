/*
 * Wraps a single profit amount in a list beside an integer success field.
 */
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class miUtilidad
    {
       public decimal utilidad { get; set; }
    }
    public class RootObjectUtilidad
    {
        public List<miUtilidad> miUtilidad { get; set; }
        public int success { get; set; }
    }
}
