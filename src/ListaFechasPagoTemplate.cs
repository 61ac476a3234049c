/*
 * Builds the cell for a list of payment dates: one bold label bound to the row item's Fechas
 * property, wrapped in a horizontal stack inside a second stack that adds a margin of 3 on every
 * side.
 */
using CobranzaApp.DAL;
using Xamarin.Forms;

namespace CobranzaApp
{
    public class ListaFechasPagoTemplate : ViewCell
    {
        public ListaFechasPagoTemplate()
        {
            Label lblFechas = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold

            };
            // If the bound item has no Fechas property, the label stays empty.
            lblFechas.SetBinding(Label.TextProperty, new Binding("Fechas"));

            StackLayout stackDivisionP1 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            stackDivisionP1.Children.Add(lblFechas);

            StackLayout stackDivisionP2 = new StackLayout()
            {
                Margin = new Thickness(3, 3, 3, 3),
                Orientation = StackOrientation.Horizontal
            };

            stackDivisionP2.Children.Add(stackDivisionP1);

            View = stackDivisionP2;
        }
    }
}
