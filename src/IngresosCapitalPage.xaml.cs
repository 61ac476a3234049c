/*
 * Code-behind for a page that lists capital deposits for the logged-in user and lets a user whose
 * role is "Jefe" record a new one. Tapping the create button checks the amount, builds an
 * IngresoCapital from the date picker, the amount and the logged-in user code, and sends it
 * through the RestIngresosCapital client created in the constructor. After a successful send it
 * calls OnAppearing again, which runs ObtenerIngresosCapital to reload the list from the same
 * client, so the list is refreshed both when the page appears and after every creation.
 */
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IngresosCapitalPage : ContentPage
    {
        #region declaracion de variables
        RestIngresosCapital _restIngresosCapital;
        #endregion
        public IngresosCapitalPage()
        {
            _restIngresosCapital = new RestIngresosCapital();
            InitializeComponent();
            // Each row is drawn by ListaIngresosCapitalTemplate, and uneven rows let each cell
            // size itself to its own content.
            lstIngresosCapital.ItemTemplate = new DataTemplate(typeof(ListaIngresosCapitalTemplate));
            lstIngresosCapital.HasUnevenRows = true;
        }
        #region Controles
        private async void BtnCrearIngresoCapital_Clicked(object sender, EventArgs e)
        {
            try
            {
                // An empty amount stops here with an alert and moves focus back to the entry, so
                // the service is never called without a value.
                if (string.IsNullOrEmpty(valorIngresoCapitalEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar el valor", "Aceptar");
                    valorIngresoCapitalEntry.Focus();
                    return;
                }
                // Any other role falls through with no message and no request.
                if(Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    // The button stays disabled while the request is pending, so repeated taps
                    // cannot send duplicate deposits.
                    btnCrearIngresoCapital.IsEnabled = false;
                    btnCrearIngresoCapital.Text = "Procesando..";
                    var ingreso = new IngresoCapital()
                    {
                        FechaIngresoCapital = fechaIngresoCapitalDatePicker.Date,
                        ValorIngresoCapital = Convert.ToDecimal(valorIngresoCapitalEntry.Text.Replace(".", ","), Utilidades.Utilidades.FormatoDecimal),
                        CodigoUsuarioCreador = Utilidades.Utilidades.CodUsuarioLogueado,                        
                    };
                    var crearIngreso = await _restIngresosCapital.CrearIngresoCapital(ingreso);
                    // The text returned by the service is shown as it is, whatever it says.
                    await DisplayAlert("Confirmación", crearIngreso, "Aceptar");
                    valorIngresoCapitalEntry.Text = string.Empty;
                    btnCrearIngresoCapital.IsEnabled = true;
                    btnCrearIngresoCapital.Text = "Crear ingreso a capital";
                    OnAppearing();
                }                
            }
            catch (Exception ex)
            {
                // The button is re-enabled here as well, so a failed conversion or request leaves
                // it usable.
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                btnCrearIngresoCapital.IsEnabled = true;
                btnCrearIngresoCapital.Text = "Crear ingreso a capital";
            }
        }
        #endregion
        private async void ObtenerIngresosCapital()
        {
            try
            {
                var codUsuario = Utilidades.Utilidades.CodUsuarioLogueado;
                var consultarIngresos = await _restIngresosCapital.ObtenerIngresosCapital(codUsuario);
                // Only a success value of 1 binds the returned list; any other value clears the
                // list and tells the user there are no deposits yet.
                if (consultarIngresos.success.Equals(1))
                {
                    lstIngresosCapital.ItemsSource = consultarIngresos.IngresosCapital;
                }
                else
                {
                    lstIngresosCapital.ItemsSource = null;
                    await DisplayAlert("Alerta!", "Aún no tiene ingresos a capital registrados.", "Aceptar");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Not awaited; the method handles its own errors and shows them in an alert.
                ObtenerIngresosCapital();
            }
            catch (Exception e)
            {
                await DisplayAlert("Error", e.Message.ToString(), "Aceptar");
            }
        }
    }
}
