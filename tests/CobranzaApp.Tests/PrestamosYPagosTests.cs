/*
 * UI tests for loans and payments, each built on a fresh boss session with one route and one
 * client from ClienteDeSesion. Tests open loan, payment and list pages, type into named controls
 * and tap buttons. They then check stored loans, payments and the client's saved balance through
 * the REST clients and helper readers such as Releer and Pagos. The balance checks follow a rule
 * the assertions show: "Abono a capital" payments lower the client's capital balance, while "Pago
 * de interés" payments do not. Some tests apply Averiar to a page's REST client and expect an
 * Error alert while the page stays usable.
 */
using System;
using System.IO;
using System.Linq;
using CobranzaApp.DAL;
using CobranzaApp.Host;
using CobranzaApp.SAL;
using Plugin.Messaging;
using Xamarin.Forms;
using Xunit;

namespace CobranzaApp.Tests
{
    public class PrestamosYPagosTests : Entorno
    {
        /// <summary>
        /// Reads the client's stored balance again by matching IdCliente among the boss's clients,
        /// so the value reflects what the pages saved.
        /// </summary>
        private static decimal SaldoGuardado(string email, Cliente cliente) => Clientes(email).Single(c => c.IdCliente == cliente.IdCliente).Saldo;

        private (string email, Cliente cliente) ClienteDeSesion()
        {
            var email = IniciarSesionJefe();
            // Creates the session, a route named Norte and a client named Ana on it, and returns
            // the boss email with that client.
            return (email, NuevoCliente(email, NuevaRuta(email, "Norte"), "Ana", 1));
        }

        [Fact]
        public void UnPrestamoNuevoValidaSeGuardaConSuTotalYAbreSusPagos()
        {
            var (email, cliente) = ClienteDeSesion();
            var pagina = new PrestamosPage(cliente);
            Abrir(pagina);
            Pulsar(pagina, "agregarButton");
            Assert.Equal("Debe ingresar el valor a prestar", UltimaAlerta.Mensaje);
            Escribir(pagina, "valorPrestamoEntry", "1000");
            Pulsar(pagina, "agregarButton");
            Assert.Equal("Debe ingresar el interés", UltimaAlerta.Mensaje);
            Escribir(pagina, "interesEntry", "20");
            Pulsar(pagina, "agregarButton");
            // Validation order is value, then interest, then collection type; each tap stops at
            // the first missing field.
            Assert.Equal("Debe seleccionar un tipo de cobro", UltimaAlerta.Mensaje);

            En(() => Control<Picker>(pagina, "pickerTipoCobro").SelectedIndex = 1);
            Pulsar(pagina, "agregarButton");
            var guardado = new RestPrestamos().obtenerPrestamosPorIdCliente(cliente.IdCliente.ToString()).Result.Prestamos.Single();
            // 1000 at 20 interest gives a total to pay of 1000 + 20% = 1200. The loan starts with
            // state 0 and the "Cobro quincenal" type at picker index 1.
            Assert.Equal((1000m, 20m, 1200m, "Cobro quincenal", 0), (guardado.ValorPrestamo, guardado.Interes, guardado.TotalPagarPrestamo, guardado.TipoCobro, guardado.EstadoPrestamo));
            // The client's balance takes the capital of 1000, not the 1200 total.
            Assert.Equal(1000m, SaldoGuardado(email, cliente));
            // Saving a new loan opens its payments page, whose id label shows the new loan.
            var pagos = Assert.IsType<PagosPage>(Actual);
            Assert.Equal(guardado.IdPrestamo.ToString(), Texto(pagos, "lblValorIdPrestamo"));
        }

        [Fact]
        public void LaPaginaDelPrestamoMuestraLoPagadoYGuardaSuEstado()
        {
            var (email, cliente) = ClienteDeSesion();
            var prestamo = NuevoPrestamo(email, cliente, 1000);
            NuevoPago(email, prestamo, "Pago de interés", 200);
            NuevoPago(email, prestamo, "Abono a capital", 300);
            var pagina = new PagosPage(prestamo, cliente);
            Abrir(pagina);
            // With 200 in interest and 300 in capital paid on 1000, the labels show 200, 300, a
            // total paid of 500 and a capital balance of 1000 - 300 = 700, followed by the
            // interest label's 140.
            Assert.Equal(new[] { N(200), N(300), N(500), N(700), N(140) },
                new[] { "lblValorValorPagadoAInteres", "lblValorValorPagadoACapital", "lblValorValorPagado", "lblValorSaldoCapital", "lblInteresAPagarEnCorte" }.Select(n => Texto(pagina, n)));
            Assert.Equal(0, Releer(prestamo).EstadoPrestamo);

            // A further 700 capital payment brings the capital balance to 0. Reopening the page
            // then stores the loan with state 1.
            NuevoPago(email, prestamo, "Abono a capital", 700);
            En(() => Nav.PopAsync());
            Abrir(new PagosPage(prestamo, cliente));
            Assert.Equal(1, Releer(prestamo).EstadoPrestamo);
        }

