/*
 * Builds in code the list row that shows one expense: four bold captions, each beside a label
 * bound to a property of the row's item. The cell's binding context is its row's item, so the
 * paths IdGasto, DetalleGasto, ValorGastoFormateado and FechaGastoEdited resolve against it.
 * ListaGastosPage uses this cell as its ItemTemplate for Gasto items, so every row gets its own
 * instance.
 */
using CobranzaApp.DAL;
using Xamarin.Forms;

namespace CobranzaApp
{
    public class ListaGastosTemplate : ViewCell
    {
        public ListaGastosTemplate()
        {

            //Labels
            Label lblIdGastoTitle = new Label
            {
                Text = "Id gasto: ",
                FontAttributes = FontAttributes.Bold
            };
            Label lblDetalle = new Label
            {
                Text = "Detalle: ",
                FontAttributes = FontAttributes.Bold
            };
            Label lblValorGasto = new Label
            {
                Text = "Valor del gasto: ",
                FontAttributes = FontAttributes.Bold

            };
            Label lblFechaGasto = new Label
            {
                Text = "Fecha del gasto: ",
                FontAttributes = FontAttributes.Bold
            };

            // Only the id value is pinned to the start without expanding; the other values use
            // StartAndExpand to take the rest of their row's width.
            Label lblIdGastoValue = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start,
            };

            lblIdGastoValue.SetBinding(Label.TextProperty, new Binding("IdGasto"));

            Label lblDetalleValue = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            lblDetalleValue.SetBinding(Label.TextProperty, new Binding("DetalleGasto"));
            Label lblValorGastoValue = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand

            };
            
            // Binds to ValorGastoFormateado, so any formatting of the amount is done by the item,
            // not by this cell.
            lblValorGastoValue.SetBinding(Label.TextProperty, new Binding("ValorGastoFormateado"));
            Label lblFechaGastoValue = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            // The date text likewise comes from the item's FechaGastoEdited property as given.
            lblFechaGastoValue.SetBinding(Label.TextProperty, new Binding("FechaGastoEdited"));

            //Stacks
            StackLayout cpLblIdGastoValue = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblIdGastoTitle, lblIdGastoValue }
            };
            StackLayout cpLblfechaGastoValue = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblFechaGasto, lblFechaGastoValue }
            };
            StackLayout cpValorGastoValue = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblValorGasto, lblValorGastoValue }
            };
            StackLayout cpDetalleGastoValue = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblDetalle, lblDetalleValue }
            };
            // Rows appear as id, date, amount, detail, which differs from the order the labels are
            // declared in.
            StackLayout mainStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { cpLblIdGastoValue, cpLblfechaGastoValue, cpValorGastoValue, cpDetalleGastoValue }
            };

            //Añadimos a la view
            View = mainStackLayout;
        }
    }
}
