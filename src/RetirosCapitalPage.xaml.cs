/*
 * Xamarin.Forms page that shows the logged-in user's capital withdrawals and lets a user whose
 * role is "Jefe" record a new one. The create handler validates the entry, sends a RetiroCapital
 * through the shared RestRetirosCapital client, shows the returned message, then calls OnAppearing
 * to reload the list. OnAppearing starts ObtenerRetirosCapital, which fills or clears the ListView
 * from the server response. For any other role, pressing the button does nothing and shows no
 * message.
 */
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RetirosCapitalPage : ContentPage
    {
        private RestRetirosCapital _restRetirosCapital;

        public RetirosCapitalPage()
        {
            _restRetirosCapital= new RestRetirosCapital();
            InitializeComponent();
            // Each row uses ListaRetirosCapitalTemplate, and uneven rows let each row take its
            // template's own height.
            lstRetirosCapital.ItemTemplate = new DataTemplate(typeof(ListaRetirosCapitalTemplate));
            lstRetirosCapital.HasUnevenRows = true;
        }

        private async void BtnCrearRetiroCapital_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (String.IsNullOrEmpty(valorRetiroCapitalEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar el valor a retirar del capital", "Aceptar");
                    valorRetiroCapitalEntry.Focus();
                    return;
                }

                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    // The button stays disabled while the request is awaited, so repeated taps
                    // cannot send duplicate withdrawals.
                    btnCrearRetiroCapital.IsEnabled = false;
                    btnCrearRetiroCapital.Text = "Procesando..";
                    // Any dot in the entry is turned into a comma before parsing with
                    // FormatoDecimal, so "12.5" is parsed as "12,5". Text that cannot be parsed
                    // throws and lands in the catch below.
                    RetiroCapital retiroCapital = new RetiroCapital()
                    {
                        FechaRetiroCapital = fechaRetiroCapitalDatePicker.Date,
                        ValorRetiroCapital = Convert.ToDecimal(valorRetiroCapitalEntry.Text.Replace(".", ","), Utilidades.Utilidades.FormatoDecimal),
                        CodigoUsuarioCreador = Utilidades.Utilidades.CodUsuarioLogueado
                    };
                    var mensaje = await _restRetirosCapital.CrearRetiroCapital(retiroCapital);
                    await DisplayAlert("Confirmación", mensaje, "Aceptar");
                    valorRetiroCapitalEntry.Text = string.Empty;
                    btnCrearRetiroCapital.IsEnabled = true;
                    btnCrearRetiroCapital.Text = "Crear retiro de capital";
                    // Reuses the page-appearing path to refresh the list with the new withdrawal.
                    OnAppearing();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                // The button is restored here as well, so the user can retry after a failed parse
                // or request.
                btnCrearRetiroCapital.IsEnabled = true;
                btnCrearRetiroCapital.Text = "Crear retiro de capital";
            }
        }

        private async void ObtenerRetirosCapital()
        {
            try
            {
                string codUsuario = Utilidades.Utilidades.CodUsuarioLogueado;
                var retiroCapital = await _restRetirosCapital.ObtenerRetirosCapital(codUsuario);
                // Any Success value other than 1 empties the list and tells the user there are no
                // withdrawals yet.
                if (retiroCapital.Success.Equals(1))
                {
                    lstRetirosCapital.ItemsSource = retiroCapital.RetirosCapital;
                }
                else
                {
                    lstRetirosCapital.ItemsSource = null;
                    await DisplayAlert("Alerta!", "Aún no tiene retiros de capital registrados.", "Aceptar");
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
                // This call is not awaited, so its failures never reach this catch.
                // ObtenerRetirosCapital catches and shows them itself.
                ObtenerRetirosCapital();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }
    }
}
