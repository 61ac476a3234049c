/*
 * Shows cash-box figures for a date range and opens detailed loan and payment lists for either a
 * lender or one of their collectors. The constructor creates one REST client per resource and
 * binds the page to itself. OpcionDeReporte turns the collector picker's state into the filter
 * that both list pages receive. The movements handler branches on the logged role and the picker
 * selection, and confirms a base exists. It then fetches loans, payments and expenses between the
 * two dates, writes each sum into a label, and parses those labels back to compute the box total.
 * The button stays disabled for the whole run and is re-enabled on each exit path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Plugin.Messaging;
using CobranzaApp.DAL;
using CobranzaApp.SAL;

namespace CobranzaApp
{
	public partial class ReportesPage : ContentPage
	{
		/// <summary>
		/// Service clients, one per resource, created once in the constructor and reused by every
		/// handler on the page.
		/// </summary>
		private RestBases _restBases;
		private RestPagos _restPagos;
		private RestPrestamos _restPrestamos;
		private RestGastos _restGastos;
		private RestReportes _restReportes;
		private RestCobradores _restCobradores;
		/// <summary>
		/// Captured when the page object is built, so it holds the code of whoever was logged in at
		/// that moment, not at the time of a later click.
		/// </summary>
		private string codUser = Utilidades.Utilidades.CodUsuarioLogueado;
		/// <summary>
		/// Read as a list whose index matches pkrCobradores' SelectedIndex; a collector's
		/// IdCobrador is taken from the same position as the picked item, so the two must stay
		/// aligned.
		/// </summary>
		private List<Cobrador> misCobradores;
		/// <summary>
		/// Exposed as a property so the XAML can bind to it through BindingContext = this.
		/// </summary>
		public string BannerId { get; set; }

		/// <summary>
		/// The movements handler writes formatted sums into the total labels and later reads their
		/// text back as numbers, so their content feeds the final calculation, not only the
		/// display.
		/// </summary>
		private Label lblOtrosReportes, lblFechaDesde, lblFechaHasta, lblBase, lblEL, lblFechaLiquidacion, lblTotalPrestamosDia,
			lblTotalPagadoAInteres, lblTotalPagadoACapital, lblTotalPagosDia, lblTotalGastosDia, lblTotalLiquidadoDia, lblTotalNuevaCaja;
		private DatePicker fechaDesde, fechaHasta;
		private Picker pkrCobradores;
		/// <summary>
		/// Each Ver button's handler re-enables and renames its own button on every exit, which
		/// matters for btnVerMovimientos below.
		/// </summary>
		private Button btnCerrarCaja, btnInfoCapitalActual, btnInfoCarteraGeneral, btnInfoRptPagos, btnInfoRptPrestamos, btnInfoUtilidad,
			btnVerBalanceGeneral, btnVerCapitalActual, btnVerCarteraEnMiRuta, btnVerComisionPorFechas, btnVerMovimientos, btnVerPdf,
			btnVerRptCarteraPorRutas, btnVerRptPagos, btnVerRptPrestamos, btnVerUtilidad;
		/// <summary>
		/// Panels whose IsVisible the handlers switch, such as SLNuevaCaja and SLBtnCerrarCaja in
		/// the boss's own view.
		/// </summary>
		private StackLayout SLBtnCapitalActual, SLBtnCarteraGeneral, SLBtnCerrarCaja, SLBtnComision, SLBtnUtilidad, SLCarteraEnMiRuta,
			SLModuloPublicidad, SLNuevaCaja, SLRprCarteraPorRutas, SLTextoBase;

		public ReportesPage()
		{
			_restBases = new RestBases();
			_restPagos = new RestPagos();
			_restPrestamos = new RestPrestamos();
			_restGastos = new RestGastos();
			_restReportes = new RestReportes();
			_restCobradores = new RestCobradores();
			// Assigned before InitializeComponent and BindingContext so the first binding pass
			// already sees the banner id.
			BannerId = Utilidades.Utilidades.BannerId;
			InitializeComponent();
			// Binding to the page itself lets XAML bindings read page properties such as BannerId
			// directly.
			BindingContext = this;
		}

		/// <summary>
		/// What the detailed lists show: the boss alone while the collector picker is hidden;
		/// otherwise 'Ver todo', the boss or the collector picked.
		/// </summary>
		private (string opcion, int idCobrador) OpcionDeReporte()
		{
			if (!pkrCobradores.IsVisible || pkrCobradores.SelectedIndex == 1)
				return (Utilidades.Enum.OpcionesParaReportes.Jefe.ToString(), 0);
			if (pkrCobradores.SelectedIndex <= 0)
				return (Utilidades.Enum.OpcionesParaReportes.Todos.ToString(), 0);
			return (Utilidades.Enum.OpcionesParaReportes.Cobrador.ToString(), misCobradores[pkrCobradores.SelectedIndex].IdCobrador);
		}

		/// <summary>
		/// Pushes the loans list with the two picker dates and the filter; both list handlers call
		/// OpcionDeReporte, so they apply the same selection rules.
		/// </summary>
		private async void BtnVerRptPrestamos_Clicked(object sender, EventArgs e)
		{
			var (opcion, idCobrador) = OpcionDeReporte();
			await Navigation.PushAsync(new ListaRptPrestamos(fechaDesde.Date, fechaHasta.Date, opcion, idCobrador));
		}

		/// <summary>
		/// Same as the loans handler, but pushes the payments list page.
		/// </summary>
		private async void BtnVerRptPagos_Clicked(object sender, EventArgs e)
		{
			var (opcion, idCobrador) = OpcionDeReporte();
			await Navigation.PushAsync(new ListaRptPagos(fechaDesde.Date, fechaHasta.Date, opcion, idCobrador));
		}

		/// <summary>
		/// The info handlers do not await DisplayAlert; nothing follows it, so the handler returns
		/// while the alert is still open.
		/// </summary>
		void BtnInfoRptPrestamos_Clicked(object sender, EventArgs e)
		{
			DisplayAlert("Información", "Muestra la lista de los préstamos realizados entre las fechas seleccionadas, con su fecha, el cliente y el valor prestado.", "Aceptar");
		}

		void BtnInfoRptPagos_Clicked(object sender, EventArgs e)
		{
			DisplayAlert("Información", "Muestra la lista de los pagos recibidos entre las fechas seleccionadas, con su fecha, el cliente, el valor y la nota del pago.", "Aceptar");
		}

		void BtnInfoCapitalActual_Clicked(object sender, EventArgs e)
		{
			DisplayAlert("Información", "Muestra tu capital actual: tu capital inicial con los ingresos y retiros de capital que hayas registrado.", "Aceptar");
		}

		/// <summary>
		/// Box total = latest base value − loans + payments − expenses for the range, computed per
		/// branch: boss alone, one collector, whole group, boss with hidden picker, or the logged
		/// collector. For example, base 1,000,000, loans 300,000, payments 150,000 and expenses
		/// 20,000 give 830,000.
		/// </summary>
		private async void BtnVerMovimientos_Clicked(object sender, EventArgs e)
		{
			try
			{
				// Disabled first so a second tap cannot start another run while the awaits below
				// are pending; each exit path, including the catch, sets the button back.
				btnVerMovimientos.IsEnabled = false;
				btnVerMovimientos.Text = "Procesando..";

				// Exact string comparison; any other role value, including null, takes the
				// collector branch at the end.
				if(Utilidades.Utilidades.RolLogueado == "Jefe")
					{
					// A visible picker means the boss chose whose movements to see; a hidden one
					// means the boss is viewing only themselves.
					if (pkrCobradores.IsVisible == true)
					{
						#region aqui es cuando un jefe está viendo los movimientos por fecha de sí mismo y's sus cobradores
						// -1 means nothing is picked; the handler stops after the alert and moves
						// focus to the picker.
						if (pkrCobradores.SelectedIndex == -1)
						{
							await DisplayAlert("Alerta!", "Debes seleccionar sobre quién deseas ver los movimientos por fecha", "Aceptar");
							btnVerMovimientos.IsEnabled = true;
							btnVerMovimientos.Text = "Ver movimientos por fecha";
							pkrCobradores.Focus();
							return;
						}
						else if (pkrCobradores.SelectedIndex == 1)
						{
							//jefe
							#region aqui consulta por el id cobrador de la base
							DAL.RootObjectBases _rootbases = new DAL.RootObjectBases();
							// Bases created by this user; only those with IdCobrador 0 belong to
							// the boss, the rest are bases assigned to collectors.
							_rootbases = await _restBases.ObtenerBasesPorCodigoUsuarioCreador(codUser);

							if (_rootbases.success.Equals(1))
							{
								#region existe y entra por aquí
								List<DAL.Base> lstBaseEncuentra = new List<DAL.Base>();

								// Gathered only to test whether the boss has at least one base of
								// their own; an empty result and a failed call both end in the
								// same alert.
								foreach (var item in _rootbases.Bases.Where(a => a.IdCobrador == 0))
								{
									lstBaseEncuentra.Add(item);
								}

								if (lstBaseEncuentra.Count != 0)
								{
									#region ya encontró la base y va por la lista de los prestamos
									var ultimaBase = _rootbases.Bases.Where(a => a.IdCobrador == 0).OrderByDescending(b => b.IdBase).First();

									#region 1. Suma el total de los prestamos (lista de prestamos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
									DAL.RootObjectPrestamos _rootPrestamos = new DAL.RootObjectPrestamos();
									// Dates go to the service as yyyy-MM-dd; the list covers
									// everything this user created, so the sum keeps only records
									// with IdCobrador 0.
									_rootPrestamos = await _restPrestamos.ObtenerPrestamosPorFechasYCodigoUsuarioCreador(codUser, fechaDesde.Date.ToString("yyyy-MM-dd"), fechaHasta.Date.ToString("yyyy-MM-dd"));

									if (_rootPrestamos.success.Equals(1))
									{
										#region existe y entra por aquí
										decimal _totalPrestamos = 0;
										_totalPrestamos = _rootPrestamos.Prestamos.Where(a => a.IdCobrador == 0).Select(c => c.ValorPrestamo).Sum();

										// "{0:n}" uses the current culture and two decimals, e.g.
										// 1234567.891 becomes "1,234,567.89" under en-US; this
										// text is parsed back in the final calculation.
										lblTotalPrestamosDia.Text = string.Format("{0:n}", _totalPrestamos);
										#endregion
									}
									else
									{
										// A call that does not report success counts as zero, so
										// the final formula still finds a number to parse.
										lblTotalPrestamosDia.Text = "0";
									}
									#endregion

									#region 2. Suma el total de los pagos (lista de pagos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
									DAL.RootObjectPagos rptPagos = new DAL.RootObjectPagos();
									// This one fetch feeds steps 2 to 4; the later steps reuse
									// rptPagos without calling the service again.
									rptPagos = await _restPagos.ObtenerPagosPorFechaYCodigoUsuarioCreador(codUser,fechaDesde.Date.ToString("yyyy-MM-dd"),fechaHasta.Date.ToString("yyyy-MM-dd"));

									if (rptPagos.success.Equals(1))
									{
										#region existe y entra por aquí
										decimal _totalPagos = 0;
										// Adds every payment type together; steps 3 and 4 split
										// out two types from the same list, and only this total
										// enters the box formula.
										_totalPagos = rptPagos.Pagos.Where(a => a.IdCobrador == 0).Select(c => c.ValorPago).Sum();

										lblTotalPagosDia.Text = string.Format("{0:n}", _totalPagos);
										#endregion
									}
									else
									{
										lblTotalPagosDia.Text = "0";
									}
									#endregion

									#region 3. Suma el total de los pagos con tipo pago = "Pago de interés" (lista de pagos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
									// The interest and capital sums read the payments list of step 2.
									if (rptPagos.success.Equals(1))
									{
										#region existe y entra por aquí
										decimal _totalPagadoInteres = 0;
										// The match is exact, including the accent and letter
										// case; a payment whose type is spelled any other way
										// counts only in the overall total.
										_totalPagadoInteres = rptPagos.Pagos.Where(a => a.IdCobrador == 0 && a.TipoPago == "Pago de interés").Select(c => c.ValorPago).Sum();

										lblTotalPagadoAInteres.Text = string.Format("{0:n}", _totalPagadoInteres);
										#endregion
									}
									else
									{
										lblTotalPagadoAInteres.Text = "0";
									}
									#endregion

									#region 4. Suma el total de los pagos con tipo pago = "Abono a capital" (lista de pagos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
									if (rptPagos.success.Equals(1))
									{
										#region existe y entra por aquí
										decimal _totalPagadoCapital = 0;
										// As with interest, only records of type "Abono a capital"
										// for the boss are summed here.
										_totalPagadoCapital = rptPagos.Pagos.Where(a => a.IdCobrador == 0 && a.TipoPago == "Abono a capital").Select(c => c.ValorPago).Sum();

										lblTotalPagadoACapital.Text = string.Format("{0:n}", _totalPagadoCapital);
										#endregion
									}
									else
									{
										lblTotalPagadoACapital.Text = "0";
									}
									#endregion

									#region 5. Suma el total de los gastos (lista de gastos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
									DAL.RootObjectGastos _rootGastos = new DAL.RootObjectGastos();
									// Expenses are fetched by creator code like loans and
									// payments, then narrowed to IdCobrador 0.
									_rootGastos = await _restGastos.ObtenerGastosPorFechasYCodigoUsuarioCreador(codUser, fechaDesde.Date.ToString("yyyy-MM-dd"), fechaHasta.Date.ToString("yyyy-MM-dd"));

									if (_rootGastos.success.Equals(1))
									{
										#region existe y entra por aquí
										decimal _totalGastos = 0;
										_totalGastos = _rootGastos.Gastos.Where(a => a.IdCobrador == 0).Select(c => c.ValorGasto).Sum();

										lblTotalGastosDia.Text = string.Format("{0:n}", _totalGastos);
										#endregion
									}
									else
									{
										lblTotalGastosDia.Text = "0";
									}
									#endregion

									//TOTALES
									//capital inicial - totalPrestamosDelDía + total de pagos (todos los tipos) - gastos del día = Total general
									#region aquí hacemos los cálculos finales

									#region Logica de los cálculos y selección de la base (la más reciente) para hacer las operaciones para sacar los totales de caja
									var datosBase = await _restBases.ObtenerBasesPorCodigoUsuarioCreador(codUser);
									// The base with the highest IdBase among the boss's records is
									// the latest. The three totals come back from label text
									// through Convert.ToDecimal, which parses with the current
									// culture like the format did, so they carry its two-decimal
									// rounding. If this fetch yields no boss base, FirstOrDefault
									// returns null and the catch shows the error.
									decimal ValorFinalBase = datosBase.Bases.Where(a => a.IdCobrador == 0).OrderByDescending(a => a.IdBase).FirstOrDefault().ValorBase - Convert.ToDecimal(lblTotalPrestamosDia.Text) + Convert.ToDecimal(lblTotalPagosDia.Text) - Convert.ToDecimal(lblTotalGastosDia.Text);
									lblTotalLiquidadoDia.Text = string.Format("{0:n}", ValorFinalBase);

									lblFechaLiquidacion.Text = fechaHasta.Date.ToString("dd-MM-yyyy");

									lblBase.IsVisible = true;
									// The caption differs per branch: the boss's own box here, a
									// collector's base, or the group's general base.
									lblBase.Text = "Tu caja está en:";

									lblTotalLiquidadoDia.IsVisible = true;
									lblTotalLiquidadoDia.TextColor = Color.ForestGreen;

									lblEL.IsVisible = true;
									lblFechaLiquidacion.IsVisible = true;
									lblFechaLiquidacion.TextColor = Color.ForestGreen;
									lblFechaLiquidacion.Text = fechaHasta.Date.ToString("dd-MM-yyyy");
									btnVerMovimientos.IsEnabled = true;
									btnVerMovimientos.Text = "Ver movimientos por fecha";
									#endregion
									#endregion
									#endregion
								}
								else
								{
									await DisplayAlert("Alerta!", "Para ver tus movimientos por fecha, primero debes registrar tu caja inicial en el menú 'Administrar caja'", "Aceptar");
									btnVerMovimientos.IsEnabled = true;
									btnVerMovimientos.Text = "Ver movimientos por fecha";
								}
								#endregion
							}
							else
							{
								await DisplayAlert("Alerta!", "Para ver tus movimientos por fecha, primero debes registrar tu caja inicial en el menú 'Administrar caja'", "Aceptar");
								btnVerMovimientos.IsEnabled = true;
								btnVerMovimientos.Text = "Ver movimientos por fecha";
							}
							#endregion
						}
						else if (pkrCobradores.SelectedIndex > 1)
						{
							#region Aquí le mostramos sólo los movimientos por fecha de ese cobrador (jefe o cobrador) que le haya asignado base
							// The picked collector's id comes from misCobradores at the picker's
							// index.
							int _idCobrador = misCobradores[pkrCobradores.SelectedIndex].IdCobrador;

							#region aqui consulta por el id cobrador de la base
							DAL.RootObjectBases _rootbases = new DAL.RootObjectBases();
							// Asks for this collector's bases only; the loop below still keeps
							// just the records with the same id before counting.
							_rootbases = await _restBases.ObtenerBasesPorIdCobrador(_idCobrador);

							if (_rootbases.success.Equals(1))
							{
								#region existe y entra por aquí
								List<DAL.Base> lstBaseEncuentra = new List<DAL.Base>();

								foreach (var item in _rootbases.Bases.Where(a => a.IdCobrador == _idCobrador))
								{
									lstBaseEncuentra.Add(item);
								}

								if (lstBaseEncuentra.Count != 0)
								{
									#region ya encontró la base y va por la lista de los prestamos
									// Takes the highest IdBase across everything returned for this
									// collector.
									var ultimaBase = _rootbases.Bases.OrderByDescending(b => b.IdBase).First();

									#region 1. Suma el total de los prestamos (lista de prestamos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
									DAL.RootObjectPrestamos _rootPrestamos = new DAL.RootObjectPrestamos();
									// Loans and payments are still fetched under the logged boss's
									// creator code and then narrowed to the picked collector's id.
									_rootPrestamos = await _restPrestamos.ObtenerPrestamosPorFechasYCodigoUsuarioCreador(codUser, fechaDesde.Date.ToString("yyyy-MM-dd"), fechaHasta.Date.ToString("yyyy-MM-dd"));

									if (_rootPrestamos.success.Equals(1))
									{
										#region existe y entra por aquí
										decimal _totalPrestamos = 0;
										_totalPrestamos = _rootPrestamos.Prestamos.Where(a => a.IdCobrador == _idCobrador).Select(c => c.ValorPrestamo).Sum();

										lblTotalPrestamosDia.Text = string.Format("{0:n}", _totalPrestamos);
										#endregion
									}
									else
									{
										lblTotalPrestamosDia.Text = "0";
									}
									#endregion

									#region 2. Suma el total de los pagos (lista de pagos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
									DAL.RootObjectPagos rptPagos = new DAL.RootObjectPagos();
									rptPagos = await _restPagos.ObtenerPagosPorFechaYCodigoUsuarioCreador(codUser, fechaDesde.Date.ToString("yyyy-MM-dd"), fechaHasta.Date.ToString("yyyy-MM-dd"));

									if (rptPagos.success.Equals(1))
									{
										#region existe y entra por aquí
										decimal _totalPagos = 0;
										_totalPagos = rptPagos.Pagos.Where(a => a.IdCobrador == _idCobrador).Select(c => c.ValorPago).Sum();

										lblTotalPagosDia.Text = string.Format("{0:n}", _totalPagos);
										#endregion
									}
									else
									{
										lblTotalPagosDia.Text = "0";
									}
									#endregion

									#region 5. Suma el total de los gastos (lista de gastos por id cobrador) y los separa por fechas seleccionadas
									DAL.RootObjectGastos _rootGastos = new DAL.RootObjectGastos();
									// Expenses come from a per-collector query, so the sum below
									// applies no id filter.
									_rootGastos = await _restGastos.ObtenerGastosPorFechasYIdCobrador(_idCobrador, fechaDesde.Date.ToString("yyyy-MM-dd"), fechaHasta.Date.ToString("yyyy-MM-dd"));

									if (_rootGastos.success.Equals(1))
									{
										#region existe y entra por aquí
										decimal _totalGastos = 0;
										_totalGastos = _rootGastos.Gastos.Select(c => c.ValorGasto).Sum();

										lblTotalGastosDia.Text = string.Format("{0:n}", _totalGastos);
										#endregion
									}
									else
									{
										lblTotalGastosDia.Text = "0";
									}
									#endregion

									//TOTALES
									//capital inicial - totalPrestamosDelDía + total de pagos (todos los tipos) - gastos del día = Total general
									#region aquí hacemos los cálculos finales

									#region Logica de los cálculos y selección de la base (la más reciente) para hacer las operaciones para sacar los totales de caja
									var datosBase = await _restBases.ObtenerBasesPorIdCobrador(_idCobrador);
									// Same formula as the boss's view, using the collector's
									// latest base: e.g. base 200,000 − loans 80,000 + payments
									// 30,000 − expenses 5,000 = 145,000.
									decimal ValorFinalBase = datosBase.Bases.OrderByDescending(a => a.IdBase).FirstOrDefault().ValorBase - Convert.ToDecimal(lblTotalPrestamosDia.Text) + Convert.ToDecimal(lblTotalPagosDia.Text) - Convert.ToDecimal(lblTotalGastosDia.Text);
									lblTotalLiquidadoDia.Text = string.Format("{0:n}", ValorFinalBase);

									lblFechaLiquidacion.Text = fechaHasta.Date.ToString("dd-MM-yyyy");

									lblBase.IsVisible = true;
									// Unlike the boss's own view, this path shows no interest or
									// capital split; those labels keep whatever text they held.
									lblBase.Text = "Base del cobrador está en:";

									lblTotalLiquidadoDia.IsVisible = true;
									lblTotalLiquidadoDia.TextColor = Color.ForestGreen;

									lblEL.IsVisible = true;
									lblFechaLiquidacion.IsVisible = true;
									lblFechaLiquidacion.TextColor = Color.ForestGreen;
									lblFechaLiquidacion.Text = fechaHasta.Date.ToString("dd-MM-yyyy");
									btnVerMovimientos.IsEnabled = true;
									btnVerMovimientos.Text = "Ver movimientos por fecha";
									#endregion
									#endregion
									#endregion
								}
								else
								{
									await DisplayAlert("Alerta!", "Para ver los movimientos por fecha del cobrador, primero debes registrar la caja inicial del cobrador en el menú 'Administrar caja'", "Aceptar");
									btnVerMovimientos.IsEnabled = true;
									btnVerMovimientos.Text = "Ver movimientos por fecha";
								}
								#endregion
							}
							else
							{
								await DisplayAlert("Alerta!", "Para ver los movimientos por fecha del cobrador, primero debes registrar la caja inicial del cobrador en el menú 'Administrar caja'", "Aceptar");
								btnVerMovimientos.IsEnabled = true;
								btnVerMovimientos.Text = "Ver movimientos por fecha";
							}
							#endregion
							#endregion
						}
						else
						{
							#region Aquí el jefe selecciona 'todos los movimientos por fecha' de todo su grupo
							#region aqui consulta por el id cobrador de la base
							DAL.RootObjectBases _rootbases = new DAL.RootObjectBases();
							// The whole-group view still requires the boss's own base (IdCobrador
							// 0); collectors' bases are added further down.
							_rootbases = await _restBases.ObtenerBasesPorCodigoUsuarioCreador(codUser);

							if (_rootbases.success.Equals(1))
							{
								#region existe y entra por aquí
								List<DAL.Base> lstBaseEncuentra = new List<DAL.Base>();

								foreach (var item in _rootbases.Bases.Where(a => a.IdCobrador.Equals(0)))
								{
									lstBaseEncuentra.Add(item);
								}

								if (lstBaseEncuentra.Count != 0)
								{
									#region ya encontró la base y va por la lista de los prestamos
									// Picks the newest boss base from the filtered list.
									var ultimaBase = lstBaseEncuentra.OrderByDescending(b => b.IdBase).First();

									#region 1. Suma el total de los prestamos (lista de prestamos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
									DAL.RootObjectPrestamos _rootPrestamos = new DAL.RootObjectPrestamos();
									_rootPrestamos = await _restPrestamos.ObtenerPrestamosPorFechasYCodigoUsuarioCreador(codUser, fechaDesde.Date.ToString("yyyy-MM-dd"), fechaHasta.Date.ToString("yyyy-MM-dd"));

									if (_rootPrestamos.success.Equals(1))
									{
										#region existe y entra por aquí
										decimal _totalPrestamos = 0;
										// No IdCobrador filter: loans of the boss and of every
										// collector under this creator code are summed.
										_totalPrestamos = _rootPrestamos.Prestamos.Select(c => c.ValorPrestamo).Sum();

										lblTotalPrestamosDia.Text = string.Format("{0:n}", _totalPrestamos);
										#endregion
									}
									else
									{
										lblTotalPrestamosDia.Text = "0";
									}
									#endregion

									#region 2. Suma el total de los pagos (lista de pagos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
									DAL.RootObjectPagos rptPagos = new DAL.RootObjectPagos();
									rptPagos = await _restPagos.ObtenerPagosPorFechaYCodigoUsuarioCreador(codUser, fechaDesde.Date.ToString("yyyy-MM-dd"), fechaHasta.Date.ToString("yyyy-MM-dd"));

									if (rptPagos.success.Equals(1))
									{
										#region existe y entra por aquí
										decimal _totalPagos = 0;
										// Payments from the whole group, again with no id filter.
										_totalPagos = rptPagos.Pagos.Select(c => c.ValorPago).Sum();

										lblTotalPagosDia.Text = string.Format("{0:n}", _totalPagos);
										#endregion
									}
									else
									{
										lblTotalPagosDia.Text = "0";
									}
									#endregion

									#region 5. Suma el total de los gastos (lista de gastos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
									DAL.RootObjectGastos _rootGastos = new DAL.RootObjectGastos();
									_rootGastos = await _restGastos.ObtenerGastosPorFechasYCodigoUsuarioCreador(codUser, fechaDesde.Date.ToString("yyyy-MM-dd"), fechaHasta.Date.ToString("yyyy-MM-dd"));

									if (_rootGastos.success.Equals(1))
									{
										#region existe y entra por aquí
										decimal _totalGastos = 0;
										// Expenses from the whole group under this creator code.
										_totalGastos = _rootGastos.Gastos.Select(c => c.ValorGasto).Sum();

										lblTotalGastosDia.Text = string.Format("{0:n}", _totalGastos);
										#endregion
									}
									else
									{
										lblTotalGastosDia.Text = "0";
									}
									#endregion

									//TOTALES
									//capital inicial - totalPrestamosDelDía + total de pagos (todos los tipos) - gastos del día = Total general
									#region aquí hacemos los cálculos finales jefe
									lblBase.IsVisible = true;
									// The caption is set before the figures are computed; the
									// total label is filled only once the collectors' bases are
									// summed.
									lblBase.Text = "Su base general está en:";

									lblTotalLiquidadoDia.IsVisible = true;
									lblTotalLiquidadoDia.TextColor = Color.ForestGreen;

									lblEL.IsVisible = true;
									lblFechaLiquidacion.IsVisible = true;
									lblFechaLiquidacion.TextColor = Color.ForestGreen;
									lblFechaLiquidacion.Text = fechaHasta.Date.ToString("dd-MM-yyyy");

									#region aquí implementamos lo del JEFE sumando su base inicial + las bases de los cobradores
									#region inicio jefe

									decimal capInicialJefe = 0;
									// Bases are fetched again; if this call does not succeed, the
									// boss's starting capital counts as zero.
									var basesJefe = await _restBases.ObtenerBasesPorCodigoUsuarioCreador(codUser);
									if (basesJefe.success.Equals(1))
									{
										var datosBase = basesJefe.Bases.Where(a => a.IdCobrador == 0).OrderByDescending(a => a.IdBase).FirstOrDefault();

										capInicialJefe = datosBase.ValorBase;
									}
									else
									{
										capInicialJefe = 0;
									}
									#endregion

									#region capCobradores
									decimal capCobradores = 0;
									List<int> lstIdCobradores = new List<int>();
									// Only picker entries with a non-null CodigoJefe are treated
									// as collectors whose bases are added.
									foreach (var item in misCobradores.Where(a => a.CodigoJefe != null))
									{
										lstIdCobradores.Add(item.IdCobrador);
									}

									foreach (var idCobrador in lstIdCobradores)
									{
										// One awaited call per collector, in sequence. A collector
										// whose call does not succeed adds nothing, and one
										// returning an empty list makes FirstOrDefault null and
										// sends control to the catch.
										var basesCobrador = await _restBases.ObtenerBasesPorIdCobrador(idCobrador);
										if (basesCobrador.success.Equals(1))
										{
											var datosBaseCobrador = basesCobrador.Bases.OrderByDescending(a => a.IdBase).FirstOrDefault();
											// Each collector contributes the value of their newest
											// base, chosen by the highest IdBase.
											capCobradores = capCobradores + datosBaseCobrador.ValorBase ;
										}
									}
									#endregion

									// Boss base plus collectors' bases, then the group's flows:
									// e.g. 500,000 + 200,000 + 100,000 = 800,000, − loans 250,000
									// + payments 90,000 − expenses 15,000 = 625,000.
									decimal ValorFinalBase = (capInicialJefe + capCobradores) - Convert.ToDecimal(lblTotalPrestamosDia.Text) + Convert.ToDecimal(lblTotalPagosDia.Text) - Convert.ToDecimal(lblTotalGastosDia.Text);
									lblTotalLiquidadoDia.Text = string.Format("{0:n}", ValorFinalBase);
									#endregion

									btnVerMovimientos.IsEnabled = true;
									btnVerMovimientos.Text = "Ver movimientos por fecha";
									#endregion
									#endregion
								}
								else
								{
									await DisplayAlert("Alerta!", "Para ver todos los movimientos por fecha, primero debes registrar tu caja inicial y la caja inicial de tus cobradores en el menú 'Administrar caja'", "Aceptar");
									btnVerMovimientos.IsEnabled = true;
									btnVerMovimientos.Text = "Ver movimientos por fecha";
								}
								#endregion
							}
							else
							{
								await DisplayAlert("Alerta!", "Para ver todos los movimientos por fecha, primero debes registrar tu caja inicial y la caja inicial de tus cobradores en el menú 'Administrar caja'", "Aceptar");
								btnVerMovimientos.IsEnabled = true;
								btnVerMovimientos.Text = "Ver movimientos por fecha";
							}
							#endregion
							#endregion
						}
						#endregion
					}
					else if (pkrCobradores.IsVisible == false)
					{
						#region con esto le mostramos los movimientos por fecha del cobrador mismo cuándo el logueado es un jefe pero entro arriba de como 'Cobrador'
						#region aquí el jefe logueado se está viendo a sí mismo
						// This local reads the logged user now and shadows the field captured when
						// the page was built.
						string codUser = Utilidades.Utilidades.CodUsuarioLogueado;

						#region aqui consulta por el id cobrador de la base
						DAL.RootObjectBases _rootbases = new DAL.RootObjectBases();
						_rootbases = await _restBases.ObtenerBasesPorCodigoUsuarioCreador(codUser);

						if (_rootbases.success.Equals(1))
						{
							#region existe y entra por aquí
							List<DAL.Base> lstBaseEncuentra = new List<DAL.Base>();

							foreach (var item in _rootbases.Bases.Where(a => a.IdCobrador == 0))
							{
								lstBaseEncuentra.Add(item);
							}

							if (lstBaseEncuentra.Count != 0)
							{
								#region ya encontró la base y va por la lista de los prestamos
								// The newest boss base by IdBase; its FechaBase decides below
								// which panel is shown.
								var ultimaBase = _rootbases.Bases.Where(a => a.IdCobrador == 0).OrderByDescending(b => b.IdBase).First();
								#region 1. Suma el total de los prestamos (lista de prestamos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
								DAL.RootObjectPrestamos _rootPrestamos = new DAL.RootObjectPrestamos();
								_rootPrestamos = await _restPrestamos.ObtenerPrestamosPorFechasYCodigoUsuarioCreador(codUser, fechaDesde.Date.ToString("yyyy-MM-dd"), fechaHasta.Date.ToString("yyyy-MM-dd"));

								if (_rootPrestamos.success.Equals(1))
								{
									#region existe y entra por aquí
									decimal _totalPrestamos = 0;
									_totalPrestamos = _rootPrestamos.Prestamos.Where(a => a.IdCobrador == 0).Select(c => c.ValorPrestamo).Sum();

									lblTotalPrestamosDia.Text = string.Format("{0:n}", _totalPrestamos);
									#endregion
								}
								else
								{
									lblTotalPrestamosDia.Text = "0";
								}
								#endregion

								#region 2. Suma el total de los pagos (lista de pagos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
								DAL.RootObjectPagos rptPagos = new DAL.RootObjectPagos();
								rptPagos = await _restPagos.ObtenerPagosPorFechaYCodigoUsuarioCreador(codUser, fechaDesde.Date.ToString("yyyy-MM-dd"), fechaHasta.Date.ToString("yyyy-MM-dd"));

								if (rptPagos.success.Equals(1))
								{
									#region existe y entra por aquí
									decimal _totalPagos = 0;
									_totalPagos = rptPagos.Pagos.Where(a => a.IdCobrador == 0).Select(c => c.ValorPago).Sum();

									lblTotalPagosDia.Text = string.Format("{0:n}", _totalPagos);
									#endregion
								}
								else
								{
									lblTotalPagosDia.Text = "0";
								}
								#endregion

								#region 3. Suma el total de los pagos con tipo pago = "Pago de interés" (lista de pagos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
								if (rptPagos.success.Equals(1))
								{
									#region existe y entra por aquí
									decimal _totalPagadoInteres = 0;
									// Unlike the picker-visible path, steps 3 and 4 here have no
									// else, so a failed payments call leaves the interest and
									// capital labels with their earlier text.
									_totalPagadoInteres = rptPagos.Pagos.Where(a => a.IdCobrador == 0 && a.TipoPago == "Pago de interés").Select(c => c.ValorPago).Sum();

									lblTotalPagadoAInteres.Text = string.Format("{0:n}", _totalPagadoInteres);
									#endregion
								}
								#endregion

								#region 4. Suma el total de los pagos con tipo pago = "Abono a capital" (lista de pagos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
								if (rptPagos.success.Equals(1))
								{
									#region existe y entra por aquí
									decimal _totalPagadoCapital = 0;
									_totalPagadoCapital = rptPagos.Pagos.Where(a => a.IdCobrador == 0 && a.TipoPago == "Abono a capital").Select(c => c.ValorPago).Sum();

									lblTotalPagadoACapital.Text = string.Format("{0:n}", _totalPagadoCapital);
									#endregion
								}
								#endregion

								#region 5. Suma el total de los gastos (lista de gastos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
								DAL.RootObjectGastos _rootGastos = new DAL.RootObjectGastos();
								// Expenses under this creator code, narrowed to the boss's
								// records.
								_rootGastos = await _restGastos.ObtenerGastosPorFechasYCodigoUsuarioCreador(codUser, fechaDesde.Date.ToString("yyyy-MM-dd"), fechaHasta.Date.ToString("yyyy-MM-dd"));

								if (_rootGastos.success.Equals(1))
								{
									#region existe y entra por aquí
									decimal _totalGastos = 0;
									_totalGastos = _rootGastos.Gastos.Where(a => a.IdCobrador == 0).Select(c => c.ValorGasto).Sum();

									lblTotalGastosDia.Text = string.Format("{0:n}", _totalGastos);
									#endregion
								}
								else
								{
									lblTotalGastosDia.Text = "0";
								}
								#endregion

								//TOTALES
								//capital inicial - totalPrestamosDelDía + total de pagos (todos los tipos) - gastos del día = Total general
								#region aquí hacemos los cálculos finales jefe #2
								var datosBase = await _restBases.ObtenerBasesPorCodigoUsuarioCreador(codUser);
								// Computed with the same formula as the other branches, but the
								// result goes to the new-box panel.
								decimal ValorFinalBase = datosBase.Bases.Where(a => a.IdCobrador == 0).OrderByDescending(a => a.IdBase).FirstOrDefault().ValorBase - Convert.ToDecimal(lblTotalPrestamosDia.Text) + Convert.ToDecimal(lblTotalPagosDia.Text) - Convert.ToDecimal(lblTotalGastosDia.Text);

								SLNuevaCaja.IsVisible = true;
								// In this branch the computed total is written to
								// lblTotalNuevaCaja only, not to lblTotalLiquidadoDia.
								lblTotalNuevaCaja.Text = string.Format("{0:n}", ValorFinalBase);
								lblTotalNuevaCaja.TextColor = Color.ForestGreen;

								// The last closing just read decides, as the label showed it when
								// the page loaded: if it is dated today or later, the new-box panel
								// is hidden; otherwise the close-box button is shown.
								if (ultimaBase.FechaBase.Date >= DateTime.Now.Date)
								{
									SLNuevaCaja.IsVisible = false;
								}
								else
								{
									SLBtnCerrarCaja.IsVisible = true;
								}

								// lblBase is made visible without a new caption, so it shows
								// whatever text it already holds.
								lblBase.IsVisible = true;

								lblTotalLiquidadoDia.IsVisible = true;
								lblTotalLiquidadoDia.TextColor = Color.ForestGreen;

								lblEL.IsVisible = true;
								lblFechaLiquidacion.IsVisible = true;
								lblFechaLiquidacion.TextColor = Color.ForestGreen;
								lblFechaLiquidacion.Text = fechaHasta.Date.ToString("dd-MM-yyyy");

								btnVerMovimientos.IsEnabled = true;
								btnVerMovimientos.Text = "Ver movimientos por fecha";
								#endregion
								#endregion
							}
							else
							{
								await DisplayAlert("Alerta!", "Para ver tus movimientos por fecha, primero debes registrar tu caja inicial en el menú 'Administrar caja'", "Aceptar");
								btnVerMovimientos.IsEnabled = true;
								btnVerMovimientos.Text = "Ver movimientos por fecha";
							}
							#endregion
						}
						else
						{
							await DisplayAlert("Alerta!", "Para ver tus movimientos por fecha, primero debes registrar tu caja inicial en el menú 'Administrar caja'", "Aceptar");
							btnVerMovimientos.IsEnabled = true;
							btnVerMovimientos.Text = "Ver movimientos por fecha";
						}
						#endregion
						#endregion
						#endregion
					}
					}
				else
				{
					// In the collector branch, loans and payments are looked up under the boss's
					// code (CodigoJefe) and then narrowed to the logged collector's id.
					string codUser;
					int _idCobrador;
					codUser = Utilidades.Utilidades.CodigoJefe;
					_idCobrador = Utilidades.Utilidades.IdCobradorLogueado;

					#region cobrador
					#region aqui consulta por el id cobrador de la base
					DAL.RootObjectBases _rootbases = new DAL.RootObjectBases();
					// A collector's own bases, looked up by IdCobradorLogueado rather than by
					// creator code.
					_rootbases = await _restBases.ObtenerBasesPorIdCobrador(_idCobrador);

					if (_rootbases.success.Equals(1))
					{
						#region existe y entra por aquí
						List<DAL.Base> lstBaseEncuentra = new List<DAL.Base>();

						foreach (var item in _rootbases.Bases.Where(a => a.IdCobrador == _idCobrador))
						{
							lstBaseEncuentra.Add(item);
						}

						if (lstBaseEncuentra.Count != 0)
						{
							#region ya encontró la base y va por la lista de los prestamos
							// The newest base across everything returned for this collector, by
							// highest IdBase.
							var ultimaBase = _rootbases.Bases.OrderByDescending(b => b.IdBase).First();

							#region 1. Suma el total de los prestamos (lista de prestamos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
							DAL.RootObjectPrestamos _rootPrestamos = new DAL.RootObjectPrestamos();
							_rootPrestamos = await _restPrestamos.ObtenerPrestamosPorFechasYCodigoUsuarioCreador(codUser, fechaDesde.Date.ToString("yyyy-MM-dd"), fechaHasta.Date.ToString("yyyy-MM-dd"));

							if (_rootPrestamos.success.Equals(1))
							{
								#region existe y entra por aquí
								decimal _totalPrestamos = 0;
								_totalPrestamos = _rootPrestamos.Prestamos.Where(a => a.IdCobrador == _idCobrador).Select(c => c.ValorPrestamo).Sum();


								lblTotalPrestamosDia.Text = string.Format("{0:n}", _totalPrestamos);
								#endregion
							}
							else
							{
								lblTotalPrestamosDia.Text = "0";
							}
							#endregion

							#region 2. Suma el total de los pagos (lista de pagos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
							DAL.RootObjectPagos rptPagos = new DAL.RootObjectPagos();
							rptPagos = await _restPagos.ObtenerPagosPorFechaYCodigoUsuarioCreador(codUser, fechaDesde.Date.ToString("yyyy-MM-dd"), fechaHasta.Date.ToString("yyyy-MM-dd"));

							if (rptPagos.success.Equals(1))
							{
								#region existe y entra por aquí
								decimal _totalPagos = 0;
								// Keeps only this collector's payments from the boss's list; the
								// interest and capital split is not computed for collectors.
								_totalPagos = rptPagos.Pagos.Where(a => a.IdCobrador == _idCobrador).Select(c => c.ValorPago).Sum();
								lblTotalPagosDia.Text = string.Format("{0:n}", _totalPagos);
								#endregion
							}
							else
							{
								lblTotalPagosDia.Text = "0";
							}
							#endregion

							#region 5. Suma el total de los gastos (lista de gastos por id cobrador, código usuario_creador y estado = 'Activo') y los separa por fechas seleccionadas
							DAL.RootObjectGastos _rootGastos = new DAL.RootObjectGastos();
							// Expenses come from the per-collector query, so the sum needs no id
							// filter.
							_rootGastos = await _restGastos.ObtenerGastosPorFechasYIdCobrador(_idCobrador, fechaDesde.Date.ToString("yyyy-MM-dd"), fechaHasta.Date.ToString("yyyy-MM-dd"));

							if (_rootGastos.success.Equals(1))
							{
								#region existe y entra por aquí
								decimal _totalGastos = 0;
								_totalGastos = _rootGastos.Gastos.Select(c => c.ValorGasto).Sum();

								lblTotalGastosDia.Text = string.Format("{0:n}", _totalGastos);
								#endregion
							}
							else
							{
								lblTotalGastosDia.Text = "0";
							}
							#endregion

							//TOTALES
							//capital inicial - totalPrestamosDelDía + total de pagos (todos los tipos) - gastos del día = Total general
							#region aquí hacemos los cálculos finales cobrador
							#region Logica de los cálculos y selección de la base (la más reciente) para hacer las operaciones para sacar los totales de caja
							var datosBase = await _restBases.ObtenerBasesPorIdCobrador(_idCobrador);
							// Same formula using the collector's newest base: e.g. 300,000 −
							// 120,000 + 60,000 − 10,000 = 230,000.
							decimal ValorFinalBase = datosBase.Bases.OrderByDescending(a => a.IdBase).FirstOrDefault().ValorBase - Convert.ToDecimal(lblTotalPrestamosDia.Text) + Convert.ToDecimal(lblTotalPagosDia.Text) - Convert.ToDecimal(lblTotalGastosDia.Text);
							lblTotalLiquidadoDia.Text = string.Format("{0:n}", ValorFinalBase);

							lblFechaLiquidacion.Text = fechaHasta.Date.ToString("dd-MM-yyyy");

							lblBase.IsVisible = true;
							lblBase.Text = "Tu caja está en:";

							lblTotalLiquidadoDia.IsVisible = true;
							lblTotalLiquidadoDia.TextColor = Color.ForestGreen;

							lblEL.IsVisible = true;
							lblFechaLiquidacion.IsVisible = true;
							lblFechaLiquidacion.TextColor = Color.ForestGreen;
							lblFechaLiquidacion.Text = fechaHasta.Date.ToString("dd-MM-yyyy");
							btnVerMovimientos.IsEnabled = true;
							btnVerMovimientos.Text = "Ver movimientos por fecha";
							#endregion
							#endregion
							#endregion
						}
						else
						{
							await DisplayAlert("Alerta!", "Para ver tus movimientos por fecha, primero debes registrar tu caja inicial en el menú 'Administrar caja'", "Aceptar");
							btnVerMovimientos.IsEnabled = true;
							btnVerMovimientos.Text = "Ver movimientos por fecha";
						}
						#endregion
					}
					else
					{
						// When the bases call itself fails, the message asks the collector to have
						// the boss register the initial box.
						await DisplayAlert("Alerta!", "Para ver tus movimientos por fecha, pidele a tu jefe que registre tu caja inicial en el menú 'Administrar caja'", "Aceptar");
						btnVerMovimientos.IsEnabled = true;
						btnVerMovimientos.Text = "Ver movimientos por fecha";
					}
					#endregion
					#endregion
				}
				}
			catch (Exception ex)
			{
				// Any exception from the awaited services, the label parsing or a null base lookup
				// lands here. The message is shown and the button restored, while labels written
				// before the failure keep their new values.
				await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
				btnVerMovimientos.IsEnabled = true;
				btnVerMovimientos.Text = "Ver movimientos por fecha";
			}
			
		}
	}
}
