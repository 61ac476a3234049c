/*
 * Wraps one SQLite connection to bdCobrapp.db3 holding customers, loans, payments, expenses and
 * bases. The constructor resolves the platform's IConfig through DependencyService, which supplies
 * the platform and the database folder. It then opens the file and creates the five tables. Every
 * method afterwards runs directly on that shared connection. Each instance owns its connection
 * until Dispose closes it, so callers create an instance, call its methods and then dispose it.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite.Net;
using System.IO;

using CobranzaApp.DAL;


namespace CobranzaApp
{
    public class DataAccess : IDisposable
    {
        /// <summary>
        /// Opened in the constructor and shared by every method; only Dispose closes it.
        /// </summary>
        SQLiteConnection connection;

        /// <summary>
        /// Each new instance opens the file and runs CreateTable for all five types. CreateTable on
        /// a table that already exists keeps its rows.
        /// </summary>
        public DataAccess()
        {
            //PCL library does not handle database creation. In this case I used 
            //DependecyService to perform SQL action in each platform

            //Call the interface
            IConfig _config = DependencyService.Get<IConfig>();

            //Getting SQLite connection with certain platform 
            connection = new SQLiteConnection(_config.Plataforma, Path.Combine(_config.DirectorioDB, "bdCobrapp.db3"));             
            //Create tables
             connection.CreateTable<ClientesDTO>(); 
             connection.CreateTable<PrestamosDTO>();
             connection.CreateTable<PagosDTO>();
            connection.CreateTable<GastosDTO>();
            connection.CreateTable<BasesDTO>();
        }

        #region Clientes

        //Insert Cliente
        public void InsertCliente(ClientesDTO cliente)
        {
            // With the AutoIncrement key, Insert writes the new IdCliente back into the passed
            // object.
            connection.Insert(cliente);
        }
        //Update Cliente
        public void UpdateCliente(ClientesDTO cliente)
        {
            // Update finds the row by primary key, so IdCliente must already hold the stored id.
            connection.Update(cliente);
        }

        //Delete Cliente
        public void DeleteCliente(ClientesDTO cliente)
        {
            connection.Delete(cliente);
        }
        //Getting ClienteDTO
        public ClientesDTO GetCliente(int IdCliente)
        {
            // Returns null when no customer has that id.
            return connection.Table<ClientesDTO>().FirstOrDefault(c => c.IdCliente == IdCliente);
           
        }

        //Getting Clientes Formatted
        public List<ClientesDTO> GetClientes()
        {
            // Sorted by id, not by PosicionCliente.
            return connection.Table<ClientesDTO>().OrderBy(c => c.IdCliente).ToList();
        }


        //para reordenar listview de cliente
        public List<ClientesDTO> GetClientesDesdePosicionNuevaAscendente(int posicionNueva)
        {
            // Returns every customer at or after a position, in ascending order. For example, 4
            // returns positions 4, 5, 6 and onward.
            return connection.Table<ClientesDTO>()
                .Where(a => a.PosicionCliente >= posicionNueva)
                .OrderBy(c => c.PosicionCliente).ToList();
        }
        /// <summary>
        /// Covers a move toward the front, where the new position is below the old. It returns the
        /// inclusive range from new to old: moving from 7 to 3 returns positions 3 through 7. If
        /// new exceeds old, the list is empty.
        /// </summary>
        public List<ClientesDTO> GetClientesDesdePosicionNuevaAscendente(int posicionNueva, int posicionVieja)
        {
            return connection.Table<ClientesDTO>()
                .Where(a => a.PosicionCliente >= posicionNueva && a.PosicionCliente <= posicionVieja)
                .OrderBy(c => c.PosicionCliente).ToList();
        }
        /// <summary>
        /// Covers a move toward the back, where the new position is above the old. It returns the
        /// inclusive range from old to new, still sorted ascending: moving from 3 to 7 returns
        /// positions 3 through 7.
        /// </summary>
        public List<ClientesDTO> GetClientesDesdePosicionNuevaDescendente(int posicionNueva, int posicionVieja)
        {
            return connection.Table<ClientesDTO>()
                .Where(a => a.PosicionCliente <= posicionNueva && a.PosicionCliente >= posicionVieja)
                .OrderBy(c => c.PosicionCliente).ToList();
        }
        #endregion

        #region Prestamos
        public void InsertPrestamo(PrestamosDTO prestamo)
        {
            connection.Insert(prestamo);
        }
        //Update Prestamo
        public void UpdatePrestamo(PrestamosDTO prestamo)
        {
            connection.Update(prestamo);
        }

        //Delete Prestamo
        public void DeletePrestamo(PrestamosDTO prestamo)
        {
            connection.Delete(prestamo);
        }
        //Getting Prestamo
        public PrestamosDTO GetPrestamo(int IdPrestamo)
        {

            return connection.Table<PrestamosDTO>().FirstOrDefault(c => c.IdPrestamo == IdPrestamo);
        }

        //Getting Prestamos
        public List<PrestamosDTO> GetPrestamos()
        {
            // Sorted by loan amount, smallest first.
            return connection.Table<PrestamosDTO>().OrderBy(c => c.ValorPrestamo).ToList();
        }
        //Getting Prestamos By Client Id
        public List<PrestamosDTO> GetPrestamosPorIdCliente(int idCliente)
        {
            // Returns one customer's loans, highest IdPrestamo first.
            return connection.Table<PrestamosDTO>().Where(w => w.IdCliente.Equals(idCliente)).OrderByDescending(c => c.IdPrestamo).ToList();
        }
        //Retorna el número de registros si existe algún prestamo para un idCliente determinado
        public int ConsultaSiExistenRegistrosPorIdCliente(int idCliente)
        {
            // Counts the customer's loans; zero means none, so the result works as an existence
            // test.
            var count = connection.Table<PrestamosDTO>().Where(c => c.IdCliente == idCliente).Select(q => q.IdPrestamo).Count();
            return count;
        }
        #endregion

        #region Pagos

        //Insert Pago
        public void InsertarPago(PagosDTO pago)
        {
            connection.Insert(pago);
        }

        //Getting Pagos
        public List<PagosDTO> GetPagos()
        {
            // Sorted by payment amount, smallest first.
            return connection.Table<PagosDTO>().OrderBy(c => c.ValorPago).ToList();
        }
        //obiene los pagos por id prestamo
        public List<PagosDTO> ObtenerPagosPorIdPrestamo(int idPrestamo)
        {
            // Returns every payment recorded against one loan.
            return connection.Table<PagosDTO>().Where(w => w.IdPrestamo.Equals(idPrestamo)).OrderByDescending(c => c.IdPrestamo).ToList();
        }
        #endregion

        #region Gastos
        //Insert Gasto
        public void InsertGasto(GastosDTO gasto)
        {
            connection.Insert(gasto);
        }

        //Update Gasto
        public void UpdateGasto(GastosDTO gasto)
        {
            connection.Update(gasto);
        }

        //Delete Gasto
        public void DeleteGasto(GastosDTO gasto)
        {
            connection.Delete(gasto);
        }
        //Getting Gasto
        public GastosDTO GetGasto(int IdGasto)
        {

            // Returns null when no expense has that id.
            return connection.Table<GastosDTO>().FirstOrDefault(c => c.IdGasto == IdGasto);
        }

        //Getting Gastos
        public List<GastosDTO> GetGastos()
        {
            return connection.Table<GastosDTO>().OrderBy(c => c.IdGasto).ToList();
        }
        #endregion 

        #region Bases
	         //Insert Base
        public void InsertBase(BasesDTO miBase)
        {
            connection.Insert(miBase);
        }

        //Update Base
        public void UpdateBase(BasesDTO miBase)
        {
            connection.Update(miBase);
        }

        //Delete Base
        public void DeleteBase(BasesDTO miBase)
        {
            connection.Delete(miBase);
        }

        //Getting Base
        public BasesDTO GetBase(int IdBase)
        {
            // Returns null when no base has that id.
            return connection.Table<BasesDTO>().FirstOrDefault(c => c.IdBase == IdBase);
        }

        //Getting Bases
        public List<BasesDTO> GetBases()
        {

            return connection.Table<BasesDTO>().OrderBy(c => c.IdBase).ToList();
            
        }

        #endregion 

        /// <summary>
        /// Works for any mapped type and returns the same instance. With an AutoIncrement key, the
        /// caller sees the generated id on the returned object.
        /// </summary>
        public T Insert<T>(T model)
        {
            connection.Insert(model);
            return model;
        }

        /// <summary>
        /// Resolves IConfig again on each call and returns its device identifier.
        /// </summary>
        public string getIdDevice()
        {
            IConfig _config = DependencyService.Get<IConfig>();
            return _config.GetIdentifier();
        }

        /// <summary>
        /// Closes the shared connection, so the instance must not be used afterwards.
        /// </summary>
        public void Dispose()
        {

            connection.Dispose();
        }
    }
}
