/*
 * Shows the logged-in user's clients in a list and lets the user open one for editing, create a
 * new one, or search by name. Each time the page appears, OnAppearing reads the user's stored
 * display settings from the server. Two yes/no flags in those settings pick one of four
 * fetch-and-filter paths, and a third flag can drop clients without a positive balance, with
 * results ordered by route and position. Only the "Jefe" role gets a list loaded on appearing.
 * Typing in the search box replaces the list with name matches from a fresh fetch, which stay
 * until the page next appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CobranzaApp.Controls;
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;
using Xamarin.Forms;
namespace CobranzaApp
{
    public partial class ListaClientesPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and reused by every appearance and every search
        /// keystroke for client requests.
        /// </summary>
        private RestClientes _restClientes;
        /// <summary>
        /// Used only to fetch the stored display settings in OnAppearing.
        /// </summary>
        private RestConfigInicial _restConfigInicial;
        public string BannerId { get; set; }

        public ListaClientesPage()
        {
            _restClientes = new RestClientes();
            _restConfigInicial = new RestConfigInicial();
            // Copied from the shared utilities so the markup can bind to it once the page becomes
            // its own binding context below.
            BannerId = Utilidades.Utilidades.BannerId;
            InitializeComponent();
            this.BindingContext = this;

            // Each row is built from ClienteTemplate, and uneven rows let each cell take its own
            // height instead of a fixed row height.
            listaListView2.ItemTemplate = new DataTemplate(typeof(ClienteTemplate));
            listaListView2.HasUnevenRows = true;

            // Handlers are attached after InitializeComponent because the named controls are
            // created by that call.
            listaListView2.ItemSelected += ListaListView_ItemSelected;
            btnCrearCliente.Clicked += BtnCrearCliente_Clicked;
           
        }

        private void BtnCrearCliente_Clicked(object sender, EventArgs e)
        {
            // The navigation task is not awaited, so the handler returns at once; when the new
            // page is popped, OnAppearing runs again and reloads the list.
            Navigation.PushAsync(new ClientesPage());
        }

        /// <summary>
        /// Runs every time the page becomes visible, including after returning from the create or
        /// edit pages, so the list reflects a fresh server fetch. The refresh spinner is switched
        /// on at the start and off both at the normal end and in the catch, so it does not stay on
        /// after an error alert.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                listaListView2.IsRefreshing = true;

                if (Device.RuntimePlatform == Device.Android)
                {
                    // On Android the search bar gets an explicit height of 40; other platforms
                    // keep the height from the markup.
                    this.buscador.HeightRequest = 40;
                }

                if (Utilidades.Utilidades.TipoLicencia == "pago")
                {
                    // With a "pago" license the advertising section is hidden; any other value
                    // leaves it as the markup defines it.
                    SLModuloPublicidad.IsVisible = false;
                }

                // For any role other than "Jefe" the method goes straight to stopping the spinner,
                // and the list keeps whatever it held before.
                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    string codUser = Utilidades.Utilidades.CodUsuarioLogueado;
                    // With no stored settings the defaults apply: every client is listed.
                    ConfigInicial miConfig = new ConfigInicial { OcultarClientesPago = "N", VerSoloClientesPaganHoy = "N", OcultarClientesSinSaldo = "N" };

                    // The request carries the user's code and collector id 0; the reply may still
                    // hold several entries, so they are matched again below.
                    RootObjectConfigInicial config = await _restConfigInicial.obtenerMiConfigInicial(
                        new ConfigInicial { CodigoUsuarioCreador = codUser, IdCobrador = 0 });
                    // A missing list in the reply is treated as empty, so the defaults above stay
                    // in force.
                    List<ConfigInicial> lconfig = config.ConfigInicial ?? new List<ConfigInicial>();
                    foreach (var item in lconfig)
                    {
                        // The loop does not stop at a match, so if several entries match, the last
                        // one in the reply wins.
                        if (item.CodigoUsuarioCreador.Equals(codUser) && item.IdCobrador == 0)
                        {
                            miConfig = item; 
                        }
                    }  


                    // The two flags select one of four paths: N/N lists all clients, Y/N lists
                    // everyone except those paid today, N/Y lists those due today, and Y/Y lists
                    // those due today except those paid today. Values other than exactly "N" or
                    // "Y" match no branch and leave the list unchanged. Inside each path
                    // OcultarClientesSinSaldo decides whether clients with a zero or negative
                    // Saldo are dropped.
                    if (miConfig.OcultarClientesPago.Equals("N") && miConfig.VerSoloClientesPaganHoy.Equals("N"))
                    {
                        //Todos los clientes
                        RootObjectClientes respuesta = await _restClientes.obtenerClientesPorCodigoUsuarioCreador(codUser);
                        // A success value other than 1 is read as the user having no clients yet,
                        // hence the onboarding message instead of an error.
                        if (respuesta.success.Equals(1))
                        {                           
                          // ItemsSource receives a deferred LINQ query that is evaluated when the
                          // list enumerates it. OrderBy is stable, so for example (route 2, pos
                          // 1), (route 1, pos 3), (route 1, pos 1) display as (1,1), (1,3), (2,1).
                          if (miConfig.OcultarClientesSinSaldo.Equals("N"))
                            {
                                //Ordenados por rutas y pos clientes
                                listaListView2.ItemsSource = respuesta.Clientes.OrderBy(c => c.IdRuta).
                                                                               ThenBy(n => n.PosicionCliente);
                            }
                            else
                            {

                                //Ordenados por rutas y por saldo cliente mayor a 0
                                listaListView2.ItemsSource = respuesta.Clientes.
                                                    Where(c => c.Saldo > 0).
                                                    OrderBy(c => c.IdRuta).
                                                    ThenBy(n => n.PosicionCliente);
                            }

                        }
                        else
                        {
                            await DisplayAlert("Bienvenido!", "Para comenzar debes ir a la pestaña 'MIS GRUPOS DE CLIENTES' y crear tu primer grupo, luego puedes crear tus clientes en la pestaña 'TODOS MIS CLIENTES'.", "Aceptar");


                        }
                    }
                    else if (miConfig.OcultarClientesPago.Equals("Y") && miConfig.VerSoloClientesPaganHoy.Equals("N"))
                    {
                        //NO pagan hoy
                        List<Cliente> todosLosClientesPorUsuario = new List<Cliente>();
                        List<int> idsClientesConPagosHoy = null;
                        RootObjectClientes respuestaConPagosHoy = await _restClientes.ObtenerClientesConPagosHoy(codUser);                        
                        // The subtraction runs only when the server reports success and returns at
                        // least one paid-today client; otherwise there is nothing to remove and
                        // the else path lists everyone.
                        if (respuestaConPagosHoy.success.Equals(1) && respuestaConPagosHoy.Clientes.Count != 0)
                        {
                            List<int> idsPorFiltro = respuestaConPagosHoy.Clientes.Select(a => a.IdCliente).ToList();
                            if (idsPorFiltro.Count != 0)
                            {
                                idsClientesConPagosHoy = idsPorFiltro;
                            }
                            // Because the reply above held at least one client, idsPorFiltro is
                            // non-empty and this list has been assigned by this point.
                            if (idsClientesConPagosHoy.Count != 0)
                            {
                                // A second request fetches the full client list to subtract from.
                                RootObjectClientes respuestaTodosLosClientes = await _restClientes.obtenerClientesPorCodigoUsuarioCreador(codUser);
                                if (respuestaTodosLosClientes.success.Equals(1))
                                {
                                    foreach (var item in respuestaTodosLosClientes.Clientes)
                                    {
                                        todosLosClientesPorUsuario.Add(item);
                                    }
                                    var idsTodosLosCliente = todosLosClientesPorUsuario.Select(p => p.IdCliente).ToList();
                                    
                                    // Except subtracts and also collapses duplicate ids: all ids
                                    // {5, 7, 9} minus paid-today {7, 12} gives {5, 9}, and the id
                                    // 12, absent from the full list, is ignored.
                                    var idsClientesANOCobrarHoy = idsTodosLosCliente.Except(idsClientesConPagosHoy).ToList();

                                    // Filtering the client objects by the remaining ids keeps
                                    // every client whose id survived, in server order until the
                                    // sort below.
                                    var filtro = todosLosClientesPorUsuario.Where(s => idsClientesANOCobrarHoy.Contains(s.IdCliente));

                                    if (miConfig.OcultarClientesSinSaldo.Equals("N"))
                                    {
                                        //Ordenados por rutas y pos clientes
                                        listaListView2.ItemsSource = filtro.OrderBy(c => c.IdRuta).
                                                                                       ThenBy(n => n.PosicionCliente);
                                    }
                                    else
                                    {

                                        //Ordenados por rutas y por saldo cliente mayor a 0
                                        listaListView2.ItemsSource = filtro.
                                                            Where(c => c.Saldo > 0).
                                                            OrderBy(c => c.IdRuta).
                                                            ThenBy(n => n.PosicionCliente);
                                    }
                                    
                                }

                            }
                        }
                        else
                        {
                          

                            //Todos los clientes
                            RootObjectClientes respuesta = await _restClientes.obtenerClientesPorCodigoUsuarioCreador(codUser);
                            // Same ordering and balance filter as the all-clients path, since no
                            // client counts as paid today here.
                            if (respuesta.success.Equals(1))
                            {
                                if (miConfig.OcultarClientesSinSaldo.Equals("N"))
                                {
                                    //Ordenados por rutas y pos clientes
                                    listaListView2.ItemsSource = respuesta.Clientes.OrderBy(c => c.IdRuta).
                                                                                   ThenBy(n => n.PosicionCliente);
                                }
                                else
                                {

                                    //Ordenados por rutas y por saldo cliente mayor a 0
                                    listaListView2.ItemsSource = respuesta.Clientes.
                                                        Where(c => c.Saldo > 0).
                                                        OrderBy(c => c.IdRuta).
                                                        ThenBy(n => n.PosicionCliente);
                                }

                            }
                            else
                            {

                                // Shown when the full-list request does not report success.
                                await DisplayAlert("Alerta!", "Aún no existen clientes registrados.", "Aceptar");
                            }

                           



                        }
                    }

                    else if (miConfig.OcultarClientesPago.Equals("N") && miConfig.VerSoloClientesPaganHoy.Equals("Y"))
                    {
                        //Paga hoy
                       
                        RootObjectClientes respuesta = await _restClientes.ObtenerClientesQuePaganHoy(codUser);
                        // The server already returns only clients due today, so no subtraction is
                        // needed on this path.
                        if (respuesta.success.Equals(1))
                        {
                          
                                if (miConfig.OcultarClientesSinSaldo.Equals("N"))
                                {
                                    //Ordenados por rutas y pos clientes
                                    listaListView2.ItemsSource = respuesta.Clientes.OrderBy(c => c.IdRuta).
                                                                                   ThenBy(n => n.PosicionCliente);
                                }
                                else
                                {

                                    //Ordenados por rutas y por saldo cliente mayor a 0
                                    listaListView2.ItemsSource = respuesta.Clientes.
                                                        Where(c => c.Saldo > 0).
                                                        OrderBy(c => c.IdRuta).
                                                        ThenBy(n => n.PosicionCliente);
                                }
                            
                        }
                        else
                        {
                            // The list is cleared before the alert so clients from an earlier load
                            // are not left on screen.
                            listaListView2.ItemsSource = null;
                            await DisplayAlert("Alerta!", "No hay clientes con pagos pendientes para el día de hoy.", "Aceptar");
                          
                        }
                    }

                    else if (miConfig.OcultarClientesPago.Equals("Y") && miConfig.VerSoloClientesPaganHoy.Equals("Y"))
                    {
                        //NO pagan hoy
                        List<Cliente> todosLosClientesPorUsuario = new List<Cliente>();
                        List<int> idsClientesConPagosHoy = null;
                        RootObjectClientes respuestaConPagosHoy = await _restClientes.ObtenerClientesConPagosHoy(codUser);
                        // Works like the Y/N path, except that the set subtracted from is the
                        // clients due today rather than all clients.
                        if (respuestaConPagosHoy.success.Equals(1) && respuestaConPagosHoy.Clientes.Count != 0)
                        {
                            List<int> idsPorFiltro = respuestaConPagosHoy.Clientes.Select(a => a.IdCliente).ToList();
                            if (idsPorFiltro.Count != 0)
                            {
                                idsClientesConPagosHoy = idsPorFiltro;
                            }
                            if (idsClientesConPagosHoy.Count != 0)
                            {
                                // Example: due today {3, 4, 8} and paid today {4} leave {3, 8};
                                // clients paid today but not due today have no effect.
                                RootObjectClientes respuestaTodosLosClientes = await _restClientes.ObtenerClientesQuePaganHoy(codUser);
                                if (respuestaTodosLosClientes.success.Equals(1))
                                {
                                    foreach (var item in respuestaTodosLosClientes.Clientes)
                                    {
                                        todosLosClientesPorUsuario.Add(item);
                                    }
                                    var idsTodosLosCliente = todosLosClientesPorUsuario.Select(p => p.IdCliente).ToList();

                                    var idsClientesANOCobrarHoy = idsTodosLosCliente.Except(idsClientesConPagosHoy).ToList();

                                    var filtro = todosLosClientesPorUsuario.Where(s => idsClientesANOCobrarHoy.Contains(s.IdCliente));

                                    if (miConfig.OcultarClientesSinSaldo.Equals("N"))
                                    {
                                        //Ordenados por rutas y pos clientes
                                        listaListView2.ItemsSource = filtro.OrderBy(c => c.IdRuta).
                                                                                       ThenBy(n => n.PosicionCliente);
                                    }
                                    else
                                    {

                                        //Ordenados por rutas y por saldo cliente mayor a 0
                                        listaListView2.ItemsSource = filtro.
                                                            Where(c => c.Saldo > 0).
                                                            OrderBy(c => c.IdRuta).
                                                            ThenBy(n => n.PosicionCliente);
                                    }
                                }

                            }
                        }
                        else
                        {
                            // If the paid-today request reports no success or no clients, the
                            // branch falls back to everyone due today.
                            RootObjectClientes respuesta = await _restClientes.ObtenerClientesQuePaganHoy(codUser);
                            if (respuesta.success.Equals(1))
                            {

                                if (miConfig.OcultarClientesSinSaldo.Equals("N"))
                                {
                                    //Ordenados por rutas y pos clientes
                                    listaListView2.ItemsSource = respuesta.Clientes.OrderBy(c => c.IdRuta).
                                                                                   ThenBy(n => n.PosicionCliente);
                                }
                                else
                                {

                                    //Ordenados por rutas y por saldo cliente mayor a 0
                                    listaListView2.ItemsSource = respuesta.Clientes.
                                                        Where(c => c.Saldo > 0).
                                                        OrderBy(c => c.IdRuta).
                                                        ThenBy(n => n.PosicionCliente);
                                }

                            }
                            else
                            {
                                // Cleared for the same reason as in the N/Y path, so an earlier
                                // load does not stay visible behind the alert.
                                listaListView2.ItemsSource = null;
                                await DisplayAlert("Alerta!", "No hay clientes con pagos pendientes para el día de hoy.", "Aceptar");
                            }
                        }
                    }
                }

                // Reached on every path that does not throw, including other roles and unmatched
                // flag values.
                listaListView2.IsRefreshing = false;

            }
            catch (Exception ex)
            {
                // Any exception from the requests or the filtering, such as one from a missing
                // reply field, ends here with its message, and the list keeps its previous
                // contents.
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                listaListView2.IsRefreshing = false;
            }
        }

 

        private async void ListaListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // The selected item is passed with an "as" cast. ItemSelected also fires when the
                // selection changes to nothing, and then nothing is opened; the selection is
                // cleared after the push so the same row can be tapped again.
                if (e.SelectedItem == null) return;
                await Navigation.PushAsync(new EditClientePage(e.SelectedItem as Cliente));
                listaListView2.SelectedItem = null;
            }
            catch (Exception ex)
            {
                // If opening the edit page throws, the clearing step above is skipped and the row
                // stays selected.
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }
              

        /// <summary>
        /// Search ignores the configuration filters and the route order. It refetches the whole
        /// client list from the server on every keystroke and shows matches in server order; a
        /// failed request is reported in an alert.
        /// </summary>
        private async void buscador_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Search uses the same user code as loading but has no role check, so any role can
                // search.
                string codUser = Utilidades.Utilidades.CodUsuarioLogueado;
                // The text is captured before the await so the staleness check below has a value
                // to compare against.
                string keyword = buscador.Text;

                List<Cliente> listaClientes = new List<Cliente>();


                RootObjectClientes respuesta = await _restClientes.obtenerClientesPorCodigoUsuarioCreador(codUser);
                // A reply for an older keyword arrives after the newer one's and is dropped.
                if (keyword != buscador.Text) return;
                if (respuesta.success == 1)
                {
                    // Matching is a case-insensitive substring test, so "ana" matches "Mariana
                    // Ruiz"; an empty keyword matches every name, so clearing the box shows all
                    // clients, unsorted and unfiltered.
                    foreach (var item in respuesta.Clientes.Where(c => c.NombreCompletoCliente.ToLower().Contains(keyword.ToLower())))
                    {
                        listaClientes.Add(item);
                    }

                    // These matches stay on screen until the next appearance reloads the list with
                    // the configured filters.
                    this.listaListView2.ItemsSource = listaClientes;
                }
                else
                {
                    // Shown when the request fails, not when nothing matches; zero matches just
                    // leave an empty list.
                    await DisplayAlert("Alerta!", "No se encontró el cliente que intenta buscar", "Aceptar");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
          
        } 
       
    }
}
