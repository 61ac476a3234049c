/*
 * Builds in code a list row for one capital income entry. It has three rows, each a bold caption
 * beside a label bound to IdIngresoCapital, FechaIngresoCapitalEdited or
 * ValorIngresoCapitalFormateado of the row's item. It follows the same pattern as the expense row,
 * and its bindings resolve against the cell's binding context, the item of its row.
 */
using CobranzaApp.DAL;
using Xamarin.Forms;

namespace CobranzaApp
{
    public class ListaIngresosCapitalTemplate : ViewCell
    {
        public ListaIngresosCapitalTemplate()
        {
            //Labels
            Label lblIdIngresoCapitalTitulo = new Label
            {
                Text = "Id ingreso capital: ",
                FontAttributes = FontAttributes.Bold
            };
            Label lblFechaIngresoCapitalTit = new Label
            {
                Text = "Fecha del ingreso a capital: ",
                FontAttributes = FontAttributes.Bold

            };
            Label lblValorIngresoCapitalTit = new Label
            {
                Text = "Valor del ingreso a capital: ",
                FontAttributes = FontAttributes.Bold
            };
            // Unlike in the expense row, the id value is bold like its caption.
            Label lblIdIngresoCapital = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold
            };

            // The string-path overload of SetBinding builds the same kind of binding as passing
            // new Binding(path), as done for the amount below.
            lblIdIngresoCapital.SetBinding(Label.TextProperty, "IdIngresoCapital");
            Label lblFechaIngresoCapital = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            lblFechaIngresoCapital.SetBinding(Label.TextProperty, "FechaIngresoCapitalEdited");
            // The amount value is pinned to the start without expanding, while the date value
            // expands across its row.
            Label lblValorIngresoCapital = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start,
            };

            lblValorIngresoCapital.SetBinding(Label.TextProperty, new Binding("ValorIngresoCapitalFormateado"));

            //Stacks
            StackLayout cpLblIdIngresoCapital = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblIdIngresoCapitalTitulo, lblIdIngresoCapital }
            };
            StackLayout cpLblFechaIngresoCapital = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblFechaIngresoCapitalTit, lblFechaIngresoCapital }
            };
            StackLayout cpLblValorIngresoCapital = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblValorIngresoCapitalTit, lblValorIngresoCapital }
            };
            // Rows appear as id, date, amount.
            StackLayout mainStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { cpLblIdIngresoCapital, cpLblFechaIngresoCapital, cpLblValorIngresoCapital }
            };

            //Añadimos a la view
            View = mainStackLayout;
        }
    }
}
