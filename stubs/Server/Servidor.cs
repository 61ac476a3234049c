// Replacement of CobranzaApp's PHP backend, which can't be had: an ASP.NET Core minimal API on
// 127.0.0.1 that keeps its data in memory and follows ../shared/server-contract.md. The sign-in
// stand-in never grants a licence: a matching user always comes back with TieneAcceso "N".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace CobranzaApp.Server
{
    /// <summary>A request: its query string and, for a POST, its JSON body.</summary>
    public class Peticion
    {
        public IQueryCollection Query { get; set; }
        public JsonObject Cuerpo { get; set; }

        public string Q(string nombre) => Query[nombre].ToString();
        public int QInt(string nombre) => int.TryParse(Q(nombre), out var n) ? n : 0;
    }

    /// <summary>One table: rows as JSON objects, an auto-increment key.</summary>
    public class Tabla
    {
        public string Clave;
        public List<JsonObject> Filas = new List<JsonObject>();
        public int Siguiente = 1;

        public JsonObject Buscar(object id) => Filas.FirstOrDefault(f => f[Clave]?.ToString() == id?.ToString());
    }

    public static class Servidor
    {
        private static readonly object Candado = new object();
        private static readonly Dictionary<string, Tabla> Tablas = new Dictionary<string, Tabla>();
        private static readonly string[] Duenos = { "CodigoUsuarioCreador", "IdCobrador", "CodigoJefe", "EmailCliente" };
        private static JsonObject _datos;

        public static void Main(string[] args) => Crear(args).Run();

        /// <summary>Starts the server in-process on a free loopback port and returns its base URL, ending in '/'.</summary>
        public static async Task<string> IniciarAsync()
        {
            var app = Crear(new[] { "--urls", "http://127.0.0.1:0" });
            await app.StartAsync();
            return app.Urls.First() + "/";
        }

        public static WebApplication Crear(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            var app = builder.Build();
            _datos = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "datos.json"))).AsObject();
            foreach (var script in Scripts())
            {
                var manejador = script.Value;
                app.Map("/" + script.Key, async (HttpContext ctx) =>
                {
                    JsonObject cuerpo = null;
                    if (HttpMethods.IsPost(ctx.Request.Method))
                    {
                        var texto = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                        cuerpo = Normalizar(JsonNode.Parse(texto)?.AsObject());
                    }
                    object resultado;
                    lock (Candado) resultado = manejador(new Peticion { Query = ctx.Request.Query, Cuerpo = cuerpo });
                    return resultado is string s
                        ? Results.Text(s, "text/plain; charset=utf-8")
                        : Results.Text(((JsonNode)resultado).ToJsonString(), "application/json; charset=utf-8");
                });
            }
            return app;
        }

        #region Reglas generales

        private static readonly Dictionary<string, string> Claves = new Dictionary<string, string>
        {
            ["Usuarios"] = "IdUsuario", ["ConfigInicial"] = "IdConfigInicial", ["Clientes"] = "IdCliente", ["Rutas"] = "IdRuta",
            ["Cobradores"] = "IdCobrador", ["Prestamos"] = "IdPrestamo", ["Pagos"] = "IdPago", ["FechasPago"] = "Id", ["Gastos"] = "IdGasto",
            ["CapitalInicial"] = "IdCapitalInicial", ["IngresosCapital"] = "IdIngresoCapital", ["RetirosCapital"] = "IdRetiroCapital", ["Bases"] = "IdBase",
        };

        private static Tabla T(string nombre)
        {
            if (!Tablas.TryGetValue(nombre, out var tabla))
            {
                Tablas[nombre] = tabla = new Tabla { Clave = Claves[nombre] };
            }
            return tabla;
        }

        /// <summary>Drops the read-only extras and keeps the written date part of every date.</summary>
        private static JsonObject Normalizar(JsonObject obj)
        {
            if (obj == null) return null;
            foreach (var k in obj.Select(p => p.Key).ToList())
            {
                if (k.EndsWith("Edited") || k.EndsWith("Formateado") || k == "NombreCompletoCliente") { obj.Remove(k); continue; }
                if (obj[k] is JsonValue v && v.TryGetValue<string>(out var s) && s.Length >= 19 && s[4] == '-' && s[10] == 'T'
                    && DateTime.TryParseExact(s.Substring(0, 19), "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                {
                    obj[k] = s.Substring(0, 19);
                }
            }
            return obj;
        }

        private static string S(JsonObject f, string c) => f[c] is JsonValue v ? (v.TryGetValue<string>(out var s) ? s : v.ToString()) : null;
        private static int I(JsonObject f, string c) => int.TryParse(S(f, c), NumberStyles.Any, CultureInfo.InvariantCulture, out var n) ? n : 0;
        private static decimal M(JsonObject f, string c) => decimal.TryParse(S(f, c), NumberStyles.Any, CultureInfo.InvariantCulture, out var n) ? n : 0;
        private static DateTime F(JsonObject f, string c) =>
            DateTime.TryParse(S(f, c), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : DateTime.MinValue;
        private static string Fecha(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

        private static DateTime ParametroFecha(string valor) =>
            DateTime.ParseExact(valor, new[] { "yyyy-MM-dd", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None);

        private static bool EnRango(JsonObject f, string columna, Peticion p)
        {
            var fecha = F(f, columna).Date;
            return fecha >= ParametroFecha(p.Q("FechaDesde")) && fecha <= ParametroFecha(p.Q("FechaHasta"));
        }

        private static JsonObject Copia(JsonObject f) => f.DeepClone().AsObject();

        /// <summary>A list reply; with no rows success is 0 and the list is left out, or [] where the contract says so.</summary>
        private static JsonObject Lista(string nombre, IEnumerable<JsonObject> filas, bool vacioComoArreglo = false)
        {
            var arreglo = new JsonArray(filas.Select(f => (JsonNode)Copia(f)).ToArray());
            var respuesta = new JsonObject { ["success"] = arreglo.Count > 0 ? 1 : 0 };
            if (arreglo.Count > 0 || vacioComoArreglo) respuesta[nombre] = arreglo;
            return respuesta;
        }

        private static string Insertar(Tabla tabla, JsonObject fila, string nombre)
        {
            fila[tabla.Clave] = tabla.Siguiente++;
            tabla.Filas.Add(fila);
            return Hecho(nombre, "cread");
        }

        /// <summary>The reply "Caja creada correctamente": the noun, then the participle agreeing with it.</summary>
        private static string Hecho(string nombre, string participio) =>
            char.ToUpper(nombre[0]) + nombre.Substring(1) + " " + participio + Concordancia(nombre) + " correctamente";

        /// <summary>The participle's ending that agrees with the noun: caja creada, fechas de pago creadas, gasto creado.</summary>
        private static string Concordancia(string nombre)
        {
            var palabra = nombre.Split(' ')[0].ToLowerInvariant();
            return (palabra.TrimEnd('s').EndsWith("a") || palabra.EndsWith("ón") ? "a" : "o") + (palabra.EndsWith("s") ? "s" : "");
        }

        private static string NoExiste(Tabla tabla, JsonObject cuerpo, string nombre) =>
            "No existe " + (Concordancia(nombre) == "a" ? "la " : "el ") + nombre + " " + S(cuerpo, tabla.Clave);

        /// <summary>Changes only the given columns of the row with the body's key; owner columns keep their value when null or 0.</summary>
        private static string Actualizar(Tabla tabla, JsonObject cuerpo, string nombre, params string[] columnas)
        {
            var fila = tabla.Buscar(S(cuerpo, tabla.Clave));
            if (fila == null) return NoExiste(tabla, cuerpo, nombre);
            foreach (var c in columnas)
            {
                if (!cuerpo.ContainsKey(c)) continue;
                var valor = S(cuerpo, c);
                if (Duenos.Contains(c) && (valor == null || valor == "0")) continue;
                fila[c] = cuerpo[c]?.DeepClone();
            }
            return Hecho(nombre, "actualizad");
        }

        private static string Eliminar(Tabla tabla, JsonObject cuerpo, string nombre)
        {
            var fila = tabla.Buscar(S(cuerpo, tabla.Clave));
            if (fila == null) return NoExiste(tabla, cuerpo, nombre);
            tabla.Filas.Remove(fila);
            return Hecho(nombre, "eliminad");
        }

        /// <summary>The boss's rows and his collectors'.</summary>
        private static bool DelJefe(JsonObject f, string codigo) =>
            S(f, "CodigoUsuarioCreador") == codigo
            || (I(f, "IdCobrador") != 0 && S(T("Cobradores").Buscar(I(f, "IdCobrador")) ?? new JsonObject(), "CodigoJefe") == codigo);

        private static bool DelCobrador(JsonObject f, Peticion p) => p.QInt("IdCobrador") != 0 && I(f, "IdCobrador") == p.QInt("IdCobrador");

        #endregion

        #region Reglas de clientes y préstamos

        private static JsonObject ConRuta(JsonObject cliente)
        {
            var c = Copia(cliente);
            c["NombreRuta"] = S(T("Rutas").Buscar(I(cliente, "IdRuta")) ?? new JsonObject(), "NombreRuta");
            return c;
        }

        private static IEnumerable<JsonObject> Clientes(Func<JsonObject, bool> filtro) =>
            T("Clientes").Filas.Where(filtro).OrderBy(c => I(c, "IdCliente")).Select(ConRuta);

        private static IEnumerable<JsonObject> Posiciones(Peticion p, Func<int, bool> filtro, bool descendente = false)
        {
            var filas = Clientes(c => I(c, "IdRuta") == p.QInt("IdRuta") && filtro(I(c, "PosicionCliente")));
            return descendente ? filas.OrderByDescending(c => I(c, "PosicionCliente")) : filas.OrderBy(c => I(c, "PosicionCliente"));
        }

        private static int Periodo(string tipoCobro)
        {
            var tipo = (tipoCobro ?? string.Empty).ToLowerInvariant();
            return tipo.Contains("semanal") ? 7 : tipo.Contains("quincenal") ? 15 : tipo.Contains("mensual") ? 30 : 1;
        }

        /// <summary>The next collection day of a loan: its last payment (else its date) plus the period of its TipoCobro.</summary>
        private static DateTime ProximoCobro(JsonObject prestamo)
        {
            var pagos = T("Pagos").Filas.Where(x => I(x, "IdPrestamo") == I(prestamo, "IdPrestamo")).Select(x => F(x, "FechaPago").Date).ToList();
            var desde = pagos.Count > 0 ? pagos.Max() : F(prestamo, "FechaPrestamo").Date;
            return desde.AddDays(Periodo(S(prestamo, "TipoCobro")));
        }

        private static IEnumerable<JsonObject> PrestamosActivos(string codigo) =>
            T("Prestamos").Filas.Where(x => DelJefe(x, codigo) && I(x, "EstadoPrestamo") == 0);

        private static JsonObject ClienteDe(JsonObject hija, string columna = "IdCliente") =>
            T("Clientes").Buscar(I(hija, columna)) ?? new JsonObject();

        private static JsonObject PrestamoDe(JsonObject pago) => T("Prestamos").Buscar(I(pago, "IdPrestamo")) ?? new JsonObject();

        #endregion

        private static Dictionary<string, Func<Peticion, object>> Scripts()
        {
            var s = new Dictionary<string, Func<Peticion, object>>();

            // Sesión y licencia
            s["crearUsuario.php"] = p =>
            {
                Insertar(T("Usuarios"), p.Cuerpo, "Usuario");
                p.Cuerpo["IdUsuario"] = p.Cuerpo["IdUsuario"].ToString();
                return "Usuario creado correctamente";
            };
            s["obtenerUsuarios.php"] = p => Lista("Usuarios", T("Usuarios").Filas.Select(u => { var c = Copia(u); c["FechaServidor"] = Fecha(DateTime.Today); return c; }));
            s["obtenerUsuario.php"] = p => Lista("Usuarios", T("Usuarios").Filas
                .Where(u => S(u, "NombreUsuario") == p.Q("Usuario") && S(u, "Password") == p.Q("Password"))
                .Select(u => { var c = Copia(u); c["TieneAcceso"] = "N"; c["FechaServidor"] = Fecha(DateTime.Today); return c; }));
            s["actualizarUsuario.php"] = p => Actualizar(T("Usuarios"), p.Cuerpo, "usuario", "Password");
            s["obtenerUsuariosPorCodigoUsuario.php"] = p => Lista("Usuarios", T("Usuarios").Filas.Where(u => S(u, "CodigoUsuario") == p.Q("CodigoUsuario")));

            // Datos del archivo
            s["obtenerMensaje.php"] = p => Lista("Mensajes", _datos["Mensajes"].AsArray().Select(m => m.AsObject()).Where(m => I(m, "IdMensaje") == p.QInt("IdMensaje")), true);
            s["obtenerPaises.php"] = p => Lista("Paises", _datos["Paises"].AsArray().Select(m => m.AsObject()));

            // Configuración inicial
            s["obtenerMiConfigInicial.php"] = p => Lista("ConfigInicial", T("ConfigInicial").Filas
                .Where(c => S(c, "CodigoUsuarioCreador") == p.Q("CodigoUsuarioCreador") && I(c, "IdCobrador") == p.QInt("IdCobrador")));
            s["crearConfigInicial.php"] = p => Insertar(T("ConfigInicial"), p.Cuerpo, "Configuración");
            s["actualizarConfigInicial.php"] = p => Actualizar(T("ConfigInicial"), p.Cuerpo, "configuración", "ImprimirEstadoCuenta", "NombreImpresora",
                "OcultarClientesPago", "VerSoloClientesPaganHoy", "OmitirDomingos", "OcultarClientesSinSaldo");

            // Clientes
            s["obtenerClientes.php"] = p => Lista("Clientes", Clientes(c => true));
            s["obtenerClientesPorCodigoUsuarioCreador.php"] = p => Lista("Clientes", Clientes(c => DelJefe(c, p.Q("CodigoUsuarioCreador"))));
            s["obtenerClientesPorIdCobrador.php"] = p => Lista("Clientes", Clientes(c => DelCobrador(c, p)));
            s["obtenerClientesPorIdRuta.php"] = p => Lista("Clientes", Clientes(c => I(c, "IdRuta") == p.QInt("IdRuta")));
            s["obtenerClientesPorCodigoUsuarioCreadorSaldoFull.php"] = p => Lista("Clientes", Clientes(c => DelJefe(c, p.Q("CodigoUsuarioCreador")) && M(c, "Saldo") > 0));
            s["obtenerClientesDesdePosicionNuevaAscendentePorRuta.php"] = p =>
                Lista("Clientes", Posiciones(p, x => x >= p.QInt("PosicionNueva") && x <= p.QInt("PosicionVieja")), true);
            s["obtenerClientesDesdePosicionNuevaDescendentePorRuta.php"] = p =>
                Lista("Clientes", Posiciones(p, x => x >= p.QInt("PosicionVieja") && x <= p.QInt("PosicionNueva"), true), true);
            s["obtenerClientesDesdePosicionNuevaHastaElUltimoPorRuta.php"] = p => Lista("Clientes", Posiciones(p, x => x >= p.QInt("PosicionNueva")));
            s["obtenerClientesConPagosHoy.php"] = p => Lista("Clientes", Clientes(c => T("Pagos").Filas.Any(x =>
                F(x, "FechaPago").Date == DateTime.Today && I(PrestamoDe(x), "IdCliente") == I(c, "IdCliente")) && DelJefe(c, p.Q("CodigoUsuarioCreador"))));
            s["obtenerClientesQuePaganHoy.php"] = p =>
            {
                var ids = PrestamosActivos(p.Q("CodigoUsuarioCreador")).Where(x => ProximoCobro(x) <= DateTime.Today).Select(x => I(x, "IdCliente")).ToList();
                return Lista("Clientes", Clientes(c => ids.Contains(I(c, "IdCliente"))));
            };
            s["obtenerClientesMorososPorCodigoUsuarioCreador.php"] = p => Lista("Clientes", PrestamosActivos(p.Q("CodigoUsuarioCreador"))
                .Where(x => ProximoCobro(x) < DateTime.Today && T("Clientes").Buscar(I(x, "IdCliente")) != null)
                .Select(x =>
                {
                    var c = ConRuta(ClienteDe(x));
                    c["IdPrestamo"] = I(x, "IdPrestamo").ToString();
                    c["DiasDeMora"] = (DateTime.Today - ProximoCobro(x)).Days.ToString();
                    return c;
                }));
            s["obtenerSaldoDelCliente.php"] = p =>
            {
                decimal saldo = T("Prestamos").Filas.Where(x => I(x, "IdCliente") == p.QInt("IdCliente") && I(x, "EstadoPrestamo") == 0)
                    .Sum(x => M(x, "ValorPrestamo") - T("Pagos").Filas
                        .Where(y => I(y, "IdPrestamo") == I(x, "IdPrestamo") && S(y, "TipoPago") == "Abono a capital").Sum(y => M(y, "ValorPago")));
                return new JsonObject { ["Saldo"] = new JsonArray(new JsonObject { ["miSaldo"] = saldo.ToString("0.00", CultureInfo.InvariantCulture) }), ["success"] = 1 };
            };
            s["crearCliente.php"] = p => Insertar(T("Clientes"), p.Cuerpo, "Cliente");
            s["actualizarCliente.php"] = p => Actualizar(T("Clientes"), p.Cuerpo, "cliente", "NumDocCliente", "NombresCliente", "ApellidosCliente",
                "DireccionCliente", "NumeroContactoCliente", "EmailCliente", "PosicionCliente", "IdRuta", "Saldo", "Activo", "IdCobrador", "CodigoUsuarioCreador", "FechaRegistroCliente");
            s["eliminarCliente.php"] = p => Eliminar(T("Clientes"), p.Cuerpo, "cliente");

            // Rutas y cobradores
            Func<JsonObject, JsonObject> conConteo = r =>
            {
                var c = Copia(r);
                c["NombreCobrador"] = I(r, "IdCobrador") == 0 ? null : S(T("Cobradores").Buscar(I(r, "IdCobrador")) ?? new JsonObject(), "NombreCobrador");
                c["CantidadClientes"] = T("Clientes").Filas.Count(x => I(x, "IdRuta") == I(r, "IdRuta")).ToString();
                return c;
            };
            s["obtenerRutasPorCodigoUsuarioCreador.php"] = p => Lista("Rutas", T("Rutas").Filas.Where(r => DelJefe(r, p.Q("CodigoUsuarioCreador"))).Select(conConteo));
            s["obtenerRutasPorIdCobrador.php"] = p => Lista("Rutas", T("Rutas").Filas.Where(r => DelCobrador(r, p)).Select(conConteo));
            s["crearRuta.php"] = p => Insertar(T("Rutas"), p.Cuerpo, "Grupo");
            s["actualizarRuta.php"] = p => Actualizar(T("Rutas"), p.Cuerpo, "grupo", "NombreRuta", "DescripcionRuta", "IdCobrador");
            s["eliminarRuta.php"] = p => Eliminar(T("Rutas"), p.Cuerpo, "grupo");
            s["obtenerCobradoresPorCodigoJefe.php"] = p => Lista("Cobradores", T("Cobradores").Filas.Where(c => S(c, "CodigoJefe") == p.Q("CodigoJefe")));
            s["obtenerCobradorPorUsuario.php"] = p => Lista("Cobradores", T("Cobradores").Filas.Where(c => S(c, "UsuarioApp") == p.Q("UsuarioApp")));
            s["crearCobrador.php"] = p => Insertar(T("Cobradores"), p.Cuerpo, "Cobrador");
            s["actualizarCobrador.php"] = p => Actualizar(T("Cobradores"), p.Cuerpo, "cobrador", "NombreCobrador", "UsuarioApp", "PasswordApp",
                "TieneAcceso", "NumeroContactoCobrador", "PorcentajeComision", "EmailCobrador");

            // Préstamos, pagos y fechas de pago
            s["obtenerPrestamos.php"] = p => Lista("Prestamos", T("Prestamos").Filas);
            s["obtenerPrestamosPorId.php"] = p => Lista("Prestamos", T("Prestamos").Filas.Where(x => I(x, "IdPrestamo") == p.QInt("IdPrestamo")));
            s["obtenerPrestamosPorIdCliente.php"] = p => Lista("Prestamos", T("Prestamos").Filas.Where(x => I(x, "IdCliente") == p.QInt("IdCliente")));
            s["obtenerPrestamosDelDiaPorCodigoUsuarioCreador.php"] = p =>
                Lista("Prestamos", T("Prestamos").Filas.Where(x => DelJefe(x, p.Q("CodigoUsuarioCreador")) && F(x, "FechaPrestamo").Date == DateTime.Today));
            s["obtenerPrestamosPorFechasYCodigoUsuarioCreador.php"] = p =>
                Lista("Prestamos", T("Prestamos").Filas.Where(x => DelJefe(x, p.Q("CodigoUsuarioCreador")) && EnRango(x, "FechaPrestamo", p)));
            s["crearPrestamo.php"] = p => Insertar(T("Prestamos"), p.Cuerpo, "Préstamo");
            s["actualizarPrestamo.php"] = p =>
            {
                if (F(p.Cuerpo, "FechaVencimiento") == DateTime.MinValue) p.Cuerpo.Remove("FechaVencimiento");
                return Actualizar(T("Prestamos"), p.Cuerpo, "préstamo", "IdCliente", "ModalidadPrestamo", "FechaPrestamo", "ValorPrestamo", "Interes",
                    "CantidadCuotasPrestamo", "CuotaPrestamo", "TotalPagarPrestamo", "EstadoPrestamo", "TipoCobro", "ValorCapital", "FechaVencimiento");
            };
            s["actualizarCapitalEInteres.php"] = p => Actualizar(T("Prestamos"), p.Cuerpo, "préstamo", "ValorCapital", "Interes");
            s["eliminarPrestamo.php"] = p =>
            {
                T("FechasPago").Filas.RemoveAll(x => I(x, "IdPrestamo") == I(p.Cuerpo, "IdPrestamo"));
                return Eliminar(T("Prestamos"), p.Cuerpo, "préstamo");
            };
            s["obtenerPagos.php"] = p => Lista("Pagos", T("Pagos").Filas);
            s["obtenerPagosPorIdPrestamo.php"] = p => Lista("Pagos", T("Pagos").Filas.Where(x => I(x, "IdPrestamo") == p.QInt("IdPrestamo")));
            s["obtenerPagosDelDiaPorCodigoUsuarioCreador.php"] = p =>
                Lista("Pagos", T("Pagos").Filas.Where(x => DelJefe(x, p.Q("CodigoUsuarioCreador")) && F(x, "FechaPago").Date == DateTime.Today));
            s["obtenerPagosPorFechasYCodigoUsuarioCreador.php"] = p =>
                Lista("Pagos", T("Pagos").Filas.Where(x => DelJefe(x, p.Q("CodigoUsuarioCreador")) && EnRango(x, "FechaPago", p)));
            s["obtenerPagosPorFechasYIdCobrador.php"] = p => Lista("Pagos", T("Pagos").Filas.Where(x => DelCobrador(x, p) && EnRango(x, "FechaPago", p))
                .Select(x => { var c = Copia(x); c["PorcentajeComision"] = I(T("Cobradores").Buscar(I(x, "IdCobrador")) ?? new JsonObject(), "PorcentajeComision").ToString(); return c; }));
            s["crearPago.php"] = p => Insertar(T("Pagos"), p.Cuerpo, "Pago");
            s["actualizarPago.php"] = p => Actualizar(T("Pagos"), p.Cuerpo, "pago", "FechaPago", "TipoPago", "ValorPago", "NotaPago");
            s["eliminarPago.php"] = p => Eliminar(T("Pagos"), p.Cuerpo, "pago");
            s["eliminarPagosPorIdPrestamo.php"] = p =>
                "Pagos eliminados: " + T("Pagos").Filas.RemoveAll(x => I(x, "IdPrestamo") == I(p.Cuerpo, "IdPrestamo"));
            s["obtenerFechasPagoPorIdPrestamo.php"] = p => Lista("FechasPago", T("FechasPago").Filas.Where(x => I(x, "IdPrestamo") == p.QInt("IdPrestamo")));
            s["crearFechasPago.php"] = p => Insertar(T("FechasPago"), p.Cuerpo, "Fechas de pago");
            s["actualizarFechasPago.php"] = p =>
            {
                var fila = T("FechasPago").Filas.FirstOrDefault(x => I(x, "IdPrestamo") == I(p.Cuerpo, "IdPrestamo"));
                if (fila == null) return Insertar(T("FechasPago"), p.Cuerpo, "Fechas de pago");
                fila["Fechas"] = S(p.Cuerpo, "Fechas");
                return "Fechas de pago actualizadas correctamente";
            };

            // Gastos
            s["crearGasto.php"] = p => Insertar(T("Gastos"), p.Cuerpo, "Gasto");
            s["actualizarGasto.php"] = p => Actualizar(T("Gastos"), p.Cuerpo, "gasto", "FechaGasto", "ValorGasto", "DetalleGasto");
            s["eliminarGasto.php"] = p => Eliminar(T("Gastos"), p.Cuerpo, "gasto");
            s["obtenerGastosPorCodigoUsuarioCreador.php"] = p => Lista("Gastos", T("Gastos").Filas.Where(x => DelJefe(x, p.Q("CodigoUsuarioCreador"))));
            s["obtenerGastosPorIdCobrador.php"] = p => Lista("Gastos", T("Gastos").Filas.Where(x => DelCobrador(x, p)));
            s["obtenerGastosPorFechasYCodigoUsuarioCreador.php"] = p =>
                Lista("Gastos", T("Gastos").Filas.Where(x => DelJefe(x, p.Q("CodigoUsuarioCreador")) && EnRango(x, "FechaGasto", p)));
            s["obtenerGastosPorFechasYIdCobrador.php"] = p => Lista("Gastos", T("Gastos").Filas.Where(x => DelCobrador(x, p) && EnRango(x, "FechaGasto", p)));

            // Capital
            s["crearCapitalInicial.php"] = p => Insertar(T("CapitalInicial"), p.Cuerpo, "Capital inicial");
            s["actualizarCapitalInicial.php"] = p => Actualizar(T("CapitalInicial"), p.Cuerpo, "capital inicial", "ValorCapitalInicial", "FechaCapitalInicial");
            s["obtenerCapitalInicial.php"] = p => Lista("CapitalInicial", T("CapitalInicial").Filas.Where(x => S(x, "CodigoUsuarioCreador") == p.Q("CodigoUsuarioCreador")));
            s["crearIngresoCapital.php"] = p => Insertar(T("IngresosCapital"), p.Cuerpo, "Ingreso de capital");
            s["obtenerIngresosCapital.php"] = p => Lista("IngresosCapital", T("IngresosCapital").Filas
                .Where(x => S(x, "CodigoUsuarioCreador") == p.Q("CodigoUsuarioCreador")).OrderByDescending(x => I(x, "IdIngresoCapital")));
            s["crearRetiroCapital.php"] = p => Insertar(T("RetirosCapital"), p.Cuerpo, "Retiro de capital");
            s["obtenerRetirosCapital.php"] = p => Lista("RetirosCapital", T("RetirosCapital").Filas
                .Where(x => S(x, "CodigoUsuarioCreador") == p.Q("CodigoUsuarioCreador")).OrderByDescending(x => I(x, "IdRetiroCapital")));

            // Bases (cajas)
            s["crearBase.php"] = p => Insertar(T("Bases"), p.Cuerpo, "Caja");
            s["actualizarBase.php"] = p => Actualizar(T("Bases"), p.Cuerpo, "caja", "ValorBase", "FechaBase");
            s["obtenerBases.php"] = p => Lista("Bases", T("Bases").Filas);
            s["obtenerBasesPorCodigoUsuarioCreador.php"] = p => Lista("Bases", T("Bases").Filas.Where(x => DelJefe(x, p.Q("CodigoUsuarioCreador"))));
            s["obtenerBasesPorIdCobrador.php"] = p => Lista("Bases", T("Bases").Filas.Where(x => DelCobrador(x, p)));
            s["obtenerUltimaBasePorCodigoUsuarioCreador.php"] = p => Lista("Bases", T("Bases").Filas
                .Where(x => S(x, "CodigoUsuarioCreador") == p.Q("CodigoUsuarioCreador") && I(x, "IdCobrador") == 0).OrderByDescending(x => I(x, "IdBase")).Take(1));
            s["obtenerUltimaBasePorIdCobrador.php"] = p => Lista("Bases", T("Bases").Filas
                .Where(x => DelCobrador(x, p)).OrderByDescending(x => I(x, "IdBase")).Take(1));

            // Reportes
            s["obtenerRptPrestamos.php"] = p => Lista("rptPrestamos", T("Prestamos").Filas
                .Where(x => DelJefe(x, p.Q("CodigoUsuarioCreador")) && EnRango(x, "FechaPrestamo", p))
                .Select(x => { var c = Copia(x); c["NombresCliente"] = S(ClienteDe(x), "NombresCliente"); return c; }));
            s["obtenerRptPagos.php"] = p => Lista("rptPagos", T("Pagos").Filas
                .Where(x => DelJefe(x, p.Q("CodigoUsuarioCreador")) && EnRango(x, "FechaPago", p))
                .Select(x => { var c = Copia(x); c["NombresCliente"] = S(ClienteDe(PrestamoDe(x)), "NombresCliente"); return c; }));
            s["obtenerUtilidadPorCodigoUsuarioCreadorYFechas.php"] = p =>
            {
                var utilidad = T("Pagos").Filas.Where(x => DelJefe(x, p.Q("CodigoUsuarioCreador")) && EnRango(x, "FechaPago", p) && S(x, "TipoPago") == "Pago de interés")
                    .Sum(x => M(x, "ValorPago"));
                return new JsonObject { ["miUtilidad"] = new JsonArray(new JsonObject { ["utilidad"] = utilidad }), ["success"] = 1 };
            };
            return s;
        }
    }
}
