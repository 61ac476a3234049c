/*
 * Builds one list row for a customer in code. Labels and a read-only switch are created and bound
 * by property name to whatever object the cell receives as its BindingContext. They are grouped
 * into small horizontal stacks, and a vertical stack arranges those stacks as the cell's View. The
 * constructor sets no customer data itself: each row gets its values once the list assigns its
 * item. The visible row shows the name, address, contact number, a "Posición N en" line with the
 * route name, the capital balance and a "Más.." label.
 */
using Xamarin.Forms;

namespace CobranzaApp
{
    /// <summary>
    /// A ViewCell whose whole layout is built in the constructor. It keeps no fields, so after
    /// construction the controls can be reached only through the View tree and its bindings.
    /// </summary>
    public class ClienteTemplate : ViewCell
    {


        /// <summary>
        /// Creates each control, attaches its binding, nests the controls into section stacks and
        /// assigns the outer stack to View last. The order of the earlier steps does not matter,
        /// but View must be set or the cell has nothing to display.
        /// </summary>
        public ClienteTemplate()
        {
            Label lblNumeroCliente = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold
            };
            // Binding paths are resolved by name against the cell's BindingContext when an item is
            // assigned. An int value such as 12 is shown as the text "12".
            lblNumeroCliente.SetBinding(Label.TextProperty, new Binding("IdCliente"));

            Label lblNombre = new Label
            {
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // When the item is a ClientesDTO, this path is its computed full name: first names, a
            // space, then last names.
            lblNombre.SetBinding(Label.TextProperty, new Binding("NombreCompletoCliente"));

            // Shown only through seccionFechaRegistro, which is not part of mainSection, so the
            // registration date and the Activo switch never appear.
            Label lblFechaRegistro = new Label
            {               
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            lblFechaRegistro.SetBinding(Label.TextProperty, new Binding("FechaRegistroEdited"));

            Label lblDireccion = new Label
            {                
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // StartAndExpand lets a long address take the remaining width of its row.
            lblDireccion.SetBinding(Label.TextProperty, new Binding("DireccionCliente"));

            Label lblNumeroContacto = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
            };
            lblNumeroContacto.SetBinding(Label.TextProperty, new Binding("NumeroContactoCliente"));            

            Label lblPosicion = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.RoyalBlue
            };
            // Sits between the fixed "Posición" and "en" labels. The line reads as "Posición 4 en"
            // followed by the route name.
            lblPosicion.SetBinding(Label.TextProperty, new Binding("PosicionCliente"));

            // Disabled, so the switch only mirrors Activo and cannot be toggled from the list.
            Switch chkActivo = new Switch { IsEnabled = false, HorizontalOptions = LayoutOptions.End };
            chkActivo.SetBinding(Switch.IsToggledProperty, new Binding("Activo"));

            // Bound to IdRuta but only placed in seccionIdRuta, which mainSection does not include.
            Label lblIdRuta = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,                
            };
            lblIdRuta.SetBinding(Label.TextProperty, new Binding("IdRuta"));
            
            Label lblNombreRuta = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.RoyalBlue
            };
            // Route name shown after the word "en", in the same RoyalBlue as the position number.
            lblNombreRuta.SetBinding(Label.TextProperty, new Binding("NombreRuta"));

            // Fixed text with no binding. It appears at the right end of the row through
            // seccionDetalles.
            Label lblDetalles = new Label
            {
                Text = "Más..",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.MediumBlue
            };
            
