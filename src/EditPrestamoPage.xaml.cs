/*
 * Edits or deletes one loan of a client. The constructor keeps the received loan and client and
 * fills the collection-type picker, and each OnAppearing copies the loan into the form fields.
 * Updating validates the entries, recomputes the total, saves the loan and moves on to PagosPage.
 * It then, without waiting, rebuilds the payment dates, stores them, takes the last one as the due
 * date, saves the loan again and refreshes the client's balance. Deleting checks the state switch
 * and the paid sum, removes the loan and its payments, leaves the page and refreshes the balance.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CobranzaApp
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class EditPrestamoPage : ContentPage
	{
		RestPrestamos _restPrestamos = new RestPrestamos();
		RestPagos _restPagos = new RestPagos();
        RestConfigInicial _restConfigInicial = new RestConfigInicial();
        RestFechasPago _restFechasPago = new RestFechasPago();
        /// <summary>
        /// Holds the fetched payment dates. consultaYActualizarFechaVencimientoPrestamo fetches
        /// into it only while its success is 0, so once a fetch returns a nonzero success, later
        /// calls on this page use that stored answer.
        /// </summary>
        RootObjectFechasPago rptFechasP = new RootObjectFechasPago();

        /// <summary>
        /// Set by BtnActualizarPrestamo_Clicked to the loan just saved; actualizarFechasDePago and
        /// consultaYActualizarFechaVencimientoPrestamo read and change it, so they work only after
        /// an update has run.
        /// </summary>
        private Prestamo _prestamoGlobal;

		private Cliente _cliente;
		/// <summary>
		/// Due date carried into every update; it starts as the received loan's and is replaced by
		/// the last computed payment date.
		/// </summary>
		private DateTime _fechaVencimiento;
		/// <summary>
		/// The loan as received; cargarControles refills the form from it, and its IdPrestamo and
		/// EstadoPrestamo are kept on update.
		/// </summary>
		Prestamo prestamo;

        RestClientes _restClientes = new RestClientes();

		public EditPrestamoPage (Prestamo prestamoRecibido, Cliente clienterecibido)
		{
			InitializeComponent ();
			prestamo = prestamoRecibido;
			//levantar la  info
			_cliente = clienterecibido;
			_fechaVencimiento = prestamoRecibido.FechaVencimiento;
			//Eventos
            btnEliminarPrestamo.Clicked += BtnEliminarPrestamo_Clicked;
            btnActualizarPrestamo.Clicked += BtnActualizarPrestamo_Clicked;

            //cargar los pickers
            pickerTipoCobro.Items.Add("Cobro semanal");
            pickerTipoCobro.Items.Add("Cobro quincenal");
            pickerTipoCobro.Items.Add("Cobro mensual");
		}

        /// <summary>
        /// Checks the amount, the interest and the picker in turn, stopping at the first gap with
        /// an alert and focus. The button stays disabled while it works and is re-enabled after
        /// both success and error.
        /// </summary>
        private async void BtnActualizarPrestamo_Clicked(object sender, EventArgs e)
        {
           
            try
			{
				if (String.IsNullOrEmpty(valorPrestamoEntry.Text))
				{
					await DisplayAlert("Alerta", "Debe ingresar el valor del préstamo", "Aceptar");
					valorPrestamoEntry.Focus();
					return;
				}
				else if (String.IsNullOrEmpty(interesEntry.Text))
				{
					await DisplayAlert("Alerta", "Debe ingresar el interés del préstamo", "Aceptar");
					interesEntry.Focus();
					return;
                }
                else if (pickerTipoCobro.SelectedIndex == -1)
                {
                    await DisplayAlert("Alerta!", "Debe seleccionar un tipo de cobro", "Cliente");
                    pickerTipoCobro.Focus();
                    return;
                }
                btnActualizarPrestamo.IsEnabled = false;
                btnActualizarPrestamo.Text = "Procesando..";

                // Must run first: it writes the total label that TotalPagarPrestamo parses just
                // below.
                CalcularValores();
                // ValorCapital takes the same amount as ValorPrestamo, and FechaVencimiento is the
                // one held on the page, not recomputed here.
                Prestamo miPrestamo = new Prestamo
                {
                    IdPrestamo = prestamo.IdPrestamo,
                    IdCliente = int.Parse(idClienteEntry.Text),
                    FechaPrestamo = fechaPrestamoDatePicker.Date,
                    ValorPrestamo = decimal.Parse(valorPrestamoEntry.Text.Replace('.',','), Utilidades.Utilidades.FormatoDecimal),
                    Interes = decimal.Parse(interesEntry.Text.Replace('.', ','), Utilidades.Utilidades.FormatoDecimal),
                    CantidadCuotasPrestamo = int.Parse(cantidadCuotasEntry.Text),
                    CuotaPrestamo = decimal.Parse(cuotaValorLbl.Text),
                    TotalPagarPrestamo = decimal.Parse(totalPagarValorLbl.Text.Replace('.', ','), Utilidades.Utilidades.FormatoDecimal),
                    TipoCobro = pickerTipoCobro.Items[pickerTipoCobro.SelectedIndex],
                    ValorCapital = decimal.Parse(valorPrestamoEntry.Text.Replace('.', ','), Utilidades.Utilidades.FormatoDecimal),
                    FechaVencimiento = _fechaVencimiento,
                    EstadoPrestamo = prestamo.EstadoPrestamo
				};
                _prestamoGlobal = miPrestamo;


				// The message the service returns is shown as it is.
				var mensajeActualizado = await _restPrestamos.ActualizarPrestamo(_prestamoGlobal);
				await DisplayAlert("Confirmación", mensajeActualizado, "Aceptar");
                // Removes this page and the one below it once PagosPage is pushed over them, so
                // neither appears again and returning from PagosPage skips both.
                var anteriores = Navigation.NavigationStack.Skip(Navigation.NavigationStack.Count - 2).ToList();
				await Navigation.PushAsync(new PagosPage(miPrestamo, _cliente));
                foreach (var pagina in anteriores)
                    Navigation.RemovePage(pagina); //Remueve la página que tenemos en el stack para evitar que aparezcan muchas pantallas de informe

                btnActualizarPrestamo.IsEnabled = true;
                btnActualizarPrestamo.Text = "Actualizar datos del préstamo";

                // Not awaited, so the date rebuild goes on after the page has been removed from
                // the stack, and its errors are reported through its own catch.
                actualizarFechasDePago();
            }
			catch (Exception ex)
			{
				await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                btnActualizarPrestamo.IsEnabled = true;
                btnActualizarPrestamo.Text = "Actualizar datos del préstamo";
            }
        }

        /// <summary>
        /// Builds one payment date per quota by stepping from the loan date, so the first date is
        /// one step after the loan day. Example: 3 weekly quotas give the loan date plus 7, 14 and
        /// 21 days.
        /// </summary>
        private async void actualizarFechasDePago()
        {
            try
            {
                var fechaPago = _prestamoGlobal.FechaPrestamo;
                var listaFechas = new List<DateTime>();
                switch (_prestamoGlobal.TipoCobro)
                {
                    case "Cobro diario":
                        var codUser = string.Empty;
                        var idCobrador = 0;

                        //Se consultla la configuración inicial para ver si los domingos se omiten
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
                        var configuraciones = new ConfigInicial
                        {
                            CodigoUsuarioCreador = codUser,
                            IdCobrador = idCobrador
                        };
                        var rptConfig = await _restConfigInicial.obtenerMiConfigInicial(configuraciones);
                        // If no element matches, miConfig stays a new ConfigInicial, and only an
                        // OmitirDomingos of "Y" selects the branch that uses the Sunday-skipping
                        // helper.
                        foreach(var elemento in rptConfig.ConfigInicial)
                        {
                            if(elemento.CodigoUsuarioCreador == codUser && elemento.IdCobrador == idCobrador)
                            {
                                miConfig = elemento;
                                break;
                            }
                        }



                        if (miConfig.OmitirDomingos == "Y")
                        {
                            // CantidadCuotasPrestamo is the loan's quota count, kept by the update.
                            for (int i = 0; i < _prestamoGlobal.CantidadCuotasPrestamo; i++)
                            {
                                // Advances one payment day from the previous date through the
                                // shared helper, one step per quota.
                                fechaPago = Utilidades.Utilidades.obtenerDiasDePagoSinDomingo(1, fechaPago);
                                listaFechas.Add(fechaPago);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < _prestamoGlobal.CantidadCuotasPrestamo; i++)
                            {
                                fechaPago = fechaPago.AddDays(1);
                                listaFechas.Add(fechaPago);
                            }
                        }
                        break;
                    case "Cobro semanal":
                        for (int i = 0; i < _prestamoGlobal.CantidadCuotasPrestamo; i++)
                        {
                            fechaPago = fechaPago.AddDays(7);
                            listaFechas.Add(fechaPago);
                        }
                        break;
                    case "Cobro quincenal":
                        for (int i = 0; i < _prestamoGlobal.CantidadCuotasPrestamo; i++)
                        {
                            fechaPago = fechaPago.AddDays(15);
                            listaFechas.Add(fechaPago);
                        }
                        break;
                    case "Cobro mensual":
                        for (int i = 0; i < _prestamoGlobal.CantidadCuotasPrestamo; i++)
                        {
                            // A month is taken as 30 days, so the dates drift away from calendar
                            // month days.
                            fechaPago = fechaPago.AddDays(30);
                            listaFechas.Add(fechaPago);
                        }
                        break;
                }

                // Each date gets a comma before it, so two dates give ",yyyy-MM-dd,yyyy-MM-dd"; a
                // TipoCobro matching no case leaves the string empty.
                var cadenaFechas = string.Empty;

                foreach (var fecha in listaFechas)
                    cadenaFechas = cadenaFechas + "," + string.Format("{0:yyyy-MM-dd}", fecha);

                var fPago = new FechasPago
                {
                    IdPrestamo = (_prestamoGlobal.IdPrestamo),
                    Fechas = cadenaFechas
                };

                // The dates are stored before the due-date step runs, so that step can read them
                // back.
                await _restFechasPago.ActualizarFechasPago(fPago);
                consultaYActualizarFechaVencimientoPrestamo();


            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        /// <summary>
        /// Reads the stored dates for the loan, takes the last one as the due date, saves the loan
        /// a second time with it and then refreshes the client's balance.
        /// </summary>
        private async void consultaYActualizarFechaVencimientoPrestamo()
        {
            try
            {
                //FECHAS DE PAGOS
                if (rptFechasP.success == 0)
                { 
                    rptFechasP = await _restFechasPago.obtenerFechasPagoPorIdPrestamo(_prestamoGlobal.IdPrestamo);
                }
                var fechas = string.Empty;
                // Asked once: with no dates stored the list is empty and the due date stays.
                foreach (var fechasPago in rptFechasP.FechasPago ?? new List<FechasPago>())
                {
                    fechas = fechasPago.Fechas;
                }
                // The stored string begins with a comma, so the first element is empty; only the
                // last element is used, as the due date. With no date there the due date stays.
                var fechasPagoLista = fechas.Split(',');
                if (!string.IsNullOrEmpty(fechasPagoLista.Last()))
                    _fechaVencimiento = Convert.ToDateTime(fechasPagoLista.Last());
                _prestamoGlobal.FechaVencimiento = _fechaVencimiento;
                // This second save sends every field of _prestamoGlobal, so the values from the
                // first update go again along with the new due date.
                await _restPrestamos.ActualizarPrestamo(_prestamoGlobal);
                await actualizarSaldoEnCliente();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

		/// <summary>
		/// Empties the amount, interest and quota entries; the date, picker and switch keep their
		/// values.
		/// </summary>
		private void limpiarControles()
		{
			valorPrestamoEntry.Text = string.Empty;
			interesEntry.Text = string.Empty;
			cantidadCuotasEntry.Text = string.Empty;
		}

        //Se calcula conmo modalidad de pago el interes
		private void CalcularValores()
		{
            // Total is amount plus amount × rate / 100; with 1000 and 10, valorInteres is 100 and
            // the label shows 1100. Dots in the text become commas before parsing with the shared
            // decimal format.
            decimal valorInteres = Convert.ToDecimal(valorPrestamoEntry.Text.Replace('.', ','), Utilidades.Utilidades.FormatoDecimal) * Convert.ToDecimal(interesEntry.Text.Replace('.', ','), Utilidades.Utilidades.FormatoDecimal) / 100;
			decimal totalPagar = Convert.ToDecimal(valorPrestamoEntry.Text.Replace('.', ','), Utilidades.Utilidades.FormatoDecimal) + valorInteres;
			// Written with the default decimal ToString; the update handler reads it back after
			// swapping dots for commas.
			totalPagarValorLbl.Text = totalPagar.ToString();
		}

        private void CalcularValoresModalidadPagoAInteresOCapital()
        {

        }

		/// <summary>
		/// Copies the held loan into the controls. OnAppearing calls it each time, so fields edited
		/// but not saved go back to the loan's values when the page shows again.
		/// </summary>
		private async void cargarControles()
		{
			try
			{
				idClienteEntry.Text = prestamo.IdCliente.ToString();
				fechaPrestamoDatePicker.Date = prestamo.FechaPrestamo;
				valorPrestamoEntry.Text = prestamo.ValorPrestamo.ToString();
				interesEntry.Text = prestamo.Interes.ToString();
				cantidadCuotasEntry.Text = prestamo.CantidadCuotasPrestamo.ToString();
                //cargar el picker el tipo de cobro
                switch (prestamo.TipoCobro)
                {
                    case "Cobro semanal":
                        pickerTipoCobro.SelectedIndex = 0;
                        break;
                    case "Cobro quincenal":
                        pickerTipoCobro.SelectedIndex = 1;
                        break;
                    case "Cobro mensual":
                        pickerTipoCobro.SelectedIndex = 2;
                        break;
                }
				// The switch is on only for EstadoPrestamo 1, and the delete handler reads it.
				estadoPrestamoSwitch.IsToggled = prestamo.EstadoPrestamo == 1 ? true : false;
			}
			catch (Exception ex)
			{
				await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
			}
		}

		/// <summary>
		/// Deletion goes ahead when the switch is on or the recorded payments sum to 0 or less;
		/// when the payments query's success is not 1 the sum stays 0, so it goes ahead then as
		/// well.
		/// </summary>
		private async void BtnEliminarPrestamo_Clicked(object sender, EventArgs e)
		{
			try
			{
                btnEliminarPrestamo.IsEnabled = false;
                btnEliminarPrestamo.Text = "Procesando..";

                decimal sumaPagos = 0;
                var rptPagos = await _restPagos.obtenerPagosPorIdPrestamo(prestamo.IdPrestamo.ToString());
                if (rptPagos.success == 1)
                {
                    sumaPagos = rptPagos.Pagos.Sum(pago => pago.ValorPago);
                }

                if (estadoPrestamoSwitch.IsToggled || sumaPagos <= 0)
                {
					var preguntaEliminarPrestamo = await DisplayAlert("Confirmación", "¿Desea eliminar el préstamo? también serán eliminados los pagos asociados a este préstamo. No quedará registro alguno de los pagos ni de este préstamo.", "Si", "No");
					if (!preguntaEliminarPrestamo)
					{
                        btnEliminarPrestamo.IsEnabled = true;
                        btnEliminarPrestamo.Text = "Eliminar préstamo";
                        return;
                    }
					// The loan is deleted before its payments, and each step shows the service's
					// message.
					var mensajeEliminarPrestamo = await _restPrestamos.EliminarPrestamo(prestamo);
					await DisplayAlert("Eliminación", mensajeEliminarPrestamo, "Aceptar");

					var mensajeEliminarPagos = await _restPagos.EliminarPagosPorIdPrestamo(prestamo);
					await DisplayAlert("Eliminación", mensajeEliminarPagos, "Aceptar");

                    // Removes the page below this one and then pops this one, so the user goes
                    // back two levels.
                    Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]); //Remueve la página que tenemos en el stack para evitar que aparezcan muchas pantallas de informe
					await Navigation.PopAsync();
					// Called after the page has been popped; its errors reach the catch below.
					await actualizarSaldoEnCliente();
                }
				else
				{
					await DisplayAlert("Alerta!", "Para eliminar un préstamo, ya debe estar cancelado o debe eliminar primero todos sus abonos.", "Aceptar");
                    btnEliminarPrestamo.IsEnabled = true;
                    btnEliminarPrestamo.Text = "Eliminar préstamo";

                }
            }
			catch (Exception ex)
			{
				await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                btnEliminarPrestamo.IsEnabled = true;
                btnEliminarPrestamo.Text = "Eliminar préstamo";
			}
		}

		protected override void OnAppearing()
		{
			try
			{
				base.OnAppearing();
				cargarControles();
				// Collectors still see the form but get no button to update or delete.
				if (Utilidades.Utilidades.RolLogueado == "Cobrador")
				{

					btnEliminarPrestamo.IsVisible = false;
                    btnActualizarPrestamo.IsVisible = false;
				}
			}
			catch (Exception ex)
			{
				DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
			}
		}

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Pushes a new MenuPage onto the stack without awaiting.
            Navigation.PushAsync(new MenuPage());
        }

        private void pickerModalidadPrestamo_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// Index 0 shows the quota count block; any other choice hides it.
				if (pickerModalidadPrestamo.SelectedIndex == 0)
				{
					SLCantidadCuotas.IsVisible = true;
				}
				else
				{
					SLCantidadCuotas.IsVisible = false;
				}
			}
			catch (Exception ex)
			{
				DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
			}
		}

		/// <summary>
		/// Asks the service for the client's balance, stores it on the held client and saves the
		/// client. It returns a Task so callers can await it and catch its errors.
		/// </summary>
		private async Task actualizarSaldoEnCliente()
		{
			var rptSaldoCliente = await _restClientes.obtenerSaldoDelCliente(_cliente.IdCliente.ToString());
            foreach (var elemento in rptSaldoCliente.Saldo)
            {
                // With several records the last one's balance wins, and an empty balance counts
                // as 0.
                _cliente.Saldo = string.IsNullOrEmpty(elemento.miSaldo) ? 0 : Convert.ToDecimal(elemento.miSaldo.Replace(".",","), Utilidades.Utilidades.FormatoDecimal);
            }
            await _restClientes.ActualizarCliente(_cliente);
		}
	}
}
