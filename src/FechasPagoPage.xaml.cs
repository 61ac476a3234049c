using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CobranzaApp.DAL;

using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json;

using System.Linq;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FechasPagoPage : ContentPage
    {
        List<FechasPago> misFechasDePago;
        string strMisfechasDePago = string.Empty;
        string[] arrayMisFechasDePago;

        protected async override  void OnAppearing()
        {          

            // Each pass overwrites the string, so only the last element's Fechas is used; with an
            // empty list it stays empty and one blank line is shown.
            foreach (var item in misFechasDePago) //item= FechasPago
            {
                strMisfechasDePago = item.Fechas;
            }
            // Empty entries and spaces are kept, so "a,,b" gives three lines, one blank.
            arrayMisFechasDePago = strMisfechasDePago.Split(',');


            var ListaFechasDePago = new StringBuilder();
            foreach (var item in arrayMisFechasDePago)
            {
                ListaFechasDePago.Append(item);
                ListaFechasDePago.AppendLine();
            }
            await DisplayAlert("Fechas de pago",ListaFechasDePago.ToString(), "Aceptar");

        }


        public FechasPagoPage(RootObjectFechasPago rptFechasP)
        {                     
            misFechasDePago = rptFechasP.FechasPago;
 
            
            InitializeComponent();
     
        }
    }
}
