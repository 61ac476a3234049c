/*
 * Shows an existing expense in a form, then sends either an update built from the edited fields or
 * a delete of the received expense through RestGastos. The expense passed to the constructor is
 * kept in _gasto, which fills the controls and supplies the IdGasto for both operations. Both
 * action buttons are disabled while a request runs and reset after the page is popped or an error
 * is shown.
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
    public partial class EditGastoPage : ContentPage
    {
        RestGastos _restGastos;
        /// <summary>
        /// Holds the expense passed to the constructor; every later step reads it and none of them
        /// replaces it.
        /// </summary>
        Gasto _gasto = null;

        public EditGastoPage(Gasto gastoRecibido)
        {
            _restGastos = new RestGastos();
            InitializeComponent();
            this._gasto = gastoRecibido;

            btnActualizarGasto.Clicked += BtnActualizarGasto_Clicked;
            btnEliminarGasto.Clicked += BtnEliminarGasto_Clicked;
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Runs on every appearance, so any unsaved edits are overwritten with _gasto's
                // stored values when the page is shown again.
                cargarControles();
                // Users with the "Cobrador" role can view the expense but cannot update or delete
                // it.
                if (Utilidades.Utilidades.RolLogueado == "Cobrador")
                {
                    btnActualizarGasto.IsEnabled = false;
                    btnEliminarGasto.IsEnabled = false;
                }
            }
            catch (Exception Ex)
            {
                DisplayAlert("Error", Ex.Message.ToString(), "Aceptar");
            }
        }

        private async void BtnEliminarGasto_Clicked(object sender, EventArgs e)
        {

            try
            {
                bool respuesta = await DisplayAlert("Confirmación", "¿Desea eliminar el gasto?", "Si", "No");
                // Answering "No" returns before the button is disabled, so nothing changes on
                // screen.
                if (!respuesta)
                {
                    return;
                }
                else
                {
                    btnEliminarGasto.IsEnabled = false;
                    btnEliminarGasto.Text = "Procesando..";

                    // Sends the original received object, not the form values, so edits typed
                    // before deleting are ignored.
                    string respuestaGasto = await _restGastos.EliminarGasto(_gasto);

                    await DisplayAlert("Eliminación", respuestaGasto, "Aceptar");
                    await Navigation.PopAsync();
                    btnEliminarGasto.IsEnabled = true;
                    btnEliminarGasto.Text = "ELIMINAR PAGO";
                }
            }
            catch (Exception Ex)
            {
                // As in the update handler, the delete button is given back so the user can retry.
                await DisplayAlert("Error", Ex.Message.ToString(), "Aceptar");
                btnEliminarGasto.IsEnabled = true;
                btnEliminarGasto.Text = "Eliminar gasto";
            }
        }

        private async void BtnActualizarGasto_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(valorGastoEntry.Text))
                {
                    await DisplayAlert("Alerta", "Debe ingresar el valor del gasto", "Aceptar");
                    valorGastoEntry.Focus();
                    return;
                }
                btnActualizarGasto.IsEnabled = false;
                btnActualizarGasto.Text = "Procesando..";
                // Only these four fields are copied into the new object; any other Gasto
                // properties keep their defaults.
                Gasto gasto = new Gasto()
                {
                    IdGasto = _gasto.IdGasto,
                    FechaGasto = fechaGastoDatePicker.Date,
                    ValorGasto = decimal.Parse(valorGastoEntry.Text.Replace('.', ','), Utilidades.Utilidades.FormatoDecimal),
                    DetalleGasto = notaGastoEntry.Text

                };
                string respuestaGasto = await _restGastos.ActualizarGasto(gasto);

                await DisplayAlert("Confirmación", respuestaGasto, "Aceptar");
                // The button is reset only after the page is popped; if the server call throws,
                // the catch block resets it instead.
                await Navigation.PopAsync();
                btnActualizarGasto.IsEnabled = true;
                btnActualizarGasto.Text = "ACTUALIZAR DATOS DEL GASTO";

            }
            catch (Exception Ex)
            {
                await DisplayAlert("Error", Ex.Message.ToString(), "Aceptar");
                btnActualizarGasto.IsEnabled = true;
                btnActualizarGasto.Text = "ACTUALIZAR DATOS DEL GASTO";
            }
        }

        private async void cargarControles()
        {
            try
            {
                fechaGastoDatePicker.Date = _gasto.FechaGasto;
                // ValorGasto.ToString() uses the current culture, and the text it produces is
                // parsed again by the update handler.
                valorGastoEntry.Text = _gasto.ValorGasto.ToString();
                notaGastoEntry.Text = _gasto.DetalleGasto;
            }
            catch (Exception Ex)
            {
                await DisplayAlert("Error", Ex.Message.ToString(), "Aceptar");
            }
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Pushes a new MenuPage on top of this page without removing this one from the stack.
            Navigation.PushAsync(new MenuPage());
        }
    }
}
