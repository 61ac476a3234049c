/*
 * Lists one client's loans and opens the payments page for the loan the user taps. The constructor
 * fixes the client and list layout, and every time the page appears it asks the loans service for
 * that client's loans by id. If the service does not report success, the page shows an alert and
 * pops itself off the navigation stack. Selecting a row pushes PagosPage with that loan and the
 * same client.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListaPrestamosPage : ContentPage
    {
        RestPrestamos _restPrestamos;

        Cliente cliente;

        RestFechasPago _restFechasPago;
        public ListaPrestamosPage(Cliente clienteRecibido)
        {
            _restPrestamos = new RestPrestamos();
            _restFechasPago = new RestFechasPago();
            // InitializeComponent must run before lblCliente and listaListView are used below,
            // since it creates those controls.
            InitializeComponent();
            cliente = clienteRecibido;
            lblCliente.Text = cliente.NombreCompletoCliente;
            listaListView.ItemTemplate = new DataTemplate(typeof(PrestamoTemplate));
            listaListView.HasUnevenRows = true;

            listaListView.ItemSelected += ListaListView_ItemSelected;
        }

        async void ListaListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // A cleared selection opens nothing; the selection is cleared after the push, so
                // the same loan can be tapped again.
                if (e.SelectedItem == null) return;
                await Navigation.PushAsync(new PagosPage(((Prestamo)e.SelectedItem), cliente));
                listaListView.SelectedItem = null;
            }catch(Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        /// <summary>
        /// Runs on every appearance, including returning from PagosPage, so the list is fetched
        /// again each time.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                listaListView.IsRefreshing = true;

                RootObjectPrestamos rootObjectPrestamos = await _restPrestamos.obtenerPrestamosPorIdCliente(cliente.IdCliente.ToString());
                // Only a success value of 1 fills the list; any other value takes the user back to
                // the previous page.
                if (rootObjectPrestamos.success.Equals(1))
                {
                    listaListView.ItemsSource = rootObjectPrestamos.Prestamos;
                }
                else
                {
                    await DisplayAlert("Alerta!", "No existen préstamos registrados para este cliente", "Aceptar");
                    await Navigation.PopAsync();
                }

                listaListView.IsRefreshing = false;

            }
            catch(Exception ex)
            {
                // The spinner is also stopped here, so a failed request does not leave it running.
                listaListView.IsRefreshing = false;
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }


        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The push is not awaited, and each tap adds a new MenuPage to the stack.
            Navigation.PushAsync(new MenuPage());
        }
    }
}