            //Boton pago
            Button btnPago = new Button {BackgroundColor = Color.ForestGreen, TextColor = Color.White,Scale=0.8 };
            //Boton parcial        
            Button btnParcial = new Button { BackgroundColor = Color.ForestGreen, TextColor = Color.White, Scale = 0.8 };
            //Boton no pago
            Button btnNoPago = new Button { BackgroundColor = Color.ForestGreen, TextColor = Color.White, Scale = 0.8 };
             //Label de texto "Posicion" junto a label que mostrará la posición
	         Label lblDescPosicion = new Label{Text="Posición",FontAttributes=FontAttributes.Bold};
             //Label de texto "en" junto a label que mostrará la ruta actual
             Label lblDe = new Label{Text="en",FontAttributes=FontAttributes.Bold};
             //Boton al día
             Button btnPagoAlDia = new Button { Text="Al día",BackgroundColor = Color.ForestGreen, TextColor = Color.White,Scale=0.8};
             //Label que indica Saldo en capital
	         Label lblDescSaldoEnCapital = new Label{Text="Saldo en capital: ",FontAttributes=FontAttributes.Bold};
             //Label saldo cliente formateado
             Label lblSaldoCliente = new Label {HorizontalOptions=LayoutOptions.StartAndExpand,TextColor=Color.Red }; 
	         // The balance text appears exactly as SaldoClienteFormateado provides it, because the
	         // binding sets no StringFormat or converter. Red marks it beside the bold "Saldo en
	         // capital: " caption.
	         lblSaldoCliente.SetBinding(Label.TextProperty, new Binding ("SaldoClienteFormateado"));

             var seccionNumeroCliente = new StackLayout
                 {
                     Orientation = StackOrientation.Horizontal,
                     Children = {
                         lblNumeroCliente                                                                                                            
                     }
                 };

             var seccionNombre = new StackLayout
             {
                 Orientation = StackOrientation.Horizontal,
                 Children = {
                         lblNombre                                                                                                            
                     }
             };
            var seccionDireccion = new StackLayout
             {
                 Orientation = StackOrientation.Horizontal,
                 Children = { 
                         lblDireccion                                                  
                        }
             };           

            var seccionFechaRegistro = new StackLayout
             {
                 Orientation = StackOrientation.Horizontal,
                 Children = {
                         lblFechaRegistro,
                         chkActivo
                     }
             };

            var seccionNumeroContacto = new StackLayout()
             {
                 Orientation = StackOrientation.Horizontal,
                 Children = {
                             lblNumeroContacto

                           }
             };
            // One horizontal line of four labels: the fixed "Posición", the bound position, the
            // fixed "en" and the bound route name.
            var seccionPosicion = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = {
                            lblDescPosicion,
                            lblPosicion, lblDe,
                            lblNombreRuta                                                                                                                                                                                                     
                           }
            };
            var seccionIdRuta = new StackLayout{ Orientation = StackOrientation.Horizontal, Children= {lblIdRuta}};

            // EndAndExpand inside the vertical parent pushes "Más.." to the right edge of the
            // cell.
            var seccionDetalles = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Children = {
                         lblDetalles
                           }
            };
            var seccionBotonesPago = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children = {
                            btnPago,btnParcial,btnNoPago
                }
            };
            var seccionPagoAlDia = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Children = {
                            btnPagoAlDia
                }
            };
            //Saldo en Capital y su valor
            var seccionSaldo = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions=LayoutOptions.Start,
                Children = {
                            lblDescSaldoEnCapital,
                            lblSaldoCliente                                
                }
            };

            // Sets the visible order of the row from top to bottom, with a 3-unit margin on every
            // side. Only the sections listed here are displayed. Any section left out still holds
            // its bound controls but never reaches the screen.
            var mainSection = new StackLayout
                {
                    Margin = new Thickness(3, 3, 3, 3),
                    Orientation = StackOrientation.Vertical,
                    Children = {
                        seccionNombre,
                        seccionDireccion,
                        seccionNumeroContacto,
                        seccionPosicion,
                        seccionSaldo,
                        seccionDetalles
                    }
                };
            // Assigning View hands the finished tree to the cell. Every nested control then
            // inherits the cell's BindingContext from here, which is what makes all the bindings
            // above resolve.
            View = mainSection;
        }
    }
}
