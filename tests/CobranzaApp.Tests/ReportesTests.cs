/*
 * Drives the reports page of a logged-in boss against seeded loans, payments, expenses and cash
 * bases, and checks the totals, lists and alerts it shows. JefeConMovimientos seeds a fixed set of
 * records, some inside the Desde–Hasta range and some outside it. AbrirReportes selects the
 * reports tab and sets both date pickers. The tests then press buttons and read labels, lists or
 * the last alert. Every expected figure follows from those seeded amounts and any base the test
 * creates.
 */
using System;
using System.Linq;
using CobranzaApp.DAL;
using CobranzaApp.Host;
using CobranzaApp.SAL;
using Xamarin.Forms;
using Xunit;

namespace CobranzaApp.Tests
{
    public class ReportesTests : Entorno
    {
        /// <summary>
        /// Both dates are fixed once, relative to today: Desde is three days ago and Hasta is
        /// yesterday. Seeded records fall exactly on each end, so the reports are expected to
        /// include both boundary days.
        /// </summary>
        private static readonly DateTime Desde = DateTime.Today.AddDays(-3), Hasta = DateTime.Today.AddDays(-1);

        /// <summary>A boss with loans, payments and expenses inside the range and outside it.</summary>
        private string JefeConMovimientos()
        {
            var email = IniciarSesionJefe();
            var ana = NuevoCliente(email, NuevaRuta(email, "Norte"), "Ana", 1);
            // The only loan inside the range is 300. The 999 loan below is dated a week before
            // Desde, and its 77 payment lands the day before Desde, so neither may appear in any
            // total.
            var enRango = NuevoPrestamo(email, ana, 300, fecha: Desde.AddDays(1));
            var fuera = NuevoPrestamo(email, ana, 999, fecha: Desde.AddDays(-7));
            NuevoPago(email, enRango, "Pago de interés", 50, Hasta, "intereses");
            NuevoPago(email, enRango, "Abono a capital", 100, Desde, "abono");
            NuevoPago(email, fuera, "Abono a capital", 77, Desde.AddDays(-1));
            new RestGastos().CrearGasto(new Gasto { DetalleGasto = "Gasolina", ValorGasto = 20, FechaGasto = Hasta, CodigoUsuarioCreador = email }).Wait();
            return email;
        }

        /// <summary>
        /// Takes the third child of the current MenuPage as the reports page, makes it current,
        /// then writes both pickers inside En. The tests can then press buttons on the returned
        /// page directly.
        /// </summary>
        private ReportesPage AbrirReportes(DateTime desde, DateTime hasta)
        {
            var menu = (MenuPage)Nav.CurrentPage;
            var reportes = (ReportesPage)menu.Children[2];
            En(() => menu.CurrentPage = reportes);
            En(() => { Control<DatePicker>(reportes, "fechaDesde").Date = desde; Control<DatePicker>(reportes, "fechaHasta").Date = hasta; });
            return reportes;
        }

        [Fact]
        public void LosMovimientosPorFechaSumanYDanLaCajaActual()
        {
            var email = JefeConMovimientos();
            var reportes = AbrirReportes(Desde, Hasta);
            Pulsar(reportes, "btnVerMovimientos");
            // Without any base for this boss, the movements button only alerts and computes
            // nothing.
            Assert.Equal("Para ver tus movimientos por fecha, primero debes registrar tu caja inicial en el menú 'Administrar caja'", UltimaAlerta.Mensaje);

            // The test switches to another tab and reopens reports after creating the base, then
            // expects the base section to be visible.
            new RestBases().CrearBase(new Base { ValorBase = 1000, FechaBase = DateTime.MinValue, CodigoUsuarioCreador = email }).Wait();
            var menu = (MenuPage)Nav.CurrentPage;
            En(() => menu.CurrentPage = menu.Children[1]);
            reportes = AbrirReportes(Desde, Hasta);
            Assert.True(Control<StackLayout>(reportes, "SLTextoBase").IsVisible);
            Pulsar(reportes, "btnVerMovimientos");
            // The new cash total is 1000 base − 300 lent + 150 collected (50 interest + 100
            // capital) − 20 expenses = 830. The out-of-range 999 and 77 are excluded.
            Assert.Equal(new[] { N(300), N(150), N(50), N(100), N(20), N(830) },
                new[] { "lblTotalPrestamosDia", "lblTotalPagosDia", "lblTotalPagadoAInteres", "lblTotalPagadoACapital", "lblTotalGastosDia", "lblTotalNuevaCaja" }.Select(n => Texto(reportes, n)));
            Assert.True(Control<StackLayout>(reportes, "SLBtnCerrarCaja").IsVisible);

            // With the range widened to end today, two presses of the button must leave the
            // new-cash section visible.
            En(() => Control<DatePicker>(reportes, "fechaHasta").Date = DateTime.Today);
            Pulsar(reportes, "btnVerMovimientos");
            Pulsar(reportes, "btnVerMovimientos");
            Assert.True(Control<StackLayout>(reportes, "SLNuevaCaja").IsVisible);
        }

