using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CobranzaApp.Controls;

namespace CobranzaApp
{
    public partial class ReportesPage : ContentPage
    {
        /// <summary>
        /// Builds the page in code and joins each button to its handler.
        /// </summary>
        private void InitializeComponent()
        {
            var azul = Color.FromHex("#028BFC");

            Title = "Reportes";

            lblOtrosReportes = new Label
            {
                Text = "SECCIÓN DE REPORTES",
                TextColor = Color.Blue,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End
            };

            fechaDesde = new DatePicker { Format = "dd-MM-yyyy" };
            lblFechaDesde = new Label
            {
                Text = "Fecha desde",
                TextColor = Color.Blue,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            fechaHasta = new DatePicker { Format = "dd-MM-yyyy" };
            lblFechaHasta = new Label
            {
                Text = "Fecha hasta",
                TextColor = Color.Blue,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End
            };

            var fechas = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Children = { fechaDesde, lblFechaDesde }
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Children = { fechaHasta, lblFechaHasta }
                    }
                }
            };

            pkrCobradores = new Picker
            {
                IsVisible = false,
                Title = "Seleccione una opción.."
            };
            pkrCobradores.SelectedIndexChanged += pkrCobradores_SelectedIndexChanged;

            lblBase = new Label
            {
                Text = "Última base liquidada:",
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            lblTotalLiquidadoDia = new Label
            {
                TextColor = Color.Blue,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            lblEL = new Label
            {
                Text = "el",
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            lblFechaLiquidacion = new Label
            {
                Text = "",
                TextColor = Color.Blue,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            SLTextoBase = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblBase, lblTotalLiquidadoDia, lblEL, lblFechaLiquidacion }
            };

            lblTotalPrestamosDia = new Label
            {
                Text = "0",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            var filaPrestamos = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.LightGray,
                Children =
                {
                    new Label
                    {
                        Text = "Total préstamos por fecha:",
                        FontAttributes = FontAttributes.Bold,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    },
                    lblTotalPrestamosDia
                }
            };

            lblTotalPagadoAInteres = new Label
            {
                Text = "0",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            var filaInteres = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.LightGray,
                Children =
                {
                    new Label
                    {
                        Text = "Total pagado a interés por fecha:",
                        FontAttributes = FontAttributes.Bold,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    },
                    lblTotalPagadoAInteres
                }
            };

            lblTotalPagadoACapital = new Label
            {
                Text = "0",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            var filaCapital = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.LightGray,
                Children =
                {
                    new Label
                    {
                        Text = "Total pagado a capital por fecha:",
                        FontAttributes = FontAttributes.Bold,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    },
                    lblTotalPagadoACapital
                }
            };

            lblTotalPagosDia = new Label
            {
                Text = "0",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            var filaPagos = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.LightGray,
                Children =
                {
                    new Label
                    {
                        Text = "Total pagos por fecha:",
                        FontAttributes = FontAttributes.Bold,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    },
                    lblTotalPagosDia
                }
            };

            lblTotalGastosDia = new Label
            {
                Text = "0",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            var filaGastos = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.LightGray,
                Children =
                {
                    new Label
                    {
                        Text = "Total gastos por fecha:",
                        FontAttributes = FontAttributes.Bold,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    },
                    lblTotalGastosDia
                }
            };

            lblTotalNuevaCaja = new Label
            {
                Text = "0",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            SLNuevaCaja = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                IsVisible = false,
                BackgroundColor = Color.White,
                Children =
                {
                    new Label
                    {
                        Text = "Valor actual en caja:",
                        FontAttributes = FontAttributes.Bold,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    },
                    lblTotalNuevaCaja
                }
            };

            btnVerMovimientos = new Button
            {
                Text = "Ver movimientos por fecha",
                TextColor = Color.White,
                BackgroundColor = azul
            };
            btnVerMovimientos.Clicked += BtnVerMovimientos_Clicked;

            btnCerrarCaja = new Button
            {
                Text = "CERRAR CAJA",
                TextColor = Color.ForestGreen
            };
            btnCerrarCaja.Clicked += BtnCerrarCaja_Clicked;
            SLBtnCerrarCaja = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
                Children = { btnCerrarCaja }
            };

            btnVerComisionPorFechas = new Button
            {
                IsEnabled = false,
                Text = "Ver comisión de cobrador por fecha",
                TextColor = azul
            };
            btnVerComisionPorFechas.Clicked += btnVerComisionPorFechas_Clicked;
            SLBtnComision = new StackLayout
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { btnVerComisionPorFechas }
            };

            var separador = new Label { BackgroundColor = Color.GreenYellow };

