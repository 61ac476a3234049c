/*
 * Describes an initial capital entry by id, date, amount and creator code, and
 * RootObjectCapitalInicial lists such entries beside an integer success field. No formatted-text
 * helpers are defined here.
 */
using System;
using System.Collections.Generic;

namespace CobranzaApp.DAL
{
    public class CapitalInicial
    {
        public int IdCapitalInicial { get; set; }
        public DateTime FechaCapitalInicial { get; set; }
        public decimal ValorCapitalInicial { get; set; }
        public string CodigoUsuarioCreador { get; set; }
    }
    public class RootObjectCapitalInicial
    {
        public List<CapitalInicial> CapitalInicial { get; set; }
        public int success { get; set; }
    }
}
