/*
 * Groups three small enums, for report filters, loan payment modes and user roles. Each is
 * numbered from 1, so no member takes the default value 0.
 */
using System;

namespace CobranzaApp.Utilidades
{
    public class Enum
    {
        public enum OpcionesParaReportes
        {
            Todos = 1, Jefe = 2, Cobrador = 3
        }

        public enum ModalidadPrestamos
        {
            PagoACuotas = 1, PagoAInteresOCapital=2
        }

        /// <summary>
        /// Pages compare these names with Utilidades.RolLogueado.
        /// </summary>
        public enum Roles
        {
            Jefe = 1, Cobrador = 2
        }
    }
}
