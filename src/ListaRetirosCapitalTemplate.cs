/*
 * A list cell that lays out one capital withdrawal as two caption and value lines, with the
 * withdrawal date above the amount. Each value label is bound by property name to the item that
 * the list assigns as the cell's binding context. Every layout object is created once in the
 * constructor, and the whole stack becomes the cell's view.
 */
using Xamarin.Forms;

namespace CobranzaApp
{
    public class ListaRetirosCapitalTemplate : ViewCell
    {
        public ListaRetirosCapitalTemplate()
        {
            //row one

            var lblIdRetiro = new Label()
            {
                Text = "Id retiro capital: ",
                FontAttributes = FontAttributes.Bold
            };
            var lblFechaRetiro = new Label
            {
                Text = "Fecha del retiro de capital: ",
                FontAttributes = FontAttributes.Bold
            };
            var lblMontoRetiro = new Label()
            {
                Text = "Valor del retiro de capital: ",
                FontAttributes = FontAttributes.Bold
            };
            var id = new Label() {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold
            };
            id.SetBinding(Label.TextProperty, "IdRetiroCapital");

            var fechaRetiro = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // The date text comes already shaped from the item's FechaRetiroCapitalEdited
            // property, and the label does no date formatting of its own.
            fechaRetiro.SetBinding(Label.TextProperty, "FechaRetiroCapitalEdited");

            var montoRetiro = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start
            };
            // Likewise, the amount is shown exactly as ValorRetiroCapitalFormateado supplies it.
            montoRetiro.SetBinding(Label.TextProperty, "ValorRetiroCapitalFormateado");

            var row1 = new StackLayout() {
                Orientation = StackOrientation.Horizontal
            };
            row1.Children.Add(id);

            var row2 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            // The caption is added first so that each horizontal row reads caption, then value.
            row2.Children.Add(lblFechaRetiro);
            row2.Children.Add(fechaRetiro);

            var row3 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };

            row3.Children.Add(lblMontoRetiro);
            row3.Children.Add(montoRetiro);

            //final row
            var finalRow = new StackLayout() { Orientation = StackOrientation.Vertical };

            // The order of these adds is the order on screen: the date line, then the amount line.
            finalRow.Children.Add(row2);
            finalRow.Children.Add(row3);

            this.View = finalRow;
        }
    }
}