        [Fact]
        public void SinCierresPropiosLaCajaDelJefeNoSeMuestra()
        {
            var email = IniciarSesionJefe();
            // This base carries IdCobrador 99, and the boss's own base section is expected to stay
            // hidden.
            new RestBases().CrearBase(new Base { ValorBase = 500, FechaBase = DateTime.MinValue, CodigoUsuarioCreador = email, IdCobrador = 99 }).Wait();
            Assert.False(Control<StackLayout>(AbrirReportes(Desde, Hasta), "SLTextoBase").IsVisible);
        }

        [Fact]
        public void CerrarCajaGuardaLaNuevaCajaYNoRepiteElCierre()
        {
            var email = JefeConMovimientos();
            new RestBases().CrearBase(new Base { ValorBase = 1000, FechaBase = DateTime.MinValue, CodigoUsuarioCreador = email }).Wait();
            var reportes = AbrirReportes(Desde, Hasta);
            Assert.Equal("Tu caja inicial es:", Texto(reportes, "lblBase"));
            Pulsar(reportes, "btnVerMovimientos");
            Pulsar(reportes, "btnCerrarCaja");
            Assert.Equal("Confirmación", Alertas[Alertas.Count - 2].Titulo);
            var cierre = new RestBases().ObtenerUltimaBasePorCodigoUsuarioCreador(email).Result.Bases.Single();
            // Closing stores a base of 830 dated at the range end, Hasta, and the header labels
            // switch to "last closing" wording with that date and amount.
            Assert.Equal((830m, Hasta), (cierre.ValorBase, cierre.FechaBase));
            Assert.Equal(("Último cierre de caja:", Hasta.ToString("dd-MM-yyyy"), N(830)),
                (Texto(reportes, "lblBase"), Texto(reportes, "lblFechaLiquidacion"), Texto(reportes, "lblTotalLiquidadoDia")));

            Pulsar(reportes, "btnVerMovimientos");
            // Recomputing the same range now starts from the 830 closing: 830 − 300 + 150 − 20 =
            // 660.
            Assert.Equal(N(660), Texto(reportes, "lblTotalNuevaCaja"));
            Pulsar(reportes, "btnCerrarCaja");
            // A second closing for the same end date is refused, so only the initial base and the
            // first closing exist.
            Assert.StartsWith("Ya se realizó la liquidación para la fecha " + Hasta.ToString("dd-MM-yyyy"), UltimaAlerta.Mensaje);
            Assert.Equal(2, new RestBases().ObtenerBasesPorCodigoUsuarioCreador(email).Result.Bases.Count);
        }

        [Fact]
        public void LasListasDetalladasMuestranLosPrestamosYPagosDelRango()
        {
            JefeConMovimientos();
            var reportes = AbrirReportes(Desde, Hasta);
            Pulsar(reportes, "btnVerRptPrestamos");
            var prestamos = Lista<rptPrestamo>(Control<ListView>(Assert.IsType<ListaRptPrestamos>(Actual), "listaListViewRpt"));
            // The 999 loan lies outside the range, so exactly one row remains.
            Assert.Equal((Desde.AddDays(1), "Ana", 300m), prestamos.Select(p => (p.FechaPrestamo, p.NombresCliente, p.ValorPrestamo)).Single());
            En(() => Nav.PopAsync());

            Pulsar(reportes, "btnVerRptPagos");
            var pagos = Lista<rptPago>(Control<ListView>(Assert.IsType<ListaRptPagos>(Actual), "listaListViewRpt"));
            // The order is part of the assertion: the interest payment on Hasta is listed before
            // the capital payment on Desde.
            Assert.Equal(new[] { (Hasta, "Ana", 50m, "intereses"), (Desde, "Ana", 100m, "abono") }, pagos.Select(p => (p.FechaPago, p.NombresCliente, p.ValorPago, p.NotaPago)));
            En(() => Nav.PopAsync());

            En(() => { Control<DatePicker>(reportes, "fechaDesde").Date = DateTime.Today; Control<DatePicker>(reportes, "fechaHasta").Date = DateTime.Today; });
            Pulsar(reportes, "btnVerRptPagos");
            Assert.Equal("No existen pagos entre las fechas seleccionadas", UltimaAlerta.Mensaje);
            // An empty range produces an alert and no list page is pushed.
            Assert.Same(reportes, Actual);
        }

        [Fact]
        public void LasGananciasSonLosInteresesPagadosEnElRangoYCadaReporteExplicaLoQueDa()
        {
            JefeConMovimientos();
            var reportes = AbrirReportes(Desde, Hasta);
            Pulsar(reportes, "btnVerUtilidad");
            // Profit counts only the interest payment inside the range, 50. It leaves out the 100
            // capital payment and the 77 out-of-range payment.
            Assert.Equal("El valor de su utilidad en el rango de fechas seleccionada es de: " + N(50), UltimaAlerta.Mensaje);

            foreach (var (boton, palabra) in new[] { ("btnInfoRptPrestamos", "préstamos"), ("btnInfoRptPagos", "pagos"), ("btnInfoCapitalActual", "capital") })
            {
                Pulsar(reportes, boton);
                Assert.Equal("Información", UltimaAlerta.Titulo);
                Assert.Contains(palabra, UltimaAlerta.Mensaje);
            }
        }
    }
}