        [Fact]
        public void UnPagoValidaSeGuardaActualizaElSaldoYSoloLaLicenciaGratisVeAnuncio()
        {
            var (email, cliente) = ClienteDeSesion();
            var prestamo = NuevoPrestamo(email, cliente, 1000);
            var pagina = new PagosPage(prestamo, cliente);
            Abrir(pagina);
            Pulsar(pagina, "agregarPagoButton");
            Assert.Equal("Debe seleccionar el tipo de pago", UltimaAlerta.Mensaje);
            En(() => Control<Picker>(pagina, "pickerTipoPago").SelectedIndex = 1);
            Pulsar(pagina, "agregarPagoButton");
            Assert.Equal("Debe ingresar el valor del pago", UltimaAlerta.Mensaje);

            // Ads are counted before the first payment: the free licence must show one more ad,
            // and the paid licence set later must show none.
            int anuncios = AnunciosHost.Mostrados.Count;
            Escribir(pagina, "valorPagoEntry", "400");
            Escribir(pagina, "notaPago", "primer abono");
            Pulsar(pagina, "agregarPagoButton");
            var pago = Assert.Single(Pagos(prestamo));
            Assert.Equal(("Abono a capital", 400m, "primer abono"), (pago.TipoPago, pago.ValorPago, pago.NotaPago));
            // A 400 capital payment on 1000 leaves 600, both on the label and in the stored
            // balance.
            Assert.Equal(N(600), Texto(pagina, "lblValorSaldoCapital"));
            Assert.Equal(600m, SaldoGuardado(email, cliente));
            Assert.Equal(anuncios + 1, AnunciosHost.Mostrados.Count);

            Utilidades.Utilidades.TipoLicencia = "pago";
            Escribir(pagina, "valorPagoEntry", "100");
            Pulsar(pagina, "agregarPagoButton");
            Assert.Equal(2, Pagos(prestamo).Count);
            Assert.Equal(anuncios + 1, AnunciosHost.Mostrados.Count);
        }

        [Fact]
        public void LosPagosSeListanDelMasNuevoYSeEditanOEliminanConElSaldo()
        {
            var (email, cliente) = ClienteDeSesion();
            var prestamo = NuevoPrestamo(email, cliente, 1000);
            NuevoPago(email, prestamo, "Abono a capital", 100);
            NuevoPago(email, prestamo, "Abono a capital", 200);
            Abrir(new PagosPage(prestamo, cliente));
            Pulsar(Actual, "btnListaPagos");
            var lista = Control<ListView>(Actual, "listViewListaPagos");
            // Payments are listed newest first: the 200 saved second comes before the 100.
            Assert.Equal(new[] { 200m, 100m }, Lista<Pago>(lista).Select(p => p.ValorPago));

            En(() => lista.SelectedItem = Lista<Pago>(lista)[0]);
            var edicion = Assert.IsType<EditPagoPage>(Actual);
            En(() => Control<Picker>(edicion, "pickerTipoPago").SelectedIndex = 0);
            Escribir(edicion, "valorPagoEntry", "50");
            Escribir(edicion, "notaPagoEntry", "corregido");
            Pulsar(edicion, "btnActualizarPago");
            Assert.Equal(("Pago de interés", 50m, "corregido"), Pagos(prestamo).Where(p => p.ValorPago == 50).Select(p => (p.TipoPago, p.ValorPago, p.NotaPago)).Single());
            // The 200 capital payment becomes a 50 interest payment, so only the 100 capital
            // payment counts: 1000 - 100 = 900.
            Assert.Equal(900m, SaldoGuardado(email, cliente));
            // Saving an edit returns to the payments list.
            Assert.IsType<ListaPagosPage>(Actual);

            lista = Control<ListView>(Actual, "listViewListaPagos");
            En(() => lista.SelectedItem = Lista<Pago>(lista).Single(p => p.ValorPago == 100));
            // Answering "no" keeps both payments. Answering "yes" deletes the 100 capital payment,
            // so the balance goes back to the full 1000.
            Plataforma.RespuestaAlerta = false;
            Pulsar(Actual, "btnEliminarPago");
            Assert.Equal(2, Pagos(prestamo).Count);
            Plataforma.RespuestaAlerta = true;
            Pulsar(Actual, "btnEliminarPago");
            Assert.Equal(50m, Pagos(prestamo).Single().ValorPago);
            Assert.Equal(1000m, SaldoGuardado(email, cliente));
        }

