using CobranzaApp.BLL;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CobranzaApp.Utilidades
{
    public class Utilidades
    {
        public static string BaseUrlAmbiente { get; set; } = "https://api-server.example/cobrapp/wsCobrApp/";

        public static string CodUsuarioLogueado { get; set; }

        public static int IdCobradorLogueado { get; set; } = 0;

        public static string CodigoJefe { get; set; }

        public static string RolLogueado { get; set; } = string.Empty;

        public static string TipoLicencia { get; set; }

        public static DateTime FechaDeCorte { get; set; }

        public static int IdUsuario { get; set; } = 0;

        public static string NombreUsuario { get; set; }

        public static string NombreLoginExitoso { get; set; }

        public static string ContrasenaLoginExitoso { get; set; }

        public static string HabilitaImpresionEstadoCuenta { get; set; }

        public static string NombreImpresora { get; set; }

        /// <summary>
        /// How an amount is read once its dots are turned into commas: ',' is the decimal
        /// separator whatever the device culture, so "1.5" and "1,5" are both one and a half.
        /// </summary>
        public static NumberFormatInfo FormatoDecimal { get; } = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "." };
        
        #region Publicidad

        /// <summary>
        /// This counter is static, so it is shared by every caller of ShowAds for the whole life of
        /// the process.
        /// </summary>
        private static int _adCounter = 0;

        public static string AppId
        {
            get
            {
                return "YOUR_ADMOB_APP_ID" ;
            }
        }
        public static string BannerId
        {
            get
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        return "YOUR_ADMOB_BANNER_ID";
                    default:
                        return "ca-app-pub-3940256099942544/6300978111";
                }
            }
        }
        public static string InterstitialAdId
        {
            get
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        return "YOUR_ADMOB_INTERSTITIAL_ID";
                    default:
                        return "ca-app-pub-3940256099942544/1033173712";
                }
            }
        }
        /// <summary>
        /// Each read increments the counter, so reading the property is a side effect. It returns
        /// true on every fifth read: reads 5, 10, 15 and so on.
        /// </summary>
        public static bool ShowAds
        {
            get
            {
                _adCounter++;

                if (_adCounter % 5 == 0) { return true; } else { return false; }
            }
        }

        /// <summary>
        /// This is async void, so exceptions from Display are not observed by the caller. It
        /// requires an IAdmobInterstitialAds implementation to be registered with
        /// DependencyService.
        /// </summary>
        public static async void MostrarIntersticial()
        {
            await DependencyService.Get<IAdmobInterstitialAds>().Display(InterstitialAdId);
        }

        #endregion

        /// <summary>
        /// This moves forward espera days. After each step, a Sunday is skipped. For example,
        /// with espera 1 from a Saturday: Saturday goes to Sunday, which moves on to Monday. If
        /// espera is 0 or negative, fechaPrestamo is returned unchanged.
        /// </summary>
        public static DateTime excluirDomingos(int espera, DateTime fechaPrestamo)
        {
            DateTime fechaCobrar = fechaPrestamo;
            for (int i = 0; i < espera; i++)
            {
                fechaCobrar = fechaCobrar.AddDays(1);
                while(fechaCobrar.DayOfWeek == DayOfWeek.Sunday)
                {
                    fechaCobrar = fechaCobrar.AddDays(1);
                }
            }
            return fechaCobrar;
        }

        /// <summary>
        /// Before each step, a Saturday is first moved to Sunday, so no step ends on a Sunday. For
        /// example, with espera 1 from a Saturday: it moves to Sunday, then to Monday.
        /// </summary>
        public static DateTime obtenerDiasDePagoSinDomingo(int espera, DateTime fechaPrestamo)
        {
            DateTime fechaCobrar = fechaPrestamo;
            for (int i = 0; i < espera; i++)
            {
                while (fechaCobrar.DayOfWeek == DayOfWeek.Saturday)
                {
                    fechaCobrar = fechaCobrar.AddDays(1);
                }
                fechaCobrar = fechaCobrar.AddDays(1);
            }
            return fechaCobrar;
        }
    }
}
