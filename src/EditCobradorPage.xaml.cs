/*
 * Shows a collector's stored data in an edit form, checks the edited values and sends them to the
 * REST service as an update. The constructor keeps the received object, and each time the page
 * appears the form is refilled from it. The update button's handler checks its fields in a fixed
 * order and stops at the first failure. It then copies the form back onto that same object, sends
 * it, shows the reply and returns to the previous page. The toolbar item instead swaps this page
 * for the menu.
 */
using Plugin.Messaging;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditCobradorPage : ContentPage
    {
        SAL.RestCobradores restCobradores;

        DAL.Cobrador cobrador;
        /// <summary>
        /// The received object is kept by reference, so the update handler writes the edited values
        /// straight into the caller's instance.
        /// </summary>
        public EditCobradorPage(DAL.Cobrador cobradorRecibido)
        {
            restCobradores = new SAL.RestCobradores();

            InitializeComponent();
            cobrador = cobradorRecibido;
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // This runs on every appearance, so any unsaved edits are replaced by the object's
                // current values.
                cargarControles();

                // Users logged in with the "Cobrador" role can view the data but not save it.
                if (Utilidades.Utilidades.RolLogueado == "Cobrador")
                    btnActualizarCobrador.IsEnabled = false;
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        private async void cargarControles()
        {
            try
            {
                nombreCobradorEntry.Text = cobrador.NombreCobrador;
                usuarioCobradorEntry.Text = cobrador.UsuarioApp;
                contraseñaCobradorEntry.Text = cobrador.PasswordApp;
                contactoCobradorEntry.Text = cobrador.NumeroContactoCobrador;
                correoCobradorEntry.Text = cobrador.EmailCobrador;
                porcentajeComisionEntry.Text = cobrador.PorcentajeComision.ToString();
                // Only "N" turns the switch off; any other value, null included, shows access as
                // granted.
                switchTieneAcceso.IsToggled = (cobrador.TieneAcceso == "N" ? false : true);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The top page, this one, is removed before the menu is pushed, so going back from the
            // menu skips this form.
            Navigation.RemovePage(Navigation.NavigationStack.Last());
            Navigation.PushAsync(new MenuPage());
        }

        private async void btnActualizarCobrador_Clicked(object sender, EventArgs e)
        {
            try
            {
                #region Validaciones
                if (string.IsNullOrEmpty(nombreCobradorEntry.Text))
                {
                    await DisplayAlert("Alerta", "Debe ingresar el nombre del cobrador", "Aceptar");
                    nombreCobradorEntry.Focus();
                    return;
                }


                if (string.IsNullOrEmpty(usuarioCobradorEntry.Text))
                {
                    await DisplayAlert("Alerta", "Debe ingresar un usuario para el cobrador", "Aceptar");
                    usuarioCobradorEntry.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(contraseñaCobradorEntry.Text))
                {
                    await DisplayAlert("Alerta", "Debe ingresar una contraseña para el cobrador", "Aceptar");
                    contraseñaCobradorEntry.Focus();
                    return;
                }

                // The two lookaheads reject values made only of digits, dots and spaces, or only
                // of letters, dots and spaces; the body allows only those characters, with at
                // least 8 of them. "abc12345" passes, "abcdefgh" and "12345678" fail, and
                // "abc1234" fails on length.
                var regexAlfanumerico = new Regex(@"(?!^[0-9. ]*$)(?!^[a-zA-Z. ]*$)^([a-zA-Z0-9. ]{8,})$");
                if (regexAlfanumerico.IsMatch(contraseñaCobradorEntry.Text) == false)
                {
                    await DisplayAlert("Alerta!", "La contraseña debe contener números y letras y por lo menos 8 caracteres.", "Aceptar");
                    contraseñaCobradorEntry.Focus();

                    return;
                }

                //----------Validar usuario no esté asignado anteriormente------------

                var usuarioExistente = await restCobradores.obtenerCobradorPorUsuario(usuarioCobradorEntry.Text);
                if (usuarioExistente.success.Equals(1) && usuarioCobradorEntry.Text != cobrador.UsuarioApp)
                {
                    await DisplayAlert("Alerta!", "El usuario que ingresaste para este cobrador no está permitido, por favor ingresa otro diferente. También puedes comunicate con nuestro personal de soporte al WhatsApp +570000000000 o al correo soporte@cobros.example para resolver tu inconveniente.", "Aceptar");
                    btnActualizarCobrador.IsEnabled = true;
                    btnActualizarCobrador.Text = "Actualizar datos del cobrador";
                    usuarioCobradorEntry.Focus();
                    return;
                }
                #endregion

                // The button is disabled before the network calls, so repeated taps cannot send a
                // second update while one is running.
                btnActualizarCobrador.IsEnabled = false;
                btnActualizarCobrador.Text = "Procesando..";

                // These assignments change the object in place before the request, so they remain
                // even if the request then throws.
                cobrador.NombreCobrador = nombreCobradorEntry.Text;
                cobrador.UsuarioApp = usuarioCobradorEntry.Text;
                cobrador.PasswordApp = contraseñaCobradorEntry.Text;
                cobrador.NumeroContactoCobrador = contactoCobradorEntry.Text;
                cobrador.EmailCobrador = correoCobradorEntry.Text;
                // An empty field becomes 0, and text that is not an integer makes int.Parse throw
                // into the catch below.
                cobrador.PorcentajeComision = (string.IsNullOrEmpty(porcentajeComisionEntry.Text) ? 0 : int.Parse(porcentajeComisionEntry.Text));
                cobrador.TieneAcceso = (switchTieneAcceso.IsToggled ? "Y" : "N");

                var respuesta = await restCobradores.ActualizarCobrador(cobrador);
                await DisplayAlert("Registro", respuesta, "Aceptar");

                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                // The catch puts the button back in its idle state so the user can try again.
                btnActualizarCobrador.IsEnabled = true;
                btnActualizarCobrador.Text = "Actualizar datos del cobrador";
            }
        }
    }
}