        [Fact]
        public void LosPrestamosDelClienteSeListanYAbrenSuPagina()
        {
            var (email, cliente) = ClienteDeSesion();
            Abrir(new ListaPrestamosPage(cliente));
            Assert.Equal("No existen préstamos registrados para este cliente", UltimaAlerta.Mensaje);
            // With no loans the page alerts and the client list becomes current.
            Assert.IsType<ListaClientesPage>(Actual);

            NuevoPrestamo(email, cliente, 1000);
            var cancelado = NuevoPrestamo(email, cliente, 300);
            cancelado.EstadoPrestamo = 1;
            new RestPrestamos().ActualizarPrestamo(cancelado).Wait();
            Abrir(new ListaPrestamosPage(cliente));
            var lista = Control<ListView>(Actual, "listaListView");
            // Both loans are listed in creation order, the cancelled one with state 1.
            Assert.Equal(new[] { (1000m, 0), (300m, 1) }, Lista<Prestamo>(lista).Select(p => (p.ValorPrestamo, p.EstadoPrestamo)));
            En(() => lista.SelectedItem = Lista<Prestamo>(lista)[1]);
            Assert.Equal(cancelado.IdPrestamo.ToString(), Texto(Assert.IsType<PagosPage>(Actual), "lblValorIdPrestamo"));
        }

        [Fact]
        public void EditarUnPrestamoLoGuardaYSoloSeEliminaCanceladoOSinPagos()
        {
            var (email, cliente) = ClienteDeSesion();
            var prestamo = NuevoPrestamo(email, cliente, 1000);
            Abrir(new PagosPage(prestamo, cliente));
            var vueltas = 0;
            // Counts Appearing on the original payments page, which must stay at zero through the
            // edit.
            Actual.Appearing += (s, e) => vueltas++;
            Pulsar(Actual, "btnEditarPrestamo");
            var edicion = Assert.IsType<EditPrestamoPage>(Actual);
            Escribir(edicion, "valorPrestamoEntry", "1500");
            Pulsar(edicion, "btnActualizarPrestamo");
            Assert.Equal(0, vueltas);
            // A new value of 1500 recomputes the total at 20% to 1800, and the client balance
            // follows the new capital.
            Assert.Equal((1500m, 1800m), (Releer(prestamo).ValorPrestamo, Releer(prestamo).TotalPagarPrestamo));
            Assert.Equal(1500m, SaldoGuardado(email, cliente));
            Assert.Equal(N(1500), Texto(Assert.IsType<PagosPage>(Actual), "lblValorValorPrestamo"));
            // After the update a PagosPage showing 1500 is current and the stack holds three
            // pages.
            Assert.Equal(3, Nav.Navigation.NavigationStack.Count);

            NuevoPago(email, prestamo, "Pago de interés", 100);
            Pulsar(Actual, "btnEditarPrestamo");
            Pulsar(Actual, "btnEliminarPrestamo");
            // A loan with a payment that is not cancelled cannot be deleted; its payment is kept.
            Assert.StartsWith("Para eliminar un préstamo, ya debe estar cancelado", UltimaAlerta.Mensaje);
            Assert.Single(Pagos(prestamo));

            // Marking the loan cancelled lets deletion go through. The loan and its payments are
            // removed, the balance drops to 0 and the client list becomes current.
            En(() => Control<Switch>(Actual, "estadoPrestamoSwitch").IsToggled = true);
            Pulsar(Actual, "btnEliminarPrestamo");
            Assert.Null(new RestPrestamos().obtenerPrestamosPorIdCliente(cliente.IdCliente.ToString()).Result.Prestamos);
            Assert.Empty(Pagos(prestamo));
            Assert.Equal(0m, SaldoGuardado(email, cliente));
            Assert.IsType<ListaClientesPage>(Actual);

            // A 100 loan with a 120 interest payment is saved unchanged from the edit page, and
            // the test expects it stored as cancelled (state 1).
            var pagado = NuevoPrestamo(email, cliente, 100);
            NuevoPago(email, pagado, "Pago de interés", 120);
            Abrir(new PagosPage(pagado, cliente));
            Pulsar(Actual, "btnEditarPrestamo");
            Pulsar(Actual, "btnActualizarPrestamo");
            Assert.Equal(1, Releer(pagado).EstadoPrestamo);
        }

