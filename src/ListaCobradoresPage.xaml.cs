/*
 * Lists the cobradores of the logged-in user and opens an edit or create page from them. Each time
 * the page appears, OnAppearing reads the role and user code from Utilidades, fetches that user's
 * cobradores through the shared RestCobradores client and binds them to the list.
 * ListaCobradoresTemplate draws the rows.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListaCobradoresPage : ContentPage
    {
        
        private  CobranzaApp.SAL.RestCobradores _restCobradores;

        public ListaCobradoresPage ()
		{
			_restCobradores = new SAL.RestCobradores();
			InitializeComponent ();

            btnCrearCobrador.Clicked += BtnCrearCobrador_Clicked;
            listaDeCobradores.ItemSelected += ListaDeCobradores_ItemSelected;
            // Each item in ItemsSource becomes the BindingContext of one template cell, and uneven
            // rows let that nine-row cell set its own height.
            listaDeCobradores.ItemTemplate = new DataTemplate(typeof(ListaCobradoresTemplate));
            listaDeCobradores.HasUnevenRows = true;
            listaDeCobradores.SeparatorColor = Color.ForestGreen;
        }

        private async void ListaDeCobradores_ItemSelected(Object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new EditCobradorPage((DAL.Cobrador)e.SelectedItem));
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message.ToString(),"Aceptar");
            }
        }

        /// <summary>
        /// This runs again whenever a pushed page is popped, so the list reloads after an edit or a
        /// create.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                listaDeCobradores.IsRefreshing = true;

                // Users with the Cobrador role get no list and no create button, and no request is
                // sent.
                if (Utilidades.Utilidades.RolLogueado == "Cobrador")
                {
                    listaDeCobradores.IsVisible = false;
                    btnCrearCobrador.IsVisible = false;
                }
                else
                {
                    string codJefe = Utilidades.Utilidades.CodUsuarioLogueado;

                    DAL.RootObjectCobradores response = await _restCobradores.obtenerCobradoresPorCodigoJefe(codJefe);

                    // Any success value other than 1 is shown as having no cobradores yet, while a
                    // null response throws and is reported by the catch.
                    if (response.success.Equals(1))
                    {
                        listaDeCobradores.ItemsSource = response.Cobradores;
                    }
                    else
                    {
                        await DisplayAlert("Alerta!", "Aún no tienes cobradores registrados", "Aceptar");
                    }
                }                

                // The spinner is cleared on both the normal path and the error path.
                listaDeCobradores.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                listaDeCobradores.IsRefreshing = false;
                await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
            }
        }

        private void BtnCrearCobrador_Clicked(Object sender, EventArgs e)
        {
            Navigation.PushAsync(new CobradoresPage());
        }
	}
}
