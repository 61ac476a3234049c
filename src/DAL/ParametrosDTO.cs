/*
 * One local SQLite row holding an initial base amount under an auto-assigned key.
 */
using SQLite.Net.Attributes;

namespace CobranzaApp.DAL
{
    public class ParametrosDTO
    {
        [PrimaryKey]
        [AutoIncrement]
        public int IdParametro { get; set; }

        public decimal BaseInicial { get; set; }
     


    }
  
}
