/*
 * Wraps a single current-capital amount in a list beside an integer Success field, spelled with
 * the capital letter that only some wrappers use.
 */
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class MiCapitalActual
    {
        public decimal CapitalActual { get; set; }
    }
    public class RootObjectCapitalActual
    {
        public List<MiCapitalActual> MiCapitalActual { get; set; }
        public int Success { get; set; }
    }
}
