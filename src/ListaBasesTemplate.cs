/*
 * A list cell for a cash-close base record that binds to the item's IdBase, FechaBaseEdited and
 * ValorBaseFormateado properties. It builds three horizontal rows: the id on its own, then a bold
 * title beside the date, then a bold title beside the formatted value. The rows are stacked
 * vertically in one layout, and that layout becomes the cell's View.
 */
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using Xamarin.Forms;

namespace CobranzaApp
{
    public class ListaBasesTemplate : ViewCell
    {
        public ListaBasesTemplate()
        {
            var lblTituloIdBase   = new Label { Text = "Id base: ", FontAttributes = FontAttributes.Bold };
            var lblIdBase = new Label 
            { 
                HorizontalTextAlignment = TextAlignment.Center, 
                HorizontalOptions = LayoutOptions.Start, 
                FontAttributes = FontAttributes.Bold
            };
            // The binding reads IdBase from the item attached to the cell, so the label shows the
            // id with no title in front of it.
            lblIdBase.SetBinding(Label.TextProperty, new Binding("IdBase"));


            var lblTituloFecha = new Label { Text = "Fecha del cierre de caja: ", FontAttributes = FontAttributes.Bold };
            // StartAndExpand lets the date take up the space left over in its row after the title.
            var lblFecha = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
            lblFecha.SetBinding(Label.TextProperty, new Binding("FechaBaseEdited"));

            var lblTituloValor     = new Label() { Text = "Valor del cierre de caja: ", FontAttributes = FontAttributes.Bold };
            var lblValor = new Label 
            { 
                HorizontalTextAlignment = TextAlignment.Center, 
                HorizontalOptions = LayoutOptions.Start
            };
            // The value row binds to ValorBaseFormateado, so the label shows the text exactly as
            // the item has already formatted it.
            lblValor.SetBinding(Label.TextProperty, new Binding("ValorBaseFormateado"));



           
            var filaIdBase = new StackLayout { Orientation = StackOrientation.Horizontal };
            filaIdBase.Children.Add(lblIdBase);            

            var filaFecha = new StackLayout { Orientation = StackOrientation.Horizontal };
            filaFecha.Children.Add(lblTituloFecha);
            filaFecha.Children.Add(lblFecha);

            var filaValor = new StackLayout { Orientation = StackOrientation.Horizontal };
            filaValor.Children.Add(lblTituloValor);
            filaValor.Children.Add(lblValor);

            var contenedorPrincipal = new StackLayout { Orientation = StackOrientation.Vertical };
            contenedorPrincipal.Children.Add(filaIdBase);
            contenedorPrincipal.Children.Add(filaFecha);
            contenedorPrincipal.Children.Add(filaValor);
            // Assigning View makes this stack the visible content of the cell.
            View = contenedorPrincipal;
        }
    }
}
