// Stand-in for the Android head's implementations of the app's platform services, for this
// machine: IConfig (data folder from the setting COBRAPP_DATOS), IBlueToothService (printer
// stand-in: paired printers from COBRAPP_IMPRESORAS, each print appended to a file per printer)
// and IAdmobInterstitialAds (ad stand-in: records the ad id, shows nothing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CobranzaApp.BLL;
using SQLite.Net.Interop;

namespace CobranzaApp.Host
{
    public class ConfigHost : IConfig
    {
        public string DirectorioDB
        {
            get
            {
                var directorio = Environment.GetEnvironmentVariable("COBRAPP_DATOS") ?? Path.Combine(Path.GetTempPath(), "cobrapp");
                Directory.CreateDirectory(directorio);
                return directorio;
            }
        }

        public ISQLitePlatform Plataforma { get; } = new SQLitePlatformMicrosoftData();

        public string GetIdentifier() => Environment.MachineName;

        public async Task<string> SaveFileToDisk(Stream pdfStream, string fileName)
        {
            var ruta = Path.Combine(DirectorioDB, fileName);
            using (var archivo = File.Create(ruta))
            {
                await pdfStream.CopyToAsync(archivo);
            }
            return ruta;
        }
    }

    public class BlueToothHost : IBlueToothService
    {
        public IList<string> GetDeviceList() =>
            (Environment.GetEnvironmentVariable("COBRAPP_IMPRESORAS") ?? "Impresora 1,Impresora 2")
                .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

        /// <summary>The file that stands for the printer's paper.</summary>
        public static string Archivo(string deviceName) =>
            Path.Combine(new ConfigHost().DirectorioDB, "impresora-" + deviceName + ".txt");

        public Task Print(string deviceName, string text)
        {
            File.AppendAllText(Archivo(deviceName), text + Environment.NewLine);
            Console.WriteLine("IMPRESION " + deviceName + ": " + text);
            return Task.CompletedTask;
        }
    }

    public class AnunciosHost : IAdmobInterstitialAds
    {
        public static List<string> Mostrados { get; } = new List<string>();

        public Task Display(string adId)
        {
            Mostrados.Add(adId);
            Console.WriteLine("ANUNCIO " + adId);
            return Task.CompletedTask;
        }
    }
}
