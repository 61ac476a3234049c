/*
 * Builds the list cell for one payment record. It shows four rows, each pairing a bold caption
 * with a label bound to a property of the cell's binding context: FechaPagoEdited, NombresCliente,
 * ValorPagoFormateado and NotaPago. The rows are stacked vertically. The cell keeps no state of
 * its own, so everything it shows comes from the item the list assigns as its binding context.
 */
using Xamarin.Forms;

namespace CobranzaApp
{
    public class ListaRptPagosDetalleTemplate : ViewCell
    {
        public ListaRptPagosDetalleTemplate()
        {
            // The captions are fixed text and are not bound; only the four value labels below
            // change from item to item.
            var fechaLabel = new Label {Text = "Fecha pago: ", FontAttributes = FontAttributes.Bold};
            var clienteLabel = new Label { Text = "Cliente: ", FontAttributes = FontAttributes.Bold };
            var valorPagoLabel = new Label { Text = "Valor del pago: ", FontAttributes = FontAttributes.Bold };
            var notaLabel = new Label { Text = "Nota: ", FontAttributes = FontAttributes.Bold };

            var lblFechaPago = new Label { HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.Start };
            // Binding paths are plain strings, so a misspelled or renamed property is not caught
            // at compile time and just leaves the value empty.
            lblFechaPago.SetBinding(Label.TextProperty, new Binding("FechaPagoEdited"));

            var lblNombresCliente = new Label { HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.Start };
            lblNombresCliente.SetBinding(Label.TextProperty, new Binding("NombresCliente"));

            var lblValorPago = new Label { HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.Start };
            lblValorPago.SetBinding(Label.TextProperty, new Binding("ValorPagoFormateado"));

            // Only the note value sets a text colour; every other label keeps the default.
            var lblNotaPago = new Label { HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.Start, TextColor = Color.Blue };
            lblNotaPago.SetBinding(Label.TextProperty, new Binding("NotaPago"));

            // Each row is horizontal, so the caption sits directly left of its value on one line.
            var filaFecha = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { fechaLabel, lblFechaPago } };
            var filaCliente = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { clienteLabel, lblNombresCliente } };
            var filaValorPago = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { valorPagoLabel, lblValorPago } };
            var filaNota = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { notaLabel, lblNotaPago } };


            // layout view
            View = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { filaFecha, filaCliente, filaValorPago, filaNota }
            };
        }
    }
}
