/*
 * Shows a payment report PDF in the page's PdfView each time the page appears, by loading it
 * through Google's embedded document viewer, and reports any exception to the user in an alert.
 */
using System.Net.Http;
using Xamarin.Forms;
using System;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagePdf : ContentPage
    {
        public PagePdf ()
		{
			InitializeComponent ();
		}

		protected override async void OnAppearing()
		{
			try
			{
				base.OnAppearing ();
				string urlReporte = "http://203.0.113.10/pdf/reporte.php?IdPago=" + 1945;
				// The viewer fetches and renders the PDF itself, so PdfView only needs a web
				// address.
				PdfView.Source = "http://drive.google.com/viewerng/viewer?embedded=true&url=" + urlReporte;
			}
			catch (Exception ex)
			{
				await DisplayAlert ("Error", ex.Message.ToString(), "Aceptar");
			}
		}
	}
}
