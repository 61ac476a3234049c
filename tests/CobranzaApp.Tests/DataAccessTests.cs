/*
 * Checks that DataAccess stores and queries local clients, loans, payments, expenses and bases in
 * a database file inside the folder named by COBRAPP_DATOS. It also checks that a second instance,
 * opened after the first is disposed, sees the same data. The variable points at a new temporary
 * folder for each run and is cleared in finally.
 */
using System;
using System.IO;
using System.Linq;
using CobranzaApp.DAL;
using Xunit;

namespace CobranzaApp.Tests
{
    public class DataAccessTests : Entorno
    {
        [Fact]
        public void GuardaYConsultaLosDatosLocalesQueOtraConexionSigueViendo()
        {
            // A unique folder per run means earlier database files cannot affect the asserts.
            var directorio = Path.Combine(Path.GetTempPath(), "cobrapp-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("COBRAPP_DATOS", directorio);
            try
            {
                using (var datos = new DataAccess())
                {
                    var clientes = Enumerable.Range(1, 5).Select(i => new ClientesDTO { NombresCliente = "C" + i, PosicionCliente = i, FechaRegistroCliente = new DateTime(2026, 1, i) }).ToList();
                    clientes.ForEach(datos.InsertCliente);
                    // Inserting fills in IdCliente on each object, numbered 1 to 5 in insertion
                    // order in the empty database.
                    Assert.Equal(Enumerable.Range(1, 5), clientes.Select(c => c.IdCliente));
                    Assert.Equal(new DateTime(2026, 1, 3), datos.GetCliente(3).FechaRegistroCliente);
                    // Ranges include both ends: ascending (2,4) gives 2,3,4, descending takes the
                    // high bound first so (5,3) gives 3,4,5, and ascending from 4 with no upper
                    // bound gives 4 and 5.
                    Assert.Equal(new[] { 2, 3, 4 }, datos.GetClientesDesdePosicionNuevaAscendente(2, 4).Select(c => c.PosicionCliente));
                    Assert.Equal(new[] { 3, 4, 5 }, datos.GetClientesDesdePosicionNuevaDescendente(5, 3).Select(c => c.PosicionCliente));
                    Assert.Equal(new[] { 4, 5 }, datos.GetClientesDesdePosicionNuevaAscendente(4).Select(c => c.PosicionCliente));

                    clientes[0].NombresCliente = "Ana";
                    clientes[0].Activo = true;
                    // The update of C1 and the removal of C5 happen before disposal, so the second
                    // instance must see them.
                    datos.UpdateCliente(clientes[0]);
                    datos.DeleteCliente(clientes[4]);

                    datos.InsertPrestamo(new PrestamosDTO { IdCliente = 1, ValorPrestamo = 100.5m });
                    datos.InsertPrestamo(new PrestamosDTO { IdCliente = 1, ValorPrestamo = 200m });
                    datos.InsertPrestamo(new PrestamosDTO { IdCliente = 2, ValorPrestamo = 300m });
                    datos.InsertarPago(new PagosDTO { IdPrestamo = 2, ValorPago = 50m });
                    datos.InsertarPago(new PagosDTO { IdPrestamo = 3, ValorPago = 60m });
                    datos.InsertGasto(new GastosDTO { DetalleGasto = "Gasolina", ValorGasto = 20m });
                    datos.InsertBase(new BasesDTO { ValorBase = 1000m });
                }

                // Opens a second instance on the same file after the first has been disposed.
                using (var datos = new DataAccess())
                {
                    var ana = datos.GetCliente(1);
                    Assert.Equal(("Ana", true), (ana.NombresCliente, ana.Activo));
                    Assert.Null(datos.GetCliente(5));
                    // Client 1's loans come back with the highest id first, 2 then 1.
                    Assert.Equal(new[] { 2, 1 }, datos.GetPrestamosPorIdCliente(1).Select(p => p.IdPrestamo));
                    Assert.Equal(100.5m, datos.GetPrestamo(1).ValorPrestamo);
                    Assert.Equal(2, datos.ConsultaSiExistenRegistrosPorIdCliente(1));
                    Assert.Equal(50m, Assert.Single(datos.ObtenerPagosPorIdPrestamo(2)).ValorPago);
                    Assert.Equal("Gasolina", Assert.Single(datos.GetGastos()).DetalleGasto);
                    Assert.Equal(1000m, Assert.Single(datos.GetBases()).ValorBase);
                    // The device id matches the machine name in this environment.
                    Assert.Equal(Environment.MachineName, datos.getIdDevice());
                    Assert.True(File.Exists(Path.Combine(directorio, "bdCobrapp.db3")));
                }
            }
            finally
            {
                // Cleared even when an assert fails, so later DataAccess instances do not reuse
                // this folder.
                Environment.SetEnvironmentVariable("COBRAPP_DATOS", null);
            }
        }
    }
}
