/*
 * Validates a form for a new collector, asks the REST client whether the chosen username is
 * already taken, then sends the new record and opens the collector list. All the work runs in the
 * Add button's click handler, which the constructor wires after InitializeComponent. The button is
 * disabled while the remote calls run and is re-enabled on every exit after that point, including
 * the refusal, success and error paths.
 */
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CobradoresPage : ContentPage
	{
		/// <summary>
		/// Created once per page and used for both the username lookup and the creation call.
		/// </summary>
		private RestCobradores _restCobradores;

		public CobradoresPage ()
		{
            _restCobradores = new RestCobradores();

            // Must run before the event wiring below, because it creates agregarButton and the
            // entry controls.
            InitializeComponent ();

			agregarButton.Clicked += AgregarButton_Clicked;
        }

		private async void AgregarButton_Clicked(object sender, System.EventArgs e)
		{
            try
            {
                // Checks run in order. The first failure shows an alert, focuses the offending
                // entry and returns before any network call.
                if (string.IsNullOrEmpty(nombreCobradorEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar el nombre del cobrador", "Aceptar");
                    nombreCobradorEntry.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(usuarioAppEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar el usuario para el cobrador", "Aceptar");
                    usuarioAppEntry.Focus();
                    return;
                }

                // Counts characters, so "abcd" (4) is rejected and "abcde" (5) passes.
                if (usuarioAppEntry.Text.Length < 5)
                {
                    await DisplayAlert("Alerta!", "El usuario debe tener mínimo 5 caracteres", "Aceptar");
                    usuarioAppEntry.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(passwordAppEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar una contraseña para el usuario del cobrador", "Aceptar");
                    passwordAppEntry.Focus();
                    return;
                }

                // Allows only letters, digits, dots and spaces, with at least 8 of them. The two
                // lookaheads reject text made only of digits, dots and spaces, or only of letters,
                // dots and spaces. For example, "abcdefgh" fails and "abcd1234" passes.
                if (!Regex.IsMatch(passwordAppEntry.Text, @"(?!^[0-9. ]*$)(?!^[a-zA-Z. ]*$)^([a-zA-Z0-9. ]{8,})$"))
                {
                    await DisplayAlert("Alerta!", "La contraseña debe contener números y letras y por lo menos 8 caracteres.", "Aceptar");
                    passwordAppEntry.Focus();
                    return;
                }

                // Disabling the button keeps a second tap from starting another lookup and create
                // while this one awaits.
                agregarButton.IsEnabled = false;
                agregarButton.Text = "Procesando..";

                RootObjectCobradores cobradorExistente = await _restCobradores.obtenerCobradorPorUsuario(usuarioAppEntry.Text);

                // A success value of 1 means a collector with this username was found, so creation
                // is refused.
                if (cobradorExistente.success.Equals(1))
                {
                    await DisplayAlert("Alerta!", "El usuario que ingresaste para este cobrador no está permitido, por favor ingresa otro diferente. También puedes comunicate con nuestro personal de soporte al WhatsApp +570000000000 o al correo contacto@empresa.example para resolver tu inconveniente.", "Aceptar");

                    agregarButton.IsEnabled = true;
                    agregarButton.Text = "Crear cobrador";

                    usuarioAppEntry.Focus();
                    return;
                }

                // An empty commission becomes 0, while non-integer text makes int.Parse throw into
                // the catch below. FechaCorte is set seven days after FechaCreacion.
                Cobrador c = new Cobrador
                {
                    NombreCobrador = nombreCobradorEntry.Text,
                    UsuarioApp = usuarioAppEntry.Text,
                    PasswordApp = passwordAppEntry.Text,
                    TieneAcceso = "Y",
                    NumeroContactoCobrador = numeroContactoCobradorEntry.Text,
                    EmailCobrador = emailCobradorEntry.Text,
                    PorcentajeComision = string.IsNullOrEmpty(porcentajeComisionEntry.Text) ? 0 : int.Parse(porcentajeComisionEntry.Text),
                    CodigoJefe = Utilidades.Utilidades.CodUsuarioLogueado,
                    FechaCreacion = DateTime.Now,
                    FechaCorte = DateTime.Now.AddDays(7)
                };
                
                string respuesta = await _restCobradores.CrearCobrador(c);
                // The server's response text is shown as returned, and the form is then cleared
                // whatever it says.
                await DisplayAlert("Registro", respuesta, "Aceptar");

                nombreCobradorEntry.Text = string.Empty;
                usuarioAppEntry.Text = string.Empty;
                passwordAppEntry.Text = string.Empty;
                porcentajeComisionEntry.Text = string.Empty;
                numeroContactoCobradorEntry.Text = string.Empty;
                emailCobradorEntry.Text = string.Empty;

                agregarButton.IsEnabled = true;
                agregarButton.Text = "Crear cobrador";

                // The form is cleared and the button restored before the push, so going back shows
                // an empty form.
                await Navigation.PushAsync(new ListaCobradoresPage());
            }
            catch (Exception ex)
            {
                // Any exception from the lookup, parsing or creation ends here, showing its
                // message and restoring the button.
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                agregarButton.IsEnabled = true;
                agregarButton.Text = "Crear cobrador";
            }
        }
	}
}
