/*
 * A Xamarin.Forms page that lets the logged-in user change their own password. When the page
 * appears, it reads the role and name from shared static values in Utilidades. For the "Cobrador"
 * role it hides the name, the entries and the button. The button handler checks the two entries,
 * asks for confirmation, and builds a Usuario from the session id and code plus the new password.
 * It sends that through RestUsuarios, then clears the entries and pops to the root page, showing
 * any exception as an alert.
 */
using System;
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditUsuario : ContentPage
    {
        /// <summary>
        /// One REST client, created in the constructor and reused for every update sent from this
        /// page.
        /// </summary>
        readonly RestUsuarios _restUsuarios;
        public EditUsuario()
        {
            _restUsuarios = new RestUsuarios();
            InitializeComponent();
        }

        /// <summary>
        /// It is async void because it overrides a lifecycle method that nothing awaits, so
        /// exceptions must be caught here.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                // This is an exact, case-sensitive comparison; any other role, including null,
                // falls through and shows the name.
                if (Utilidades.Utilidades.RolLogueado == "Cobrador")
                {
                    lblNombreUsuario.IsVisible = false;
                    ContrasenaJefeEntry.IsVisible = false;
                    ContrasenaJefeVerificaEntry.IsVisible = false;
                    btnActualizarContrasena.IsVisible = false;
                    return;
                }
                lblNombreUsuario.Text = Utilidades.Utilidades.NombreUsuario;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }
        private async void btnActualizarContrasena_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The checks run in order and stop at the first failure, so each click shows at
                // most one alert. Example: "abc" in both entries passes the two empty checks and
                // stops at the length check, since 3 < 6.
                if (string.IsNullOrEmpty(ContrasenaJefeEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar su nueva contraseña", "Aceptar");
                    return;
                }
                if (string.IsNullOrEmpty(ContrasenaJefeVerificaEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe confirmar su nueva contraseña", "Aceptar");
                    return;
                }
                if (ContrasenaJefeEntry.Text.Length < 6)
                {
                    await DisplayAlert("Alerta!", "La contraseña debe tener mínimo 6 caracteres", "Aceptar");
                    return;
                }
                // This is an ordinal, case-sensitive comparison, so "Abc123" and "abc123" are
                // rejected.
                if (!ContrasenaJefeEntry.Text.Equals(ContrasenaJefeVerificaEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Las contraseñas deben ser iguales", "Aceptar");
                    return;
                }
                // The button is disabled before the confirmation, so it cannot be tapped again
                // while the dialog or request is pending.
                btnActualizarContrasena.IsEnabled = false;
                btnActualizarContrasena.Text = "Procesando..";
                // The user's identity comes from the session values, not from anything typed on
                // this page.
                Usuario usuario=new Usuario()
                {
                    IdUsuario = Utilidades.Utilidades.IdUsuario.ToString(),
                    CodigoUsuario = Utilidades.Utilidades.CodUsuarioLogueado,
                    Password = ContrasenaJefeEntry.Text
                };
                bool respuesta = await DisplayAlert("Confirmación",
                    "¿Realmente desea cambiar su contraseña?","Si", "No");
                // On "No", the button is given back and the entries keep their text.
                if (!respuesta)
                {
                    btnActualizarContrasena.IsEnabled = true;
                    btnActualizarContrasena.Text = "ACTUALIZAR";
                    return;
                }
                // Awaited before any screen change, so if the update throws, the catch shows the
                // error and the fields keep their text and the page stays open. The button is then
                // given back.
                await _restUsuarios.ActualizarUsuario(usuario);
                await DisplayAlert("Cambio de contraseña!", "Su contraseña ha sido cambiada correctamente, por favor recuerde que su nueva contraseña es: "+usuario.Password, "Aceptar");
                ContrasenaJefeEntry.Text = string.Empty;
                ContrasenaJefeVerificaEntry.Text = string.Empty;
                btnActualizarContrasena.IsEnabled = true;
                btnActualizarContrasena.Text = "ACTUALIZAR CONTRASEÑA";
                // This returns to the root of the navigation stack, not just one page back.
                await Navigation.PopToRootAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                btnActualizarContrasena.IsEnabled = true;
                btnActualizarContrasena.Text = "ACTUALIZAR";
            }
        }
    }
}
