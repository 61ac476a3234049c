/*
 * Builds a list cell that shows three bold caption and value pairs stacked vertically: loan date,
 * client and loan amount. Each value label is bound by property name to the cell's binding
 * context, so the item shown in each row must expose FechaPrestamoEdited, NombresCliente and
 * ValorPrestamoFormateado as displayable values.
 */
using Xamarin.Forms;

namespace CobranzaApp.SAL
{
    public class ListaRptPrestamosDetalleTemplate : ViewCell
    {
        public ListaRptPrestamosDetalleTemplate()
        {
            var miLblTituloFechaPrestamo = new Label { Text = "Fecha préstamo: ", FontAttributes = FontAttributes.Bold };
            var miLblFechaPrestamoEdited = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            // The path is resolved against the row item at run time; a misspelled or missing
            // property leaves the label empty rather than throwing.
            miLblFechaPrestamoEdited.SetBinding(Label.TextProperty, "FechaPrestamoEdited");

            // A horizontal stack keeps the caption and its value on one line, caption first.
            var miStlFechaPrestamo = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = {
                    miLblTituloFechaPrestamo,
                    miLblFechaPrestamoEdited
                },
            };

            var miLblTituloNombresCliente = new Label { Text = "Cliente: ", FontAttributes = FontAttributes.Bold };
            var miLblNombresCliente = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            miLblNombresCliente.SetBinding(Label.TextProperty, "NombresCliente");

            var miStlNombresCliente = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    miLblTituloNombresCliente,
                    miLblNombresCliente
                },
            };

            var miLblTituloValorFormateadoPrestamo = new Label { Text = "Valor del préstamo: ", FontAttributes = FontAttributes.Bold };
            var miLblValorFormateadoPrestamo = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            // The label is bound to an already formatted text property, so no converter or string
            // format is applied here.
            miLblValorFormateadoPrestamo.SetBinding(Label.TextProperty, "ValorPrestamoFormateado");

            var miStlValorFormateadoPrestamo = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    miLblTituloValorFormateadoPrestamo,
                    miLblValorFormateadoPrestamo
                },
            };

            // The order of these children sets the on-screen order: date, then client, then
            // amount.
            var miStlPrincipal
                = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children =
                    {
                        miStlFechaPrestamo,
                        miStlNombresCliente,
                        miStlValorFormateadoPrestamo
                    },
                };

            // Assigning View makes this stack the cell's visible content; it is built once, when
            // the cell is constructed.
            View = miStlPrincipal;
        }
    }
}
