/*
 * Platform services the shared code relies on: the database directory, the SQLite platform, a
 * device identifier, and saving a stream to disk under a file name with a string result.
 */
using SQLite.Net.Interop;
using System.IO;
using System.Threading.Tasks;

namespace CobranzaApp
{
    public interface IConfig
    {
        string DirectorioDB { get; }

        ISQLitePlatform Plataforma { get; }

        string GetIdentifier();

        Task<string> SaveFileToDisk(Stream pdfStream, string fileName);
    }
}
