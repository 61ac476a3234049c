/*
 * Drives the cash-closing part of a reports page: it loads the latest closing balance ("base"),
 * offers per-collector views to a boss, and saves a new closing. OnAppearing resets the totals
 * through limpiarValores and then branches on the logged-in role. A collector sees their own last
 * base; a boss gets a picker of collectors, and their own base is loaded through
 * obtenerBaseDisponiblePorCodUser. BtnCerrarCaja_Clicked only proceeds once SLNuevaCaja is
 * visible, which limpiarValores hides, so movements must be recomputed after every reload. After
 * saving, it calls OnAppearing again to refresh the page.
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
    public partial class ReportesPage : ContentPage
    {
        /// <summary>
        /// Saves the computed new balance as a base dated fechaHasta, after checking that the date
        /// range lies past the last saved base and asking the user to confirm.
        /// </summary>
        private async void BtnCerrarCaja_Clicked(object sender, EventArgs e)
        {
            try
            {
                // SLNuevaCaja starts hidden after limpiarValores, so a visible panel is the only
                // sign that lblTotalNuevaCaja holds a freshly computed value.
                if (SLNuevaCaja.IsVisible == false)
                {
                    await DisplayAlert("Alerta!", "Primero debes seleccionar el botón 'Ver movimientos por fecha' para realizar los cálculos y obtener la nueva caja.", "Aceptar");
                    lblTotalLiquidadoDia.Focus();
                    return;
                }
                RootObjectBases ultimaBase = new RootObjectBases();
                Base ult_base = new Base();
                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    ultimaBase = await _restBases.ObtenerUltimaBasePorCodigoUsuarioCreador(codUser);
                }
                else
                {
                    ultimaBase = await _restBases.ObtenerUltimaBasePorIdCobrador(Utilidades.Utilidades.IdCobradorLogueado);
                }
                // First() throws when Bases is empty, and the catch block below then shows the
                // exception message instead of saving.
                ult_base = ultimaBase.Bases.First();
                // Blocks the closing if either end of the range falls on or before the last base.
                // Example: last base on day 10 with range 8–12 is rejected because 10 >= 8, while
                // range 11–12 passes both tests.
                if (ult_base.FechaBase >= fechaHasta.Date || ult_base.FechaBase >= fechaDesde.Date)
                {
                    await DisplayAlert("Alerta!", "Ya se realizó la liquidación para la fecha " + fechaHasta.Date.ToString("dd-MM-yyyy") + ", no es permitido volver a liquidar sobre una fecha igual o menor. Si desea puede modificar su última base ingresando por el menú mis bases.", "Aceptar");
                    return;
                }

                bool respuesta = await DisplayAlert("Confirmación", "¿Realmente deseas cerrar caja?, sobre ella se realizará los nuevos cálculos al ver los movimientos por fecha. Puedes consultar el historial de cierres de caja en el menú 'Administrar caja'", "Si", "No");
                if (respuesta == false)
                    return;

                // The button stays disabled while the request runs, so repeated taps cannot send a
                // second base for the same closing.
                btnCerrarCaja.IsEnabled = false;
                btnCerrarCaja.Text = "Procesando..";
                // Only a boss stores IdCobrador 0, which obtenerBaseDisponiblePorCodUser relies on
                // to tell the boss's own bases apart. A collector's base is filed under their
                // boss's code instead of their own.
                Base oBase = new Base
                {
                    ValorBase = Convert.ToDecimal(lblTotalNuevaCaja.Text),
                    FechaBase = fechaHasta.Date,
                    CodigoUsuarioCreador = Utilidades.Utilidades.RolLogueado == "Jefe" ? Utilidades.Utilidades.CodUsuarioLogueado : Utilidades.Utilidades.CodigoJefe,
                    IdCobrador = Utilidades.Utilidades.RolLogueado == "Jefe" ? 0 : Utilidades.Utilidades.IdCobradorLogueado
                };

                string resultado = await _restBases.CrearBase(oBase);

                await DisplayAlert("Confirmación", resultado, "Aceptar");

                btnCerrarCaja.IsEnabled = true;
                btnCerrarCaja.Text = "CERRAR CAJA";

                // Re-running OnAppearing hides SLNuevaCaja again and reloads the last base, so the
                // page shows the closing that was just saved.
                OnAppearing();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                btnCerrarCaja.IsEnabled = true;
                btnCerrarCaja.Text = "CERRAR CAJA";
            }
        }

        /// <summary>
        /// Rebuilds the page for the current role each time it appears. A collector sees their own
        /// last base, and a boss gets the collector picker or, with no collectors, their own base.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                limpiarValores();
                if(Utilidades.Utilidades.TipoLicencia == "pago")
                {
                    SLModuloPublicidad.IsVisible = false;
                }
                if (Utilidades.Utilidades.RolLogueado == "Cobrador")
                {
                    SLBtnCarteraGeneral.IsVisible = false;
                    SLBtnCapitalActual.IsVisible = false;
                    SLRprCarteraPorRutas.IsVisible = false;
                    SLCarteraEnMiRuta.IsVisible = true;
                    SLBtnUtilidad.IsVisible = false;
                    SLBtnComision.IsVisible = false;
                    pkrCobradores.IsVisible = false;
                    int idCobrador = Utilidades.Utilidades.IdCobradorLogueado;
                    // The collector's last base is looked up by collector id, the same call
                    // BtnCerrarCaja_Clicked uses for this role.
                    RootObjectBases bs = await _restBases.ObtenerUltimaBasePorIdCobrador(idCobrador);
                    if (bs.success == 1)
                    {
                        Base ultimaBase = new Base();
                        // The loop leaves ultimaBase as the last element of Bases. If the list is
                        // empty, it remains the newly constructed Base.
                        foreach (Base bas in bs.Bases)
                        {
                            ultimaBase = bas;
                        }
                        lblTotalLiquidadoDia.Text = ultimaBase.ValorBase.ToString();
                        // A base dated DateTime.MinValue is treated as the starting balance, so
                        // the closing-date labels are hidden for it.
                        if (ultimaBase.FechaBase == DateTime.MinValue)
                        {
                            lblBase.Text = "Tu caja inicial es:";
                            lblEL.IsVisible = false;
                            lblFechaLiquidacion.IsVisible = false;
                        }
                        else
                        {
                            lblBase.Text = "Último cierre de caja:";
                            lblEL.IsVisible = true;
                            lblFechaLiquidacion.IsVisible = true;
                            lblFechaLiquidacion.Text = ultimaBase.FechaBaseEdited.ToString();
                        }
                        // The "n" format adds group separators and two decimals for the current
                        // culture, e.g. 1500000 shows as "1,500,000.00" under en-US.
                        lblTotalLiquidadoDia.Text = string.Format("{0:n}", ultimaBase.ValorBase);
                    }
                    else
                    {
                        lblBase.IsVisible = false;
                        lblTotalLiquidadoDia.IsVisible = false;
                        lblEL.IsVisible = false;
                    }


                }
                else//Si es jefe
                {
                    string codigoUsuario = Utilidades.Utilidades.CodUsuarioLogueado;
                    RootObjectCobradores resultMisCobradores = await _restCobradores.obtenerCobradoresPorCodigoJefe(codigoUsuario);
                    if (resultMisCobradores.success == 1)
                    {
                        misCobradores = resultMisCobradores.Cobradores;
                        pkrCobradores.ItemsSource = misCobradores;
                        pkrCobradores.ItemsSource.Insert(0, new Cobrador { NombreCobrador = "Ver todo" });
                        pkrCobradores.ItemsSource.Insert(1, new Cobrador { NombreCobrador = "Jefe", IdCobrador = 0 });
                        pkrCobradores.ItemDisplayBinding = new Binding("NombreCobrador");
                        SLTextoBase.IsVisible = false;
                    }
                    else
                    {
                        pkrCobradores.IsVisible = false;
                    }

                    // The picker is hidden both for collectors and for a boss whose collector
                    // query did not succeed. Only in the boss case is the boss's own base loaded
                    // here.
                    if (pkrCobradores.IsVisible == false)//significa que es el jefe que no ha creado cobradores aún
                    {
                        // The call is not awaited, so the try block above does not catch failures
                        // that happen after its first await.
                        obtenerBaseDisponiblePorCodUser();
                    }

                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        /// <summary>
        /// Loads every base created under the boss's user code, keeps those with IdCobrador 0, and
        /// shows the one with the highest IdBase in the closing labels.
        /// </summary>
        private async void obtenerBaseDisponiblePorCodUser()
        {
            string codigoUsuario = Utilidades.Utilidades.CodUsuarioLogueado;
            List<Base> listaBases = new List<Base>();
            Base ultimaBase = new Base();
            RootObjectBases misBases = await _restBases.ObtenerBasesPorCodigoUsuarioCreador(codigoUsuario);
            // Closings only of his collectors count as none of the boss's own.
            if (misBases.success == 1 && misBases.Bases.Any(a => a.IdCobrador == 0))
            {
                foreach(var a in misBases.Bases.Where(a => a.IdCobrador == 0))
                {
                    listaBases.Add(a);
                }
                // Picks the most recent base by highest IdBase, not by FechaBase. Example: ids 3
                // and 7 give base 7 even if base 3 has a later date.
                ultimaBase = listaBases.OrderByDescending(b => b.IdBase).First();
                SLTextoBase.IsVisible = true;

                if (ultimaBase.FechaBase == DateTime.MinValue)
                {
                    lblBase.Text = "Tu caja inicial es:";
                    lblEL.IsVisible = false;
                    lblFechaLiquidacion.IsVisible = false;
                }
                else
                {
                    lblBase.IsVisible = true;
                    lblBase.Text = "Último cierre de caja:";
                    lblEL.IsVisible = true;
                    lblFechaLiquidacion.IsVisible = true;
                    lblFechaLiquidacion.Text = ultimaBase.FechaBaseEdited.ToString();
                }
                lblTotalLiquidadoDia.Text = string.Format("{0:n}", ultimaBase.ValorBase);
            }
            else
            {
                SLTextoBase.IsVisible = false;
            }
        }

        /// <summary>
        /// Clears the day totals and hides SLNuevaCaja, which forces the user to recompute
        /// movements before BtnCerrarCaja_Clicked will save anything.
        /// </summary>
        private void limpiarValores()
        {
            lblTotalPrestamosDia.Text = "0";
            lblTotalPagadoAInteres.Text = "0";
            lblTotalPagadoACapital.Text = "0";
            lblTotalPagosDia.Text = "0";
            lblTotalGastosDia.Text = "0";
            lblTotalLiquidadoDia.Text = "0";
            lblTotalLiquidadoDia.TextColor = Color.Blue;
            lblFechaLiquidacion.TextColor = Color.Blue;
            SLNuevaCaja.IsVisible = false;

        }

        private async void btnVerCarteraEnMiRuta_Clicked(object sender, EventArgs e)
        {
            await DisplayAlert("Alerta!", "Esta opción estará disponible próximamente", "Aceptar");
        }

        /// <summary>
        /// Only the boss role gets a result. The service is queried with both range ends formatted
        /// as yyyyMMdd.
        /// </summary>
        private async void btnVerUtilidad_Clicked(object sender, EventArgs e)
        {
            try
            {
                btnVerUtilidad.IsEnabled = false;
                btnVerUtilidad.Text = "Procesando..";
                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    string codigoUsuario = Utilidades.Utilidades.CodUsuarioLogueado;
                    RootObjectUtilidad resultado_Utilidad = await _restReportes.obtenerUtilidadPorCodigoUsuarioCreadorYFechas(codigoUsuario, fechaDesde.Date.ToString("yyyyMMdd"), fechaHasta.Date.ToString("yyyyMMdd"));
                    decimal utilidad = 0;
                    // Any success value other than 0 is accepted. The loop keeps the utilidad of
                    // the last entry, and with no entries the shown profit stays 0.
                    if (!resultado_Utilidad.success.Equals(0))
                    {
                        foreach (miUtilidad miutilidad in resultado_Utilidad.miUtilidad)
                        {
                            utilidad = miutilidad.utilidad;
                        }
                    }
                    await DisplayAlert("¡UTILIDAD!", "El valor de su utilidad en el rango de fechas seleccionada es de: " + string.Format("{0:n}", utilidad), "Aceptar");
                    btnVerUtilidad.IsEnabled = true;
                    btnVerUtilidad.Text = "Ver ganancias por fecha";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                btnVerUtilidad.IsEnabled = true;
                btnVerUtilidad.Text = "Ver ganancias por fecha";
            }
        }

        /// <summary>
        /// Hides the base labels and sets which buttons apply to the chosen picker entry, then
        /// reloads the boss's own base.
        /// </summary>
        private async void pkrCobradores_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                lblBase.IsVisible = false;
                lblTotalLiquidadoDia.IsVisible = false;
                lblEL.IsVisible = false;
                lblFechaLiquidacion.IsVisible = false;

                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    // Index 1 is the "Jefe" entry and -1 means nothing is selected. Closing stays
                    // possible only in those cases, since index 0 and higher indexes are views,
                    // not the boss's own cash.
                    if (pkrCobradores.SelectedIndex == 1 || pkrCobradores.SelectedIndex == -1)//Si es jefe puede cerrar caja, si no es que seleccionó un cobrador y sólo está visualizando las ganancias de ese cobrador.
                    {
                        btnCerrarCaja.IsEnabled = true;
                    }
                    else
                    {
                        btnCerrarCaja.IsEnabled = false;
                    }

                    // Commission makes sense only for a real collector, i.e. index 2 or higher.
                    if (pkrCobradores.SelectedIndex > 1)
                    {
                        btnVerComisionPorFechas.IsEnabled = true;
                    }
                    else
                    {
                        btnVerComisionPorFechas.IsEnabled = false;
                    }

                    obtenerBaseDisponiblePorCodUser();

                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        /// <summary>
        /// Adds up the chosen collector's payments in the date range and applies that collector's
        /// commission percentage to the total.
        /// </summary>
        private async void btnVerComisionPorFechas_Clicked(object sender, EventArgs e)
        {
            try
            {
                btnVerComisionPorFechas.IsEnabled = false;
                btnVerComisionPorFechas.Text = "Procesando..";

                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    // The picker's selected index is used directly as the index into
                    // misCobradores.
                    int idCobradorSeleccionado = misCobradores[pkrCobradores.SelectedIndex].IdCobrador;

                    RootObjectPagos r_pagos = await _restPagos.ObtenerPagosPorFechasYIdCobrador(idCobradorSeleccionado.ToString(), fechaDesde.Date.ToString("yyyyMMdd"), fechaHasta.Date.ToString("yyyyMMdd"));
                    string porcComisionDelCobrador = string.Empty;
                    decimal valorTotalPagos = 0, totalcomision = 0;
                    if (r_pagos.success == 1)
                    {
                        // The percentage is read from the first payment only, and the loop stops
                        // after one pass.
                        foreach (Pago pago in r_pagos.Pagos)
                        {
                            porcComisionDelCobrador = pago.PorcentajeComision;
                            break;
                        }
                    }
                    else
                    {
                        // The button is restored before the alert because the early return skips
                        // the restore at the end of the method.
                        btnVerComisionPorFechas.IsEnabled = true;
                        btnVerComisionPorFechas.Text = "Ver comisión del cobrador por fecha";
                        await DisplayAlert("Alerta!", "El cobrador aún no tiene pagos registrados para poder calcular su comisión", "Aceptar");
                        return;
                    }
                    valorTotalPagos = r_pagos.Pagos.Sum(a => a.ValorPago);
                    // The percentage string is treated as a whole-number percent. Example:
                    // payments totalling 200000 at "10" give 200000 * 10 / 100 = 20000. An
                    // unparsable string throws into the catch below.
                    totalcomision = (valorTotalPagos * Convert.ToDecimal(porcComisionDelCobrador)) / 100;


                    await DisplayAlert("¡COMISIÓN!", "El valor recaudado por " + misCobradores[pkrCobradores.SelectedIndex].NombreCobrador + " en el rango de fechas seleccionada es de " + valorTotalPagos.ToString() + ". La comisión obtenida según el porcentaje para este cobrador es " + totalcomision.ToString(), "Aceptar");

                    btnVerComisionPorFechas.IsEnabled = true;
                    btnVerComisionPorFechas.Text = "Ver comisión del cobrador por fecha";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                btnVerComisionPorFechas.IsEnabled = true;
                btnVerComisionPorFechas.Text = "Ver comisión del cobrador por fecha";
            }
        }

        /// <summary>
        /// Shows a notice only. The catch restores the button's enabled state and text if
        /// displaying the alert throws.
        /// </summary>
        private async void BtnVerCapitalActual_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                await DisplayAlert("Alerta!", "Esta opción estará disponible próximamente", "Aceptar");
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                btnVerCapitalActual.IsEnabled = true;
                btnVerCapitalActual.Text = "Ver mi capital actual";
            }
        }
    }
}
