/*
 * Shows the loan report for a date range and option chosen before this page is pushed. The
 * constructor only stores these inputs and sets up the list template. The service call happens in
 * OnAppearing, which picks a user code by role, calls ObtenerRptPrestamos with both dates as
 * yyyyMMdd, then filters the rows by creator code and collector and sorts them by IdPrestamo. When
 * the service does not report success, the page shows an alert and pops itself off the navigation
 * stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListaRptPrestamos : ContentPage
    {
        private RestReportes _restReportes;
        private DateTime FechaPrestamoDesde;
        private DateTime FechaPrestamoHasta;
        private string _opcion = string.Empty;
        private int? _MiIdCobrador;

        public ListaRptPrestamos(DateTime FechaDesde, DateTime FechaHasta, string opcion, int MiIdCobrador)
        {
            _restReportes = new RestReportes();

            FechaPrestamoDesde = FechaDesde;

            FechaPrestamoHasta = FechaHasta;

            _opcion = opcion;
            _MiIdCobrador = MiIdCobrador;

            InitializeComponent();
            listaListViewRpt.ItemTemplate = new DataTemplate(typeof(ListaRptPrestamosDetalleTemplate));
            // Uneven rows let each report item take the height its multi-row template needs
            // instead of one fixed row height.
            listaListViewRpt.HasUnevenRows = true;
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // The refresh indicator stays on during the fetch and is switched off on both the
                // normal path and in the catch block.
                listaListViewRpt.IsRefreshing = true;


                var rolLogueado = Utilidades.Utilidades.RolLogueado;

                if (rolLogueado == Utilidades.Enum.Roles.Jefe.ToString())
                {
                    var codUser = Utilidades.Utilidades.CodUsuarioLogueado;

                    List<rptPrestamo> itemsSourceRptPrestamos = new List<rptPrestamo>();

                    // The dates are sent as four-digit year, two-digit month and two-digit day
                    // with no separators. Any time of day in the DateTime values is dropped.
                    var resultRptPrestamos = await _restReportes.ObtenerRptPrestamos(codUser, FechaPrestamoDesde.ToString("yyyyMMdd"), FechaPrestamoHasta.ToString("yyyyMMdd"));

                    if (resultRptPrestamos.success == 1)
                    {
                        itemsSourceRptPrestamos = resultRptPrestamos.rptPrestamos;

                        if (_opcion == Utilidades.Enum.OpcionesParaReportes.Todos.ToString())
                            listaListViewRpt.ItemsSource = itemsSourceRptPrestamos.Where(a => a.CodigoUsuarioCreador == codUser).OrderBy(a => a.IdPrestamo);
                        else
                            listaListViewRpt.ItemsSource = itemsSourceRptPrestamos.Where(a => a.CodigoUsuarioCreador == codUser && a.IdCobrador == _MiIdCobrador).OrderBy(a => a.IdPrestamo);
                    }
                    else
                    {
                        await DisplayAlert("Alerta!", "No existen préstamos entre las fechas seleccionadas", "Aceptar");
                        await Navigation.PopAsync();
                    }
                }
                else
                {
                    // Other roles query with their boss's code and keep only rows for the
                    // logged-in collector. The constructor's option and collector id have no
                    // effect in this branch.
                    var codJefe = Utilidades.Utilidades.CodigoJefe;
                    var _idCobrador = Utilidades.Utilidades.IdCobradorLogueado;

                    List<rptPrestamo> itemsSourceRptPrestamos = new List<rptPrestamo>();

                    var resultRptPrestamos = await _restReportes.ObtenerRptPrestamos(codJefe, FechaPrestamoDesde.ToString("yyyyMMdd"), FechaPrestamoHasta.ToString("yyyyMMdd"));

                    if (resultRptPrestamos.success == 1)
                    {
                        itemsSourceRptPrestamos = resultRptPrestamos.rptPrestamos;
                        listaListViewRpt.ItemsSource = itemsSourceRptPrestamos.Where(a => a.CodigoUsuarioCreador == codJefe && a.IdCobrador == _idCobrador).OrderBy(a => a.IdPrestamo);
                    }
                    else
                    {
                        await DisplayAlert("Alerta!", "No existen préstamos entre las fechas seleccionadas", "Aceptar");
                        await Navigation.PopAsync();
                    }
                }

                listaListViewRpt.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                listaListViewRpt.IsRefreshing = false;
                // An exception from the service call or from navigation ends up here and is shown
                // as an alert, and the page stays open.
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }
    }
}
