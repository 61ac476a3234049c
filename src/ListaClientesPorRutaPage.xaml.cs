/*
 * Shows the clients of one route in a list, filtered by a per-user initial configuration that is
 * fetched from the server each time the page appears. The constructor stores the route id as a
 * string. OnAppearing picks the config entry that matches the logged-in user and collector, and
 * then chooses one of four fetch-and-filter paths from two Y/N flags; a third flag drops clients
 * whose balance is not positive. The search box replaces the list with name matches from a fresh
 * fetch of the route, and tapping a row opens that client for editing.
 */
using CobranzaApp.DAL;
using CobranzaApp.SAL;
using CobranzaApp.Utilidades;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CobranzaApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListaClientesPorRutaPage : ContentPage
	{
		/// <summary>
		/// Created once in the constructor and reused by every appearance and keystroke.
		/// </summary>
		RestClientes _restClientes;
		RestConfigInicial _restConfigInicial;
		/// <summary>
		/// Kept as a string because obtenerClientesPorIdRuta takes one; filters that compare
		/// against Cliente.IdRuta parse it back with int.Parse each time.
		/// </summary>
		string IdRuta;

		public ListaClientesPorRutaPage(Ruta rutaRecibida)
		{
			Title = "Clientes en grupo: " + rutaRecibida.NombreRuta;
			_restClientes = new RestClientes();
			_restConfigInicial = new RestConfigInicial();

			// For example, a route whose IdRuta is 7 is stored here as "7".
			IdRuta = Convert.ToString(rutaRecibida.IdRuta);

			InitializeComponent();
			// Must follow InitializeComponent, which creates listaClientesPorRuta; uneven rows let
			// each ClienteTemplate row size to its content.
			listaClientesPorRuta.ItemTemplate = new DataTemplate(typeof(ClienteTemplate));

			listaClientesPorRuta.HasUnevenRows = true;
			listaClientesPorRuta.ItemSelected += ListaClientesPorRuta_ItemSelected;
		}


		async void ListaClientesPorRuta_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			try
			{
				// The selected client is opened for editing on top of this page; a cleared
				// selection opens nothing, and the selection is cleared so the row can be tapped again.
				if (e.SelectedItem == null) return;
				await Navigation.PushAsync(new EditClientePage((Cliente)e.SelectedItem));
				// Clearing the selection raises ItemSelected again with a null item, which the
				// guard above returns on.
				listaClientesPorRuta.SelectedItem = null;
			}
			catch (Exception ex)
			{
				await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
			}
		}

		/// <summary>
		/// Runs on every appearance, including the return from EditClientePage, so edits made there
		/// are reloaded.
		/// </summary>
		protected override async void OnAppearing()
		{
			try
			{
				base.OnAppearing();

				/*
				 * Se le asigna valores a la propiedad listaClientesPorRuta
				 * dependiendo de las configuraciones iniciales que el jefe
				 * haya o no seleccionado
				 * 
				 */
				listaClientesPorRuta.IsRefreshing = true;

				if (Device.RuntimePlatform == Device.Android)
				{
					// Only Android gets a fixed search bar height; other platforms keep their
					// default.
					buscador.HeightRequest = 40;
				}

				string codUser = string.Empty;
				int idCobrador = 0;

				// A "Jefe" reads its own config with collector id 0; any other role reads its
				// boss's config under its own collector id. For example, collector 5 under boss
				// code "J1" looks up ("J1", 5).
				if (Utilidades.Utilidades.RolLogueado == "Jefe")
				{
					codUser = Utilidades.Utilidades.CodUsuarioLogueado;
				}
				else
				{
					codUser = Utilidades.Utilidades.CodigoJefe;
					idCobrador = Utilidades.Utilidades.IdCobradorLogueado;
				}

				// All three flags default to "N", which shows the whole route with no filtering.
				ConfigInicial miConfig = new ConfigInicial { OcultarClientesPago = "N", VerSoloClientesPaganHoy = "N", OcultarClientesSinSaldo = "N" };
				ConfigInicial config = new ConfigInicial
				{
					CodigoUsuarioCreador = codUser,
					IdCobrador = idCobrador
				};

				// The reply's ConfigInicial list may be null, so the loop below substitutes an
				// empty list.
				RootObjectConfigInicial rootObjectConfigInicial = await _restConfigInicial.obtenerMiConfigInicial(config);
								
				foreach (var item in rootObjectConfigInicial.ConfigInicial ?? new List<ConfigInicial>())
				{
					// Only a config whose creator code and collector id both match is taken, and
					// if several match, the last one wins. If none matches, miConfig keeps the
					// defaults from above, which list every client.
					if (item.CodigoUsuarioCreador.Equals(codUser) && item.IdCobrador == idCobrador)
					{
						miConfig = item;
					}
				}


				// Each branch needs both flags to be exactly "Y" or "N". Any other value matches
				// no branch, so the list keeps its previous source and only the refresh indicator
				// is cleared.
				if (miConfig.OcultarClientesPago.Equals("N") && miConfig.VerSoloClientesPaganHoy.Equals("N"))
				{
					RootObjectClientes rootObjectClientes = await _restClientes.obtenerClientesPorIdRuta(IdRuta);
					// Any success value other than 1 is taken to mean the user has no groups yet,
					// and the welcome hint is shown.
					if (rootObjectClientes.success.Equals(1))
					{
						if (miConfig.OcultarClientesSinSaldo.Equals("N"))
							listaClientesPorRuta.ItemsSource = rootObjectClientes.Clientes.OrderBy(c => c.IdRuta).ThenBy(n => n.PosicionCliente);
						else
							listaClientesPorRuta.ItemsSource = rootObjectClientes.Clientes.Where(c => c.Saldo > 0).OrderBy(c => c.IdRuta).ThenBy(n => n.PosicionCliente);
					}
					else
					{
						await DisplayAlert("Bienvenido!", "Para comenzar debes ir a la pestaña 'MIS GRUPOS DE CLIENTES' y crear tu primer grupo, luego puedes crear tus clientes en la pestaña 'TODOS MIS CLIENTES'.", "Aceptar");
					}
				}
				else if (miConfig.OcultarClientesPago.Equals("Y") && miConfig.VerSoloClientesPaganHoy.Equals("N"))
				{
					// Hide-paid branch: the route's clients minus those with a payment recorded
					// today.
					List<Cliente> todosLosClientesPorUsuario = new List<Cliente>();
					List<int> listaIdsClientesConPagosHoy = null;

					RootObjectClientes rootObjectClientesConPagosHoy = await _restClientes.ObtenerClientesConPagosHoy(codUser);

					// If the paid-today request fails or returns no clients, the else path shows
					// the whole route, with only the balance filter applied.
					if (rootObjectClientesConPagosHoy.success.Equals(1) && rootObjectClientesConPagosHoy.Clientes.Count != 0)
					{
						List<int> idsClientesConPagos = rootObjectClientesConPagosHoy.Clientes.Select(a => a.IdCliente).ToList();

						if (idsClientesConPagos.Count > 0)
						{
							listaIdsClientesConPagosHoy = idsClientesConPagos;
						}

						// If the route fetch below fails, nothing is assigned and no alert is
						// shown.
						if (listaIdsClientesConPagosHoy.Count > 0)
						{
							RootObjectClientes rootObjectPorRuta = await _restClientes.obtenerClientesPorIdRuta(IdRuta);
							if (rootObjectPorRuta.success.Equals(1))
							{
								foreach (var item in rootObjectPorRuta.Clientes)
								{
									todosLosClientesPorUsuario.Add(item);
								}

								// Example: the route holds ids 1, 2 and 3, and id 2 paid today, so
								// ids 1 and 3 remain. Except also collapses duplicate ids, while
								// the Where below still keeps every client row whose id survived.
								List<int> idsClientesSinPagosHoy = todosLosClientesPorUsuario.Select(p => p.IdCliente).Except(listaIdsClientesConPagosHoy).ToList();

								var items = from s in todosLosClientesPorUsuario
											.Where(a => idsClientesSinPagosHoy.Contains(a.IdCliente))
											select s;

								if (miConfig.OcultarClientesSinSaldo.Equals("N"))
									listaClientesPorRuta.ItemsSource = items.OrderBy(c => c.IdRuta).ThenBy(n => n.PosicionCliente);
								else
									listaClientesPorRuta.ItemsSource = items.Where(c => c.Saldo > 0).OrderBy(c => c.IdRuta).ThenBy(n => n.PosicionCliente);
							}
						}
					}
					else
					{
						RootObjectClientes rootObject = await _restClientes.obtenerClientesPorIdRuta(IdRuta);
						if (rootObject.success.Equals(1))
						{
							if (miConfig.OcultarClientesSinSaldo.Equals("N"))
								listaClientesPorRuta.ItemsSource = rootObject.Clientes.OrderBy(c => c.IdRuta).ThenBy(n => n.PosicionCliente);
							else
								listaClientesPorRuta.ItemsSource = rootObject.Clientes.Where(c => c.Saldo > 0).OrderBy(c => c.IdRuta).ThenBy(n => n.PosicionCliente);
						}
						else
						{
							await DisplayAlert("Alerta!", "Aún no existen clientes registrados en esta ruta.", "Aceptar");
						}
					}
				}
				else if (miConfig.OcultarClientesPago.Equals("N") && miConfig.VerSoloClientesPaganHoy.Equals("Y"))
				{
					// This request is made by user code, not by route, so every assignment below
					// narrows it to this route with int.Parse(IdRuta).
					RootObjectClientes rootObject = await _restClientes.ObtenerClientesQuePaganHoy(codUser);
					if (rootObject.success.Equals(1))
					{
						if (miConfig.OcultarClientesSinSaldo.Equals("N"))
							listaClientesPorRuta.ItemsSource = rootObject.Clientes.Where(c => c.IdRuta.Equals(int.Parse(IdRuta))).OrderBy(c => c.IdRuta).ThenBy(n => n.PosicionCliente);
						else
							listaClientesPorRuta.ItemsSource = rootObject.Clientes.Where(c => c.IdRuta.Equals(int.Parse(IdRuta)) && c.Saldo > 0).OrderBy(c => c.IdRuta).ThenBy(n => n.PosicionCliente);
					}
					else
					{
						await DisplayAlert("Alerta!", "No hay clientes con pagos pendientes para el día de hoy en esta ruta.", "Aceptar");
					}
				}
				else if (miConfig.OcultarClientesPago.Equals("Y") && miConfig.VerSoloClientesPaganHoy.Equals("Y"))
				{
					// Both flags set: start from the clients due today, remove those already paid
					// today, then keep only this route.
					List<Cliente> todosLosClientesPorUsuario = new List<Cliente>();
					List<int> listaIdsClientesConPagosHoy = null;

					RootObjectClientes rootObjectClientesConPagosHoy = await _restClientes.ObtenerClientesConPagosHoy(codUser);

					if (rootObjectClientesConPagosHoy.success.Equals(1) && rootObjectClientesConPagosHoy.Clientes.Count != 0)
					{
						List<int> idsClientesConPagos = rootObjectClientesConPagosHoy.Clientes.Select(a => a.IdCliente).ToList();

						if (idsClientesConPagos.Count > 0)
						{
							listaIdsClientesConPagosHoy = idsClientesConPagos;
						}

						if (listaIdsClientesConPagosHoy.Count > 0)
						{
							RootObjectClientes rootObjectQuePaganHoy = await _restClientes.ObtenerClientesQuePaganHoy(codUser);
							if (rootObjectQuePaganHoy.success.Equals(1))
							{
								foreach (var item in rootObjectQuePaganHoy.Clientes)
								{
									todosLosClientesPorUsuario.Add(item);
								}

								// Same subtraction as in the hide-paid branch, applied here to the
								// due-today list instead of the route.
								List<int> idsClientesSinPagosHoy = todosLosClientesPorUsuario.Select(p => p.IdCliente).Except(listaIdsClientesConPagosHoy).ToList();

								var items = from s in todosLosClientesPorUsuario
											.Where(a => idsClientesSinPagosHoy.Contains(a.IdCliente))
											select s;

								if (miConfig.OcultarClientesSinSaldo.Equals("N"))
									listaClientesPorRuta.ItemsSource = items.Where(t => t.IdRuta.Equals(int.Parse(IdRuta))).OrderBy(c => c.IdRuta).ThenBy(n => n.PosicionCliente);
								else
									listaClientesPorRuta.ItemsSource = items.Where(t => t.IdRuta.Equals(int.Parse(IdRuta)) && t.Saldo > 0).OrderBy(c => c.IdRuta).ThenBy(n => n.PosicionCliente);
							}
						}
					}
					else
					{
						// When nobody has paid today, this falls back to the plain due-today view.
						RootObjectClientes rootObject = await _restClientes.ObtenerClientesQuePaganHoy(codUser);
						if (rootObject.success.Equals(1))
						{
							if (miConfig.OcultarClientesSinSaldo.Equals("N"))
								listaClientesPorRuta.ItemsSource = rootObject.Clientes.Where(c => c.IdRuta.Equals(int.Parse(IdRuta))).OrderBy(c => c.IdRuta).ThenBy(n => n.PosicionCliente);
							else
								listaClientesPorRuta.ItemsSource = rootObject.Clientes.Where(c => c.IdRuta.Equals(int.Parse(IdRuta)) && c.Saldo > 0).OrderBy(c => c.IdRuta).ThenBy(n => n.PosicionCliente);
						}
						else
						{
							await DisplayAlert("Alerta!", "No hay clientes con pagos pendientes para el día de hoy en esta ruta.", "Aceptar");
						}
					}
				}

				// Only reached without an exception; the catch below clears the indicator on
				// failure.
				listaClientesPorRuta.IsRefreshing = false;
			}
			catch (Exception ex)
			{
				listaClientesPorRuta.IsRefreshing = false;
				await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
			}
		}

		/// <summary>
		/// Each keystroke fetches the whole route again and matches names without regard to case.
		/// The hide-paid, due-today and balance settings are not applied to these results. A failed
		/// request is reported in an alert.
		/// </summary>
		async void buscador_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
		{
			try
			{
				// The text is captured before the await so it can be compared with the box once
				// the reply arrives.
				var keyword = buscador.Text;
				RootObjectClientes rootObjectPorRuta = await _restClientes.obtenerClientesPorIdRuta(IdRuta);
				// A reply for an older keyword arrives after the newer one's and is dropped.
				if (keyword != buscador.Text) return;
				if (rootObjectPorRuta.success == 1)
				{
					List<Cliente> clientesEncontrados = new List<Cliente>();

					var items = from s in rootObjectPorRuta.Clientes
										.Where(c => c.NombreCompletoCliente.ToLower().Contains(keyword.ToLower()))
								select s;

					foreach (var item in items)
					{
						clientesEncontrados.Add(item);
					}
					// Matches keep the server's order, not the route-and-position order that
					// OnAppearing applies.
					listaClientesPorRuta.ItemsSource = clientesEncontrados;
				}
				else
				{
					await DisplayAlert("Alerta!", "No se encontró el cliente que intenta buscar", "Aceptar");
				}
			}
			catch (Exception ex)
			{
				await DisplayAlert("Error", ex.Message.ToString(), "Aceptar");
			}
		}

		private void ToolbarItem_Clicked(object sender, EventArgs e)
		{
			// Opens MenuPage on top of this page.
			Navigation.PushAsync(new MenuPage());
		}
	}
}
