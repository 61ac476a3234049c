/*
 * Builds the cell drawn for each cobrador in the list on ListaCobradoresPage. The constructor
 * creates bold caption labels and value labels whose Text is bound by property name to the row's
 * BindingContext, which the ListView sets to one item from its ItemsSource. Each caption and its
 * value sit side by side in a horizontal stack, and those stacks are piled in a vertical stack
 * that becomes the cell's View. Nothing is kept in fields, so every cell the ListView creates
 * builds its own set of views.
 */
using CobranzaApp.DAL;
using Xamarin.Forms;

namespace CobranzaApp
{
    public class ListaCobradoresTemplate : ViewCell
    {
        public ListaCobradoresTemplate()
        {
            // Caption labels have fixed text and no binding, and they only name the value shown
            // next to them.
            Label lblIdCobrador = new Label
            {
                Text = "Id cobrador: ",
                FontAttributes = FontAttributes.Bold
            };

            Label lblNombreCobrador = new Label
            {
                Text = "Nombre del cobrador: ",
                FontAttributes = FontAttributes.Bold
            };

            Label lblUsuarioApp = new Label
            {
                Text = "Usuario del cobrador: ",
                FontAttributes = FontAttributes.Bold
            };

            Label lblPasswordApp = new Label
            {
                Text = "Contraseña del cobrador: ",
                FontAttributes = FontAttributes.Bold
            };

            Label lblTieneAcceso = new Label
            {
                Text = "Tiene acceso: ",
                FontAttributes = FontAttributes.Bold
            };

            Label lblPorcentajeComision = new Label
            {
                Text = "Porcentaje de comisión: ",
                FontAttributes = FontAttributes.Bold
            };

            Label lblNumeroContactoCobrador = new Label
            {
                Text = "Número de contacto: ",
                FontAttributes = FontAttributes.Bold
            };

            Label lblEmailCobrador = new Label
            {
                Text = "Correo del cobrador: ",
                FontAttributes = FontAttributes.Bold
            };

            // Placed after the bound commission value, so a value of 15 reads as "Porcentaje de
            // comisión: 15 %".
            Label lblPorcentajeSimbolo = new Label
            {
                Text = "%",
                FontAttributes = FontAttributes.Bold
            };

            // The id value sits alone in its row with no caption beside it and is drawn bold like
            // the captions.
            Label lblIdCobradorBind = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold
            };
            // Binding paths must match the property names of the bound item exactly, and a path
            // that does not resolve leaves the label empty instead of throwing.
            lblIdCobradorBind.SetBinding(Label.TextProperty, new Binding("IdCobrador"));

            // StartAndExpand lets the name take the width left over after its caption, so long
            // names get the most room.
            Label lblNombreCobradorBind = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            lblNombreCobradorBind.SetBinding(Label.TextProperty, new Binding("NombreCobrador"));

            // The user and password values are drawn in blue and the access value in forest green,
            // while the other values keep the default color.
            Label lblUsuarioAppBind = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Blue
            };
            lblUsuarioAppBind.SetBinding(Label.TextProperty, new Binding("UsuarioApp"));

            Label lblPasswordAppBind = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Blue
            };
            lblPasswordAppBind.SetBinding(Label.TextProperty, new Binding("PasswordApp"));

            Label lblTieneAccesoBind = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.ForestGreen
            };
            lblTieneAccesoBind.SetBinding(Label.TextProperty, new Binding("TieneAcceso"));

            Label lblPorcentajeComisionBind = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
            };
            // Only the number is bound here, and the percent sign comes from lblPorcentajeSimbolo
            // in the same row.
            lblPorcentajeComisionBind.SetBinding(Label.TextProperty, new Binding("PorcentajeComision"));

            Label lblNumeroContactoCobradorBind = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
            };
            lblNumeroContactoCobradorBind.SetBinding(Label.TextProperty, new Binding("NumeroContactoCobrador"));

            Label lblEmailCobradorBind = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
            };
            lblEmailCobradorBind.SetBinding(Label.TextProperty, new Binding("EmailCobrador"));

            // A fixed label with no binding, placed as the last row of each cell.
            Label lblVerMas = new Label
            {
                Text = "Más..",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.ForestGreen
            };

            // Each row, including this one with a single label, is its own horizontal StackLayout
            // added to the outer vertical stack.
            StackLayout stkIdCobrador = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            stkIdCobrador.Children.Add(lblIdCobradorBind);

            StackLayout stkNombreCobrador = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            stkNombreCobrador.Children.Add(lblNombreCobrador);
            stkNombreCobrador.Children.Add(lblNombreCobradorBind);

            StackLayout stkUsuarioApp = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            stkUsuarioApp.Children.Add(lblUsuarioApp);
            stkUsuarioApp.Children.Add(lblUsuarioAppBind);

            StackLayout stkPasswordApp = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            stkPasswordApp.Children.Add(lblPasswordApp);
            stkPasswordApp.Children.Add(lblPasswordAppBind);

            // Three children, read left to right: caption, bound value and percent sign.
            StackLayout stkPorcentajeComision = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            stkPorcentajeComision.Children.Add(lblPorcentajeComision);
            stkPorcentajeComision.Children.Add(lblPorcentajeComisionBind);
            stkPorcentajeComision.Children.Add(lblPorcentajeSimbolo);

            StackLayout stkTieneAcceso = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            stkTieneAcceso.Children.Add(lblTieneAcceso);
            stkTieneAcceso.Children.Add(lblTieneAccesoBind);

            StackLayout stkNumeroContactoCobrador = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            stkNumeroContactoCobrador.Children.Add(lblNumeroContactoCobrador);
            stkNumeroContactoCobrador.Children.Add(lblNumeroContactoCobradorBind);

            StackLayout stkEmailCobrador = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            stkEmailCobrador.Children.Add(lblEmailCobrador);
            stkEmailCobrador.Children.Add(lblEmailCobradorBind);

            // EndAndExpand pushes this row to the right edge of the vertical stack, so the label
            // appears right-aligned under the data.
            StackLayout stkVerMas = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            stkVerMas.Children.Add(lblVerMas);

            // Row order on screen follows this list and not the order the labels were declared, so
            // access comes before commission.
            var stackL = new StackLayout
            {
                Orientation = StackOrientation.Vertical,

                Children = {
                    stkIdCobrador,
                    stkNombreCobrador,
                    stkUsuarioApp,
                    stkPasswordApp,
                    stkTieneAcceso,
                    stkPorcentajeComision,
                    stkNumeroContactoCobrador,
                    stkEmailCobrador,
                    stkVerMas

                }
            };

            // The ViewCell renders whatever is assigned to View, so without this assignment the
            // row would be blank.
            View = stackL;
        }
    }
}
