using System.Collections.Generic;
using System.Threading.Tasks;

namespace CobranzaApp.BLL
{
    /// <summary>
    /// Bluetooth printing contract; the names from GetDeviceList are the values Print accepts as
    /// deviceName.
    /// </summary>
    public interface IBlueToothService
    {
        /// <summary>
        /// Gets a list of all the devices your phone has paired with.
        /// </summary>
        IList<string> GetDeviceList();

        /// <summary>
        /// Prints "text" on bluetooth device "deviceName"
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="text"></param>
        Task Print(string deviceName, string text);
    }
}
