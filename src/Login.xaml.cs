/*
 * Runs the sign-in page. The constructor sets Spanish culture defaults, creates the REST clients
 * and wires the two buttons. The login handler checks the entries and asks the server for matching
 * users. An exact credential match with access "Y" whose server date is not past its cut-off date
 * goes to ProcesarLoginJefe. That method writes the session values into static Utilidades fields,
 * loads or creates the user's initial configuration, warns during the last four days before the
 * cut-off and opens the menu. OnAppearing refills the entries from static fields and shows a
 * server message.
 */
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        /// <summary>
        /// REST clients are created once in the constructor and reused by every handler of this
        /// page instance.
        /// </summary>
        RestMensajes _restMensajes;
        RestUsuarios _restUsuarios;
        RestCobradores _restCobradores;
        RestConfigInicial _clientConfigInicial;

        public Login()
        {
            // Makes es-ES the default culture for threads that have not set their own, which
            // shapes how dates and numbers are formatted from here on.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("es-ES");
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("es-ES");

            _restMensajes = new RestMensajes();
            _restUsuarios = new RestUsuarios();
            _restCobradores = new RestCobradores();
            _clientConfigInicial = new RestConfigInicial();

            // Must run before the event wiring below, because btnLogin and RegistroBtn are created
            // here; subscribing earlier would dereference null fields.
            InitializeComponent();

            btnLogin.Clicked += BtnLogin_Clicked;
            RegistroBtn.Clicked += RegistroBtn_Clicked;
        }

        /// <summary>
        /// Each click pushes a new registration page onto the navigation stack.
        /// </summary>
        private async void RegistroBtn_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new RegistroPage());
        }
        private async void BtnLogin_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Stays true unless a valid, unexpired match reaches ProcesarLoginJefe; it decides
                // whether the generic wrong-data alert at the end is shown, which also covers a
                // server reply without success.
                bool mostrarMensajeUsuario = true;

                // These checks return before the button is disabled, so nothing needs restoring on
                // these paths.
                if (string.IsNullOrEmpty(UsuarioEntry.Text)) { await DisplayAlert("Alerta!", "Debe ingresar el usuario", "Aceptar"); return; }
                if (string.IsNullOrEmpty(ContraseñaEntry.Text)) { await DisplayAlert("Alerta!", "Debe ingresar la contraseña", "Aceptar"); return; }

                // Blocks repeated taps while requests run; the expiry and blocked returns, the
                // final failure branch, the catch block and ProcesarLoginJefe each set the button
                // back.
                btnLogin.IsEnabled = false;
                btnLogin.Text = "Cargando..";

                List<Usuario> listaUsuarios = new List<Usuario>();
                // The typed credentials are sent as the query, and the returned list is still
                // checked entry by entry below.
                Usuario idUsu = new Usuario { NombreUsuario = UsuarioEntry.Text, Password = ContraseñaEntry.Text };

                var usuarios = await _restUsuarios.obtenerUsuario(idUsu);

                // Any success value other than 1 skips the loop and leaves the flag true, so the
                // generic alert is shown.
                if (usuarios.success.Equals(1))
                {
                    foreach (var oItems in usuarios.Usuarios)
                    {
                        listaUsuarios.Add(oItems);
                    }

                    foreach (var item in listaUsuarios)
                    {
                        //VALIDAMOS SI EL USUARIO Y LA CONTRASEÑA DIGITADOS CONCUERDAN CON LOS DE LA LISTA Y PROCEDEMOS A ACCEDER A LA APP.
                        if (item.NombreUsuario.Equals(UsuarioEntry.Text) && item.Password.Equals(ContraseñaEntry.Text) && item.TieneAcceso.Equals("Y"))
                        {
                            // The cut-off day itself still counts as valid: a server date of the
                            // 20th against a cut-off of the 20th passes, and ProcesarLoginJefe
                            // then shows the expires-today alert.
                            if (item.FechaServidor <= item.FechaCorte)
                            {
                                mostrarMensajeUsuario = false;
                                // The flag is cleared before the await so the generic alert is
                                // skipped; the loop then carries on with the remaining entries.
                                await ProcesarLoginJefe(item); continue;
                            }
                            else
                            {
                                // Expired license: the button is restored and the method returns
                                // without navigating.
                                await DisplayAlert("Pago pendiente!", "Tu licencia a vencido, por favor comunicate con nuestro personal de soporte para realizar el pago y activar de nuevo tu licencia. Recuerda verificar tu fecha de corte en el menú 'Mi fecha de corte'. Para más información puedes escribirnos por WhatsApp +570000000000 o al correo soporte@cobrapp.example", "Aceptar");
                                btnLogin.IsEnabled = true;
                                btnLogin.Text = "Ingresar"; return;
                            }
                        }

                        // Matching credentials with access "N" mean a blocked license; a
                        // TieneAcceso value other than "Y" or "N" matches neither branch and ends
                        // in the generic alert.
                        if (item.NombreUsuario.Equals(UsuarioEntry.Text) && item.Password.Equals(ContraseñaEntry.Text) && item.TieneAcceso.Equals("N"))
                        {
                            await DisplayAlert("Alerta de Licencia!", "Por algún motivo tu licencia se encuentra bloqueada, por favor contáctanos al WhatsApp +570000000000 o al correo soporte@cobrapp.example para resolver tu inconveniente. Estamos para servirte!", "Aceptar");
                            btnLogin.IsEnabled = true;
                            btnLogin.Text = "Ingresar"; return;
                        }
                    }
                }

                // Reached when no entry passed the checks; the password is cleared and focused so
                // the user can retype only that.
                if (mostrarMensajeUsuario.Equals(true))
                {
                    await DisplayAlert("Alerta!", "Datos incorrectos, también es posible que el usuario ingresado no se encuentra registrado, por favor intenta de nuevo, si deseas puedes escribirnos por WhatsApp +570000000000 o al correo soporte@cobrapp.example para resolver tu inconveniente.", "Aceptar");
                    ContraseñaEntry.Text = string.Empty;
                    ContraseñaEntry.Focus();
                    btnLogin.IsEnabled = true;
                    btnLogin.Text = "Ingresar";
                }
            }
            catch (Exception ex)
            {
                // Any exception from the requests or from ProcesarLoginJefe, such as a failed
                // parse, ends here; the message is shown and the button restored.
                await DisplayAlert("Error", $"{ex.Message}", "Aceptar");
                btnLogin.IsEnabled = true;
                btnLogin.Text = "Ingresar";
            }
        }

        /// <summary>
        /// CodUsuarioLogueado is filled from the email first, because the configuration lookup
        /// below reads it back as the user code.
        /// </summary>
        private async Task ProcesarLoginJefe(Usuario item)
        {
            //VALIDAR SI HAY DATOS EN LA TABLA CONFIG INICIAL Y SI NO HAYA DATOS O NO EXISTA ESTA CONFIGINICIAL, VAMOS A GUARDAR UNA CONFIGURACION POR DEFECTO.

            Utilidades.Utilidades.CodUsuarioLogueado = item.Email;
            Utilidades.Utilidades.FechaDeCorte = item.FechaCorte;
            // Int32.Parse throws on a non-numeric IdUsuario; the exception propagates to the
            // caller's catch block.
            Utilidades.Utilidades.IdUsuario = Int32.Parse(item.IdUsuario);
            Utilidades.Utilidades.NombreUsuario = item.NombreUsuario;

            string codUser = Utilidades.Utilidades.CodUsuarioLogueado;
            // Asks for the configuration stored under this user code with IdCobrador 0, the same
            // pair the loop below matches on.
            ConfigInicial cifg = new ConfigInicial { CodigoUsuarioCreador = codUser, IdCobrador = 0 };
            var ConfigIni = await _clientConfigInicial.obtenerMiConfigInicial(cifg);
            // A success of 0 means no configuration was found, so a default one is created on the
            // server.
            if (ConfigIni.success.Equals(0))
            {
                // The same default set is built again in the else branch when the returned rows
                // contain no match.
                ConfigInicial configDefault = new ConfigInicial
                {
                    ImprimirEstadoCuenta = "N",
                    NombreImpresora = "Seleccione una impresora...",
                    OcultarClientesPago = "N",
                    VerSoloClientesPaganHoy = "N",
                    OmitirDomingos = "Y",
                    OcultarClientesSinSaldo = "N",
                    CodigoUsuarioCreador = codUser,
                    IdCobrador = 0
                };
                await _clientConfigInicial.CrearConfigInicial(configDefault);

                // Only these two configuration values are kept in static state; the other defaults
                // exist only in the saved record.
                Utilidades.Utilidades.HabilitaImpresionEstadoCuenta = configDefault.ImprimirEstadoCuenta;
                Utilidades.Utilidades.NombreImpresora = configDefault.NombreImpresora;
            }
            else
            {
                // The reply may hold rows for other users or collectors, so each row is checked;
                // if several match, the last one's values remain.
                bool existe = false;
                foreach (var itemConfigInicial in ConfigIni.ConfigInicial)
                {
                    if (itemConfigInicial.CodigoUsuarioCreador.Equals(codUser) && itemConfigInicial.IdCobrador == 0)
                    {
                        existe = true;
                        Utilidades.Utilidades.HabilitaImpresionEstadoCuenta = itemConfigInicial.ImprimirEstadoCuenta;
                        Utilidades.Utilidades.NombreImpresora = itemConfigInicial.NombreImpresora;
                    }
                }

                if (!existe)
                {
                    ConfigInicial configDefault = new ConfigInicial
                    {
                        ImprimirEstadoCuenta = "N",
                        NombreImpresora = "Seleccione una impresora...",
                        OcultarClientesPago = "N",
                        VerSoloClientesPaganHoy = "N",
                        OmitirDomingos = "Y",
                        OcultarClientesSinSaldo = "N",
                        CodigoUsuarioCreador = codUser,
                        IdCobrador = 0
                    };
                    await _clientConfigInicial.CrearConfigInicial(configDefault);

                    Utilidades.Utilidades.HabilitaImpresionEstadoCuenta = configDefault.ImprimirEstadoCuenta;
                    Utilidades.Utilidades.NombreImpresora = configDefault.NombreImpresora;
                }
            }

            // The session is marked with the role "Jefe" for the pages opened after this one.
            Utilidades.Utilidades.RolLogueado = "Jefe";
            Utilidades.Utilidades.TipoLicencia = item.TipoLicencia;
            // Keeps the typed user name so OnAppearing can refill the entry when this page shows
            // again.
            Utilidades.Utilidades.NombreLoginExitoso = UsuarioEntry.Text;

            // Reminder dates run from four days before the cut-off to the cut-off itself. With a
            // cut-off on the 20th, the server date is compared with the 16th through the 20th. The
            // comparisons use DateTime equality, so the time parts must match too, and at most one
            // of the five alerts can fire.
            DateTime fechaMensaje = item.FechaCorte.AddDays(-4);
            DateTime fechaMensajeTresDias = item.FechaCorte.AddDays(-3);
            DateTime fechaMensajeDosDias = item.FechaCorte.AddDays(-2);
            DateTime fechaMensajeUnDia = item.FechaCorte.AddDays(-1);
            DateTime fechaMensajeHoy = item.FechaCorte;

            if (item.FechaServidor == fechaMensaje)
            {
                await DisplayAlert("Alerta!", "Tu licencia vence en cuatro días, recuerda realizar tu pago antes de la fecha de corte para evitar la suspensión del servicio, puedes consultar tu fecha de corte en el menú 'Mi fecha de corte'. Para más información puedes escribirnos por WhatsApp +570000000000 o al correo soporte@cobrapp.example", "Aceptar");
            }

            if (item.FechaServidor == fechaMensajeTresDias)
            {
                await DisplayAlert("Alerta!", "Tu licencia vence en tres días, recuerda realizar tu pago antes de la fecha de corte para evitar la suspensión del servicio, puedes consultar tu fecha de corte en el menú 'Mi fecha de corte'. Para más información puedes escribirnos por WhatsApp +570000000000 o al correo soporte@cobrapp.example", "Aceptar");
            }

            if (item.FechaServidor == fechaMensajeDosDias)
            {
                await DisplayAlert("Alerta!", "Tu licencia vence en dos días, recuerda realizar tu pago antes de la fecha de corte para evitar la suspensión del servicio, puedes consultar tu fecha de corte en el menú 'Mi fecha de corte'. Para más información puedes escribirnos por WhatsApp +570000000000 o al correo soporte@cobrapp.example", "Aceptar");
            }

            if (item.FechaServidor == fechaMensajeUnDia)
            {
                await DisplayAlert("Alerta!", "Tu licencia vence en un día, recuerda realizar tu pago antes de la fecha de corte para evitar la suspensión del servicio, puedes consultar tu fecha de corte en el menú 'Mi fecha de corte'. Para más información puedes escribirnos por WhatsApp +570000000000 o al correo soporte@cobrapp.example", "Aceptar");
            }

            if (item.FechaServidor == fechaMensajeHoy)
            {
                await DisplayAlert("Alerta!", "Tu licencia vence hoy, recuerda realizar tu pago antes de finalizar el día para evitar la suspensión del servicio, puedes consultar tu fecha de corte en el menú 'Mi fecha de corte'. Para más información puedes escribirnos por WhatsApp +570000000000 o al correo soporte@cobrapp.example", "Aceptar");
            }

            // The button is restored before navigating so it works when the user comes back to
            // this page.
            btnLogin.IsEnabled = true;
            btnLogin.Text = "Ingresar";

            // The menu is pushed on top, so this page stays on the stack underneath it.
            await Navigation.PushAsync(new MenuPage());
        }

        /// <summary>
        /// DisplayAlert is not awaited, so the handler returns while the alert is still open.
        /// </summary>
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            DisplayAlert("Acerca de", "'CobrApp' es una aplicación de fácil manejo para la gestión de préstamos. La autenticación requiere de conexión a internet pero su base de datos se almacena en el dispositivo.", "Aceptar");
        }

        private void ToolbarItem_Clicked_1(object sender, EventArgs e)
        {
            DisplayAlert("Contáctanos", "En caso de dudas o inquietudes puedes escribirnos al WhatsApp +570000000000 o al correo soporte@cobrapp.example y te responderemos en el menor tiempo posible.", "Aceptar");
        }

        /// <summary>
        /// Runs every time the page is shown, including on return from the menu or the registration
        /// page.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                UsuarioEntry.Text = Utilidades.Utilidades.NombreLoginExitoso;
                // ContrasenaLoginExitoso is read here but not written anywhere in this page.
                ContraseñaEntry.Text = Utilidades.Utilidades.ContrasenaLoginExitoso;

                // Fetches message "3"; the loop keeps the last DetalleMensaje, and an empty list
                // leaves the label empty.
                var mensajes = await _restMensajes.ObtenerMensajePorId("3");
                string mensaje = string.Empty;
                foreach (var items in mensajes.Mensajes)
                {
                    mensaje = items.DetalleMensaje;
                }
                lblMensajeAUsuarios.Text = mensaje;
            }
            catch (Exception ex)
            {
                // A failed message request only shows an alert; the entries filled above stay as
                // they are.
                await DisplayAlert("Error", $"{ex.Message}", "Aceptar");
            }
        }

        private void BtnPlayStore_Clicked(object sender, EventArgs e)
        {
            // Hands the store listing address to the platform, which opens it outside the app.
            Device.OpenUri(new Uri("https://play.google.com/store/apps/details?id=com.example.cobrapp&hl=es-419"));
        }

        private void ToolbarItem_Clicked_2(object sender, EventArgs e)
        {
            DisplayAlert("Alerta!", "Próximamente podrás ver video tutoriales de nuestra app.", "Aceptar");
        }

        private void btnPayPalMe_Clicked(object sender, EventArgs e)
        {
            // Opens the payment page outside the app through the platform's URI handler.
            Device.OpenUri(new Uri("https://paypal.me/cobrappejemplo?locale.x=es_XC"));
        }
    }
}
