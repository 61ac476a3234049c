/*
 * Shows the payments of one loan in a list and opens an editor for whichever payment is tapped.
 * The constructor stores the loan and client, then sets up the list with a row template built in
 * code. Each time the page appears, it asks the REST layer for the loan's payments and binds them
 * newest-first by IdPago, or tells the user there are none and goes back. Selecting a row pushes
 * EditPagoPage with the payment plus the stored loan and client. ListaPagosTemplate builds each
 * row from labels bound to payment properties and shows the payment id only when the logged-in
 * role is "Jefe".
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
    public partial class ListaPagosPage : ContentPage
    {
        /// <summary>
        /// Client for the payments REST calls, created once per page and reused on every
        /// appearance.
        /// </summary>
        private RestPagos _restPagos;
        /// <summary>
        /// Loan whose payments are listed; its IdPrestamo drives the query in OnAppearing, and it
        /// is passed on to EditPagoPage.
        /// </summary>
        Prestamo prestamo;
        /// <summary>
        /// Client received from the caller; it is only handed through to EditPagoPage.
        /// </summary>
        Cliente _cliente;

        /// <summary>
        /// InitializeComponent must run before the list setup below, because listViewListaPagos
        /// exists only after the XAML is loaded. No data is fetched here; loading waits for
        /// OnAppearing.
        /// </summary>
        public ListaPagosPage(Prestamo prestamo, Cliente clienteRecibido)
        {
            _restPagos = new RestPagos();
            InitializeComponent();
            this.prestamo = prestamo;
            _cliente = clienteRecibido;
            // Each row is a new ListaPagosTemplate instance, so the role check inside it runs once
            // per cell as rows are created.
            listViewListaPagos.ItemTemplate = new DataTemplate(typeof(CobranzaApp.ListaPagosTemplate));
            // Rows differ in height (the "Jefe" layout has one extra line, and notes can wrap), so
            // uneven rows are enabled.
            listViewListaPagos.HasUnevenRows = true;
            listViewListaPagos.SeparatorColor = Color.Green;
            // Subscribed only here; OnAppearing only swaps ItemsSource, so the handler is never
            // attached twice.
            listViewListaPagos.ItemSelected += ListViewListaPagos_ItemSelected;

        }

        /// <summary>
        /// Fires on every change of selection. A cleared selection (null) opens nothing, and the
        /// selection is cleared after the push, so the same row can be tapped again.
        /// </summary>
        private async void ListViewListaPagos_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem == null) return;
                // The cast relies on ItemsSource holding only Pago items, as set in OnAppearing;
                // any other type throws and is reported by the catch below.
                Pago _selectPago = (Pago)e.SelectedItem;
                // The push is awaited before the selection is cleared, so clearing does not
                // interfere with the navigation.
                await Navigation.PushAsync(new EditPagoPage(_selectPago, prestamo, _cliente));
                listViewListaPagos.SelectedItem = null;
            }
            catch (Exception ex)
            {
                // Failures in the cast or the navigation become an alert instead of escaping this
                // async void handler.
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        /// <summary>
        /// Runs on every appearance, including on return from EditPagoPage, so the list is fetched
        /// again and edits show up.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Shows the list's refresh indicator while the request is pending; it is turned
                // off on the normal path and in the catch.
                listViewListaPagos.IsRefreshing = true;
                List<Pago> listaPagos = new List<Pago>();
                // The loan id is sent as a string; a failed call or a null result throws and is
                // reported by the catch.
                RootObjectPagos rootListaPagos = await _restPagos.obtenerPagosPorIdPrestamo(prestamo.IdPrestamo.ToString());
                // Only a success value of 1 is treated as data; any other value is handled as "no
                // payments".
                if (rootListaPagos.success == 1)
                {
                    // For example, ids 3, 7 and 5 are shown as 7, 5, 3. The list receives the
                    // lazily ordered sequence and enumerates it itself.
                    listViewListaPagos.ItemsSource = rootListaPagos.Pagos.OrderByDescending(a => a.IdPago); //se ordenan por idPago desde la mayor
                    marcarItemsConNotas();
                }
                else
                {
                    await DisplayAlert("Mensaje", "No existen pagos registrados para este préstamo", "Aceptar");
                    // Goes back to the previous page once the alert is dismissed.
                    await Navigation.PopAsync();
                }
                // Also reached after the pop, so the indicator is reset even though the page is
                // leaving.
                listViewListaPagos.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                listViewListaPagos.IsRefreshing = false;
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        private void marcarItemsConNotas()
        {
        }

        /// <summary>
        /// Pushes a new MenuPage onto the existing stack on each click; earlier pages stay
        /// underneath.
        /// </summary>
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new MenuPage());
        }
    }

    /// <summary>
    /// Row for the payment list, built entirely in code. Its labels bind by name to IdPago,
    /// IdPrestamo, FechaPagoEdited, TipoPago, ValorPagoFormateado, NotaPago and FechaCreacionEdited
    /// on the row's Pago item.
    /// </summary>
    public class ListaPagosTemplate : ViewCell
    {

        /// <summary>
        /// Every control is created and bound before the role check; only the container chosen at
        /// the end decides which of them are shown.
        /// </summary>
        public ListaPagosTemplate()
        {
            //instanking visual controls

            //labels
            var lblTitleIdPago = new Label()
            {
                Text = "Id préstamo: ",
                FontAttributes = FontAttributes.Bold
            };

            var lblTitleFechaPago = new Label()
            {
                Text = "Fecha en que pagó el cliente: ",
                FontAttributes = FontAttributes.Bold
            };
            var lblTitleTipoPago = new Label()
            {
                Text = "Tipo de pago: ",
                FontAttributes = FontAttributes.Bold
            };
            var lblTitleValorPago = new Label()
            {
                Text = "Valor del pago: ",
                FontAttributes = FontAttributes.Bold
            };

            var lblTitleNotaPago = new Label()
            {
                Text = "Nota: ",
                FontAttributes = FontAttributes.Bold
            };
            var lblTitleFechaCreacion = new Label()
            {
                Text = "Fecha/Hora creación: ",
                FontAttributes = FontAttributes.Bold
            };


            // The payment id has no title label; it stands alone on the first line and appears
            // only in the "Jefe" layout.
            var lblIdPago = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold
            };
            // Bindings use property names as strings, so a renamed Pago property leaves its label
            // empty without an error.
            lblIdPago.SetBinding(Label.TextProperty, "IdPago");


            var lblIdPrestamo = new Label()
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            lblIdPrestamo.SetBinding(Label.TextProperty, "IdPrestamo");

            var lblFechaPago = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            // Binds to an already formatted text property, so no date format is applied in this
            // cell.
            lblFechaPago.SetBinding(Label.TextProperty, "FechaPagoEdited");

            var lblTipoPago = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,

            };
            lblTipoPago.SetBinding(Label.TextProperty, "TipoPago");

            var lblValorPago = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,

            };
            lblValorPago.SetBinding(Label.TextProperty, "ValorPagoFormateado");

            var lblNotaPago = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Blue
            };
            lblNotaPago.SetBinding(Label.TextProperty, "NotaPago");

            var lblFechaCreacionPago = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            lblFechaCreacionPago.SetBinding(Label.TextProperty, "FechaCreacionEdited");

            // Plain text with no gesture attached; a tap anywhere on the row is handled by the
            // list's ItemSelected.
            var lblClickMasOpciones = new Label()
            {
                Text = "Más..",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.ForestGreen
            };


            //containers

            var containerIdPago = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            containerIdPago.Children.Add(lblIdPago);


            var containerIdPrestamo = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
            };
            containerIdPrestamo.Children.Add(lblTitleIdPago);
            containerIdPrestamo.Children.Add(lblIdPrestamo);


            var containerFechaPago = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
            };

            containerFechaPago.Children.Add(lblTitleFechaPago);
            containerFechaPago.Children.Add(lblFechaPago);


            var containerTipoPago = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
            };
            containerTipoPago.Children.Add(lblTitleTipoPago);
            containerTipoPago.Children.Add(lblTipoPago);


            var containerValorPago = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
            };

            containerValorPago.Children.Add(lblTitleValorPago);
            containerValorPago.Children.Add(lblValorPago);


            var containerNotaPago = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
            };

            containerNotaPago.Children.Add(lblTitleNotaPago);
            containerNotaPago.Children.Add(lblNotaPago);


            var containerFechaCreacionPago = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
            };
            containerFechaCreacionPago.Children.Add(lblTitleFechaCreacion);
            containerFechaCreacionPago.Children.Add(lblFechaCreacionPago);


            // EndAndExpand pushes the "Más.." label to the right edge of the row.
            var containerClickVerMas = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            containerClickVerMas.Children.Add(lblClickMasOpciones);

            // RolLogueado is read each time a cell is built, and the comparison is exact and
            // case-sensitive; any other value gets the layout without the payment id.
            if (Utilidades.Utilidades.RolLogueado == "Jefe")
            {
                //aquí ya empezamos a colocar los containers y cada uno de los que tienen los labels 
                var container = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical
                };
                container.Children.Add(containerIdPago);
                container.Children.Add(containerIdPrestamo);
                container.Children.Add(containerFechaPago);
                container.Children.Add(containerTipoPago);
                container.Children.Add(containerValorPago);
                container.Children.Add(containerNotaPago);
                container.Children.Add(containerFechaCreacionPago);
                container.Children.Add(containerClickVerMas);

                //por ultimo colocamos el container a la view del viewCell (el viewCell como tal no se ve, se ven los elementos que estan dentro)
                View = container;
            }
            else
            {
                //aquí ya empezamos a colocar los containers y cada uno de los que tienen los labels 
                var container = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical
                };
                // Same order as the "Jefe" layout, without containerIdPago.
                container.Children.Add(containerIdPrestamo);
                container.Children.Add(containerFechaPago);
                container.Children.Add(containerTipoPago);
                container.Children.Add(containerValorPago);
                container.Children.Add(containerNotaPago);
                container.Children.Add(containerFechaCreacionPago);
                container.Children.Add(containerClickVerMas);

                //por ultimo colocamos el container a la view del viewCell (el viewCell como tal no se ve, se ven los elementos que estan dentro)
                View = container;
            }
        }
    }
}
