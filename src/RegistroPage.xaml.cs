/*
 * Registers a new user from a Xamarin.Forms page: a button click checks the username, password and
 * email fields in a fixed order, then fetches the existing users from the REST client to reject a
 * taken email or username, and finally creates the account and moves to the login page. Each
 * failed check shows an alert, usually focuses the offending field and stops. The button is
 * disabled during the network calls and re-enabled on every exit path after that point, including
 * the catch block.
 */
using System;
using System.Text.RegularExpressions;
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RegistroPage : ContentPage
	{
		/// <summary>
		/// Supplies both the list of existing users and the call that creates the new one.
		/// </summary>
		RestUsuarios _client;
		RestPaises _clientPaises;
		/// <summary>
		/// Keeps its value between clicks, so a later registration can reuse a server date taken on
		/// an earlier click.
		/// </summary>
		DateTime FechaServidor;

		public RegistroPage ()
		{
			_client = new RestUsuarios();
			_clientPaises = new RestPaises();
			InitializeComponent();
			// Subscribed after InitializeComponent, because btnRegistrar exists only once the XAML
			// has loaded.
			btnRegistrar.Clicked += BtnRegistrar_Clicked;
		}

		/// <summary>
		/// Each check returns early, so only the first failing rule is reported per click.
		/// </summary>
		async void BtnRegistrar_Clicked(object sender, EventArgs e)
		{
			try
			{
				if (string.IsNullOrEmpty(UsuarioEntry.Text))
				{
					await this.DisplayAlert("Alerta!", "Debe ingresar un usuario" , "Aceptar");
					UsuarioEntry.Focus();
					return;
				}

				// Length counts trailing spaces, which are trimmed only later for the duplicate
				// check and the saved name.
				if (UsuarioEntry.Text.Length < 5)
				{
					await this.DisplayAlert("Alerta!", "El usuario debe tener mínimo 5 caracteres", "Aceptar");
					UsuarioEntry.Focus();
					return;
				}
				
				if (string.IsNullOrEmpty(ContraseñaEntry.Text))
				{
					await this.DisplayAlert("Alerta!", "Debe ingresar la contraseña", "Aceptar");
					ContraseñaEntry.Focus();
					return;
				}

				// Both lookaheads reject a value made only of digits, dots and spaces or only of
				// letters, dots and spaces; then eight or more of those characters are required,
				// so "abcd1234" passes while "abcdefgh" and "12345678" fail.
				string patronClave = @"(?!^[0-9. ]*$)(?!^[a-zA-Z. ]*$)^([a-zA-Z0-9. ]{8,})$";
				Regex rClaves = new Regex(patronClave);

				if (!rClaves.IsMatch(ContraseñaEntry.Text))
				{
					await this.DisplayAlert("Alerta!", "La contraseña debe contener números y letras y por lo menos 8 caracteres.", "Aceptar");
					ContraseñaEntry.Focus();
					return;
				}
				
				if (string.IsNullOrEmpty(ContraseñaVerificaEntry.Text))
				{
					await this.DisplayAlert("Alerta!", "Debe confirmar la contraseña", "Aceptar");
					ContraseñaVerificaEntry.Focus();
					return;
				}
				
				
				// Equals is ordinal and case-sensitive, so "Abc12345" and "abc12345" count as
				// different.
				if (!ContraseñaEntry.Text.Equals(ContraseñaVerificaEntry.Text))
				{
					await this.DisplayAlert("Alerta!", "Las contraseñas deben ser iguales" , "Aceptar");
					return;
				}
				
				if (string.IsNullOrEmpty(EmailEntry.Text))
				{
					await this.DisplayAlert("Alerta!", "Debe ingresar el correo electrónico", "Aceptar");
					EmailEntry.Focus();
					return;
				}

				string patron = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$";
				Regex r = new Regex(patron);

				if (!r.IsMatch(EmailEntry.Text))
				{
					await this.DisplayAlert("Alerta!", "Verifique que el correo electrónico sea correcto", "Aceptar");
					EmailEntry.Focus();
					return;
				}
				
				if (string.IsNullOrEmpty(EmailVerificaEntry.Text))
				{
					await this.DisplayAlert("Alerta!", "Debe confirmar el correo electrónico", "Aceptar");
					EmailVerificaEntry.Focus();
					return;
				}
				
				
				if (!EmailEntry.Text.Equals( EmailVerificaEntry.Text ))
				{
					await this.DisplayAlert("Alerta!", "Los correos electrónicos deben ser iguales" , "Aceptar");
					return;
				}
				
				// Disabling the button stops repeat clicks from starting a second registration
				// while the awaits below are pending.
				btnRegistrar.IsEnabled = false;
				btnRegistrar.Text = "Espere un momento por favor..";

				var usuarios = await _client.ObtenerUsuarios();

				var cant = usuarios.success;

				// When success is not 1 the duplicate checks are skipped and the new user is
				// created anyway.
				if (cant.Equals(1))
				{
					foreach (var per in usuarios.Usuarios)
					{
						// Overwritten on every pass, so the date from the last user examined is
						// the one used below.
						FechaServidor = per.FechaServidor;
						
						// The email is compared without trimming, unlike the username check below.
						if (per.Email.Equals(EmailEntry.Text))
						{
							await this.DisplayAlert("Alerta!", "Ya existe un usuario registrado con el correo " + EmailEntry.Text + ", por favor intenta con otro correo o comunicate con el administrador del sistema al WhatsApp +570000000000 o al correo soporte@soporte.example para resolver tu inconveniente.", "Aceptar");
							btnRegistrar.IsEnabled = true;
							btnRegistrar.Text = "REGISTRAR USUARIO";
							return;
						}
						
						if (per.NombreUsuario.Equals(UsuarioEntry.Text.TrimEnd(' ')))
						{
							await this.DisplayAlert("Alerta!", "El usuario " + UsuarioEntry.Text + " no está disponible, por favor intente con otro nombre de usuario.", "Aceptar");
							btnRegistrar.IsEnabled = true;
							btnRegistrar.Text = "REGISTRAR USUARIO";
							return;
						}
					}
				}
			
				// FechaCorte is forty days after the server date, or after today when no server
				// date was ever read; a server date D gives D plus 40 days.
				Usuario usuario = new Usuario()
				{
					NombreUsuario = UsuarioEntry.Text.TrimEnd(' '),
					Email = EmailEntry.Text.TrimEnd(' '),								
					Password = ContraseñaEntry.Text,
					TieneAcceso = "Y",								
					Device = string.Empty,
					FechaRegistro = DateTime.Now,
					CodigoUsuario = EmailEntry.Text,
					FechaCorte = (FechaServidor == default(DateTime) ? DateTime.Today : FechaServidor).AddDays(40),
					TipoLicencia = "gratis"
				};

				await _client.CrearUsuario(usuario);

				await this.DisplayAlert("Registro satisfactorio!", "Usuario registrado correctamente, ya puedes ingresar y utilizar la aplicación por 1 mes de forma gratuita, por favor recuerda tus datos de acceso, tu usuario es: " + usuario.NombreUsuario + " y tu contraseña es: " + usuario.Password + " Tu licencia gratuita expirará el " + usuario.FechaCorte.Date.ToString("dd-MM-yyyy") + " si tienes algún inconveniente no dudes en escribirnos por WhatsApp +570000000000 o al correo soporte@soporte.example", "Aceptar");
				
				UsuarioEntry.Text = string.Empty;
				ContraseñaEntry.Text = string.Empty;
				ContraseñaVerificaEntry.Text = String.Empty;
				EmailEntry.Text = string.Empty;
				btnRegistrar.IsEnabled = true;
				btnRegistrar.Text = "REGISTRAR USUARIO";
				
				// Fields are cleared before navigating; EmailVerificaEntry keeps its text.
				await Navigation.PushAsync(new Login());

			}
			catch (Exception ex)
			{
				// Any exception from validation, the REST calls or navigation shows its message
				// and restores the button so the user can retry.
				await this.DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
				btnRegistrar.IsEnabled = true;
				btnRegistrar.Text = "REGISTRAR USUARIO";
			}
		}
	}
}
