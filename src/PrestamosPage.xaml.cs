/*
 * Registers a new loan for the client passed to the constructor. The add button checks the inputs
 * and computes the total to pay. It then sends the loan through the REST layer and reloads the
 * client's loans, taking the one with the highest IdPrestamo as the one just created. After that
 * it refreshes and saves the client's balance and opens the payments page for that loan.
 * crearFechasDePago builds the payment schedule from _prestamoGlobal and posts it against
 * ultimoPrestamo, so both must already be set by the add handler; it then stores the last date as
 * the loan's due date.
 */
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrestamosPage : ContentPage
	{
        RestPrestamos _restPrestamos;
        /// <summary>
        /// The loan most recently built by the add handler; crearFechasDePago reads its date,
        /// collection type and number of instalments.
        /// </summary>
        Prestamo _prestamoGlobal;
        RestFechasPago _restFechasPago;
        /// <summary>
        /// The client's loan with the highest IdPrestamo, fetched after creation; its id keys the
        /// payment dates and it receives the due date.
        /// </summary>
        Prestamo ultimoPrestamo;
        RestConfigInicial _restConfigInicial;
        RestClientes _restClientes;
        List<ClientesDTO> Clientes;
        Cliente ClienteGlobal;

        /// <summary>
        /// Last generated payment date; it is set in crearFechasDePago before
        /// actualizarFechaVencimientoPrestamo copies it onto ultimoPrestamo.
        /// </summary>
        DateTime fechaVencimiento;

        public string BannerId { get; set; }

        /// <summary>
        /// The cliente argument must not be null, since its IdCliente and name are read right away
        /// to fill the header fields.
        /// </summary>
        public PrestamosPage(Cliente cliente)
        {

            _restPrestamos = new RestPrestamos();
            _restFechasPago = new RestFechasPago();
            _restConfigInicial = new RestConfigInicial();
            _restClientes = new RestClientes();

            BannerId = Utilidades.Utilidades.BannerId;

            InitializeComponent();

            // Bindings in the page's XAML resolve against the page itself, so BannerId is
            // available to them.
            BindingContext = this;
            ClienteGlobal = cliente;

            agregarButton.Clicked += AgregarButton_Clicked;

            this.idClienteEntry.Text = Convert.ToString(ClienteGlobal.IdCliente);
            this.lblNombreCliente.Text = ClienteGlobal.NombreCompletoCliente;

            // Item order matters: index 0 is the only choice that shows the instalment-count entry
            // in pickerModalidadPrestamo_SelectedIndexChanged.
            pickerModalidadPrestamo.Items.Add("Pago a cuotas");
            pickerModalidadPrestamo.Items.Add("Pago a interés ó capital");

            // The selected item's text is stored as TipoCobro and later matched by exact string in
            // crearFechasDePago's switch.
            pickerTipoCobro.Items.Add("Cobro semanal");
            pickerTipoCobro.Items.Add("Cobro quincenal");
            pickerTipoCobro.Items.Add("Cobro mensual");
        }

        void VerClientesButton_Clicked(object sender, EventArgs e)
        {
        }

        async void AgregarButton_Clicked(object sender, EventArgs e)
        {
            try
            {

                // The checks run in order; the first one that fails shows an alert, focuses its
                // field and returns before the button is disabled.
                if (string.IsNullOrEmpty(valorPrestamoEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar el valor a prestar", "Aceptar");
                    valorPrestamoEntry.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(interesEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar el interés", "Aceptar");
                    interesEntry.Focus();
                    return;
                }

                if (pickerTipoCobro.SelectedIndex < 0)
                {
                    await DisplayAlert("Alerta!", "Debe seleccionar un tipo de cobro", "Aceptar");
                    pickerTipoCobro.Focus();
                    return;
                }

                // Disabling the button stops a second submission while the awaits below run; both
                // the success path and the catch turn it back on.
                agregarButton.IsEnabled = false;
                agregarButton.Text = "Procesando..";

                // Fills totalPagarValorLbl, which is parsed into TotalPagarPrestamo just below.
                CalcularValores();

                // A user with the "Jefe" role gets IdCobrador 0; any other user gets their own
                // collector id. The loan starts with EstadoPrestamo 0 and ValorCapital equal to
                // the amount lent.
                Prestamo miPrestamo = new Prestamo
                {
                    IdCliente = int.Parse(idClienteEntry.Text),
                    FechaPrestamo = fechaPrestamoDatePicker.Date,
                    ValorPrestamo = decimal.Parse(valorPrestamoEntry.Text),
                    Interes = decimal.Parse(interesEntry.Text),
                    CuotaPrestamo = decimal.Parse(cuotaValorLbl.Text),
                    TotalPagarPrestamo = decimal.Parse(totalPagarValorLbl.Text),
                    EstadoPrestamo = 0,
                    TipoCobro = pickerTipoCobro.Items[pickerTipoCobro.SelectedIndex],
                    CodigoUsuarioCreador = Utilidades.Utilidades.CodUsuarioLogueado,
                    ValorCapital = decimal.Parse(valorPrestamoEntry.Text),
                    IdCobrador = Utilidades.Utilidades.RolLogueado == "Jefe" ? 0 : Utilidades.Utilidades.IdCobradorLogueado
                };

                _prestamoGlobal = miPrestamo;

                string resultado = await _restPrestamos.CrearPrestamo(_prestamoGlobal);

                await DisplayAlert("Registro", resultado, "Aceptar");

                clientesPicker.SelectedIndex = -1;
                valorPrestamoEntry.Text = string.Empty;

                // The newest loan is picked as the highest IdPrestamo; if the list is empty,
                // FirstOrDefault leaves ultimoPrestamo null.
                RootObjectPrestamos prest = await _restPrestamos.obtenerPrestamosPorIdCliente(ClienteGlobal.IdCliente.ToString());
                ultimoPrestamo = prest.Prestamos.OrderByDescending(a => a.IdPrestamo).FirstOrDefault();

                RootObjectSaldo saldo = await _restClientes.obtenerSaldoDelCliente(this.ClienteGlobal.IdCliente.ToString());

                // Each entry overwrites the saldo, so the last one wins. Dots become commas before
                // conversion with FormatoDecimal, so "1500.50" is converted as "1500,50"; an empty
                // value gives 0.
                foreach (Saldo s in saldo.Saldo)
                {
                    ClienteGlobal.Saldo = string.IsNullOrEmpty(s.miSaldo) ? 0 : Convert.ToDecimal(s.miSaldo.Replace(".", ","), Utilidades.Utilidades.FormatoDecimal);
                }

                // Saves the client with the refreshed saldo.
                await _restClientes.ActualizarCliente(this.ClienteGlobal);

                agregarButton.IsEnabled = true;
                agregarButton.Text = "Crear préstamo";

                await this.Navigation.PushAsync(new PagosPage(ultimoPrestamo, ClienteGlobal));
            }
            catch (Exception ex)
            {
                // Any failure lands here, including a FormatException from decimal.Parse on
                // non-numeric text. The message is shown and the button is restored.
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                agregarButton.IsEnabled = true;
                agregarButton.Text = "Crear préstamo";
            }
        }

        /// <summary>
        /// Needs ultimoPrestamo to be set. Because the method is async void, callers cannot await
        /// it, and its errors appear only as an alert.
        /// </summary>
        async void actualizarFechaVencimientoPrestamo()
        {
            try
            {
                ultimoPrestamo.FechaVencimiento = fechaVencimiento;

                await _restPrestamos.ActualizarPrestamo(ultimoPrestamo);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        async void crearFechasDePago()
        {

            try
            {
                // Schedules start at the loan date, and the first payment falls one period after
                // it. For example, a weekly loan of 3 instalments made on the 1st gets the 8th,
                // 15th and 22nd.
                DateTime fechaPago = this._prestamoGlobal.FechaPrestamo;
                List<DateTime> listaFechas = new List<DateTime>();

                switch (this._prestamoGlobal.TipoCobro)
                {
                    case "Cobro diario":
                        #region logicaDiaria
                        string codUser = string.Empty;
                        int idCobrador = 0;

                        // A "Jefe" looks up config with their own code and collector 0; other
                        // users use their boss's code together with their own collector id.
                        if (Utilidades.Utilidades.RolLogueado == "Jefe")
                        {
                            codUser = Utilidades.Utilidades.CodUsuarioLogueado;
                        }
                        else
                        {
                            codUser = Utilidades.Utilidades.CodigoJefe;
                            idCobrador = Utilidades.Utilidades.IdCobradorLogueado;
                        }
                                                
                        ConfigInicial miConfig = new ConfigInicial();
                        ConfigInicial myConfigParametro = new ConfigInicial{ 
                            CodigoUsuarioCreador = codUser,
                            IdCobrador = idCobrador
                        };

                        RootObjectConfigInicial myConfigInicial = await _restConfigInicial.obtenerMiConfigInicial(myConfigParametro);
                        // Takes the first config that matches both the code and the collector id.
                        // If none matches, miConfig stays the freshly constructed instance.
                        foreach (var miConfigInicial in myConfigInicial.ConfigInicial)
                        {
                            if (miConfigInicial.CodigoUsuarioCreador == codUser && miConfigInicial.IdCobrador == idCobrador)
                            {
                                miConfig = miConfigInicial;
                                break;
                            }
                        }

                        if (miConfig.OmitirDomingos == "Y")
                        {
                            for (int i = 0; i < this._prestamoGlobal.CantidadCuotasPrestamo; i++)
                            {
                                // Each date is derived from the previous one, so the steps chain
                                // from the loan date.
                                fechaPago = Utilidades.Utilidades.obtenerDiasDePagoSinDomingo(1, fechaPago);
                                listaFechas.Add(fechaPago);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < this._prestamoGlobal.CantidadCuotasPrestamo; i++)
                            {
                                fechaPago = fechaPago.AddDays(1);
                                listaFechas.Add(fechaPago);
                            }
                        }
                        #endregion
                        break;
                    case "Cobro semanal":
                        for (int i = 0; i < this._prestamoGlobal.CantidadCuotasPrestamo; i++)
                        {
                            fechaPago = fechaPago.AddDays(7);
                            listaFechas.Add(fechaPago);
                        }
                        break;

                    case "Cobro quincenal":
                        for (int i = 0; i < this._prestamoGlobal.CantidadCuotasPrestamo; i++)
                        {
                            fechaPago = fechaPago.AddDays(15);
                            listaFechas.Add(fechaPago);
                        }
                        break;

                    case "Cobro mensual":
                        for (int i = 0; i < this._prestamoGlobal.CantidadCuotasPrestamo; i++)
                        {
                            // Months are fixed 30-day steps, not calendar months: from the 15th of
                            // a 31-day month, the next payment lands on the 14th.
                            fechaPago = fechaPago.AddDays(30);
                            listaFechas.Add(fechaPago);
                        }
                        break;
                }

                string fechas = string.Empty;


                foreach (DateTime item in listaFechas)
                {
                    // Each date is prefixed by a comma, so the string starts with one; two dates
                    // give ",yyyy-MM-dd,yyyy-MM-dd".
                    fechas += "," + string.Format("{0:yyyy-MM-dd}", item);
                }

                FechasPago myFechasPago = new FechasPago()
                {
                    IdPrestamo = this.ultimoPrestamo.IdPrestamo,
                    Fechas = fechas,
                };

                // If TipoCobro matches no case or there are zero instalments, the list is empty
                // and Last() throws; the catch below then shows the error.
                this.fechaVencimiento = listaFechas.Last();

                await this._restFechasPago.CrearFechasPago(myFechasPago);

                // Not awaited, so this method can finish before the due-date update completes.
                actualizarFechaVencimientoPrestamo();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // A "pago" license hides the advertising section.
                if (Utilidades.Utilidades.TipoLicencia == "pago")
                    this.SLModuloPublicidad.IsVisible = false;
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        void loadClientes()
        {
            try
            {

                // The DataAccess instance is disposed as soon as the list is read.
                using (DataAccess dataAccess = new DataAccess())
                {
                    Clientes = dataAccess.GetClientes();
                }

                // Clearing first keeps repeated calls from duplicating names. Picker indexes then
                // match the positions in Clientes.
                clientesPicker.Items.Clear();
                foreach (var miCliente in Clientes)
                {
                    this.clientesPicker.Items.Add(miCliente.NombreCompletoCliente);
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        void CalcularValores()
        {
            // Interest is a flat percentage of the amount: lending 1000 at 20 gives 200 of
            // interest and a total of 1200. Only the total label is written here.
            decimal valorInteres = Convert.ToDecimal(this.valorPrestamoEntry.Text) * Convert.ToDecimal(this.interesEntry.Text) / 100;
            decimal totalApagar = Convert.ToDecimal(this.valorPrestamoEntry.Text) + valorInteres;

            this.totalPagarValorLbl.Text = totalApagar.ToString();
        }

        void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Pushes the menu onto the navigation stack without awaiting it.
            this.Navigation.PushAsync(new MenuPage());
        }

        void pickerModalidadPrestamo_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Index 0 ("Pago a cuotas") shows the instalment entry; any other index, including
                // -1 with nothing selected, hides it.
                switch (pickerModalidadPrestamo.SelectedIndex)
                {
                    case 0:
                        cantidadCuotasEntry.IsVisible = true;
                        break;

                    default:
                        cantidadCuotasEntry.IsVisible = false;
                        break;
                }
            }
            catch(Exception ex)
            { 
                DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }
    }
}
