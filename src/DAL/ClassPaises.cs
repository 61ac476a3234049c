/*
 * Holds a country id and name in snake_case, with RootObjectPaises listing countries beside an
 * integer success field.
 */
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class Pais
    {
        public int id_pais { get; set; }
        public string nombre_pais { get; set; }


    }
    public class RootObjectPaises
    {
        public List<Pais> Paises { get; set; }
        public int success { get; set; }
    }
}
