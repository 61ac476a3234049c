/*
 * A list cell for a client group that stacks the group name in larger bold text, then its
 * description, then a line with the client count in blue followed by a caption, then a green
 * "Mas.." label pushed to the right. Values come from bindings by property name against the item
 * set as the cell's binding context. All views are built once in the constructor and then placed
 * in one vertical stack.
 */
using Xamarin.Forms;

namespace CobranzaApp
{
    public class RutaTemplate: ViewCell
    {
        public RutaTemplate()
        {
            //row one
            var id = new Label() {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold
            };
            id.SetBinding(Label.TextProperty, "IdRuta");

            var row1 = new StackLayout() {
                Orientation = StackOrientation.Horizontal
            };
            row1.Children.Add(id);
           
            

            //row two
            var nombreRuta = new Label()
            {
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // NombreRuta fills the headline, and StartAndExpand lets it take the row's spare
            // width.
            nombreRuta.SetBinding(Label.TextProperty, "NombreRuta");

            var row2 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            row2.Children.Add(nombreRuta);

            //row three
            var descripcionRuta = new Label() {
               
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // The description is bound the same way and sits on its own line under the name.
            descripcionRuta.SetBinding(Label.TextProperty, "DescripcionRuta");


            var row3 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            row3.Children.Add(descripcionRuta);

            //row four
            var lblClientesEnGr = new Label()
            {
              
                Text = "clientes en este grupo",
            };


            var cantidadClientes = new Label()
            {
              
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.RoyalBlue
            };
            cantidadClientes.SetBinding(Label.TextProperty, "CantidadClientes");

            var row4 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
              
            };
            // The count is added before the fixed caption, so a group with 12 clients reads as
            // "12" and then "clientes en este grupo".
            row4.Children.Add(cantidadClientes);
            row4.Children.Add(lblClientesEnGr);


            //row five
            var lblCobradorAsignado = new Label()
            {
                Text = "Cobrador asignado: ",
                FontAttributes = FontAttributes.Bold
            };

            var lblNombreCobrador = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.RoyalBlue,
            };
            lblNombreCobrador.SetBinding(Label.TextProperty, "NombreCobrador");
            var row5 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                
            };
            row5.Children.Add(lblCobradorAsignado);
            row5.Children.Add(lblNombreCobrador);


            // This is fixed text and is not bound to the item.
            var lblMasOpciones = new Label()
            {
                Text = "Mas..",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.ForestGreen,
            };

            // EndAndExpand on this inner row places it at the right edge of the vertical stack, so
            // "Mas.." is right-aligned while the other rows start at the left.
            var row6 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            row6.Children.Add(lblMasOpciones);



            //final row
            var finalRow = new StackLayout() { Orientation = StackOrientation.Vertical };

            // The stack order fixes the vertical order: name, description, client count, then
            // "Mas..".
            finalRow.Children.Add(row2);
            finalRow.Children.Add(row3);
            finalRow.Children.Add(row4);
            finalRow.Children.Add(row6);

            this.View = finalRow;
        }
    }
}
