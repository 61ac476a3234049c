/*
 * Handles the cash-close button on the reports page. It requires that the new cash total has
 * already been calculated and shown, then fetches the latest saved base for the logged-in user. If
 * that base's date is not earlier than the selected dates, the close is refused. Otherwise, after
 * the user confirms, it saves a new base holding the calculated total and reloads the page.
 */
using CobranzaApp.DAL;
using CobranzaApp.Utilidades;
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReportesPage : ContentPage
	{
        private async void ceCerrarBase_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The new-cash panel only becomes visible after the per-date movements view fills
                // lblTotalNuevaCaja, which is the value saved below.
                if (SLNuevaCaja.IsVisible == false)
                {
                    await DisplayAlert("Alerta!", "Primero debes seleccionar el botón 'Ver movimientos por fecha' para realizar los cálculos y obtener la nueva caja.", "Aceptar");
                    lblTotalLiquidadoDia.Focus();
                    return;
                }

                RootObjectBases devuelveListaBases = new RootObjectBases();
                Base base_;
                // A "Jefe" looks up bases by creator code, and any other role by collector id.
                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    devuelveListaBases = await _restBases.ObtenerUltimaBasePorCodigoUsuarioCreador(codUser);
                    // First() throws on an empty list, so a user with no earlier base reaches the
                    // catch block.
                    base_ = devuelveListaBases.Bases.First();
                }
                else
                {
                    devuelveListaBases = await _restBases.ObtenerUltimaBasePorIdCobrador(Utilidades.Utilidades.IdCobradorLogueado);
                    base_ = devuelveListaBases.Bases.First();
                }
                

                // Example: with a last base on the 10th, a start date of the 8th and an end date
                // of the 12th, 10 >= 8, so the close is refused even though the end date is later.
                if (base_.FechaBase >= fechaHasta.Date || base_.FechaBase >= fechaDesde.Date)
                {
                    await DisplayAlert("Alerta!", "Ya se realizó la liquidación para la fecha " + fechaHasta.Date.ToString("dd-MM-yyyy") + ", no es permitido volver a liquidar sobre una fecha igual o menor. Si desea puede modificar su última base ingresando por el menú mis bases.", "Aceptar");
                    return;
                }

                bool result = await DisplayAlert("Confirmación", "¿Realmente deseas cerrar caja?, sobre ella se realizará los nuevos cálculos al ver los movimientos por fecha. Puedes consultar el historial de cierres de caja en el menú 'Administrar caja'", "Si", "No");

                if (result)
                {
                    //mostramos que está procesando..
                    btnCerrarCaja.IsEnabled = false;
                    btnCerrarCaja.Text = "Procesando..";

                    // Convert.ToDecimal throws if the label text is not numeric. A collector's
                    // base is filed under their boss's code, while a "Jefe" base gets IdCobrador
                    // 0.
                    Base base__ = new Base()
                    {
                        ValorBase = Convert.ToDecimal(lblTotalNuevaCaja.Text),
                        FechaBase = fechaHasta.Date,
                        CodigoUsuarioCreador = Utilidades.Utilidades.RolLogueado == "Jefe" ? Utilidades.Utilidades.CodUsuarioLogueado : Utilidades.Utilidades.CodigoJefe,
                        IdCobrador = Utilidades.Utilidades.RolLogueado == "Jefe" ? 0 : Utilidades.Utilidades.IdCobradorLogueado
                    };

                    string mensaje = await _restBases.CrearBase(base__);

                    await DisplayAlert("Confirmación", mensaje, "Aceptar");

                    btnCerrarCaja.IsEnabled = true;
                    btnCerrarCaja.Text = "CERRAR CAJA";

                    // Reloads the page data so later calculations use the base that was just
                    // created.
                    OnAppearing();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message + "", "Aceptar");

                // The button may have been disabled before the exception, so it is re-enabled
                // here.
                btnCerrarCaja.IsEnabled = true;
                btnCerrarCaja.Text = "CERRAR CAJA";
            }
        }
    }
}
