using Xamarin.Forms;

namespace CobranzaApp
{
    /// <summary>
    /// Row layout for one payment in the payments report list; each row stacks four caption/value
    /// pairs vertically, so the list needs uneven row heights to size it.
    /// </summary>
    public class ListaRptPagosDetalleTemplate : ViewCell
    {
        public ListaRptPagosDetalleTemplate()
        {
            var fechaLabel = new Label {Text = "Fecha pago: ", FontAttributes = FontAttributes.Bold};
            var clienteLabel = new Label { Text = "Cliente: ", FontAttributes = FontAttributes.Bold };
            var valorPagoLabel = new Label { Text = "Valor del pago: ", FontAttributes = FontAttributes.Bold };
            var notaLabel = new Label { Text = "Nota: ", FontAttributes = FontAttributes.Bold };

            var hourLabel = new Label { HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.Start };
            // These binding paths are plain strings, so renaming FechaPagoEdited, NombresCliente,
            // ValorPagoFormateado or NotaPago on the bound item silently leaves the field blank.
            hourLabel.SetBinding(Label.TextProperty, new Binding("FechaPagoEdited"));

            var Label1 = new Label { HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.Start };
            Label1.SetBinding(Label.TextProperty, new Binding("NombresCliente"));

            var Label2 = new Label { HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.Start };
            Label2.SetBinding(Label.TextProperty, new Binding("ValorPagoFormateado"));

            // The note value is shown in blue, apart from the other values.
            var Label3 = new Label { HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.Start, TextColor = Color.Blue };
            Label3.SetBinding(Label.TextProperty, new Binding("NotaPago"));

            // Each horizontal stack puts a bold caption before its bound value.
            var FechaHour = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { fechaLabel, hourLabel } };
            var vendorLabelFullName = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { clienteLabel, Label1 } };
            var vendorLabelFullName2 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { valorPagoLabel, Label2 } };
            var fechaHourLabels = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { notaLabel, Label3 } };


            // layout view
            View = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { FechaHour, vendorLabelFullName, vendorLabelFullName2, fechaHourLabels }
            };
        }
    }
}
