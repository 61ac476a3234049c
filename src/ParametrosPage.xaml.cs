/*
 * Lets the logged-in user record and correct cajas (Base records) through the RestBases and
 * RestCobradores wrappers, with behaviour split on whether Utilidades.RolLogueado is "Jefe". The
 * constructor starts mostrarBaseInicial to label the first registered base, and OnAppearing loads
 * the list and, for a boss with collectors, fills a picker whose first entry stands for the boss.
 * The picker's selection handler then decides which of the create and update buttons is shown.
 * Both click handlers read the same entry, call the service, and then call OnAppearing again (or,
 * for a collector's update, open MenuPage), so the page reloads from the server instead of
 * patching local state. Several async loads can set the same buttons.
 */
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParametrosPage : ContentPage
    {
        /// <summary>
        /// Client for the base (caja) endpoints; every load, create and update on this page goes
        /// through it.
        /// </summary>
        RestBases _restBases;
        /// <summary>
        /// Only used by OnAppearing to fetch the boss's collectors.
        /// </summary>
        RestCobradores _restCobradores;
        /// <summary>
        /// Null until OnAppearing gets a successful collector list for a boss; mostrarBaseInicial
        /// takes non-null as the sign that the picker controls the buttons. It is indexed with the
        /// picker's SelectedIndex, so it relies on holding the inserted "Jefe" entry at position 0
        /// with the collectors after it.
        /// </summary>
        List<Cobrador> misCobradores;

        public ParametrosPage()
        {
            // The clients are built before mostrarBaseInicial runs, because that method calls
            // _restBases straight away.
            _restBases = new RestBases();
            _restCobradores = new RestCobradores();
            // Runs before mostrarBaseInicial and the handler wiring so the named controls they
            // touch already exist.
            InitializeComponent();
            // Started without awaiting (async void): it runs until its first request, returns
            // here, and finishes later; its errors are shown by its own catch.
            mostrarBaseInicial();
            btnGuardarBasInicial.Clicked += BtnGuardarCapInicial_Clicked;
            btnActualizarBasInicial.Clicked += BtnActualizarCapInicial_Clicked;

            // Each base in listaBases is drawn with ListaBasesTemplate; uneven rows let each row
            // take the height the template needs.
            listaBases.ItemTemplate = new DataTemplate(typeof(ListaBasesTemplate));
            listaBases.HasUnevenRows = true;
        }

        /// <summary>
        /// Overwrites only the value of the most recent base of the boss, the picked collector or
        /// the logged-in collector, keeping that base's IdBase and FechaBase. Parse or service
        /// errors, including a response with no bases (First throws), land in the catch, which
        /// re-enables the button.
        /// </summary>
        private async void BtnActualizarCapInicial_Clicked(object sender, EventArgs e)
        {
            try
            {
                // An empty entry only warns and focuses it; nothing is sent and the button is left
                // as is.
                if (string.IsNullOrEmpty(baseInicialEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar el valor para modificar la última caja registrada", "Aceptar");
                    baseInicialEntry.Focus();
                }
                else
                {
                    // The role is compared as an exact string; any other value, including null,
                    // takes the collector branch.
                    if (Utilidades.Utilidades.RolLogueado == "Jefe")
                    {
                        var codUser = Utilidades.Utilidades.CodUsuarioLogueado;
                        // -1 means nothing is picked, which is also the state while the picker is
                        // hidden because the boss has no collectors, so both fall back to the
                        // boss's own last base.
                        if (pkrCobradores.SelectedIndex == 0 || pkrCobradores.SelectedIndex == -1)
                        {
                            btnActualizarBasInicial.IsEnabled = false;
                            btnActualizarBasInicial.Text = "Procesando..";
                            // The button is disabled before the first await so it cannot be tapped
                            // again while this update runs.
                            var baseObtenida = await _restBases.ObtenerUltimaBasePorCodigoUsuarioCreador(codUser);
                            // Only ValorBase comes from the entry: a typed dot is turned into a
                            // comma before Convert.ToDecimal applies FormatoDecimal, so "1500.5"
                            // is parsed as "1500,5". Text that does not parse throws into the
                            // catch.
                            var baseInicial = new Base()
                            {
                                IdBase = baseObtenida.Bases.First().IdBase,
                                ValorBase = Convert.ToDecimal(baseInicialEntry.Text.Replace(".", ","), Utilidades.Utilidades.FormatoDecimal),
                                FechaBase = baseObtenida.Bases.First().FechaBase,
                            };
                            // ActualizarBase returns the message text shown in the confirmation
                            // alert.
                            var res = await _restBases.ActualizarBase(baseInicial);
                            await DisplayAlert("Confirmación", res, "Aceptar");
                            // The entry is hidden and the list cleared until the refresh below
                            // rebuilds them.
                            baseInicialEntry.IsVisible = false;
                            listaBases.ItemsSource = null;
                        }
                        else if (pkrCobradores.SelectedIndex > 0)
                        {
                            btnActualizarBasInicial.IsEnabled = false;
                            btnActualizarBasInicial.Text = "Procesando..";
                            // The picker index maps straight onto misCobradores: index 3 reads
                            // misCobradores[3], the third collector after the "Jefe" entry.
                            var idCobrador = misCobradores[pkrCobradores.SelectedIndex].IdCobrador;
                            var baseCobradorObtenida = await _restBases.ObtenerUltimaBasePorIdCobrador(idCobrador);
                            var baseCobradorInicial = new Base()
                            {
                                IdBase = baseCobradorObtenida.Bases.First().IdBase,
                                ValorBase = Convert.ToDecimal(baseInicialEntry.Text.Replace(".", ","), Utilidades.Utilidades.FormatoDecimal),
                                FechaBase = baseCobradorObtenida.Bases.First().FechaBase,
                            };
                            var res = await _restBases.ActualizarBase(baseCobradorInicial);
                            await DisplayAlert("Confirmación", res, "Aceptar");
                            baseInicialEntry.IsVisible = false;
                            listaBases.ItemsSource = null;



                        }

                        // Runs after either boss branch and restores the default button text,
                        // which the picker handler may have replaced with a boss- or
                        // collector-specific one.
                        baseInicialEntry.Text = string.Empty;
                        btnActualizarBasInicial.IsEnabled = true;
                        btnActualizarBasInicial.Text = "Actualizar última caja registrada";
                        // Called directly to reload collectors, picker and list from the server
                        // after the change.
                        OnAppearing();
                    }

                    else
                    {
                        // A collector can only update its own latest base, found by its
                        // IdCobrador.
                        var idCobradorApp = Utilidades.Utilidades.IdCobradorLogueado;
                        btnActualizarBasInicial.IsEnabled = false;
                        btnActualizarBasInicial.Text = "Procesando..";
                        var baseObtenida = await _restBases.ObtenerUltimaBasePorIdCobrador(idCobradorApp);
                        var baseInicial = new Base()
                        {
                            IdBase = baseObtenida.Bases.First().IdBase,
                            ValorBase = Convert.ToDecimal(baseInicialEntry.Text.Replace(".", ","), Utilidades.Utilidades.FormatoDecimal),
                            FechaBase = baseObtenida.Bases.First().FechaBase,
                        };
                        var res = await _restBases.ActualizarBase(baseInicial);
                        await DisplayAlert("Confirmación", res, "Aceptar");
                        baseInicialEntry.Text = string.Empty;
                        // A collector leaves for MenuPage after updating instead of refreshing
                        // this page.
                        await Navigation.PushAsync(new MenuPage());
                    }


                }

            }
            catch (Exception ex)
            {
                // Shows the exception message and restores the button so the user can try again;
                // the entry text is kept.
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                btnActualizarBasInicial.IsEnabled = true;
                btnActualizarBasInicial.Text = "Actualizar última caja registrada";
            }
        }

        /// <summary>
        /// Creates a new base from the entry value: the boss's own (IdCobrador 0), a picked
        /// collector's, or, for a collector, its own under the boss's code. Parse or service errors
        /// are shown in the catch, which restores the button.
        /// </summary>
        private async void BtnGuardarCapInicial_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(baseInicialEntry.Text))
                {
                    await DisplayAlert("Alerta!", "Debe ingresar el valor de su caja inicial", "Aceptar");
                    baseInicialEntry.Focus();
                }

                else
                {
                    // Disabled before the value is parsed; the catch re-enables it if parsing or
                    // the request fails.
                    btnGuardarBasInicial.IsEnabled = false;
                    btnGuardarBasInicial.Text = "Procesando..";

                    if (Utilidades.Utilidades.RolLogueado == "Jefe")
                    {
                        // As in the update handler, -1 (nothing picked or picker hidden) is
                        // treated as the boss.
                        if (pkrCobradores.SelectedIndex == 0 || pkrCobradores.SelectedIndex == -1)
                        {

                            // IdCobrador 0 is what the loads on this page filter on to tell the
                            // boss's own bases from collectors' ones. FechaBase is sent as
                            // DateTime.MinValue; this page sets no date itself.
                            Base crearBase = new Base()
                            {
                                ValorBase = Convert.ToDecimal(baseInicialEntry.Text.Replace(".", ","), Utilidades.Utilidades.FormatoDecimal),
                                FechaBase = DateTime.MinValue,
                                CodigoUsuarioCreador = Utilidades.Utilidades.CodUsuarioLogueado,
                                IdCobrador = 0
                            };


                            // CrearBase returns the text shown in the confirmation alert.
                            var res = await _restBases.CrearBase(crearBase);

                            await DisplayAlert("Confirmación", res, "Aceptar");
                            baseInicialEntry.IsVisible = false;
                            listaBases.ItemsSource = null;
                        }

                        else if (pkrCobradores.SelectedIndex > 0)
                        {
                            // The collector's id is read from misCobradores at the picker index,
                            // while the creator code stays the logged-in boss.
                            Base crearBase = new Base()
                            {
                                ValorBase = Convert.ToDecimal(baseInicialEntry.Text.Replace(".", ","), Utilidades.Utilidades.FormatoDecimal),
                                FechaBase = DateTime.MinValue,
                                CodigoUsuarioCreador = Utilidades.Utilidades.CodUsuarioLogueado,
                                IdCobrador = misCobradores[pkrCobradores.SelectedIndex].IdCobrador
                            };

                            var res = await _restBases.CrearBase(crearBase);

                            await DisplayAlert("Confirmación", res, "Aceptar");
                            baseInicialEntry.IsVisible = false;
                            listaBases.ItemsSource = null;
                        }


                    }

                    else
                    {
                        // A collector's base is recorded with the boss's code (CodigoJefe) as
                        // creator and the collector's own id.
                        Base crearBase = new Base()
                        {
                            ValorBase = Convert.ToDecimal(baseInicialEntry.Text.Replace(".", ","), Utilidades.Utilidades.FormatoDecimal),
                            FechaBase = DateTime.MinValue,
                            CodigoUsuarioCreador = Utilidades.Utilidades.CodigoJefe,
                            IdCobrador = Utilidades.Utilidades.IdCobradorLogueado
                        };


                        var res = await _restBases.CrearBase(crearBase);

                        await DisplayAlert("Confirmación", res, "Aceptar");
                    }


                    // Runs after every branch that got a reply, for boss and collector alike.
                    baseInicialEntry.Text = string.Empty;
                    // After a successful create, the create button is hidden and enabled again, because
                    // the refresh below decides which button to show.
                    btnGuardarBasInicial.IsVisible = false;
                    btnGuardarBasInicial.IsEnabled = true;
                    btnGuardarBasInicial.Text = "Crear caja inicial";
                    // Reloads from the server; for a boss with collectors it also hides both
                    // buttons until a picker choice shows one again.
                    OnAppearing();



                }


            }
            catch (Exception ex)
            {
                // Restores the create button's state and text; its visibility is left unchanged.
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                btnGuardarBasInicial.IsEnabled = true;
                btnGuardarBasInicial.Text = "Crear caja inicial";
            }
        }

        /// <summary>
        /// Sets lblBaseInicial from the earliest base (lowest IdBase) among the boss's own bases or
        /// the collector's bases, and from that label picks the create or update button. Called
        /// once from the constructor without awaiting.
        /// </summary>
        async void mostrarBaseInicial()
        {
            try
            {


                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    var codJefe = Utilidades.Utilidades.CodUsuarioLogueado;

                    var basesList = new List<Base>();
                    var baseObtenida = new Base();

                    // The boss's bases are loaded by creator code; only those with IdCobrador 0
                    // belong to the boss.
                    var resCapital = await _restBases.ObtenerBasesPorCodigoUsuarioCreador(codJefe);

                    if (resCapital.success.Equals(1))
                    {
                        // basesList is used only for its count; the base shown is selected again
                        // from resCapital below.
                        foreach (var item in resCapital.Bases.Where(a => a.IdCobrador == 0))
                        {
                            basesList.Add(item);
                        }

                        if (basesList.Count != 0)
                        {
                            // The lowest IdBase is taken as the first registered: for boss bases
                            // with ids 7, 3 and 12 the label shows the value of base 3.
                            baseObtenida = resCapital.Bases.Where(a => a.IdCobrador == 0).OrderBy(b => b.IdBase).First();
                        }


                    }

                    // A found base is told apart from the empty new Base() placeholder by its
                    // CodigoUsuarioCreador; when the request fails or no boss base exists, the
                    // placeholder stays and the label asks for an initial value.
                    if (baseObtenida.CodigoUsuarioCreador != null)
                    {
                        lblBaseInicial.Text = "Su primer base registrada es: " + baseObtenida.ValorBase;
                    }

                    else
                    {
                        lblBaseInicial.Text = "Debe ingresar el valor de su caja inicial";
                    }

                    // With collectors, OnAppearing hides both buttons and the picker's selection
                    // decides them; a load that ends after it leaves them alone.
                    if (misCobradores != null) return;

                    // Which button is shown depends on the label text. Changing the wording set
                    // above without changing it here would always show the create button.
                    if (lblBaseInicial.Text.Contains("Su primer base registrada es:"))
                    {
                        btnGuardarBasInicial.IsVisible = false;
                        btnActualizarBasInicial.IsVisible = true;
                    }

                    else
                    {
                        btnGuardarBasInicial.IsVisible = true;
                        btnActualizarBasInicial.IsVisible = false;
                    }



                }

                else
                {


                    // A collector's bases are loaded by its own id, with no IdCobrador filter.
                    var idCobrador = Utilidades.Utilidades.IdCobradorLogueado;


                    var basesList = new List<Base>();

                    var baseObtenida = new Base();

                    var resCapital = await _restBases.ObtenerBasesPorIdCobrador(idCobrador);

                    if (resCapital.success.Equals(1))
                    {
                        foreach (var item in resCapital.Bases)
                        {
                            basesList.Add(item);
                        }

                        if (basesList.Count != 0)
                        {
                            // Same rule as the boss branch: the lowest IdBase is shown as the
                            // first base.
                            baseObtenida = resCapital.Bases.OrderBy(b => b.IdBase).First();
                        }


                    }

                    // Here the placeholder is told apart by IdCobrador, so a found base with
                    // IdCobrador 0 would also read as none.
                    if (baseObtenida.IdCobrador != 0)
                    {
                        lblBaseInicial.Text = "Su primer base registrada es: " + baseObtenida.ValorBase;
                    }

                    else
                    {
                        lblBaseInicial.Text = "Debe ingresar el valor de su caja inicial";
                    }

                    // There is no misCobradores check in this branch, and OnAppearing also sets
                    // both buttons for a collector, so whichever of the two loads finishes last
                    // decides them.
                    if (lblBaseInicial.Text.Contains("Su primer base registrada es:"))
                    {
                        btnGuardarBasInicial.IsVisible = false;
                        btnActualizarBasInicial.IsVisible = true;
                    }

                    else
                    {
                        btnGuardarBasInicial.IsVisible = true;
                        btnActualizarBasInicial.IsVisible = false;
                    }




                }

            }
            catch (Exception ex)
            {
                // Failures are only shown; the label and buttons keep their previous state.
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }

        }


        /// <summary>
        /// Reloads the page state from the server each time the page appears and each time a click
        /// handler calls it directly. A boss with collectors gets the picker; a boss without
        /// collectors and a collector get the list of their own bases.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    var codUser = Utilidades.Utilidades.CodUsuarioLogueado;

                    // success 1 is taken as the boss having collectors to pick from; any other
                    // value is handled as having none.
                    var cobradores = await _restCobradores.obtenerCobradoresPorCodigoJefe(Utilidades.Utilidades.CodUsuarioLogueado);

                    if (cobradores.success == 1)
                    {
                        // Set before the picker is filled, so mostrarBaseInicial sees it as soon
                        // as this has run.
                        misCobradores = cobradores.Cobradores;

                        pkrCobradores.IsVisible = true;

                        pkrCobradores.ItemsSource = misCobradores;
                        // Index 0 becomes the boss entry with IdCobrador 0 and collectors start at
                        // 1, which is how both click handlers and the selection handler read
                        // SelectedIndex.
                        pkrCobradores.ItemsSource.Insert(0, new Cobrador { NombreCobrador = "Jefe", IdCobrador = 0 });
                        // The picker shows each entry's NombreCobrador.
                        pkrCobradores.ItemDisplayBinding = new Binding("NombreCobrador");

                        // Both buttons stay hidden until a picker choice decides which one
                        // applies.
                        btnActualizarBasInicial.IsVisible = false;
                        btnGuardarBasInicial.IsVisible = false;

                    }

                    else
                    {
                        // A boss without collectors works only on its own bases; with the picker
                        // hidden, its unset SelectedIndex of -1 is what the click handlers treat
                        // as the boss.
                        pkrCobradores.IsVisible = false;
                        baseInicialEntry.IsVisible = true;

                        var basesCobradores = await _restBases.ObtenerBasesPorCodigoUsuarioCreador(codUser);
                        if (basesCobradores.success.Equals(1))
                        {
                            // Only the boss's own bases (IdCobrador 0) are listed.
                            listaBases.ItemsSource = basesCobradores.Bases.Where(a => a.IdCobrador == 0);
                            baseInicialEntry.Placeholder = "Valor para modificar última caja";
                            // Only the update button is set here; the create button is left as
                            // mostrarBaseInicial set it.
                            btnActualizarBasInicial.IsVisible = true;
                        }

                        else
                        {
                            // On a failed load, the placeholder asks for an initial value and the
                            // buttons are left unchanged.
                            baseInicialEntry.Placeholder = "Ingrese aquí su caja inicial";
                        }
                    }





                }
                else
                {
                    // A collector sees no picker and no bases message, only its own list.
                    lblMensajeBases.IsVisible = false;
                    pkrCobradores.IsVisible = false;
                    var idCobrador = Utilidades.Utilidades.IdCobradorLogueado;
                    var res = await _restBases.ObtenerBasesPorIdCobrador(idCobrador);

                    if (res.success.Equals(1))
                    {
                        listaBases.ItemsSource = res.Bases;
                    }

                    else
                    {
                        // A failed load is reported as the boss still having to create the
                        // collector's initial caja.
                        await DisplayAlert("Alerta!", "Su jefe debe crearle la caja inicial.", "Aceptar");
                    }

                    // Both buttons are hidden for a collector on every appearance, including the
                    // one after its own create.
                    btnGuardarBasInicial.IsVisible = false;
                    btnActualizarBasInicial.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");

            }
        }

        /// <summary>
        /// Runs when the boss picks an entry: index 0 loads the boss's own bases, higher indexes
        /// load the matching collector's, and each result decides whether the update or the create
        /// button is shown. Index -1 only resets the placeholder.
        /// </summary>
        private async void pkrCobradores_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
               
                baseInicialEntry.Placeholder = "Valor para modificar última caja";
                if (pkrCobradores.SelectedIndex == 0)
                {
                    var codUser = Utilidades.Utilidades.CodUsuarioLogueado;
                    // The boss's bases are filtered to IdCobrador 0 below, as elsewhere on the
                    // page.
                    var res = await _restBases.ObtenerBasesPorCodigoUsuarioCreador(codUser);
                    if (res.success.Equals(1))
                    {
                        List<Base> bases = new List<Base>();

                        foreach (var item in res.Bases.Where(a => a.IdCobrador == 0))
                        {
                            bases.Add(item);
                        }

                        // At least one boss base means update; none, or a failed load, means
                        // create.
                        if (bases.Count > 0)
                        {
                            btnGuardarBasInicial.IsVisible = false;
                            listaBases.ItemsSource = bases;
                            baseInicialEntry.IsVisible = true;
                            btnActualizarBasInicial.IsVisible = true;
                            // The button text now names the boss; the update handler resets it to
                            // its default after a successful update.
                            btnActualizarBasInicial.Text = "Actualizar último cierre de caja del jefe";
                        }

                        else
                        {
                            btnActualizarBasInicial.IsVisible = false;
                            listaBases.ItemsSource = null;
                            await DisplayAlert("Alerta!", "El jefe aún no tiene caja registrada.", "Aceptar");
                            baseInicialEntry.IsVisible = true;
                            baseInicialEntry.Placeholder = "Ingresa aquí la caja inicial del jefe";
                            btnGuardarBasInicial.IsVisible = true;
                        }



                    }

                    else
                    {
                        btnActualizarBasInicial.IsVisible = false;
                        listaBases.ItemsSource = null;
                        await DisplayAlert("Alerta!", "El jefe aún no tiene cajas registradas.", "Aceptar");
                        baseInicialEntry.IsVisible = true;
                        baseInicialEntry.Placeholder = "Ingrese aquí la caja inicial del jefe";
                        btnGuardarBasInicial.IsVisible = true;
                    }
                }
                else if (pkrCobradores.SelectedIndex > 0)
                {
                    // Same index mapping as in the click handlers: index 2 reads misCobradores[2],
                    // the second collector.
                    var idCobrador = misCobradores[pkrCobradores.SelectedIndex].IdCobrador;

                    // The selected collector's bases are listed unfiltered and decide which button
                    // is shown.
                    var res = await _restBases.ObtenerBasesPorIdCobrador(idCobrador);
                    if (res.success.Equals(1))
                    {
                        listaBases.ItemsSource = res.Bases;
                        baseInicialEntry.IsVisible = true;
                        btnActualizarBasInicial.IsVisible = true;
                        btnGuardarBasInicial.IsVisible = false;
                        // The collector's NombreCobrador is appended as typed to the upper-case
                        // prefix.
                        btnActualizarBasInicial.Text = "ACTUALIZAR ÚLTIMA CAJA DE " + misCobradores[pkrCobradores.SelectedIndex].NombreCobrador;


                    }

                    else
                    {
                        // A failed load is treated as the collector having no base yet, so
                        // creation is offered.
                        btnActualizarBasInicial.IsVisible = false;
                        listaBases.ItemsSource = null;
                        await DisplayAlert("Alerta!", "El cobrador aún no tiene caja registrada.", "Aceptar");
                        baseInicialEntry.IsVisible = true;
                        btnGuardarBasInicial.IsVisible = true;
                        baseInicialEntry.Placeholder = "Ingresa aquí la caja inicial del cobrador";
                    }


                }

            }
            catch (Exception ex)
            {
                // Errors are only shown; the controls keep whatever state the handler had reached.
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");

            }
        }
    }
}
