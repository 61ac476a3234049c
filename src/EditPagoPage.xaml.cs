namespace CobranzaApp
{
    using CobranzaApp.DAL;
    using CobranzaApp.SAL;
    using CobranzaApp.Utilidades;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditPagoPage : ContentPage
    {
        //objetos
        RestPagos _restPagos = new RestPagos();
        RestPrestamos _restPrestamos = new RestPrestamos();
        RestClientes _restClientes = new RestClientes();
        Pago pago;
        Prestamo _prestamo;
        Cliente _cliente;


        //eventos y métodos
        public EditPagoPage( Pago pagoRecibido, Prestamo prestamoRecibido, Cliente _clienteRecibido )
        {
            InitializeComponent();
            // The received objects are kept by reference. _cliente is changed when the balance is
            // refreshed, so the caller's copy sees the new balance.
            pago = pagoRecibido;
            _prestamo = prestamoRecibido;
            _cliente = _clienteRecibido;
            //métodos especiales
            btnActualizarPago.Clicked += BtnActualizarPago_Clicked;
            btnEliminarPago.Clicked += BtnEliminarPago_Clicked;
            //cargar los tipos de pago
            pickerTipoPago.Items.Add("Pago de interés");
            pickerTipoPago.Items.Add("Abono a capital");
        }

        //eliminar el pago
        private async void BtnEliminarPago_Clicked( object sender, EventArgs e )
        {
            try
            {
                //mostrar confirmación
                bool isRemove = await DisplayAlert( "Confirmación", "¿Desea eliminar el pago?", "Si", "No" );
                if ( !isRemove )
                {
                    return;
                }
                //mostrar el mensaje del boton en espera de respuesta... 
                btnEliminarPago.IsEnabled = false;
                btnEliminarPago.Text = "Procesando..";
                string mensaje = await _restPagos.EliminarPago( pago );
                await DisplayAlert( "Eliminación", mensaje, "Aceptar" );
                // The balance is refreshed only after the server reports the deletion, so the
                // fetched balance can reflect the removed payment, and it is saved before the pop.
                await actualizarSaldoEnCliente();
                // After the pop, the button reset below acts on a page that is no longer shown.
                await Navigation.PopAsync();
                //ahora habilito el botón nuevamente 
                btnEliminarPago.IsEnabled = true;
                btnEliminarPago.Text = "Eliminar pago";
            }
            catch ( Exception ex )
            {
                await DisplayAlert( "Error", ex.Message.ToString(), "Aceptar" );
                //ahora habilito el botón nuevamente 
                btnEliminarPago.IsEnabled = true;
                btnEliminarPago.Text = "Eliminar pago";
            }
        }





        //actualizar el pago
        private async void BtnActualizarPago_Clicked( object sender, EventArgs e )
        {
            try
            {
                //validaciones 
                if ( pickerTipoPago.SelectedIndex == -1 )
                {
                    await DisplayAlert( "Alerta!", "Debe seleccionar el tipo de pago", "Aceptar" );
                    pickerTipoPago.Focus();
                    return;
                }
                if ( string.IsNullOrEmpty( valorPagoEntry.Text ) )
                {
                    await DisplayAlert( "Alerta", "Debe ingresar el valor del pago", "Aceptar" );
                    valorPagoEntry.Focus();
                    return;
                }

                //mostrar el mensaje del boton en espera de respuesta... 
                btnActualizarPago.IsEnabled = false;
                btnActualizarPago.Text = "Procesando..";

                //preparar los datos 
                string tipoPago = string.Empty;
                // SelectedIndex was checked against -1 above, so this index is within the two
                // items added in the constructor.
                tipoPago = pickerTipoPago.Items[pickerTipoPago.SelectedIndex];
                // IdPago and IdPrestamo are copied from the received payment so the update targets
                // that same record. Only date, type, amount and note come from the form.
                Pago miPago = new Pago()
                {
                    IdPago = pago.IdPago,
                    IdPrestamo = pago.IdPrestamo,
                    FechaPago = Convert.ToDateTime( fechaPagoDatePicker.Date ),
                    TipoPago = tipoPago,
                    ValorPago = Convert.ToDecimal( valorPagoEntry.Text.Replace( ".", "," ), Utilidades.Utilidades.FormatoDecimal ),
                    NotaPago = notaPagoEntry.Text
                };
                //-----
                var lst_pagos = await _restPagos.obtenerPagosPorIdPrestamo( _prestamo.IdPrestamo.ToString() );//una petición rest
                // The newest payment is taken as the one with the highest IdPago. If the loan has
                // no payments, the value stays 0.
                IEnumerable<Pago> organizarPagos = lst_pagos.Pagos.OrderByDescending( c => c.IdPago );
                decimal valorTotalAbonadoCapitalTemp = 0;
                foreach ( Pago item in organizarPagos )
                {
                    valorTotalAbonadoCapitalTemp = item.ValorPago;
                    break;
                }
                //-----
                string mensaje = await _restPagos.ActualizarPago( miPago );
                await DisplayAlert( "Confirmación", mensaje, "Aceptar" );
                // The balance is read again only after the update message, so it can include the
                // corrected amount.
                await actualizarSaldoEnCliente();
                await Navigation.PopAsync();
                //ahora habilito el botón nuevamente 
                btnActualizarPago.IsEnabled = true;
                btnActualizarPago.Text = "Actualizar datos del pago";
            }
            catch ( Exception ex )
            {
                await DisplayAlert( "Error", ex.Message.ToString(), "Aceptar" );
                //ahora habilito el botón nuevamente 
                btnActualizarPago.IsEnabled = true;
                btnActualizarPago.Text = "Actualizar datos del pago";
            }
        }

        //evento toolbar
        private void ToolbarItem_Clicked( object sender, EventArgs e )
        {
            //llevar al usuario hasta el menú
            Navigation.PushAsync( new MenuPage() );
        }


        //métodos
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                cargarControles();
                // This runs on every appearance, after the controls are loaded. The role string
                // must match "Cobrador" exactly, and then both buttons stay disabled for
                // collectors.
                if ( Utilidades.Utilidades.RolLogueado == "Cobrador" ) //Administrador - Cobrador
                {
                    //deshabilitar el btn actualizar
                    btnActualizarPago.IsEnabled = false;
                    //deshabilitar el btn eliminar
                    btnEliminarPago.IsEnabled = false;
                }
            }
            catch ( Exception ex )
            {
                DisplayAlert( "Error", ex.Message.ToString(), "Aceptar" );
            }
        }


        //métodos/funciones
        private async void cargarControles()
        {
            try
            {
                // The type picker is not preset from the stored payment, so the user must choose
                // the type again before every update.
                fechaPagoDatePicker.Date = pago.FechaPago;
                valorPagoEntry.Text = pago.ValorPago.ToString();
                notaPagoEntry.Text = pago.NotaPago;
            }
            catch ( Exception ex )
            {
                await DisplayAlert( "Error", ex.Message.ToString(), "Aceptar" );
            }
        }//fin





        //métodos para actualizar el saldo en el cliente
        private async Task actualizarSaldoEnCliente()
        {
            //consumir el servicio para obtener el saldo del cliente -> para actualizar el saldo en el cliente
            var respuestaSaldo = await _restClientes.obtenerSaldoDelCliente( _cliente.IdCliente.ToString() );//una petición rest
            // Each entry overwrites the client's balance. The balance is not accumulated across
            // entries.
            IEnumerable<Saldo> lst_saldos = respuestaSaldo.Saldo;
            //si el saldo que me devuelve viene vacío, se toma el valor de 0
            foreach ( Saldo item in lst_saldos )
            {
                // An empty or null balance string counts as 0. A dot is turned into a comma before
                // conversion, so "1500.50" becomes "1500,50" and is read with ',' as the decimal
                // separator. With several entries the last one wins. With none, the client's
                // balance keeps its old value but is still sent back.
                _cliente.Saldo = string.IsNullOrEmpty( item.miSaldo ) == true ? 0 : Convert.ToDecimal( item.miSaldo.Replace( ".", "," ), Utilidades.Utilidades.FormatoDecimal );
            }
            //ahora actualizar el saldo
            await _restClientes.ActualizarCliente( _cliente );
            //en vista de que no es necesario no lo visualizo
        }
        //fin
    }
}
