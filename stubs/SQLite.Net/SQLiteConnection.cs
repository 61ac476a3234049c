// Replacement of SQLite.Net-PCL (no registry serves it): only what CobranzaApp's DataAccess, IConfig
// and DTOs use, with the rows stored through Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;
using SQLite.Net.Attributes;
using SQLite.Net.Interop;

namespace SQLite.Net.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class AutoIncrementAttribute : Attribute { }
}

namespace SQLite.Net.Interop
{
    /// <summary>The platform a connection runs on.</summary>
    public interface ISQLitePlatform { }

    /// <summary>The one platform of this replacement: Microsoft.Data.Sqlite with its bundled native SQLite.</summary>
    public class SQLitePlatformMicrosoftData : ISQLitePlatform { }
}

namespace SQLite.Net
{
    /// <summary>
    /// One table per class, named as the class; one column per public read-write property.
    /// </summary>
    public class SQLiteConnection : IDisposable
    {
        private readonly SqliteConnection _conexion;

        /// <summary>
        /// The platform argument is ignored and the file is opened at once; SQLite.Net-PCL uses the
        /// platform for its native calls.
        /// </summary>
        public SQLiteConnection(ISQLitePlatform plataforma, string rutaBaseDatos)
        {
            _conexion = new SqliteConnection("Data Source=" + rutaBaseDatos);
            _conexion.Open();
        }

        private static PropertyInfo[] Columnas(Type tipo)
        {
            return tipo.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0).ToArray();
        }

