/*
 * Lists the payments report for a date range, narrowed to the entries that belong to the logged-in
 * user. The constructor stores the range, option and collector id. OnAppearing formats both dates
 * as yyyyMMdd, fetches the report through RestReportes, filters it on the client, sorts it
 * ascending by IdPago and binds it to rows built by ListaRptPagosDetalleTemplate. A "Jefe" queries
 * with his own user code, and any other role queries with its boss's code and sees only its own
 * collector id. A failed result shows an alert and pops the page.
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
    public partial class ListaRptPagos : ContentPage
    {
        private string _opcion = string.Empty;

        private RestReportes _restReportes;
        DateTime FechaPagoDesde,FechaPagoHasta;
        int? _MiIdCobrador;

        public ListaRptPagos(DateTime FechaDesde,DateTime FechaHasta, string opcion, int MiIdCobrador)
        {
            _restReportes = new RestReportes();
            this.FechaPagoDesde = FechaDesde;
            this.FechaPagoHasta = FechaHasta;
            _opcion = opcion;
            this._MiIdCobrador = MiIdCobrador;
            InitializeComponent();
            listaListViewRpt.ItemTemplate = new DataTemplate(typeof(CobranzaApp.ListaRptPagosDetalleTemplate));
            listaListViewRpt.HasUnevenRows = true;
        }

        protected async override void OnAppearing()
        {
            try
            {
               base.OnAppearing();
               listaListViewRpt.IsRefreshing = true;

                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    string codUser = Utilidades.Utilidades.CodUsuarioLogueado;
                    List<rptPago> listaRpt = new List<rptPago>();
                    // The yyyyMMdd format gives an eight-digit year-month-day string with no
                    // separators for both ends of the range.
                    RootObjectRptPagos rootListaRpt = await _restReportes.ObtenerRptPagos(codUser, FechaPagoDesde.ToString("yyyyMMdd"), FechaPagoHasta.ToString("yyyyMMdd"));
                    if (rootListaRpt.success == 1)
                    {
                        listaRpt = rootListaRpt.rptPagos;
                        if (_opcion.Equals(Utilidades.Enum.OpcionesParaReportes.Todos.ToString())) 
                        {
                            // Server results are filtered again by creator code; ascending IdPago
                            // puts the lowest ids first.
                            listaListViewRpt.ItemsSource = listaRpt.Where(a => a.CodigoUsuarioCreador.Equals(codUser)).OrderBy(c => c.IdPago);
                        }
                        else
                        {
                            // Keeps only records created by this user whose IdCobrador equals the
                            // collector id passed in.
                            listaListViewRpt.ItemsSource = listaRpt.Where(a => (a.CodigoUsuarioCreador.Equals(codUser)) && (a.IdCobrador == _MiIdCobrador)).OrderBy(c => c.IdPago);
                        }
                    }
                    else
                    {
                        await DisplayAlert("Alerta!", "No existen pagos entre las fechas seleccionadas", "Aceptar");
                        await Navigation.PopAsync();
                    }
                }
                else
                {
                    // Non-boss users query with their boss's code, because the filter below
                    // expects it as the creator, and are then narrowed to their own collector id.
                    string codJefe = Utilidades.Utilidades.CodigoJefe;
                    int _idCobrador = Utilidades.Utilidades.IdCobradorLogueado;
                    List<rptPago> listaRpt = new List<rptPago>();
                    RootObjectRptPagos rootListaRpt = await _restReportes.ObtenerRptPagos(codJefe, FechaPagoDesde.ToString("yyyyMMdd"), FechaPagoHasta.ToString("yyyyMMdd"));
                    if (rootListaRpt.success == 1)
                    {
                        listaRpt = rootListaRpt.rptPagos;
                        listaListViewRpt.ItemsSource = listaRpt.Where(a => a.CodigoUsuarioCreador.Equals(codJefe) && a.IdCobrador == _idCobrador).OrderBy(c => c.IdPago);
                    }
                    else
                    {
                        await DisplayAlert("Alerta!", "No existen pagos entre las fechas seleccionadas", "Aceptar");
                        await Navigation.PopAsync();
                    }
                }

                // Also reached after the pop on the no-data path, so the indicator is always
                // reset.
                listaListViewRpt.IsRefreshing = false;
            }
            catch (Exception e)
            {
                // On an exception the indicator is reset and an alert shown, but the page stays
                // open, unlike the no-data path.
                listaListViewRpt.IsRefreshing = false;
                await DisplayAlert("Error", e.Message.ToString(), "Aceptar");
            }
        }
    }
}
