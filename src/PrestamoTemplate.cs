/*
 * Builds the visual row used to show one loan in a list. The constructor creates pairs of a bold
 * caption label and a value label, and binds each value label to a named property of the cell's
 * BindingContext. Each pair is wrapped in a horizontal StackLayout, and chosen rows are stacked in
 * a vertical StackLayout that becomes the cell's View. No state is kept in fields: everything is
 * wired once at construction, and the bindings refresh the values whenever the cell is given a
 * different item.
 */
using Xamarin.Forms;

namespace CobranzaApp
{
    /// <summary>
    /// Derives from ViewCell so a ListView can create one instance per visible row, typically
    /// through a DataTemplate built from this type, and assign that row's item as the
    /// BindingContext.
    /// </summary>
    public class PrestamoTemplate : ViewCell
    {
        public PrestamoTemplate()
        {//Definicion de las vistas dentro del DataTemplate
            // Captions are fixed Spanish text; only the paired value labels take data from the
            // item.
            var idPrestamoLabelTitle = new Label { Text = "Id préstamo: ", FontAttributes = FontAttributes.Bold };

            var idPrestamoLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            }
            ;
            // Binding paths are plain strings matched by name against the item's properties at
            // runtime, so renaming a model property without changing this string gives no compile
            // error and leaves the label without a value.
            idPrestamoLabel.SetBinding(Label.TextProperty, new Binding("IdPrestamo"));



            var idClienteLabel = new Label { FontSize = 18, TextColor = Color.ForestGreen, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.StartAndExpand };
            idClienteLabel.SetBinding(Label.TextProperty, new Binding("IdCliente"));


            var fechaPrestamoLabelTitle = new Label { Text = "Fecha del préstamo: ", FontAttributes = FontAttributes.Bold };
            var fechaPrestamoLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            }
            ;
            // Binds to an already edited date property rather than a raw date, so the display
            // format is decided on the model side, not in this template.
            fechaPrestamoLabel.SetBinding(Label.TextProperty, new Binding("FechaPrestamoEdited"));


            var modalidadPrestamoLabelTitle = new Label { Text = "Modalidad del préstamo: ", FontAttributes = FontAttributes.Bold };
            var modalidadPrestamoLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            }
            ;
            modalidadPrestamoLabel.SetBinding(Label.TextProperty, new Binding("ModalidadPrestamo"));

            var valorPrestamoLabelTitle = new Label { Text = "Valor del préstamo: ", FontAttributes = FontAttributes.Bold };
            var valorPrestamoLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            }
            ;
            // The value likewise comes preformatted from the bound item, so any currency or number
            // formatting has to change there, not here.
            valorPrestamoLabel.SetBinding(Label.TextProperty, new Binding("ValorPrestamoFormateado"));


            var interesPrestamoLabelTitle = new Label { Text = "Interes: ", FontAttributes = FontAttributes.Bold };
            var interesPrestamoLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            }
            ;
            interesPrestamoLabel.SetBinding(Label.TextProperty, new Binding("Interes"));

            var plazoPrestamoLabelTitle = new Label { Text = "Plazo en días: ", FontAttributes = FontAttributes.Bold };
            var plazoPrestamoLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            }
            ;
            plazoPrestamoLabel.SetBinding(Label.TextProperty, new Binding("PlazoPrestamo"));


            var cuotaPromedioLabelTitle = new Label { Text = "Cuota promedio: ", FontAttributes = FontAttributes.Bold };
            var cuotaPromedioLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            }
            ;
            cuotaPromedioLabel.SetBinding(Label.TextProperty, new Binding("CuotaPrestamo"));


            var abonoPagoLabelTitle = new Label { Text = "Total a pagar: ", FontAttributes = FontAttributes.Bold };
            var abonoPagoLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            }
            ;
            cuotaPromedioLabel.SetBinding(Label.TextProperty, new Binding("CuotaPrestamo"));


            var estadoPrestamoLabelTitle = new Label { Text = "Préstamo cancelado: ", FontAttributes = FontAttributes.Bold };
            var estadoPrestamoSwitch = new Switch
            {
                HorizontalOptions = LayoutOptions.End
            }
            ;
            // Switch.IsToggled binds two-way by default in Xamarin.Forms, so flipping the switch
            // inside the row can push the new value back into EstadoPrestamo if that property has
            // a setter.
            estadoPrestamoSwitch.SetBinding(Switch.IsToggledProperty, new Binding("EstadoPrestamo"));


            // Static text with no binding and no tap handler attached in this constructor.
            var masInformacionLabel = new Label { Text = "Más..", FontAttributes = FontAttributes.Bold, TextColor = Color.Red };

            var tipoCobroLabelTitle = new Label { Text = "Tipo de cobro: ", FontAttributes = FontAttributes.Bold };
            var tipoCobroPrestamoLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            }
            ;
            tipoCobroPrestamoLabel.SetBinding(Label.TextProperty, new Binding("TipoCobro"));



            //Definimos la estructura del DataTemplate definiendo los StackLayout que organizara las vistas 'labels'
            var idPrestamoView = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { idPrestamoLabelTitle, idPrestamoLabel } };
            // Each row puts the caption first and the value after it; StartAndExpand on the value
            // label lets it take the remaining width of the row.
            var fechaPrestamoView = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { fechaPrestamoLabelTitle, fechaPrestamoLabel } };
            var valorPrestamoView = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { valorPrestamoLabelTitle, valorPrestamoLabel } };
            var interesPrestamoView = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { interesPrestamoLabelTitle, interesPrestamoLabel } };
            var plazoPrestamoView = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { plazoPrestamoLabelTitle, plazoPrestamoLabel } };
            var cuotaPrestamoView = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { cuotaPromedioLabelTitle, cuotaPromedioLabel } };
            var abonoPagoView = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { abonoPagoLabelTitle, abonoPagoLabel } };
            var estadoPrestamoView = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { estadoPrestamoLabelTitle, estadoPrestamoSwitch } };
            var tipoCobroPrestamoView = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { tipoCobroLabelTitle, tipoCobroPrestamoLabel } };
            // Inside the vertical parent, EndAndExpand pushes this single label toward the right
            // edge of the cell.
            var masInformacionView = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { masInformacionLabel }, HorizontalOptions = LayoutOptions.EndAndExpand };
            var modalidadPrestamoView = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { modalidadPrestamoLabelTitle, modalidadPrestamoLabel } };

            //Definimos el padre y la orientacion del Padre de la estructura
            var parentView = new StackLayout { Orientation = StackOrientation.Vertical };
            // The order of these Add calls is the top-to-bottom order on screen: date, loan value,
            // collection type, the cancelled switch, then the "Más.." label.
            parentView.Children.Add(fechaPrestamoView);
            parentView.Children.Add(valorPrestamoView);
            parentView.Children.Add(tipoCobroPrestamoView);
            parentView.Children.Add(estadoPrestamoView);
            parentView.Children.Add(masInformacionView);

            // Assigning View is what makes the layout appear in the cell; it is done last so the
            // whole tree is built before the cell is shown.
            View = parentView;
        }
    }
}
