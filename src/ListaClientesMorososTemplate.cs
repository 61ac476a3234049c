/*
 * Builds the row cell for the list of clients in arrears. Each value label binds by property name
 * to the row's item: name, address, contact number, route position and route name, formatted
 * balance, loan id, and days in arrears. Fixed caption labels sit beside the values in horizontal
 * rows, and those rows are stacked vertically. Because the bindings use names only, the item type
 * must expose properties with exactly these names. A mismatched name leaves that label blank
 * rather than raising an error.
 */
using CobranzaApp.SAL;
using Xamarin.Forms;
using CobranzaApp.Utilidades;
using Plugin.Messaging;

namespace CobranzaApp
{
    /// <summary>
    /// The ListView sets each cell's binding context to its row item, so all the `SetBinding` calls
    /// below resolve against that item.
    /// </summary>
    public class LIstaClientesMorososTemplate : ViewCell
    {
        public LIstaClientesMorososTemplate()
        {
            // The client name is the row heading, shown bold at size 18.
            var Nombre = new Label { FontSize = 18, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.StartAndExpand };

            Nombre.SetBinding(Label.TextProperty, new Binding("NombreCompletoCliente"));

            var Direccion = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };

            Direccion.SetBinding(Label.TextProperty, new Binding("DireccionCliente"));

            var NumeroContacto = new Label { HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Start };

            NumeroContacto.SetBinding(Label.TextProperty, new Binding("NumeroContactoCliente"));

            // The position number and the route name are both blue so they stand out within the
            // caption row.
            var posicionLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Start, TextColor = Color.Blue };

            posicionLabel.SetBinding(Label.TextProperty, new Binding("PosicionCliente"));

            var NombreRuta = new Label { HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Start, TextColor = Color.Blue };

            NombreRuta.SetBinding(Label.TextProperty, new Binding("NombreRuta"));

            var IdPrestamo = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };

            IdPrestamo.SetBinding(Label.TextProperty, new Binding("IdPrestamo"));

            var DiasDeMora = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };

            DiasDeMora.SetBinding(Label.TextProperty, new Binding("DiasDeMora"));

            // A plain label with no tap handler; tapping anywhere in the cell goes through the
            // list's `ItemSelected`.
            var btnMas = new Label { Text = "Más..", FontAttributes = FontAttributes.Bold, TextColor = Color.ForestGreen };

            var posicion_Label = new Label { Text = "Posición", FontAttributes = FontAttributes.Bold };
            // Together with the blue labels, this row reads as "Posición 4 en" followed by the
            // route name.
            var posicionNombre_Label = new Label { Text = "en", FontAttributes = FontAttributes.Bold };
            var txtSaldo = new Label { Text = "Saldo: ", FontAttributes = FontAttributes.Bold };

            var lblSaldo = new Label { HorizontalOptions = LayoutOptions.StartAndExpand , TextColor=Color.Red };
            // Binds to a preformatted string, so any currency formatting comes from the item, not
            // from this binding; the text is red.
            lblSaldo.SetBinding(Label.TextProperty, new Binding("SaldoClienteFormateado"));

            var lblIdPrestamo = new Label { Text= "IdPrestamo: " , FontAttributes = FontAttributes.Bold };
            var lblDiasMora = new Label { Text= "Dias de mora: " , FontAttributes = FontAttributes.Bold };

            // An outer vertical stack with a 3-unit margin on every side holds eight horizontal
            // rows, one per value.
            View = new StackLayout
            {
                Margin = new Thickness(3, 3, 3, 3),
                Orientation = StackOrientation.Vertical,
                Children = {
                    new StackLayout{
                        // Rows with a single child still use their own horizontal stack, so every
                        // line follows the same layout pattern.
                        Orientation = StackOrientation.Horizontal,
                        Children = {Nombre}
                    },
                    new StackLayout{
                        Orientation = StackOrientation.Horizontal,
                        Children = {Direccion}
                    },
                    new StackLayout{
                        Orientation = StackOrientation.Horizontal,
                        Children = {NumeroContacto}
                    },
                    new StackLayout {
                        Orientation =StackOrientation.Horizontal,
                        Children ={ posicion_Label, posicionLabel, posicionNombre_Label, NombreRuta}
                    },
                    new StackLayout
                    {
                        Orientation=StackOrientation.Horizontal,
                        HorizontalOptions= LayoutOptions.Start,
                        Children = {txtSaldo, lblSaldo}
                    },
                    new StackLayout
                    {
                        Orientation=StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Start,
                        Children = { lblIdPrestamo, IdPrestamo}
                    },
                    new StackLayout
                    {
                        Orientation=StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Start,
                        Children = { lblDiasMora, DiasDeMora }
                    },
                    new StackLayout
                    {
                        Orientation=StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Children = { btnMas }
                    }
                }
            };
        }
    }
}