            btnVerPdf = new Button
            {
                Text = "Ver PDF",
                TextColor = Color.ForestGreen,
                BackgroundColor = Color.LightGray
            };
            var slVerPdf = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Children = { btnVerPdf }
            };

            btnVerRptPrestamos = new Button
            {
                Text = "Lista detallada préstamos por fecha",
                TextColor = azul
            };
            btnInfoRptPrestamos = new Button { Text = "?", TextColor = azul };
            btnVerRptPrestamos.Clicked += BtnVerRptPrestamos_Clicked;
            btnInfoRptPrestamos.Clicked += BtnInfoRptPrestamos_Clicked;
            Grid.SetColumn(btnVerRptPrestamos, 0);
            Grid.SetColumn(btnInfoRptPrestamos, 1);
            var slRptPrestamos = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Grid
                    {
                        RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = new GridLength(40) }
                        },
                        Children = { btnVerRptPrestamos, btnInfoRptPrestamos }
                    }
                }
            };

            btnVerRptPagos = new Button
            {
                Text = "Lista detallada pagos por fecha",
                TextColor = azul
            };
            btnInfoRptPagos = new Button { Text = "?", TextColor = azul };
            btnVerRptPagos.Clicked += BtnVerRptPagos_Clicked;
            btnInfoRptPagos.Clicked += BtnInfoRptPagos_Clicked;
            Grid.SetColumn(btnVerRptPagos, 0);
            Grid.SetColumn(btnInfoRptPagos, 1);
            var slRptPagos = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Grid
                    {
                        RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = new GridLength(40) }
                        },
                        Children = { btnVerRptPagos, btnInfoRptPagos }
                    }
                }
            };

            btnVerCarteraEnMiRuta = new Button
            {
                Text = "Ver cartera en mi ruta",
                TextColor = Color.Black
            };
            btnVerCarteraEnMiRuta.Clicked += btnVerCarteraEnMiRuta_Clicked;
            SLCarteraEnMiRuta = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Children = { btnVerCarteraEnMiRuta }
            };

            btnVerBalanceGeneral = new Button
            {
                Text = "Ver cartera general",
                TextColor = azul
            };
            btnInfoCarteraGeneral = new Button { Text = "?", TextColor = azul };
            Grid.SetColumn(btnVerBalanceGeneral, 0);
            Grid.SetColumn(btnInfoCarteraGeneral, 1);
            SLBtnCarteraGeneral = new StackLayout
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Grid
                    {
                        RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = new GridLength(40) }
                        },
                        Children = { btnVerBalanceGeneral, btnInfoCarteraGeneral }
                    }
                }
            };

            btnVerCapitalActual = new Button
            {
                Text = "Ver mi capital actual",
                TextColor = azul
            };
            btnVerCapitalActual.Clicked += BtnVerCapitalActual_Clicked;
            btnInfoCapitalActual = new Button { Text = "?", TextColor = azul };
            btnInfoCapitalActual.Clicked += BtnInfoCapitalActual_Clicked;
            Grid.SetColumn(btnVerCapitalActual, 0);
            Grid.SetColumn(btnInfoCapitalActual, 1);
            SLBtnCapitalActual = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Grid
                    {
                        RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = new GridLength(40) }
                        },
                        Children = { btnVerCapitalActual, btnInfoCapitalActual }
                    }
                }
            };

            btnVerUtilidad = new Button
            {
                Text = "Ver ganancias por fecha",
                TextColor = azul
            };
            btnVerUtilidad.Clicked += btnVerUtilidad_Clicked;
            btnInfoUtilidad = new Button { Text = "?", TextColor = azul };
            Grid.SetColumn(btnVerUtilidad, 0);
            Grid.SetColumn(btnInfoUtilidad, 1);
            SLBtnUtilidad = new StackLayout
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Grid
                    {
                        RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = new GridLength(40) }
                        },
                        Children = { btnVerUtilidad, btnInfoUtilidad }
                    }
                }
            };

            btnVerRptCarteraPorRutas = new Button
            {
                Text = "Reporte cartera por rutas",
                TextColor = azul,
                BackgroundColor = Color.LightGray
            };
            SLRprCarteraPorRutas = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Children = { btnVerRptCarteraPorRutas }
            };

            var contenido = new StackLayout
            {
                Children =
                {
                    lblOtrosReportes,
                    fechas,
                    pkrCobradores,
                    new StackLayout(),
                    SLTextoBase,
                    new StackLayout(),
                    filaPrestamos,
                    filaInteres,
                    filaCapital,
                    filaPagos,
                    filaGastos,
                    SLNuevaCaja,
                    btnVerMovimientos,
                    SLBtnCerrarCaja,
                    SLBtnComision,
                    separador,
                    slVerPdf,
                    slRptPrestamos,
                    slRptPagos,
                    SLCarteraEnMiRuta,
                    SLBtnCarteraGeneral,
                    SLBtnCapitalActual,
                    SLBtnUtilidad,
                    SLRprCarteraPorRutas
                }
            };

            var scroll = new ScrollView
            {
                Margin = new Thickness(10),
                Content = contenido
            };

            var anuncio = new AdmobControl { BackgroundColor = azul };
            anuncio.SetBinding(AdmobControl.AdUnitIdProperty, new Binding("BannerId", BindingMode.TwoWay));

            SLModuloPublicidad = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Children = { anuncio }
            };

            Content = new StackLayout
            {
                Children = { scroll, SLModuloPublicidad }
            };
        }
    }
}