        private static PropertyInfo ClavePrimaria(Type tipo)
        {
            return Columnas(tipo).FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute)))
                ?? throw new InvalidOperationException("La tabla " + tipo.Name + " no tiene clave primaria");
        }

        /// <summary>
        /// Decimal falls to TEXT here and is written as invariant text, and DateTime is written as
        /// round-trip text. SQLite.Net-PCL stores decimals as REAL and, by default, DateTime as
        /// ticks.
        /// </summary>
        private static string TipoColumna(Type tipo)
        {
            tipo = Nullable.GetUnderlyingType(tipo) ?? tipo;
            if (tipo == typeof(int) || tipo == typeof(long) || tipo == typeof(bool)) return "INTEGER";
            if (tipo == typeof(double) || tipo == typeof(float)) return "REAL";
            return "TEXT";
        }

        private SqliteCommand Comando(string sql, params object[] valores)
        {
            var comando = _conexion.CreateCommand();
            comando.CommandText = sql;
            for (int i = 0; i < valores.Length; i++)
            {
                comando.Parameters.AddWithValue("@p" + i, ValorColumna(valores[i]));
            }
            return comando;
        }

        private static object ValorColumna(object valor)
        {
            switch (valor)
            {
                case null: return DBNull.Value;
                case bool b: return b ? 1 : 0;
                case decimal d: return d.ToString(CultureInfo.InvariantCulture);
                case DateTime f: return f.ToString("o", CultureInfo.InvariantCulture);
                default: return valor;
            }
        }

        private static object ValorPropiedad(object valor, Type tipo)
        {
            tipo = Nullable.GetUnderlyingType(tipo) ?? tipo;
            if (valor == null || valor is DBNull) return tipo.IsValueType ? Activator.CreateInstance(tipo) : null;
            if (tipo == typeof(bool)) return Convert.ToInt64(valor) != 0;
            if (tipo == typeof(DateTime)) return DateTime.Parse((string)valor, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            return Convert.ChangeType(valor, tipo, CultureInfo.InvariantCulture);
        }

        /// <summary>Creates the table, or adds the columns it lacks; the rows stay.</summary>
        public int CreateTable<T>()
        {
            var tipo = typeof(T);
            var clave = ClavePrimaria(tipo);
            var columnas = Columnas(tipo);
            var definiciones = columnas.Select(p => "\"" + p.Name + "\" " + TipoColumna(p.PropertyType)
                + (p == clave ? " PRIMARY KEY" + (p.IsDefined(typeof(AutoIncrementAttribute)) ? " AUTOINCREMENT" : "") : ""));
            Comando("CREATE TABLE IF NOT EXISTS \"" + tipo.Name + "\" (" + string.Join(", ", definiciones) + ")").ExecuteNonQuery();

            var existentes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var lector = Comando("PRAGMA table_info(\"" + tipo.Name + "\")").ExecuteReader())
            {
                while (lector.Read()) existentes.Add(lector.GetString(1));
            }
            foreach (var p in columnas.Where(c => !existentes.Contains(c.Name)))
            {
                Comando("ALTER TABLE \"" + tipo.Name + "\" ADD COLUMN \"" + p.Name + "\" " + TipoColumna(p.PropertyType)).ExecuteNonQuery();
            }
            return 0;
        }

        /// <summary>Inserts the row; an AutoIncrement key is written back into the object.</summary>
        public int Insert(object obj)
        {
            var tipo = obj.GetType();
            var clave = ClavePrimaria(tipo);
            bool autoIncremento = clave.IsDefined(typeof(AutoIncrementAttribute));
            var columnas = Columnas(tipo).Where(p => !(autoIncremento && p == clave)).ToArray();
            var sql = "INSERT INTO \"" + tipo.Name + "\" (" + string.Join(", ", columnas.Select(p => "\"" + p.Name + "\""))
                + ") VALUES (" + string.Join(", ", columnas.Select((p, i) => "@p" + i)) + ")";
            int filas = Comando(sql, columnas.Select(p => p.GetValue(obj)).ToArray()).ExecuteNonQuery();
            if (autoIncremento)
            {
                clave.SetValue(obj, Convert.ChangeType(Comando("SELECT last_insert_rowid()").ExecuteScalar(), clave.PropertyType));
            }
            return filas;
        }

        /// <summary>Writes every column of the row with the object's key.</summary>
        public int Update(object obj)
        {
            var tipo = obj.GetType();
            var clave = ClavePrimaria(tipo);
            var columnas = Columnas(tipo).Where(p => p != clave).ToArray();
            var sql = "UPDATE \"" + tipo.Name + "\" SET " + string.Join(", ", columnas.Select((p, i) => "\"" + p.Name + "\" = @p" + i))
                + " WHERE \"" + clave.Name + "\" = @p" + columnas.Length;
            return Comando(sql, columnas.Select(p => p.GetValue(obj)).Concat(new[] { clave.GetValue(obj) }).ToArray()).ExecuteNonQuery();
        }

        /// <summary>Deletes the row with the object's key.</summary>
        public int Delete(object obj)
        {
            var tipo = obj.GetType();
            var clave = ClavePrimaria(tipo);
            return Comando("DELETE FROM \"" + tipo.Name + "\" WHERE \"" + clave.Name + "\" = @p0", clave.GetValue(obj)).ExecuteNonQuery();
        }

        /// <summary>The table's rows, on which LINQ runs.</summary>
        public IEnumerable<T> Table<T>() where T : new()
        {
            // Reads every row into a list at once, so LINQ then filters in memory, whereas
            // SQLite.Net-PCL returns a TableQuery that turns Where and OrderBy into SQL. A
            // property with no matching column keeps its default.
            var columnas = Columnas(typeof(T));
            var filas = new List<T>();
            using (var lector = Comando("SELECT * FROM \"" + typeof(T).Name + "\"").ExecuteReader())
            {
                while (lector.Read())
                {
                    var fila = new T();
                    foreach (var p in columnas)
                    {
                        int indice;
                        try { indice = lector.GetOrdinal(p.Name); } catch (ArgumentOutOfRangeException) { continue; }
                        p.SetValue(fila, ValorPropiedad(lector.GetValue(indice), p.PropertyType));
                    }
                    filas.Add(fila);
                }
            }
            return filas;
        }

        public void Dispose()
        {
            _conexion.Dispose();
        }
    }
}