        [Fact]
        public void EnUnEquipoConPuntoDecimalLosImportesYSaldosConservanSusDecimales()
        {
            var (email, cliente) = ClienteDeSesion();
            ConPuntoDecimal(() =>
            {
                var alta = new PrestamosPage(cliente);
                Abrir(alta);
                Escribir(alta, "valorPrestamoEntry", "1000.5");
                Escribir(alta, "interesEntry", "20");
                En(() => Control<Picker>(alta, "pickerTipoCobro").SelectedIndex = 1);
                Pulsar(alta, "agregarButton");
                // Every amount here carries a fraction written with a point, so the stored
                // balances must keep it exactly.
                Assert.Equal(1000.5m, SaldoGuardado(email, cliente));

                var pagina = Assert.IsType<PagosPage>(Actual);
                var prestamo = new RestPrestamos().obtenerPrestamosPorIdCliente(cliente.IdCliente.ToString()).Result.Prestamos.Single();
                En(() => Control<Picker>(pagina, "pickerTipoPago").SelectedIndex = 1);
                Escribir(pagina, "valorPagoEntry", "400.25");
                Pulsar(pagina, "agregarPagoButton");
                Assert.Equal(400.25m, Pagos(prestamo).Single().ValorPago);
                // 1000.5 - 400.25 = 600.25.
                Assert.Equal(600.25m, SaldoGuardado(email, cliente));

                Pulsar(pagina, "btnListaPagos");
                var lista = Control<ListView>(Actual, "listViewListaPagos");
                En(() => lista.SelectedItem = Lista<Pago>(lista)[0]);
                var edicion = Assert.IsType<EditPagoPage>(Actual);
                En(() => Control<Picker>(edicion, "pickerTipoPago").SelectedIndex = 1);
                Escribir(edicion, "valorPagoEntry", "250.5");
                Pulsar(edicion, "btnActualizarPago");
                // The edited 250.5 capital payment replaces the 400.25 one: 1000.5 - 250.5 = 750.
                Assert.Equal(750m, SaldoGuardado(email, cliente));

                En(() => Nav.PopAsync());
                Pulsar(Actual, "btnEditarPrestamo");
                Escribir(Actual, "valorPrestamoEntry", "1500.5");
                Pulsar(Actual, "btnActualizarPrestamo");
                // 1500.5 at 20% gives 1800.6, and the balance becomes 1500.5 - 250.5 = 1250.
                Assert.Equal((1500.5m, 1800.6m), (Releer(prestamo).ValorPrestamo, Releer(prestamo).TotalPagarPrestamo));
                Assert.Equal(1250m, SaldoGuardado(email, cliente));
            });
        }

        [Fact]
        public void SinFechasDePagoOSinRespuestaDelSaldoLaPaginaDelPrestamoAvisaYSigue()
        {
            var (email, cliente) = ClienteDeSesion();
            var pagina = new PagosPage(NuevoPrestamo(email, cliente, 1000), cliente);
            Abrir(pagina);
            Pulsar(pagina, "btnVerFechasPago");
            Assert.Equal("Fechas de pago", UltimaAlerta.Titulo);

            // The saldo endpoint of the page's _restClientes client is averiado before paying. The
            // payment must end in an Error alert and leave the button enabled with its normal
            // text.
            Averiar(pagina, "_restClientes", "BaseUrlObtenerSaldoDelCliente");
            En(() => Control<Picker>(pagina, "pickerTipoPago").SelectedIndex = 1);
            Escribir(pagina, "valorPagoEntry", "100");
            Pulsar(pagina, "agregarPagoButton");
            ErroresEsperados = 1;
            Assert.Equal("Error", UltimaAlerta.Titulo);
            var boton = Control<Button>(pagina, "agregarPagoButton");
            Assert.Equal((true, "Realizar pago"), (boton.IsEnabled, boton.Text));
        }

        [Fact]
        public void LaListaDePagosIgnoraUnaSeleccionVaciaYSinSaldoLaEdicionAvisaSinCerrarse()
        {
            var (email, cliente) = ClienteDeSesion();
            var prestamo = NuevoPrestamo(email, cliente, 1000);
            NuevoPago(email, prestamo, "Abono a capital", 100);
            Abrir(new ListaPagosPage(prestamo, cliente));
            var listaPagos = Actual;
            var lista = Control<ListView>(listaPagos, "listViewListaPagos");
            En(() => lista.SelectedItem = Lista<Pago>(lista)[0]);
            En(() => Nav.PopAsync());
            // Clearing the selection after returning must not open anything; the list page stays
            // current.
            En(() => lista.SelectedItem = null);
            Assert.Same(listaPagos, Actual);

            En(() => lista.SelectedItem = Lista<Pago>(lista)[0]);
            var edicion = Assert.IsType<EditPagoPage>(Actual);
            // With the balance lookup averiado, both update and delete each raise an Error alert.
            // The edit page stays open with the delete button enabled again.
            Averiar(edicion, "_restClientes", "BaseUrlObtenerSaldoDelCliente");
            En(() => Control<Picker>(edicion, "pickerTipoPago").SelectedIndex = 1);
            Pulsar(edicion, "btnActualizarPago");
            Pulsar(edicion, "btnEliminarPago");
            ErroresEsperados = 2;
            Assert.Equal(2, Alertas.Count(a => a.Titulo == "Error"));
            Assert.Same(edicion, Actual);
            Assert.True(Control<Button>(edicion, "btnEliminarPago").IsEnabled);
        }

