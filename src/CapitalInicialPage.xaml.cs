/*
 * Lets a user with the "Jefe" role view, create or update their initial capital through a REST
 * service. OnAppearing loads the stored record into capitalInicialActual and switches the label
 * and buttons between the create and update states. The save and update handlers build a
 * CapitalInicial from the entry text, call the service and show its reply. They then call
 * OnAppearing again to refresh the page. The update handler relies on capitalInicialActual having
 * been filled by an earlier load, and users with any other role are popped off the navigation
 * stack when the page appears.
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
    public partial class CapitalInicialPage : ContentPage
    {
        //SAL
        readonly RestCapitalInicial _restCapitalInicial;
        //Stats
        private CapitalInicial capitalInicialActual;

        public CapitalInicialPage()
        {
            // The field is readonly, so the service client can only be created here, once for the
            // page's lifetime.
            _restCapitalInicial = new RestCapitalInicial();
            InitializeComponent();
        }

        private async void BtnGuardarCapitalInicial_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Only null or empty text is stopped here; whitespace passes and fails in the
                // decimal conversion, which the catch reports.
                if (string.IsNullOrEmpty(capitalInicialEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar su capital inicial", "Aceptar");
                    capitalInicialEntry.Focus();
                    return;
                }

                // The button is disabled before the role check. Only the catch block re-enables
                // it; after a successful save it is hidden instead.
                btnGuardarCapitalInicial.IsEnabled = false;
                btnGuardarCapitalInicial.Text = "Procesando..";

                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {

                    // Dots are turned into commas before conversion, and the comma is read as the
                    // decimal separator whatever the device culture. Text that is not numeric throws
                    // FormatException, which the catch below reports.
                    CapitalInicial request = new CapitalInicial()
                    {
                        FechaCapitalInicial = DateTime.Now,
                        ValorCapitalInicial = Convert.ToDecimal(capitalInicialEntry.Text.Replace(".",","), Utilidades.Utilidades.FormatoDecimal),
                        CodigoUsuarioCreador = Utilidades.Utilidades.CodUsuarioLogueado
                    };

                    // The service answers with a message string, which is shown to the user as is.
                    var respuesta = await _restCapitalInicial.CrearCapitalInicial(request);

                    await DisplayAlert("Confirmación", respuesta, "Aceptar");
                    capitalInicialEntry.Text = string.Empty;
                    // Swapping the buttons makes the next press go through the update handler.
                    btnActualizarCapitalInicial.IsVisible = true;
                    btnGuardarCapitalInicial.IsVisible = false;
                    // Calling OnAppearing directly reloads the saved record into
                    // capitalInicialActual, which the update handler needs for the record's id and
                    // date.
                    OnAppearing();
                }
                else
                {
                    await DisplayAlert("Alerta!", "Esta opción no se encuentra disponible para el rol de cobrador.", "Aceptar");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                btnGuardarCapitalInicial.IsEnabled = true;
                btnGuardarCapitalInicial.Text = "Guardar capital inicial";
            }
        }
        //Actualizar el capital inicial del usuario logueado
        private async void BtnActualizarCapitalInicial_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(capitalInicialEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar el nuevo capital inicial", "Aceptar");
                    capitalInicialEntry.Focus();
                    return;
                }

                // For other roles this handler does nothing and shows no alert.
                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    btnActualizarCapitalInicial.IsEnabled = false;
                    btnActualizarCapitalInicial.Text = "Procesando..";

                    // If no earlier load found a record, capitalInicialActual is null and reading
                    // its id throws, which ends in the catch alert.
                    CapitalInicial request = new CapitalInicial()
                    {
                        IdCapitalInicial = capitalInicialActual.IdCapitalInicial,
                        FechaCapitalInicial = capitalInicialActual.FechaCapitalInicial,
                        ValorCapitalInicial = Convert.ToDecimal(capitalInicialEntry.Text.Replace(".", ","), Utilidades.Utilidades.FormatoDecimal)
                    };

                    //Realizar el llamado al webservice
                    var respuesta = await _restCapitalInicial.ActualizarCapitalInicial(request);

                    await DisplayAlert("Confirmación", respuesta, "Aceptar");
                    capitalInicialEntry.Text = string.Empty;
                    // This button stays visible after an update, so it is restored here rather
                    // than hidden.
                    btnActualizarCapitalInicial.IsEnabled = true;
                    btnActualizarCapitalInicial.Text = "Actualizar el capital inicial";
                    OnAppearing();
                }         
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                btnActualizarCapitalInicial.IsEnabled = true;
                btnActualizarCapitalInicial.Text = "Actualizar el capital inicial";
            }
        }

        /// <summary>
        /// Declared async void, so failures must be caught inside; an uncaught exception would not
        /// reach the caller.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                //Verificar el rol del usuario logueado
                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    string codUsuarioLogueado = Utilidades.Utilidades.CodUsuarioLogueado;

                    RootObjectCapitalInicial listado = await _restCapitalInicial.ObtenerCapitalInicial(codUsuarioLogueado);

                    // A success value of 1 means a stored capital exists; any other value leads to
                    // the create state.
                    if (listado.success.Equals(1))
                    {
                        //HAY UN CAPITAL INICIAL ASIGNADO - ACTUALIZAR
                        foreach (var response in listado.CapitalInicial)
                        {
                            // Each pass overwrites the field, so with two records returned the
                            // second one is kept. With an empty list the earlier value stays, and
                            // if it is null the next line throws into the catch.
                            capitalInicialActual = response;
                        }
                        // The "n" format uses the current culture's separators and two decimals;
                        // for example, 1500000 shows as "1,500,000.00" under en-US.
                        lblValorCapitalInicial.Text = String.Format("{0:n}", capitalInicialActual.ValorCapitalInicial);
                        lblValorCapitalInicial.IsVisible = true;
                        btnActualizarCapitalInicial.IsVisible = true;
                    }
                    else
                    {
                        //NO HAY CAPITAL INICIAL REGISTRADO POR EL USUARIO - MOSTRAR ADVERTENCIA                        
                        lblValorCapitalInicial.IsVisible = false;
                        // Only the save button is shown here; the update button's visibility is
                        // left as it was.
                        btnGuardarCapitalInicial.IsVisible = true;
                        await DisplayAlert("Alerta!", "Debes ingresar tu capital inicial.", "Aceptar");
                    }
                }
                else
                {
                    // Users with any other role are sent back as soon as the page appears.
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }
    }
}
