/*
 * Wraps a balance, held as a string rather than a number, in a list beside an integer success
 * field.
 */
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class Saldo
    {
        public string miSaldo { get; set; }
    }
    public class RootObjectSaldo
    {
        public List<Saldo> Saldo { get; set; }
        public int success { get; set; }
    }
}
