/*
 * Shows one loan of one client and records payments against it, recomputing totals and balances
 * from the payment and loan services. The constructor wires the buttons and fills the payment-type
 * picker. OnAppearing fills the loan labels and calls calcularValores, which fetches the loan's
 * payments and loan records, sums them by type, writes the results into labels, and saves the loan
 * with state 1 or 0 depending on the remaining balance. Adding a payment posts it, reruns
 * calcularValores and refreshes the client's stored balance. The statement buttons all build the
 * same text from those labels and from ultimoAbono and fechaUltimoAbono, so they send whatever
 * calcularValores last wrote.
 */
using CobranzaApp.BLL;
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;
using Plugin.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
     public partial class PagosPage : ContentPage
    {
        /// <summary>
        /// REST clients are created once in the constructor and reused by every handler on this
        /// page.
        /// </summary>
        private RestPagos _restPagos;
        private RestPrestamos _restPrestamos;
        private RestFechasPago _restFechasPago;
        private RestConfigInicial _restConfigInicial;
        private RestClientes _restClientes;
        private List<FechasPago> misFechasDePago;
        /// <summary>
        /// Holds the comma-separated date list from the fetched payment dates. It keeps its value
        /// between clicks, so a later click that finds no dates shows the previous text again.
        /// </summary>
        private string strMisfechasDePago = string.Empty;
        /// <summary>
        /// Set from each new payment's value just before it is posted.
        /// </summary>
        private string valorPagoParaSMS;
        private Prestamo _prestamo;
        private Cliente _cliente;
        /// <summary>
        /// Exposed as a property because the page is its own BindingContext, so the XAML can bind
        /// to it.
        /// </summary>
        public string BannerId { get; set; }
        /// <summary>
        /// An empty value works as a "not found yet" flag in calcularValores. Once it is set, later
        /// runs keep it until something clears it again.
        /// </summary>
        private string ultimoAbono = string.Empty;
        private string fechaUltimoAbono = string.Empty;

        /// <summary>
        /// _prestamo is stored here, but the loan labels are only filled in OnAppearing. The picker
        /// texts must match, character for character, the strings that calcularValores filters on.
        /// Otherwise payments of that type drop out of the interest and capital totals.
        /// </summary>
        public PagosPage(Prestamo prestamo, Cliente clienteRecibido)
        {
            _restPagos = new RestPagos();
            _restPrestamos = new RestPrestamos();
            _cliente = clienteRecibido;
            _restFechasPago = new RestFechasPago();
            _restConfigInicial = new RestConfigInicial();
            _restClientes = new RestClientes();
            BannerId = Utilidades.Utilidades.BannerId;
            InitializeComponent();
            this.BindingContext = this;
            _prestamo = prestamo;
            lblCliente.Text = _cliente.NombreCompletoCliente;
            agregarPagoButton.Clicked += AgregarPagoButton_Clicked;
            btnListaPagos.Clicked += BtnListaPagos_Clicked;
            btnEditarPrestamo.Clicked += BtnEditarPrestamo_Clicked;
            btnVerFechasPago.Clicked += BtnVerFechasPago_Clicked;
            pickerTipoPago.Items.Add("Pago de interés");
            pickerTipoPago.Items.Add("Abono a capital");
        }

        /// <summary>
        /// While FechasPago is null, each click asks the service again. Once it is non-null, later
        /// clicks reuse the cached result and do not query again.
        /// </summary>
        RootObjectFechasPago rptFechasP = new RootObjectFechasPago();
        async void BtnVerFechasPago_Clicked(object sender, EventArgs e)
        {
            if (rptFechasP.FechasPago == null)
            {
                rptFechasP = await _restFechasPago.obtenerFechasPagoPorIdPrestamo(_prestamo.IdPrestamo);
            }
            // A null list is replaced by an empty one so the loop below does not throw.
            misFechasDePago = rptFechasP.FechasPago ?? new List<FechasPago>();
            
            // Only the Fechas string of the last entry survives this loop. A loan with no dates
            // leaves strMisfechasDePago as it was before, empty at first.
            foreach (FechasPago fechasPago in misFechasDePago)
            {
                strMisfechasDePago = fechasPago.Fechas;
            }

            // Each comma-separated part becomes its own line in the alert: "d1,d2" gives two
            // lines. An empty string still splits into one empty element, so the alert shows a
            // blank message instead of failing.
            string [] miArray = strMisfechasDePago.Split(',');

            StringBuilder cadenaTextoFechas = new StringBuilder();
            foreach (var item in miArray)
            {
                cadenaTextoFechas.Append(item);
                cadenaTextoFechas.AppendLine();
            }

            await DisplayAlert("Fechas de pago", cadenaTextoFechas.ToString(), "Aceptar");
        }

        async void BtnEditarPrestamo_Clicked(object sender, EventArgs e)
        {
            // Copies the fields into a new Prestamo, so the edit page works on its own object
            // rather than on the _prestamo this page keeps using.
            Prestamo prest = new Prestamo
            {
                IdPrestamo = _prestamo.IdPrestamo,
                IdCliente = _prestamo.IdCliente,
                FechaPrestamo = _prestamo.FechaPrestamo,
                ValorPrestamo = _prestamo.ValorPrestamo,
                Interes = _prestamo.Interes,
                CantidadCuotasPrestamo = _prestamo.CantidadCuotasPrestamo,
                TipoCobro = _prestamo.TipoCobro,
                EstadoPrestamo = _prestamo.EstadoPrestamo,
                FechaVencimiento = _prestamo.FechaVencimiento
            };
            await Navigation.PushAsync(new EditPrestamoPage(prest, _cliente));
        }

        async void BtnListaPagos_Clicked(object sender, EventArgs e)
        {
            // Any exception from building or pushing ListaPagosPage is shown to the user instead
            // of escaping the async void handler.
            try
            {
                await Navigation.PushAsync(new ListaPagosPage(_prestamo, _cliente));
            }
            catch (System.Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        async void AgregarPagoButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The picker is checked only while it is visible. The amount field is checked only
                // after a payment type is chosen, so the user sees one alert at a time.
                if (pickerTipoPago.IsVisible && pickerTipoPago.SelectedIndex == -1)
                {
                    await DisplayAlert("Alerta!", "Debe seleccionar el tipo de pago", "Aceptar");
                    pickerTipoPago.Focus();
                    return;
                }
                else if(string.IsNullOrEmpty(valorPagoEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar el valor del pago", "Aceptar");
                    valorPagoEntry.Focus();
                    return;
                }

                // Disabled while the request runs, so a second tap cannot post the same payment
                // again. Both exits below restore the button.
                agregarPagoButton.IsEnabled = false;
                agregarPagoButton.Text = "Procesando..";

                string tipoPagoSeleccionado = string.Empty;
                tipoPagoSeleccionado = pickerTipoPago.Items[pickerTipoPago.SelectedIndex];
                Pago pago = new Pago
                {
                    IdPrestamo = Int32.Parse(lblValorIdPrestamo.Text),
                    FechaPago = fechaPagoDatePicker.Date,
                    TipoPago = tipoPagoSeleccionado,
                    ValorPago = Convert.ToDecimal(valorPagoEntry.Text.Replace(".", ","), Utilidades.Utilidades.FormatoDecimal),
                    NotaPago = notaPago.Text,
                    CodigoUsuarioCreador = (Utilidades.Utilidades.RolLogueado == "Jefe") ? Utilidades.Utilidades.CodUsuarioLogueado : Utilidades.Utilidades.CodigoJefe,
                    IdCobrador = (Utilidades.Utilidades.RolLogueado == "Jefe") ? 0 : Utilidades.Utilidades.IdCobradorLogueado,
                    FechaCreacion = DateTime.Now

                };

                valorPagoParaSMS = pago.ValorPago.ToString();
                // The service's reply text is shown unchanged in the confirmation alert.
                string mensaje = await _restPagos.CrearPago(pago);
                valorPagoEntry.Text = string.Empty;
                await DisplayAlert("Confirmación", mensaje, "Aceptar");
                // Cleared before calcularValores runs, so its payment loop picks up the newly
                // created payment as the latest one.
                ultimoAbono = string.Empty;
                // calcularValores is async void and returns at its first await.
                // actualizarSaldoEnCliente therefore starts without waiting for the labels or the
                // loan state to be refreshed.
                calcularValores();
                await actualizarSaldoEnCliente();
                agregarPagoButton.IsEnabled = true;
                agregarPagoButton.Text = "Realizar pago";
                // The interstitial appears only for licenses other than "pago". This matches
                // OnAppearing, which hides the ad module for "pago".
                if (Utilidades.Utilidades.TipoLicencia != "pago")
                {
                    Utilidades.Utilidades.MostrarIntersticial();
                }
            }
            catch (System.Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                // The button is restored on any failure so the user can try again.
                agregarPagoButton.IsEnabled = true;
                agregarPagoButton.Text = "Realizar pago";
            }
        }
        private async Task actualizarSaldoEnCliente()
        {
            // Reads the balance by client id (sent as a string), stores it in _cliente.Saldo, then
            // sends the whole _cliente to ActualizarCliente. If the list is empty, Saldo keeps its
            // old value and is still sent.
            var clienteId = _cliente.IdCliente;
            var rootObjectSaldo = await _restClientes.obtenerSaldoDelCliente(clienteId.ToString());
            List<Saldo> saldos = rootObjectSaldo.Saldo;

            foreach (var item in saldos)
            {
                // Every saldo entry overwrites the previous one, so the last entry wins. An empty
                // or null miSaldo counts as 0. Dots become commas before Convert.ToDecimal, and
                // the comma is read as the decimal separator whatever the device culture.
                _cliente.Saldo = (string.IsNullOrEmpty(item.miSaldo)) ? 0 : Convert.ToDecimal(item.miSaldo.Replace(".", ","), Utilidades.Utilidades.FormatoDecimal);
            }
            await _restClientes.ActualizarCliente(_cliente);
        }

        /// <summary>
        /// Runs each time the page is shown, including when the user comes back from the edit or
        /// payment-list pages. That way the totals are recomputed after changes made there.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                //Validar licenciamiento para mostrar pubicital
                if (Utilidades.Utilidades.TipoLicencia == "pago")
                {
                    SLModuloPublicidad.IsVisible = false;
                }

                // A "Cobrador" can neither edit the loan nor change the payment date, so new
                // payments keep the date picker's current value.
                if (Utilidades.Utilidades.RolLogueado == "Cobrador")
                {
                    btnEditarPrestamo.IsEnabled = false;
                    fechaPagoDatePicker.IsEnabled = false;
                }

                if (Utilidades.Utilidades.HabilitaImpresionEstadoCuenta == "Y")
                {
                    SLImprimir.IsVisible = true;
                }

                // These labels must be set before calcularValores, which parses
                // lblValorValorPrestamo.Text. AgregarPagoButton_Clicked also reads
                // lblValorIdPrestamo.Text.
                lblValorIdPrestamo.Text = _prestamo.IdPrestamo.ToString();
                lblValorFechaPrestamo.Text = _prestamo.FechaPrestamoEdited.ToString();
                lblValorValorPrestamo.Text = String.Format("{0:n}", _prestamo.ValorPrestamo);
                lblTipoCobro.Text = _prestamo.TipoCobro.ToString();
                calcularValores();
            }
            catch (System.Exception ex)
            {
                // OnAppearing is void, so the alert is started without being awaited.
                DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        async void calcularValores()
        {
            try
            {
                activityIndicato.IsEnabled = true;
                activityIndicato.IsRunning = true;
                activityIndicato.IsVisible = true;
                decimal totalPagado = 0;
                decimal totalPagadoAInteres = 0;
                decimal totalPagadoACapital = 0;
                decimal interes = 0;
                decimal saldoAPagar = 0;
                decimal saldoAbono = 0;
                List<Pago> listaPagosPorIdPrestamo = new List<Pago>();
                RootObjectPagos lstPagos = new RootObjectPagos();

                lstPagos = await _restPagos.obtenerPagosPorIdPrestamo(_prestamo.IdPrestamo.ToString());
                // If success is not 1, the list stays empty and every total below works out to 0.
                if (lstPagos.success.Equals(1))
                {
                    listaPagosPorIdPrestamo = lstPagos.Pagos;
                }

                // Walks the payments from highest IdPago down, so the first one seen becomes the
                // latest payment, but only while ultimoAbono is empty. Example: with ids 3, 7 and
                // 5, payment 7 is taken.
                foreach (var item in listaPagosPorIdPrestamo.OrderByDescending(a => a.IdPago))
                {
                    totalPagado += item.ValorPago;
                    if (ultimoAbono == string.Empty)
                    {
                        ultimoAbono = item.ValorPagoFormateado;
                        fechaUltimoAbono = item.FechaPagoEdited;
                    }
                }

                // Only exact matches of the picker text count. A payment with any other TipoPago
                // adds to totalPagado but to neither split total.
                foreach (var item in listaPagosPorIdPrestamo.Where(a => a.TipoPago == "Pago de interés"))
                {
                    totalPagadoAInteres += item.ValorPago;
                }

                foreach (var item in listaPagosPorIdPrestamo.Where(a => a.TipoPago == "Abono a capital"))
                {
                    totalPagadoACapital += item.ValorPago;
                }

                RootObjectPrestamos rptPrestamos = new RootObjectPrestamos();
                List<Prestamo> listaPrestamosCliente = new List<Prestamo>();
                rptPrestamos = await _restPrestamos.obtenerPrestamosPorId(_prestamo.IdPrestamo.ToString());
                listaPrestamosCliente = rptPrestamos.Prestamos;

                // interes is recomputed for each returned loan record, so the last record's
                // Interes wins. The loan value is parsed back from the formatted label.
                foreach (var item in listaPrestamosCliente)
                {                    
                    interes = (Convert.ToDecimal(lblValorValorPrestamo.Text) * Convert.ToDecimal(item.Interes) / 100);
                    decimal capital = item.ValorCapital;
                }
                // Example: a loan of 1000 at 5 gives interes 50. With 300 paid in total,
                // saldoAPagar is 1000 + 50 - 300 = 750. With 200 of that paid to capital,
                // saldoAbono is 1000 - 200 = 800.
                saldoAPagar = (Convert.ToDecimal(lblValorValorPrestamo.Text) + interes) - totalPagado;
                saldoAbono = (Convert.ToDecimal(lblValorValorPrestamo.Text) - totalPagadoACapital);
                lblValorValorPagadoAInteres.Text = String.Format("{0:n}", totalPagadoAInteres);
                lblValorValorPagadoACapital.Text = String.Format("{0:n}", totalPagadoACapital);
                lblValorValorPagado.Text = String.Format("{0:n}", totalPagado);
                lblInteres.Text = String.Format("{0:n}", _prestamo.Interes.ToString() + "%");
                var saldoAPagarFormateado = String.Format("{0:n}", saldoAPagar);
                lblValorSaldo.Text = saldoAPagarFormateado;
                lblCuotaPromedio.Text = String.Format("{0:n}", _prestamo.CuotaPrestamo);
                lblValorSaldoCapital.Text = String.Format("{0:n}", saldoAbono);
                // Interest due at the cutoff is charged on the remaining capital. Continuing the
                // example, 800 * 5 / 100 = 40.
                lblInteresAPagarEnCorte.Text = String.Format("{0:n}", (saldoAbono * _prestamo.Interes)/100);
                // Only the cutoff interest and the three paid totals are shown. The count, average
                // installment, total and overall balance sections are hidden.
                SLCantidadCuotas.IsVisible = false;
                SLCuotaPromedio.IsVisible = false;
                SLInteresAPagarEnCorte.IsVisible = true;
                SLTotalAPagar.IsVisible = false;
                SLSaldoTotal.IsVisible = false;
                SLTotalPagadoACapital.IsVisible = true;
                SLTotalPagadoAInteres.IsVisible = true;
                SLTotalPagado.IsVisible = true;
                lblTotalPagar.Text = String.Format("{0:n}", _prestamo.TotalPagarPrestamo);

                // The balance is read back from its formatted label. A value of zero or below
                // marks the loan with state 1, anything else with state 0. The loan is saved in
                // both cases.
                if (Convert.ToDecimal(lblValorSaldo.Text) <= 0)
                {
                    _prestamo.EstadoPrestamo = 1;
                    await _restPrestamos.ActualizarPrestamo(_prestamo);
                }
                else
                {
                    _prestamo.EstadoPrestamo = 0;
                    await _restPrestamos.ActualizarPrestamo(_prestamo);
                }
                activityIndicato.IsEnabled = false;
                activityIndicato.IsRunning = false;
                activityIndicato.IsVisible = false;
            }
            catch (Exception ex)
            {
                // The indicator is also turned off on failure so it does not keep spinning.
                activityIndicato.IsEnabled = false;
                activityIndicato.IsRunning = false;
                activityIndicato.IsVisible = false;
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }
        
        /// <summary>
        /// Counts espera days forward and skips a Sunday reached after each step. Example: Monday
        /// with espera 2 gives Wednesday, and Saturday with espera 1 gives Monday. espera of zero
        /// or less returns the date unchanged.
        /// </summary>
        DateTime excluirDomingos(int espera, DateTime fechaPrestamo)
        {
            DateTime fechaLocal = fechaPrestamo;
            int contadorDiasDomingo = 0;
            while (contadorDiasDomingo < espera)
            {
                fechaLocal = fechaLocal.AddDays(1);
                // Skips a Sunday so the counted step lands on the following Monday.
                while (fechaLocal.DayOfWeek == DayOfWeek.Sunday)
                {
                    fechaLocal = fechaLocal.AddDays(1);
                }
                contadorDiasDomingo++;
            }
            return fechaLocal;
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Opens the menu page on top of the navigation stack without awaiting the push.
            Navigation.PushAsync(new MenuPage());
        }

        private void BtnImprimirEstadoCuenta_Clicked(object sender, EventArgs e)
        {
            // If no payment was found yet, ultimoAbono and fechaUltimoAbono are still empty and
            // the text prints with blanks in their place.
            string mensaje = "Sr(a) usuario(a), el estado de cuenta de su préstamo con ID Número " + lblValorIdPrestamo.Text + " es el siguiente: \n" +
                    "Fecha del préstamo " + lblValorFechaPrestamo.Text + ". \n" +
                    "Valor del préstamo " + lblValorValorPrestamo.Text + ". \n" +
                    "Último abono realizado por valor de " + ultimoAbono + " el " + fechaUltimoAbono + ". \n" +
                    "Total pagado a capital " + lblValorValorPagadoACapital.Text + ". \n" +
                    "Su nuevo saldo en capital es de " + lblValorSaldoCapital.Text +".";
            // DependencyService resolves the platform's IBlueToothService. The printer name comes
            // from Utilidades.NombreImpresora.
            IBlueToothService blueToothService = DependencyService.Get<IBlueToothService>();     
                blueToothService.Print(Utilidades.Utilidades.NombreImpresora, mensaje);
        }

        private void BtnEnviarCorreo_Clicked(object sender, EventArgs e)
        {
            var email = CrossMessaging.Current.EmailMessenger;
            // When the device cannot send email, the click does nothing and shows no message.
            if (email.CanSendEmail)
            {
                var asunto = "Estado de cuenta";
                string mensaje = "Sr(a) usuario(a), el estado de cuenta de su préstamo con ID Número " + lblValorIdPrestamo.Text + " es el siguiente: \n" +
                    "Fecha del préstamo " + lblValorFechaPrestamo.Text + ". \n" +
                    "Valor del préstamo " + lblValorValorPrestamo.Text + ". \n" +
                    "Último abono realizado por valor de " + ultimoAbono + " el " + fechaUltimoAbono + ". \n" +
                    "Total pagado a capital " + lblValorValorPagadoACapital.Text + ". \n" +
                    "Su nuevo saldo en capital es de " + lblValorSaldoCapital.Text + ".";
                // Send simple e-mail to single receiver without attachments, bcc, cc etc.
                email.SendEmail(_cliente.EmailCliente, asunto, mensaje);
            } 
        }

        private void BtnEnviarSMS_Clicked(object sender, EventArgs e)
        {
           
            var sms = CrossMessaging.Current.SmsMessenger;
            // When the device cannot send SMS, the click does nothing and shows no message. The
            // recipient is the client's contact number.
            if (sms.CanSendSms)
            {
                string mensaje = "Sr(a) usuario(a), el estado de cuenta de su préstamo con ID Número " + lblValorIdPrestamo.Text + " es el siguiente: \n" +
                    "Fecha del préstamo " + lblValorFechaPrestamo.Text + ". \n" +
                    "Valor del préstamo " + lblValorValorPrestamo.Text + ". \n" +
                    "Último abono realizado por valor de " + ultimoAbono + " el " + fechaUltimoAbono + ". \n" +
                    "Total pagado a capital " + lblValorValorPagadoACapital.Text + ". \n" +
                    "Su nuevo saldo en capital es de " + lblValorSaldoCapital.Text + ".";
                // Send simple SMS message to single receiver without attachments, bcc, cc etc.
                sms.SendSms(_cliente.NumeroContactoCliente.ToString(), mensaje);
            }
        }

        private void enviarSmsEstadoCuenta()
        {
        }
 
        private void BtnEnviarWhatsapp_Clicked(object sender, EventArgs e)
        {
            string myMessage = "Sr(a) usuario(a), el estado de cuenta de su préstamo con ID Número " + lblValorIdPrestamo.Text + " es el siguiente: \n" +
                    "Fecha del préstamo " + lblValorFechaPrestamo.Text + ". \n" +
                    "Valor del préstamo " + lblValorValorPrestamo.Text + ". \n" +
                    "Último abono realizado por valor de " + ultimoAbono + " el " + fechaUltimoAbono + ". \n" +
                    "Total pagado a capital " + lblValorValorPagadoACapital.Text + ". \n" +
                    "Su nuevo saldo en capital es de " + lblValorSaldoCapital.Text + ".";
            Device.OpenUri(new Uri("whatsapp://send?phone=" + _cliente.NumeroContactoCliente.ToString() + "&text=" + myMessage));
        }

    }
}
