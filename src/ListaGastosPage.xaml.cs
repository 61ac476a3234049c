/*
 * Shows the logged-in user's expenses (Gasto) and opens the tapped one for editing. On appearing,
 * a user whose role is "Jefe" gets the collectors tied to his user code. If that call succeeds, a
 * picker is shown and the list waits for a choice; otherwise the list loads at once. MostrarGastos
 * does all loading, picking the REST call from the role and the picker index, and runs from
 * OnAppearing and from each picker change. Both callers catch failures, turn off the refresh
 * indicator and show the error message.
 */
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CobranzaApp
{
	public partial class ListaGastosPage : ContentPage
	{

        RestGastos _restGastos;
        RestCobradores _restCobradores;
        /// <summary>
        /// Collectors returned for the boss; once the picker is filled it also holds a "Jefe" entry
        /// at index 0, so its indexes match the picker's.
        /// </summary>
        List<Cobrador> misCobradores;
        public string BannerId { get; set; }
        /// <summary>
        /// Both values are read once when the page is built, so this instance never sees a later
        /// change to the logged-in user.
        /// </summary>
        string _codUser = Utilidades.Utilidades.CodUsuarioLogueado;
        int _idCobrador = Utilidades.Utilidades.IdCobradorLogueado;
		public ListaGastosPage ()
		{
		    _restGastos = new RestGastos();
            _restCobradores = new RestCobradores();
            BannerId = Utilidades.Utilidades.BannerId;
            InitializeComponent();
            // The page is its own binding source, so page-level bindings can reach BannerId.
            BindingContext = this;
            // Each row is a new ListaGastosTemplate showing one Gasto, and uneven rows let each
            // cell take the height of its content.
            listViewlistaGastos.ItemTemplate = new DataTemplate(typeof(ListaGastosTemplate));
            listViewlistaGastos.HasUnevenRows = true;
            listViewlistaGastos.ItemSelected += ListViewlistaGastos_ItemSelected;

        }

        /// <summary>
        /// Opens the tapped expense for editing. The selection is cleared after the push, so the
        /// same row can be tapped again.
        /// </summary>
        private async void ListViewlistaGastos_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing the selection below raises this event again with null, and this check
                // ignores that case.
                if (e.SelectedItem == null) return;
                await Navigation.PushAsync(new EditGastoPage((Gasto)e.SelectedItem));
                listViewlistaGastos.SelectedItem = null;
            }
            catch(Exception ex)
            {
                await DisplayAlert("Error",ex.Message.ToString(),"Aceptar");
            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                //Si es jefe
                if (Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    var resultado = await _restCobradores.obtenerCobradoresPorCodigoJefe(_codUser);
                    if (resultado.success == 1)
                    {
                        misCobradores = resultado.Cobradores;
                        pkrCobradores.IsVisible = true;
                        pkrCobradores.ItemsSource = misCobradores;
                        // ItemsSource is the same list object as misCobradores, so this insert
                        // also shifts the collectors by one place: picker index 2 then maps to
                        // misCobradores[2], the second collector fetched. IdCobrador 0 marks the
                        // boss's own expenses.
                        pkrCobradores.ItemsSource.Insert(0, new Cobrador { NombreCobrador = "Jefe", IdCobrador = 0 });
                        pkrCobradores.ItemDisplayBinding = new Binding("NombreCobrador");
                    }
                    else
                    {
                        // Without a usable collector list the picker stays hidden, and
                        // MostrarGastos takes its boss-only branch.
                        await MostrarGastos();
                    }
                   
                }
                else
                {
                    await MostrarGastos();
                }
            }
            catch (Exception ex)
            {
                listViewlistaGastos.IsRefreshing = false;
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }

        }

        /// <summary>
        /// Fills the list for the current role and picker choice, with the highest IdGasto first.
        /// The refresh indicator is turned on at the start and off at the end; on a failure the
        /// caller's catch turns it off.
        /// </summary>
        private async Task MostrarGastos()
        {
            listViewlistaGastos.IsRefreshing = true;
            if (Utilidades.Utilidades.RolLogueado == "Jefe") // Si es jefe
            {
                if (pkrCobradores.IsVisible == true)
                {
                    // Index 0 is the inserted "Jefe" entry. It lists expenses created under the
                    // user code, keeping only those with IdCobrador 0, the boss's own.
                    if (pkrCobradores.SelectedIndex == 0)//si es jefe
                    {

                        var resultado = await _restGastos.ObtenerGastosPorCodigoUsuarioCreador(_codUser);

                        if (resultado.success.Equals(1))
                        {
                            // Newest id first: IdGasto 3, 7, 5 are listed as 7, 5, 3.
                            listViewlistaGastos.ItemsSource = resultado.Gastos.Where(a => a.IdCobrador == 0).OrderByDescending(b => b.IdGasto);
                        }
                        else
                        {
                            listViewlistaGastos.ItemsSource = null;
                            await DisplayAlert("Alerta!", "No tiene gastos registrados como jefe", "Aceptar");
                        }
                    }
                    else if (pkrCobradores.SelectedIndex > 0)
                    {

                        // Picker index and list index are the same because of the insert done in
                        // OnAppearing.
                        var idcobrador = misCobradores[pkrCobradores.SelectedIndex].IdCobrador;// Traer los gastos del cobrador seleccioando
                        var resultado = await _restGastos.ObtenerGastosPorIdCobrador(idcobrador);

                        if (resultado.success.Equals(1))
                        {
                            listViewlistaGastos.ItemsSource = resultado.Gastos.OrderByDescending(b => b.IdGasto);
                        }
                        else
                        {
                            listViewlistaGastos.ItemsSource = null;
                            await DisplayAlert("Alerta!", "El cobrador seleccionado no tiene gastos registrados", "Aceptar");
                        }
                    }
                    else
                    {
                        // SelectedIndex is -1 when nothing has been chosen yet.
                        listViewlistaGastos.ItemsSource = null;
                        await DisplayAlert("Alerta!", "Debe seleccionar sobre quien desea ver los gastos", "Aceptar");
                    }
                }
                else // Si el jefe no tiene asociado ningun cobrador
                {
                    // This uses the same query and filter as the "Jefe" entry, but on failure the
                    // page is also popped after the alert.
                    var resultado = await _restGastos.ObtenerGastosPorCodigoUsuarioCreador(_codUser);

                    if (resultado.success.Equals(1))
                    {
                        listViewlistaGastos.ItemsSource = resultado.Gastos.Where(a => a.IdCobrador == 0).OrderByDescending(b => b.IdGasto);
                    }
                    else
                    {
                        listViewlistaGastos.ItemsSource = null;
                        await DisplayAlert("Alerta!", "No tiene gastos registrados como jefe", "Aceptar");
                        await Navigation.PopAsync();
                    }
                }

            }
            else // Si es cobrador
            {
                // Traer los gastos de el Cobrador
                var resultado = await _restGastos.ObtenerGastosPorIdCobrador(_idCobrador);

                // On a failed lookup the page shows an alert and is popped, and the refresh flag
                // below is still cleared after the pop.
                if (resultado.success.Equals(1))
                {
               
                    listViewlistaGastos.ItemsSource = resultado.Gastos.OrderByDescending(b => b.IdGasto);
                }
                else
                {
                    listViewlistaGastos.ItemsSource = null;
                    await DisplayAlert("Alerta!", "No se encontraron gastos registrados", "Aceptar");
                    await Navigation.PopAsync();
                }
            }

            listViewlistaGastos.IsRefreshing = false;
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The push is not awaited, so a failure in it is not caught here.
            Navigation.PushAsync(new MenuPage());
        }

        /// <summary>
        /// Reloads the list on every picker change, including the first choice after OnAppearing
        /// fills the picker.
        /// </summary>
        private async void PkrCobradores_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                await MostrarGastos();
            }
            catch (Exception ex)
            {
                listViewlistaGastos.IsRefreshing = false;
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }
    }
}