        [Fact]
        public void EditarUnPrestamoConservaSusCuotasYSusFechasYAvisaSiFallaElSaldo()
        {
            var (email, cliente) = ClienteDeSesion();
            var prestamo = NuevoPrestamo(email, cliente, 1000);
            // Four installments are stored before editing so the test can check that an unchanged
            // save keeps them. It also checks the due date stays 28 days after the loan date.
            prestamo.CantidadCuotasPrestamo = 4;
            new RestPrestamos().ActualizarPrestamo(prestamo).Wait();
            Abrir(new PagosPage(Releer(prestamo), cliente));
            Pulsar(Actual, "btnEditarPrestamo");
            Pulsar(Actual, "btnActualizarPrestamo");
            Assert.Equal((4, prestamo.FechaPrestamo.AddDays(28)), (Releer(prestamo).CantidadCuotasPrestamo, Releer(prestamo).FechaVencimiento));

            Pulsar(Actual, "btnEditarPrestamo");
            var edicion = Actual;
            // Two lookups are averiados here: payment dates (sinScript: true) and the balance. The
            // new value of 1200 is still stored, the due date is kept and an Error alert is
            // raised.
            Averiar(edicion, "_restFechasPago", "BaseUrlObtenerFechasPagoPorIdPrestamo", sinScript: true);
            Averiar(edicion, "_restClientes", "BaseUrlObtenerSaldoDelCliente");
            Escribir(edicion, "valorPrestamoEntry", "1200");
            Pulsar(edicion, "btnActualizarPrestamo");
            ErroresEsperados = 1;
            Assert.Equal((1200m, prestamo.FechaPrestamo.AddDays(28)), (Releer(prestamo).ValorPrestamo, Releer(prestamo).FechaVencimiento));
            Assert.Equal("Error", UltimaAlerta.Titulo);
        }

        [Fact]
        public void ElEstadoDeCuentaSeImprimeYSeEnviaPorCorreoSmsYWhatsapp()
        {
            var (email, cliente) = ClienteDeSesion();
            var prestamo = NuevoPrestamo(email, cliente, 1000);
            NuevoPago(email, prestamo, "Abono a capital", 250);
            // Enabling statement printing and naming a unique printer makes the print section
            // visible and gives the printed file a path of its own.
            Utilidades.Utilidades.HabilitaImpresionEstadoCuenta = "Y";
            Utilidades.Utilidades.NombreImpresora = "Impresora " + Guid.NewGuid().ToString("N");
            var pagina = new PagosPage(prestamo, cliente);
            Abrir(pagina);
            Assert.True(Control<StackLayout>(pagina, "SLImprimir").IsVisible);

            Pulsar(pagina, "btnImprimirEstadoCuenta");
            var impreso = File.ReadAllText(BlueToothHost.Archivo(Utilidades.Utilidades.NombreImpresora));
            Assert.Contains("préstamo con ID Número " + prestamo.IdPrestamo, impreso);
            // The printed statement shows the capital balance after the 250 payment: 1000 - 250 =
            // 750.
            Assert.Contains("Su nuevo saldo en capital es de " + N(750) + ".", impreso);

            Pulsar(pagina, "btnEnviarCorreo");
            // Each send is checked by the last line in the messaging log or the last URI opened,
            // and each carries the statement text.
            Assert.StartsWith("EMAIL c@prueba.com [Estado de cuenta]: Sr(a) usuario(a)", File.ReadAllLines(Messaging.Registro).Last());
            Pulsar(pagina, "btnEnviarSMS");
            Assert.StartsWith("SMS 3001234567: Sr(a) usuario(a)", File.ReadAllLines(Messaging.Registro).Last());
            Pulsar(pagina, "btnEnviarWhatsapp");
            Assert.StartsWith("whatsapp://send?phone=3001234567&text=", Plataforma.UrisAbiertas.Last().OriginalString);
        }
    }
}
