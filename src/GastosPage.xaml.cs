/*
 * Records an expense entered on the page and opens the expense list on request. Saving first
 * checks that the detail and amount fields are filled, then disables the create button and builds
 * a Gasto from the inputs and the logged-in session values. It sends the Gasto through RestGastos,
 * then clears the form and restores the button. Any exception is shown to the user in an alert.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CobranzaApp.SAL;
using CobranzaApp.DAL;
using CobranzaApp.Utilidades;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GastosPage : ContentPage
    {
        private RestGastos _restGastos;
        private RestCobradores _restCobradores;
        public string BannerId { get; set; }

        public GastosPage()
        {
            _restGastos = new RestGastos();
            _restCobradores = new RestCobradores();

            // Cargar el valor de BannerId
            BannerId = Utilidades.Utilidades.BannerId;

            // BannerId is assigned before the binding context is set, so XAML bindings to it read
            // the loaded value on the first pass.
            InitializeComponent();
            BindingContext = this;

            btnAgregarGasto.Clicked += BtnAgregarGasto_Clicked;
            btnVerGastos.Clicked += BtnVerGastos_Clicked;
        }

        private async void BtnVerGastos_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Navegar a la página de lista de gastos
                await Navigation.PushAsync(new ListaGastosPage());
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", $"{ex.Message}", "Aceptar");
            }
        }

        private async void BtnAgregarGasto_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Validaciones
                if (string.IsNullOrEmpty(detalleGastoEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar el detalle del gasto", "Aceptar");
                    detalleGastoEntry.Focus();
                    // Validation runs before the button is disabled, so returning here leaves the
                    // button usable.
                    return;
                }

                if (string.IsNullOrEmpty(valorGastoEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar el valor del gasto", "Aceptar");
                    valorGastoEntry.Focus();
                    return;
                }

                // Disabling before the awaited request blocks a second tap from submitting the
                // same expense twice.
                btnAgregarGasto.IsEnabled = false;
                btnAgregarGasto.Text = "Procesando..";

                // With role "Jefe", the logged user is the creator and IdCobrador is 0. Otherwise
                // the boss code is the creator and the logged collector's id is used. Every '.'
                // becomes ',' before conversion with FormatoDecimal, so "12.50" is parsed as
                // "12,50".
                var gasto = new Gasto
                {
                    DetalleGasto = detalleGastoEntry.Text,
                    ValorGasto = Convert.ToDecimal(valorGastoEntry.Text.Replace('.', ','), Utilidades.Utilidades.FormatoDecimal), // Asumiendo que usan comma como separador decimal
                    FechaGasto = fechaGastoDatePicker.Date,
                    CodigoUsuarioCreador = Utilidades.Utilidades.RolLogueado == "Jefe" ? Utilidades.Utilidades.CodUsuarioLogueado : Utilidades.Utilidades.CodigoJefe,
                    IdCobrador = Utilidades.Utilidades.RolLogueado == "Jefe" ? 0 : Utilidades.Utilidades.IdCobradorLogueado
                };

                // Acceder al servicio para crear el gasto
                await _restGastos.CrearGasto(gasto);

                // Limpiar los campos de entrada
                detalleGastoEntry.Text = string.Empty;
                valorGastoEntry.Text = string.Empty;
                fechaGastoDatePicker.Date = DateTime.Now;

                await DisplayAlert("Confirmación", "Gasto registrado correctamente", "Aceptar");
                btnAgregarGasto.IsEnabled = true;
                btnAgregarGasto.Text = "CREAR GASTO";
            }
            catch (Exception ex)
            {
                // Without this, a failed save would leave the button disabled and labelled
                // "Procesando..".
                btnAgregarGasto.IsEnabled = true;
                btnAgregarGasto.Text = "CREAR GASTO";
                await DisplayAlert("Error", $"{ex.Message}", "Aceptar");
            }
        }

        private void PkrCobradores_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
    }
}
