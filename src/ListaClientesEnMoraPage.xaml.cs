/*
 * Shows the clients in arrears to a user whose role is "Jefe", using the `RestClientes` service to
 * fetch them and the `LIstaClientesMorososTemplate` cell to draw each row. The constructor wires
 * the list, and `OnAppearing` reloads it each time the page comes into view. Other roles get an
 * alert and the page is popped. Tapping a row pushes `EditClientePage` for that client.
 */
using CobranzaApp.DAL;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;

namespace CobranzaApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListaClientesEnMoraPage : ContentPage
	{
        /// <summary>
        /// Created once in the constructor and reused by every reload in `OnAppearing`.
        /// </summary>
        RestClientes _restClientes;

        public ListaClientesEnMoraPage()
        {
            _restClientes = new RestClientes();

            InitializeComponent();

            // Each row gets a new template cell built from the type, and `HasUnevenRows` lets rows
            // size to the cell's eight stacked lines.
            this.listViewClientesEnMora.ItemTemplate = new DataTemplate(typeof(LIstaClientesMorososTemplate));
            this.listViewClientesEnMora.HasUnevenRows = true;
            this.listViewClientesEnMora.ItemSelected += ListViewClientesEnMora_ItemSelected;
        }

        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Shows the refresh spinner during the request; every path below, the catch
                // included, sets it back to false.
                this.listViewClientesEnMora.IsRefreshing = true;

                // Plain case-sensitive string comparison, so only the exact value "Jefe" passes.
                if(Utilidades.Utilidades.RolLogueado == "Jefe")
                {
                    var codUser = Utilidades.Utilidades.CodUsuarioLogueado;
                    var morosos = await _restClientes.obtenerClientesMorososPorCodigoUsuarioCreador(codUser);
                    // Only a `success` value of 1 fills the list; any other value leaves the
                    // previous `ItemsSource` in place and shows the alert.
                    if (morosos.success.Equals(1))
                    {

                        // Sorts by route, then by position within the route; for example, (route
                        // 2, position 1), (route 1, position 5) and (route 1, position 2) become
                        // (1,2), (1,5), (2,1).
                        this.listViewClientesEnMora.ItemsSource = morosos.Clientes.OrderBy(c => c.IdRuta).ThenBy(n => n.PosicionCliente);
                    }
                    else
                    {
                        await DisplayAlert("Clientes morosos", "No se encontraron clientes morosos.", "Aceptar");
                    }
                    this.listViewClientesEnMora.IsRefreshing = false;
                }
                else
                {
                    await DisplayAlert("Clientes morosos", "La lista de clientes morosos solamente la puede ver el jefe.", "Aceptar");
                    this.listViewClientesEnMora.IsRefreshing = false;

                    // Runs after the alert is dismissed and returns the user to the previous page.
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // Failures from the request or the sort are shown as a message, and the user stays
                // on the page.
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
                this.listViewClientesEnMora.IsRefreshing = false;
            }
        }

        private async void ListViewClientesEnMora_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // The items come from morosos.Clientes, so the selected item is cast to Cliente and
                // handed to the edit page. A cleared selection opens nothing, and the selection is
                // cleared after the push so the same client can be tapped again.
                if (e.SelectedItem == null) return;
                await Navigation.PushAsync(new EditClientePage((Cliente)e.SelectedItem));
                listViewClientesEnMora.SelectedItem = null;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }
    }
}
