/*
 * Declares one read-write string property named SaveFileToDisk, for platform code to supply.
 */
namespace CobranzaApp
{
    public interface ILocalFileProvider
    {
        string SaveFileToDisk { get; set; }
    }
}
